/*
 * Draws and measures text that may contain inline colour tags. A backtick followed by one code
 * character switches the colour for all following characters, across line breaks, until the next
 * tag. Both methods walk the string one character at a time and advance by each character's own
 * measured width, so a line's width is the sum of its single-character widths. The short
 * DrawString overload passes its arguments to the full one, which draws through
 * growalone.spriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GrowaloneXNAEdition
{
    public class CustomFontEngine
    {

        public Growalone growalone;
        public CustomFontEngine(Growalone g)
        {
            growalone = g;
        }

        /// <summary>
        /// A shortcut to the game's default font; the methods below use their own spriteFont
        /// parameter instead, which hides this property inside them.
        /// </summary>
        public SpriteFont spriteFont
        {
            get
            {
                return growalone.defaultFont;
            }
        }

        public void DrawString(SpriteFont spriteFont, string stri, Vector2 position, Color color)
        {
            DrawString(spriteFont, stri, position, color, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Returns the size at scale 1. Height is one line per '\n' plus one, and width is the
        /// longest line. Tag pairs add nothing, so "`4Hi" measures the same as "Hi", and '\r' is
        /// ignored.
        /// </summary>
        public Vector2 MeasureString(SpriteFont spriteFont, string str)
        {
            Vector2 size = Vector2.Zero;
            size.Y += spriteFont.MeasureString("A").Y;
            float LineWidth = 0;
            bool tagCharacter = false;
            foreach (char character in str)
            {
                // The character after a backtick is the colour code and is skipped whatever it is.
                if (tagCharacter)
                {
                    tagCharacter = false;
                }
                else
                {
                    switch (character)
                    {
                        case '\r':
                            break;
                        case '\n':
                            size.Y += spriteFont.MeasureString("A").Y;
                            LineWidth = 0;
                            break;
                        case '`':
                            tagCharacter = true;
                            break;
                        default:
                            LineWidth += spriteFont.MeasureString(character.ToString()).X;
                            size.X = System.Math.Max(LineWidth, size.X);
                            break;
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// Must run between spriteBatch Begin and End, since each visible character is a separate
        /// DrawString call on it.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string stri, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects spriteEffects, float layerDepth)
        {
            Vector2 vector =
              position;
            bool tagCharacter = false;
            Color currentColor = color;
            foreach (char c in stri)
            {
                if (tagCharacter)
                {
                    // Codes 0-9, w, b and p pick a colour; any other code character is consumed
                    // and the colour stays as it was. A backtick at the very end of the string
                    // draws nothing.
                    switch (c)
                    {
                        case '0':
                            currentColor = Color.DimGray;
                            break;
                        case '1':
                            currentColor = Color.AliceBlue;
                            break;
                        case '2':
                            currentColor = Color.Lime;
                            break;
                        case '3':
                            currentColor = Color.Purple;
                            break;
                        case '4':
                            currentColor = Color.Red;
                            break;
                        case '5':
                            currentColor = Color.Magenta;
                            break;
                        case '6':
                            currentColor = Color.Goldenrod;
                            break;
                        case '7':
                            currentColor = Color.CornflowerBlue;
                            break;
                        case '8':
                            currentColor = Color.Honeydew;
                            break;
                        case '9':
                            currentColor = Color.Firebrick;
                            break;
                        case 'W':
                        case 'w':
                            currentColor = Color.White;
                            break;
                        case 'B':
                        case 'b':
                            currentColor = Color.Black;
                            break;
                        case 'P':
                        case 'p':
                            currentColor = Color.Pink;
                            break;
                    }
                    tagCharacter = false;
                }
                else
                {
                    switch (c)
                    {
                        // A line break returns to the starting X and moves down by the height of
                        // "A" times scale, the same line height MeasureString uses at scale 1.
                        case '\n':
                            vector.X = position.X;
                            vector.Y += spriteFont.MeasureString("A").Y * scale;
                            break;
                        case '`':
                            tagCharacter = true;
                            break;
                        default:
                            growalone.spriteBatch.DrawString(spriteFont, c.ToString(), vector, currentColor, rotation, origin, scale, spriteEffects, layerDepth);
                            vector.X += spriteFont.MeasureString(c.ToString()).X * scale;
                            break;
                    }
                }
            }
        }
    }
}
