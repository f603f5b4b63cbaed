/*
 * Wraps a UIElementCollection built from a dialog description string and forwards Update and Draw
 * to it while it is active. Draw first paints a blue panel, sized to what the collection reports
 * and centred in the viewport, then lets the collection draw over it.
 */
using GrowaloneXNAEdition;

using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace GrowaloneXNAEdition
{
    public class CustomDialogue
    {
        SpriteFont spriteFont;
        Texture2D[,] tileTextures;
        string dialogData;
        public UIElementCollection uiElementCollection;

        public SpriteFont SpriteFont { get
            {
                return spriteFont;
            } set
            {
                spriteFont = value;
            }
        }
        public Texture2D[,] TileTextures { get
            {
                return tileTextures;
            } }
        /// <summary>
        /// Setting this only replaces the stored string; the collection generated in the
        /// constructor is not rebuilt.
        /// </summary>
        public String DialogData
        {
            get
            {
                return dialogData;
            }
            set
            {
                dialogData = value;
            }
        }

        /// <summary>
        /// This constructor leaves uiElementCollection null, so it must be assigned before Update
        /// or Draw is called.
        /// </summary>
        public CustomDialogue()
        {

        }

        public CustomDialogue(String DialogData, SpriteFont spriteFont, Texture2D[,] tileTextures)
        {
            this.spriteFont = spriteFont;
            this.dialogData = DialogData;
            this.tileTextures = tileTextures;
            this.uiElementCollection = new UIElementCollection();
            uiElementCollection.Generate(DialogData, spriteFont, tileTextures);
        }

        public void Update(GameTime gameTime, Growalone growalone)
        {
            if (!uiElementCollection.IsInactive)
            {
                uiElementCollection.Update(gameTime, growalone);
            }
        }

        public void Draw(GameTime gameTime, Growalone growalone)
        {
            if (!uiElementCollection.IsInactive)
            {
                Vector2Int Size = uiElementCollection.GetSize();
                // Centres the panel: with an 800 by 480 viewport and a 300 by 200 collection it
                // lands at (250, 140); integer division rounds odd leftovers down.
                growalone.spriteBatch.Draw(growalone.flatPanel, new Rectangle((growalone.GraphicsDevice.Viewport.Width - Size.X) / 2, (growalone.GraphicsDevice.Viewport.Height - Size.Y) / 2, Size.X, Size.Y), Color.Blue);
                uiElementCollection.Draw(gameTime, growalone);
            }
        }
    }
}
