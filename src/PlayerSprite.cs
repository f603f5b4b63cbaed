/*
 * Animates the player from a sheet of 32-pixel cells. Update adds elapsed time and, whenever 0.1
 * seconds have built up, advances the frame counters in OnAnimationUpdate. UpdateAnimation then
 * runs on every call and turns the mode, facing and counters into a sheet column, row and flip
 * effect. Draw reads those to cut its source rectangle. mode, facesRight and bDead are set from
 * outside, so Draw shows the cell chosen by the latest Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using LitJson;

namespace GrowaloneXNAEdition
{
    public class PlayerSprite : Sprite
    {
        public int nSheetOffsetX = 0, nSheetOffsetY = 0;
        public int walkAnim = 0;
        public int waveAnim = 0;
        public int deadAnim = 0;
        public int swimAnim = 0;
        public int punchAnim = 0;
        public int climbAnim = 0;
        public PlayerAnimation mode;
        public bool facesRight;
        public SpriteEffects sprEff;
        private bool dead;
        /// <summary>
        /// Setting the flag either way restarts the death frames at 0.
        /// </summary>
        public bool bDead { get { return dead; } set { dead = value; deadAnim = 0; } }
        public Texture2D ironFistOverlay;
        public PlayerSprite(Texture2D sprite, Texture2D fistOverlay) : base(sprite) { ironFistOverlay = fistOverlay; }
        public override void Update(Growalone growalone, float fElapsedTime)
        {
            fTimer += fElapsedTime;
            // At most one frame step per call; the remainder is kept, so a 0.25 s call steps once
            // and leaves 0.15, and the next call steps again.
            if (fTimer >= 0.1f)
            {
                OnAnimationUpdate(growalone);
                fTimer -= 0.1F;
            }
            // Runs every call, so a mode change shows on the next Draw without waiting for a frame
            // step.
            UpdateAnimation();
        }
        public void OnAnimationUpdate(Growalone growalone)
        {
            // Walk frames cycle 0, 1, 2 and repeat.
            if (walkAnim == 0) walkAnim = 1;
            else if (walkAnim == 1) walkAnim = 2;
            else if (walkAnim == 2) walkAnim = 0;
            waveAnim = (waveAnim + 1) % 2;
            if (bDead)
            {
                // Death frames climb to 4 and then hold on the last one.
                if (deadAnim < 4)
                {
                    deadAnim++;
                }
            }
            // Punch frames cycle 0 to 3 only while punching and keep their last value otherwise.
            if (growalone.isPunching)
            {
                if (punchAnim < 3)
                {
                    punchAnim++;
                }
                else
                {
                    punchAnim = 0;
                }
            }
            // Swim frames cycle 0 to 4 only in Swimming mode, while climb frames toggle between 0
            // and 1 in every mode.
            if (mode == PlayerAnimation.Swimming)
            {
                swimAnim++;
                if (swimAnim >= 5) swimAnim = 0;
            }
            climbAnim++;
            if (climbAnim >= 2) climbAnim = 0;
        }
        public void UpdateAnimation()
        {
            // A mode not listed below keeps the previous cell and effect.
            switch (mode)
            {
                // Most modes use row 0 facing right and row 1 facing left, with the column picking
                // the pose.
                case PlayerAnimation.StandingStill:
                    nSheetOffsetX = 0;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.Jumping:
                    nSheetOffsetX = 1;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.Walking:
                    // Walking uses columns 5 to 7.
                    nSheetOffsetX = 5 + walkAnim;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.Burnt:
                    nSheetOffsetX = 3;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.Like:
                    nSheetOffsetX = 2;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.Dislike:
                    nSheetOffsetX = 4;
                    nSheetOffsetY = facesRight ? 0 : 1;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.Celebration:
                    nSheetOffsetX = 3;
                    nSheetOffsetY = 2;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.FaceCamera:
                    nSheetOffsetX = 0;
                    nSheetOffsetY = 2;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.Wave:
                    nSheetOffsetX = 1 + waveAnim;
                    nSheetOffsetY = 2;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.Dead:
                    // Dead swaps the pattern: rows 3 to 7 hold the frames and the column gives the
                    // facing.
                    nSheetOffsetY = 3 + deadAnim;
                    nSheetOffsetX = (facesRight ? 0 : 1);
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.Punching:
                    // Punching uses rows 8 and 9 with columns 0 to 3.
                    nSheetOffsetY = (facesRight ? 0 : 1) + 8;
                    nSheetOffsetX = punchAnim;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.Swimming:
                    nSheetOffsetY = 3;
                    nSheetOffsetX = swimAnim + 2;
                    // Swimming has one row for both facings, so facing left is drawn mirrored;
                    // frames use columns 2 to 6.
                    sprEff = facesRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
                    break;
                case PlayerAnimation.SwimmingStatic:
                    nSheetOffsetY = 3;
                    nSheetOffsetX = 2;
                    sprEff = facesRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
                    break;
                case PlayerAnimation.Climbing:
                    // Climbing uses rows 4 and 5 with columns 2 and 3; HoldPole stays on column 2.
                    nSheetOffsetY = 4 + (facesRight ? 0 : 1);
                    nSheetOffsetX = climbAnim + 2;
                    sprEff = SpriteEffects.None;
                    break;
                case PlayerAnimation.HoldPole:
                    nSheetOffsetY = 4 + (facesRight ? 0 : 1);
                    nSheetOffsetX = 2;
                    sprEff = SpriteEffects.None;
                    break;
            }
        }
        public void Draw(SpriteBatch spriteBatch, float fElapsedTime, int PositionX, int PositionY, Color color, bool iFistEnable)
        {
            // The source cell is the offsets times 32, e.g. walking right on frame 2 reads x 224,
            // y 0; the overlay is cut from the same cell, so its sheet must share the player's
            // layout.
            spriteBatch.Draw(texture, new Rectangle(PositionX, PositionY, 32, 32), new Rectangle(nSheetOffsetX * 32, nSheetOffsetY * 32, 32, 32), color, 0F, Vector2.Zero, sprEff, 0.0F);
            if (iFistEnable) spriteBatch.Draw(ironFistOverlay, new Rectangle(PositionX, PositionY, 32, 32), new Rectangle(nSheetOffsetX * 32, nSheetOffsetY * 32, 32, 32), color, 0F, Vector2.Zero, sprEff, 0.0F);
        }
        /// <summary>
        /// Draws only the player cell, without the overlay.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, float fElapsedTime, int PositionX, int PositionY, Color color)
        {
            spriteBatch.Draw(texture, new Rectangle(PositionX, PositionY, 32, 32), new Rectangle(nSheetOffsetX * 32, nSheetOffsetY * 32, 32, 32), color, 0F, Vector2.Zero, sprEff, 0.0F);
        }
    }
}
