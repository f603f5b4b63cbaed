/*
 * Moves a pushable crate that falls under gravity, bounces off walls and stops on floors and
 * ceilings. The player can stand on it, bump it from below or shove it sideways. Update moves it
 * against platformer tiles in five sub-steps. It then compares a one-tile box for the crate with
 * one for the player and adjusts the player's position, the player's velocity and the grounded
 * result. Draw takes the sprite from row zero of the sheet.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GrowaloneXNAEdition
{
    [Serializable]
    public class EnemyCrate : Enemy
    {
        /// <summary>
        /// Sheet column used by Draw; not saved by serialization.
        /// </summary>
        [NonSerialized]
        public int nSheetOffsetX = 0;
        public override void Draw(Growalone game)
        {
            // Positions are in tiles; subtracting the camera offset and multiplying by 32 gives
            // screen pixels.
            game.spriteBatch.Draw(sheet, new Rectangle((int)((X - game.platformer.fOffsetX) * 32), (int)((Y - game.platformer.fOffsetY) * 32), 32, 32), new Rectangle(nSheetOffsetX * 32, 0, 32, 32), Color.White);
        }

        public EnemyCrate(float x, float y, float vx, float vy, Texture2D tex)
            : base(tex)
        {
            this.X = x;
            this.Y = y;
            this.velocityX = vx;
            this.velocityY = vy;
        }

        public override void Update(Growalone growalone, GameTime gameTime, bool gndInput, out bool grounded)
        {
            float fTimeStep = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Gravity of 20 tiles per second squared; at 60 frames per second this adds about 0.33
            // per frame.
            velocityY += 20.0f * fTimeStep;
            if (velocityX > 10.0f)
                velocityX = 10.0f;
            if (velocityX < -10.0f)
                velocityX = -10.0f;
            if (velocityY > 100.0f)
                velocityY = 100.0f;
            if (velocityY < -100.0f)
                velocityY = -100.0f;
            // Five sub-steps keep each move to a fifth of the clamped velocity, which limits how
            // far the crate can go into a tile before the checks see it.
            int n = 5;
            for (int i = 0; i < n; i++)
            {

                float atx = this.X + velocityX * fTimeStep / n;
                float aty = this.Y + velocityY * fTimeStep / n;
                // A tile blocks when GetSolidity returns anything other than '.'. The top row and
                // the row 0.9 below it are both tested, so a crate straddling two rows is caught.
                // These rows come from Y, not aty, so the test uses the height from the previous
                // sub-step.
                if (velocityX < 0.0f)
                {
                    if (growalone.platformer.GetSolidity(
                        false,
                        growalone.platformer.GetTile(
                        (int)(Math.Floor((atx + 0.0f))),
                        ((int)Math.Floor(Y) + 0), true
                        ), false, false, true, false, (int)(Math.Floor((atx + 0.0f))), ((int)Math.Floor(Y) + 0), true, this
                        ) != '.' ||
                        !(growalone.platformer.GetSolidity(
                        false,
                        growalone.platformer.GetTile(
                        (int)(Math.Floor((atx + 0.0f))),
                        ((int)Math.Floor(Y + 0.9f)), true
                        ), false, false, true, false, (int)(Math.Floor((atx + 0.0f))), ((int)Math.Floor(Y + 0.9f)), true, this) == '.'))
                    {
                        // Snaps the left edge to the right side of the hit tile: atx 3.4 hits tile
                        // 3 and becomes 4. The speed also flips, so the crate rebounds.
                        atx = (int)(Math.Floor(atx + 1));
                        velocityX = -velocityX;
                    }
                }
                else if (velocityX > 0.0f)
                {
                    // Moving right tests the column under the right edge, atx plus one.
                    if (
                        growalone.platformer.GetSolidity(
                        false,
                        growalone.platformer.GetTile(
                        (int)Math.Floor((atx + 1.0f)),
                        ((int)Math.Floor(Y) + 0), true
                        ), false, false, false, true, (int)Math.Floor((atx + 1.0f)), ((int)Math.Floor(Y) + 0), true, this
                        ) != '.' ||
                        !(growalone.platformer.GetSolidity(
                        false,
                        growalone.platformer.GetTile(
                        (int)Math.Floor((atx + 1.0f)),
                        ((int)Math.Floor(Y + 0.9f)), true
                        ), false, false, false, true, (int)Math.Floor((atx + 1.0f)), ((int)Math.Floor(Y + 0.9f)), true, this) == '.'))
                    {
                        // Snaps the crate so its right edge meets the hit tile: atx 3.6 tests tile
                        // 4 and becomes 3.
                        atx = (int)(Math.Floor(atx));
                        velocityX = -velocityX;
                    }
                }

                // The vertical tests use the already corrected atx and sample columns atx and atx
                // plus 0.9 to cover both edges.
                if (velocityY < 0.0f)
                {
                    if (
                        growalone.platformer.GetSolidity(
                        false,
                        growalone.platformer.GetTile(
                        (int)Math.Floor((atx + 0.0f)),
                        ((int)Math.Floor(aty)), true
                        ), false, true, false, false, (int)Math.Floor((atx + 0.0f)), ((int)Math.Floor(aty)), true, this
                        ) != '.' || !(growalone.platformer.GetSolidity(
                        false,
                        growalone.platformer.GetTile(
                        (int)Math.Floor((atx + 0.9f)),
                        ((int)Math.Floor(aty)), true
                        ), false, true, false, false, (int)Math.Floor((atx + 0.9f)), ((int)Math.Floor(aty)), true, this) == '.'))
                    {
                        // Puts the top just below the ceiling tile and stops upward motion;
                        // horizontal speed is kept.
                        aty = (float)(Math.Floor(aty + 1.0f));
                        if (velocityY < 0.0f)
                            velocityY = 0.0f;
                    }
                }
                else if (velocityY > 0.0f)
                {
                    if (
                        growalone.platformer.GetSolidity(
                        false,
                        growalone.platformer.GetTile(
                        (int)Math.Floor((atx + 0.0f)),
                        ((int)Math.Floor(aty + 1.0f)), true
                        ), true, false, false, false, (int)Math.Floor((atx + 0.0f)), ((int)Math.Floor(aty + 1.0f)), growalone.platformer.GetTile((int)Math.Floor((atx + 0.0f)), ((int)Math.Floor(aty + 1.0f)) - 1), true, this
                        ) != '.' || !(growalone.platformer.GetSolidity(
                        false,
                        growalone.platformer.GetTile(
                        (int)Math.Floor((atx + 0.9f)),
                        ((int)Math.Floor(aty + 1.0f)), true
                        ), true, false, false, false, (int)Math.Floor((atx + 0.9f)), ((int)Math.Floor(aty + 1.0f)), growalone.platformer.GetTile((int)Math.Floor((atx + 0.9f)), ((int)Math.Floor(aty + 1.0f)) - 1), true, this) == '.'))
                    {
                        // Rests the crate on the floor tile: aty 5.3 tests row 6 and becomes 5.
                        aty = (int)(Math.Floor(aty));
                        if (velocityY > 0.0f)
                            velocityY = 0.0f;

                    }
                }

                this.X = atx;
                this.Y = aty;
            }

            // Both boxes are one tile square and scaled by 100, so integer Rectangle math keeps
            // two decimal places.
            Rectangle r2 = new Rectangle((int)(X * 100.0f), (int)(Y * 100.0f), 100, 100);
            Rectangle r1 = new Rectangle((int)(growalone.platformer.fPlayerPosX * 100.0f), (int)(growalone.platformer.fPlayerPosY * 100.0f), 100, 100);
            if (r1.Intersects(r2))
            {
                // A falling player lands on top of the crate and is reported as grounded.
                if (growalone.platformer.fPlayerVelY > 0.0f)
                {
                    growalone.platformer.fPlayerPosY = Y - 1.0f;
                    growalone.platformer.fPlayerVelY = 0.0f;
                    grounded = true;
                }
                else if (growalone.platformer.fPlayerVelY < 0.0f && growalone.platformer.fPlayerPosY > Y)
                {
                    growalone.platformer.fPlayerPosY = Y + 1.0f;
                    growalone.platformer.fPlayerVelY = 0.0f;
                    grounded = gndInput;
                }
                else
                {
                    // Any other overlap, including zero vertical speed, counts as standing.
                    grounded = true;
                }

                // Rebuilt after the vertical correction, so the side push happens only if the
                // boxes still overlap.
                r1 = new Rectangle((int)(growalone.platformer.fPlayerPosX * 100.0f), (int)(growalone.platformer.fPlayerPosY * 100.0f), 100, 100);
                if (r1.Intersects(r2))
                {
                    if (growalone.platformer.fPlayerVelX > 0.0f)
                    {
                        // The crate takes the player's full speed while the player keeps a quarter
                        // (8 becomes 2), and the player is placed just left of the crate.
                        this.velocityX = growalone.platformer.fPlayerVelX;
                        growalone.platformer.fPlayerVelX *= 0.25f;
                        growalone.platformer.fPlayerPosX = X - 1.0f;
                    }
                    else if (growalone.platformer.fPlayerVelX < 0.0f)
                    {
                        this.velocityX = growalone.platformer.fPlayerVelX;
                        growalone.platformer.fPlayerVelX *= 0.25f;
                        growalone.platformer.fPlayerPosX = X + 1.0f;
                    }
                }
            }
            else
            {
                // Without contact, grounded stays as the caller passed it.
                grounded = gndInput;
            }
        }
    }
}
