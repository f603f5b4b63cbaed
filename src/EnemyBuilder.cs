/*
 * Makes a named enemy that chases the player. Each Update first runs the follow logic, which may
 * set velocities or start a jump, and then hands off to the EnemyPlayer update. When the player is
 * higher up, the builder jumps if it is grounded and otherwise complains in the console. When it
 * is level or higher, it speeds up toward the player until in range, where it greets them. Both
 * messages share one five second timer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GrowaloneXNAEdition
{
    [Serializable]
    public class EnemyBuilder : EnemyPlayer
    {
        /// <summary>
        /// Seconds since the last chat message; this field is not saved by serialization.
        /// </summary>
        [NonSerialized]
        public float ChatTimer = 0;
        public bool bPlayerOnGround = true;
        public EnemyBuilder(Texture2D sh) :
            base(sh)
        {
        }

        public void TryToFollowPlayer(Growalone game, GameTime gameTime)
        {
            ChatTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Y grows downward (jumps use a negative velocityY), so this branch runs when the
            // builder is below the player.
            if ((Y > game.platformer.fPlayerPosY))
            {
                if (bPlayerOnGround)
                {
                    playerAnimation = PlayerAnimation.Jumping;
                    velocityY = -12.0f;
                    bPlayerOnGround = false;
                }
                else
                {
                    if (ChatTimer >= 5.0f)
                    {
                        game.ConsoleWrite("<" + Name + "> I can't reach you! Come down" + (isPolite ? " please!" : "!"));
                        // Keeping the remainder instead of zeroing keeps the leftover time, so
                        // messages stay on a 5 second rhythm and a long silence gives one, not many.
                        ChatTimer %= 5.0f;
                    }
                }
            }
            else
            {
                if (!game.platformer.IsInRangeOfPlayer(new Vector2(X, Y)))
                {
                    bool bDirectionRight = (X < game.platformer.fPlayerPosX) ? true : false;
                    this.facesRight = bDirectionRight;
                    int d = bDirectionRight ? 1 : -1;
                    // Adds one unit per frame toward the player, so turning from -5 to +5 takes
                    // ten frames before the clamp below holds it.
                    this.velocityX += d;
                    if (this.velocityX > 5.0f)
                    {
                        this.velocityX = 5.0f;
                    }
                    if (this.velocityX < -5.0f)
                    {
                        this.velocityX = -5.0f;
                    }
                }
            }


            // Uses the same timer as the complaint, which leaves it under five after firing, so at
            // most one of the two messages appears in a frame.
            if (game.platformer.IsInRangeOfPlayer(new Vector2(X, Y)))
            {
                if (ChatTimer >= 5.0f)
                {
                    game.ConsoleWrite("<" + Name + "> Hi there!");
                    ChatTimer %= 5.0f;
                }
            }
        }

        /// <summary>
        /// Any wall contact becomes a jump attempt, whichever side it is on.
        /// </summary>
        public override void OnBumpWithWall(bool dir)
        {
            playerAnimation = PlayerAnimation.Jumping;
            velocityY = -12.0f;
            bPlayerOnGround = false;
        }

        public override void Update(Growalone game, GameTime gameTime, bool gndInput, out bool grounded)
        {
            TryToFollowPlayer(game, gameTime);

            base.Update(game, gameTime, gndInput, out grounded);
        }

        public override void OnTouchGround()
        {
            if (bDead)
            {
                playerAnimation = PlayerAnimation.Dead;
            }
            else
            {
                playerAnimation = PlayerAnimation.Walking;
            }
            // Lets TryToFollowPlayer jump again.
            bPlayerOnGround = true;
        }
    }
}
