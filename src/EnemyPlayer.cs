/*
 * Gives an enemy a random name and politeness. It resolves collisions before the base update and
 * draws the name above the sprite.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GrowaloneXNAEdition
{
    [Serializable]
    public class EnemyPlayer : EnemyBase
    {
        public string Name = "";
        public bool isPolite = false;

        /// <summary>
        /// Builds the name from two random picks of Utils.nameVariants and sets isPolite true about
        /// half the time.
        /// </summary>
        public EnemyPlayer(Texture2D sh):
            base(sh)
        {
            Random rnd = new Random();
            Name += Utils.nameVariants[rnd.Next(0, Utils.nameVariants.Length)];
            Name += Utils.nameVariants[rnd.Next(0, Utils.nameVariants.Length)];
            isPolite = rnd.Next(0, 2) > 0;
        }

        public override void Update(Growalone game, GameTime gameTime, bool gndInput, out bool grounded)
        {
            // Subclasses that call base.Update get this collision step after their own logic.
            ResolveCollision(game, gameTime);

            base.Update(game, gameTime, gndInput, out grounded);
        }

        public override void Draw(Growalone game)
        {
            base.Draw(game);

            // The black copy is drawn one pixel down and right as a shadow under the white copy. X
            // is the tile middle (16 pixels) minus one eighth of the unscaled text width, and Y is
            // 65 pixels above that middle.
            game.spriteBatch.DrawString(game.defaultFont, Name, new Vector2((int)((X - game.platformer.fOffsetX) * 32) + 16 - (int)(game.defaultFont.MeasureString(Name).X / 8), (int)((Y - game.platformer.fOffsetY) * 32) + 16 - 65f) + Vector2.One, new Color(new Vector3(0.0f)), 0.0f, Vector2.Zero, game.fontSize, SpriteEffects.None, 0);
            game.spriteBatch.DrawString(game.defaultFont, Name, new Vector2((int)((X - game.platformer.fOffsetX) * 32) + 16 - (int)(game.defaultFont.MeasureString(Name).X/8), (int)((Y - game.platformer.fOffsetY) * 32) + 16 - 65f), new Color(new Vector3(1.0f)), 0.0f, Vector2.Zero, game.fontSize, SpriteEffects.None, 0);
        }

        public override void OnTouchGround()
        {
            base.OnTouchGround();
        }
    }
}
