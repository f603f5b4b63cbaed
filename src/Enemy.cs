/*
 * Defines serializable enemies for a tile-based platformer: Enemy holds position, velocity and a
 * sprite sheet, and EnemyBase adds animation state, tile lookup and collision. Each Update
 * advances a timer that steps the animation counters every tenth of a second, then UpdateAnimation
 * turns the current animation into a cell on the sheet, which Draw renders relative to the camera
 * offset. ResolveCollision applies gravity and moves in five sub-steps against the world's layer-0
 * tiles, calling the overridable OnBumpWithWall and OnTouchGround hooks. The texture itself is not
 * serialized; sheetName keeps its ToString() text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GrowaloneXNAEdition
{
    [Serializable]
    public class Enemy
    {
        [NonSerialized]
        public Texture2D sheet_;
        /// <summary>
        /// Setting the sheet also copies its ToString() text into sheetName, since sheet_ is
        /// excluded from serialization.
        /// </summary>
        public Texture2D sheet 
        {
            get
            {
                return sheet_;
            }
            set
            {
                sheet_ = value;
                sheetName = value.ToString();
            } 
        }

        /// <summary>
        /// Position is in tile units; Draw multiplies by 32 to get pixels.
        /// </summary>
        public float X = 0f;
        public float Y = 0f;

        public string sheetName = "";


        /// <summary>
        /// Velocities are in tiles per second and are scaled by elapsed seconds in
        /// ResolveCollision.
        /// </summary>
        public float velocityX = 0;
        public float velocityY = 0;

        public Enemy(Texture2D sh)
        {
            sheet = sh;
        }
        public virtual void Draw(Growalone growalone)
        {

        }
        /// <summary>
        /// The out parameter must be assigned, so the base version reports not grounded.
        /// </summary>
        public virtual void Update(Growalone growalone, GameTime gameTime, bool gndInput, out bool grounded)
        {
            grounded = false;
        }
    }
    [Serializable]
    public class EnemyBase : Enemy
    {
        [NonSerialized]
        public PlayerAnimation playerAnimation;
        /// <summary>
        /// Column and row of the 32-pixel cell on the sheet, recomputed by UpdateAnimation.
        /// </summary>
        [NonSerialized]
        public int nSheetOffsetX = 0, nSheetOffsetY = 0;

        [NonSerialized]
        public int walkAnim = 0;
        [NonSerialized]
        public int waveAnim = 0;
        [NonSerialized]
        public int deadAnim = 0;

        public bool bDead;
        public bool facesRight = true;
        public bool facingLeft;
        public bool toRemove = false;
        [NonSerialized]
        public float Timer = 0f;

        /// <summary>
        /// Runs once per 0.1 s tick: walkAnim cycles 0, 1, 2 and waveAnim alternates 0, 1. When
        /// dead, deadAnim climbs 1 to 4 over four ticks and the fifth tick sets toRemove, about
        /// half a second after death.
        /// </summary>
        public void OnAnimationUpdate()
        {
            if (walkAnim == 0)
                walkAnim = 1;
            else if (walkAnim == 1)
                walkAnim = 2;
            else if (walkAnim == 2)
                walkAnim = 0;

            waveAnim = (waveAnim + 1) % 2;

            if (bDead)
            {
                playerAnimation = PlayerAnimation.Dead;

                if (deadAnim < 4)
                {
                    deadAnim++;
                }
                else
                {
                    toRemove = true;
                }
            }
        }
        /// <summary>
        /// Row 0 faces right and row 1 faces left; row 2 holds poses that ignore facing. Walking
        /// uses columns 5 to 7.
        /// </summary>
        public void UpdateAnimation()
        {
            switch (playerAnimation)
            {
                case PlayerAnimation.StandingStill:
                    nSheetOffsetX = 0;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    break;
                case PlayerAnimation.Jumping:
                    nSheetOffsetX = 1;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    break;
                case PlayerAnimation.Walking:
                    nSheetOffsetX = 5 + walkAnim;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    break;
                case PlayerAnimation.Burnt:
                    nSheetOffsetX = 3;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    break;
                case PlayerAnimation.Like:
                    nSheetOffsetX = 2;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    break;
                case PlayerAnimation.Dislike:
                    nSheetOffsetX = 4;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    break;
                case PlayerAnimation.Celebration:
                    nSheetOffsetX = 3;
                    nSheetOffsetY = 2;
                    break;
                case PlayerAnimation.FaceCamera:
                    nSheetOffsetX = 0;
                    nSheetOffsetY = 2;
                    break;
                case PlayerAnimation.Wave:
                    nSheetOffsetX = 1 + waveAnim;
                    nSheetOffsetY = 2;
                    break;
                case PlayerAnimation.Dead:
                    // Dead swaps the axes: rows 3 to 7 step through the death frames and the
                    // column picks the facing.
                    nSheetOffsetY = 3 + deadAnim;
                    nSheetOffsetX = facesRight ? 0 : 1;
                    break;
            }
        }
        public override void Draw(Growalone game)
        {
            // Example: X = 10.5 with fOffsetX = 8 gives a screen x of 2.5 × 32 = 80 pixels.
            game.spriteBatch.Draw(sheet, new Rectangle((int)((X - game.platformer.fOffsetX) * 32), (int)((Y - game.platformer.fOffsetY) * 32), 32, 32),
                new Rectangle(nSheetOffsetX * 32, nSheetOffsetY * 32, 32, 32), Color.White);
        }
        public override void Update(Growalone game, GameTime gameTime, bool gndInput, out bool grounded)
        {
            // Subtracting 0.1 rather than zeroing keeps leftover time. A long frame still advances
            // only one tick per call.
            Timer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Timer >= 0.1f)
            {
                Timer -= 0.1f;
                this.OnAnimationUpdate();
            }
            UpdateAnimation();

            grounded = false;
        }


        public EnemyBase(Texture2D sh) : base(sh)
        {

        }
        public int GetTile(Growalone game, float x, float y)
        {
            // Floor, not a cast, so -0.2 becomes -1 and counts as outside the map.
            int tx = (int)Math.Floor(x);
            int ty = (int)Math.Floor(y);
            if (tx >= 0 && tx < game.world.Width && ty >= 0 && ty < game.world.Height)
            {
                return game.world.Map[tx, ty, 0].ID;
            }
            else
            {
                // Coordinates outside the map return int.MaxValue, which is then passed to
                // GetSolidity.
                return int.MaxValue;
            }
        }

        public virtual void OnTouchGround()
        {
        }
        public virtual void OnBumpWithWall(bool dir)
        {
        }

        public void ResolveCollision(Growalone game, GameTime gameTime)
        {
            // Gravity is added once per frame. The frame's motion is then split into five equal
            // steps, e.g. velocityX 4 with a 0.05 s frame moves 0.04 tiles per step.
            int ITERATIONS = 5;
            float fGravity = 20.0f;
            float fElapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            velocityY += fGravity * fElapsedTime;

            for(int i = 0;i < ITERATIONS; i++)
            {
                float fPotentialX = X + velocityX * (float)gameTime.ElapsedGameTime.TotalSeconds / ITERATIONS;
                float fPotentialY = Y + velocityY * (float)gameTime.ElapsedGameTime.TotalSeconds / ITERATIONS;
                // Wall probes use the current Y at the top and 0.9 lower, treating the body as
                // about one tile tall.
                if (velocityX < 0)
                {
                    if (ItemData.GetSolidity(GetTile(game, fPotentialX, Y)) != 0 || ItemData.GetSolidity(GetTile(game, fPotentialX, Y + 0.9f)) != 0)
                    {
                        velocityX = -velocityX;
                        facesRight = !facesRight;
                        // Snap to the right edge of the wall tile, e.g. 4.97 becomes 5.
                        fPotentialX = (float)Math.Floor(fPotentialX + 1);
                        OnBumpWithWall(false);
                    }
                }
                else if (velocityX > 0)
                {
                    // The right side of the body is one tile past X, so the probe is offset by
                    // 1.0.
                    if (ItemData.GetSolidity(GetTile(game, fPotentialX + 1.0f, Y)) != 0 || ItemData.GetSolidity(GetTile(game, fPotentialX + 1.0f, Y + 0.9f)) != 0)
                    {
                        velocityX = -velocityX;
                        facesRight = !facesRight;
                        fPotentialX = (float)Math.Floor(fPotentialX);
                        OnBumpWithWall(true);
                    }

                }
                // Vertical probes use the already-corrected fPotentialX at the left edge and 0.9
                // across.
                if (velocityY < 0)
                {
                    if (ItemData.GetSolidity(GetTile(game, fPotentialX + 0.0f, fPotentialY)) != 0 || ItemData.GetSolidity(GetTile(game, fPotentialX + 0.9f, fPotentialY)) != 0)
                    {
                        velocityY = 0;
                        fPotentialY = (float)Math.Floor(fPotentialY + 1);
                    }
                }
                else if (velocityY > 0)
                {
                    if (ItemData.GetSolidity(GetTile(game, fPotentialX + 0.0f, fPotentialY + 1.0f)) != 0 || ItemData.GetSolidity(GetTile(game, fPotentialX + 0.9f, fPotentialY + 1.0f)) != 0)
                    {
                        velocityY = 0;
                        // Landing snaps onto the tile top, e.g. 6.3 becomes 6 when row 7 is solid.
                        fPotentialY = (float)Math.Floor(fPotentialY);
                        OnTouchGround();
                    }
                }

                // Each sub-step commits its resolved position, so the next step starts from it.
                X = fPotentialX;
                Y = fPotentialY;
            }
        }


    }
}
