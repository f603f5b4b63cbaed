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

        public SpriteFont spriteFont
        {
            get
            {
                return growalone.defaultFont;
            }
        }

        public void DrawString(SpriteFont spriteFont, string stri, Vector2 vector2, Color color)
        {
            DrawString(spriteFont, stri, vector2, color, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        public Vector2 MeasureString(SpriteFont spriteFont, string str)
        {
            Vector2 size = Vector2.Zero;
            size.Y += spriteFont.MeasureString("A").Y;
            float LineWidth = 0;
            bool tagCharacter = false;
            foreach (char character in str)
            {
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

        public void DrawString(SpriteFont spriteFont, string stri, Vector2 vector2, Color color, float rotation, Vector2 origin, float scale, SpriteEffects spriteEffects, float layerDepth)
        {
            Vector2 vector =
              vector2;
            bool flag = false;
            Color color2 = color;
            foreach (char c in stri)
            {
                if (flag)
                {
                    switch (c)
                    {
                        case '0':
                            color2 = Color.DimGray;
                            break;
                        case '1':
                            color2 = Color.AliceBlue;
                            break;
                        case '2':
                            color2 = Color.Lime;
                            break;
                        case '3':
                            color2 = Color.Purple;
                            break;
                        case '4':
                            color2 = Color.Red;
                            break;
                        case '5':
                            color2 = Color.Magenta;
                            break;
                        case '6':
                            color2 = Color.Goldenrod;
                            break;
                        case '7':
                            color2 = Color.CornflowerBlue;
                            break;
                        case '8':
                            color2 = Color.Honeydew;
                            break;
                        case '9':
                            color2 = Color.Firebrick;
                            break;
                        case 'W':
                        case 'w':
                            color2 = Color.White;
                            break;
                        case 'B':
                        case 'b':
                            color2 = Color.Black;
                            break;
                        case 'P':
                        case 'p':
                            color2 = Color.Pink;
                            break;
                    }
                    flag = false;
                }
                else
                {
                    switch (c)
                    {
                        case '\n':
                            vector.X = vector2.X;
                            vector.Y += spriteFont.MeasureString("A").Y * scale;
                            break;
                        case '`':
                            flag = true;
                            break;
                        default:
                            growalone.spriteBatch.DrawString(spriteFont, c.ToString(), vector, color2, rotation, origin, scale, spriteEffects, layerDepth);
                            vector.X += spriteFont.MeasureString(c.ToString()).X * scale;
                            break;
                    }
                }
            }
        }
    }
}
