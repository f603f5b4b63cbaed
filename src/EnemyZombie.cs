/*
 * Makes a zombie enemy that paces at a fixed speed and dies when stomped. Any other contact knocks
 * the player back and costs a hit. Update runs TryToFollowPlayer, which handles contact and, after
 * death, a one second countdown that removes the zombie from game.world.enemies_. The EnemyPlayer
 * update runs after that.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GrowaloneXNAEdition
{
    [Serializable]
    public class EnemyZombie : EnemyPlayer
    {
        public bool bPlayerOnGround = true;
        /// <summary>
        /// Seconds left before a dead zombie is removed.
        /// </summary>
        public float bDieTimer = 1.0f;
        public EnemyZombie(Texture2D sh) :
            base(sh)
        {
        }

        public void TryToFollowPlayer(Growalone game, GameTime gameTime)
        {
            if (!bDead)
            {
                        if (this.facesRight)
                            this.velocityX = 5.0f;
                        else
                            this.velocityX = -5.0f;

                Rectangle r2 = new Rectangle((int)(X * 100.0f), (int)(Y * 100.0f), 100, 100);
                Rectangle r1 = new Rectangle((int)(game.platformer.fPlayerPosX * 100.0f), (int)(game.platformer.fPlayerPosY * 100.0f), 100, 100);
                // Contact uses one-tile boxes scaled by 100 so they fit integer rectangles.
                if (r1.Intersects(r2))
                {
                    // Only a player falling faster than 0.1 counts as a stomp; slower or rising
                    // contact is a hit.
                    if (game.platformer.fPlayerVelY > 0.1f)
                    {
                        // Turns the fall into a bounce and lifts the player 1.1 tiles up, so the
                        // boxes no longer overlap.
                        game.platformer.fPlayerVelY = -game.platformer.fPlayerVelY;
                        game.platformer.fPlayerPosY = Y - 1.1f;
                        game.platformer.enemiesStomped++;
                        Random rnd = new Random();
                        // Next excludes its upper bound, so the award is 4 to 13 points.
                        game.GiveEnemyPoints(rnd.Next(4, 14));
                        bDead = true;
                        playerAnimation = PlayerAnimation.Dead;
                    }
                    else
                    {
                        // Sheet rows 1 and 9 send the player left; every other row sends them
                        // right.
                        if (this.nSheetOffsetY == 1 || this.nSheetOffsetY == 9)
                        {
                            game.platformer.fPlayerVelX = -10.0f;
                            game.platformer.fPlayerVelY = -6.0f;
                            game.platformer.hits--;
                            game.platformer.secondsForHReset = 0;
                        }
                        else
                        {
                            game.platformer.fPlayerVelX = 10.0f;
                            game.platformer.fPlayerVelY = -6.0f;
                            game.platformer.hits--;
                            game.platformer.secondsForHReset = 0;
                        }
                    }
                }
            }
            else
            {
                playerAnimation = PlayerAnimation.Dead;
                this.bDieTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (this.bDieTimer <= 0)
                {
                    // Removes itself from the world's enemy list while being updated.
                    game.world.enemies_.Remove(this);
                }
            }
        }

        public override void Draw(Growalone game)
        {
            // Does not call the base Draw, so no name label appears; the sprite comes from column
            // nSheetOffsetX and row nSheetOffsetY.
            game.spriteBatch.Draw(sheet, new Rectangle((int)((X - game.platformer.fOffsetX) * 32), (int)((Y - game.platformer.fOffsetY) * 32), 32, 32), new Rectangle(nSheetOffsetX * 32, nSheetOffsetY * 32, 32, 32), Color.White);
        }

        public override void OnBumpWithWall(bool dir)
        {
            velocityX = -velocityX;
        }

        public override void Update(Growalone game, GameTime gameTime, bool gndInput, out bool grounded)
        {
            TryToFollowPlayer(game, gameTime);

            base.Update(game, gameTime, gndInput, out grounded);
        }

        public override void OnTouchGround()
        {
            if (bDead)
                playerAnimation = PlayerAnimation.Dead;
            else
                playerAnimation = PlayerAnimation.Walking;
            bPlayerOnGround = true;
        }
    }
}
