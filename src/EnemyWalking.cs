/*
 * Makes an enemy that walks at four tiles per second in the direction it faces, with
 * ResolveCollision and the base update run after that.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GrowaloneXNAEdition
{
    [Serializable]
    public class EnemyWalking : EnemyBase
    {
        public EnemyWalking(Texture2D sh):
            base(sh)
        {
            velocityX = -4.0f;
        }

        public override void Draw(Growalone game)
        {
            base.Draw(game);
        }

        public override void OnTouchGround()
        {
            base.OnTouchGround();
        }

        public override void Update(Growalone game, GameTime gameTime, bool gndInput, out bool grounded)
        {
            // Overwrites velocityX every frame, so only facesRight decides direction; the
            // constructor's -4 lasts until the first update.
            velocityX = 4.0f * (facesRight ? (1) : (-1));
            playerAnimation = PlayerAnimation.Walking;

            ResolveCollision(game, gameTime);

            base.Update(game, gameTime, gndInput, out grounded);
        }
    }
}
