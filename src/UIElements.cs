/*
 * Builds and runs simple dialogs described by text. UIElementCollection.Generate turns lines such
 * as add_label|text|scale and add_button|text|scale|colour into Label and Button elements. Update
 * and Draw then stack those elements vertically inside a border and centre the block on the
 * viewport, recomputing the layout on every call from each element's measured size. Button and
 * TextBox fire their click event while the left mouse button is held over their text, and a Button
 * click marks the whole collection inactive. ParseColour converts hex strings into opaque XNA
 * colours.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GrowaloneXNAEdition
{
    public class UIElement
    {
        /// <summary>
        /// Accepts "#RRGGBB", "RRGGBB", four-character strings whose first character is skipped,
        /// and "RGB"; any other length, or seven characters without a leading #, returns black. A
        /// non-hex digit makes int.Parse throw.
        /// </summary>
        public static Color ParseColour(string colour)
        {
            // Converts a string in the format of "RRGGBB" to a respective Color instance.
            string colorUpper = colour.ToUpperInvariant();
            if(colorUpper.Length == 7)
            {
                if(colorUpper.StartsWith("#"))
                {
                    // The builders are seeded with placeholder characters so that their indexers
                    // can be assigned; "#1E90FF" gives 30, 144, 255.
                    System.Text.StringBuilder re = new System.Text.StringBuilder("aa");
                    System.Text.StringBuilder gr = new System.Text.StringBuilder("aa");
                    System.Text.StringBuilder bl = new System.Text.StringBuilder("aa");
                    re[0] = colorUpper[1];
                    re[1] = colorUpper[2];
                    gr[0] = colorUpper[3];
                    gr[1] = colorUpper[4];
                    bl[0] = colorUpper[5];
                    bl[1] = colorUpper[6];

                    return Color.FromNonPremultiplied(int.Parse(re.ToString(), System.Globalization.NumberStyles.HexNumber), int.Parse(gr.ToString(), System.Globalization.NumberStyles.HexNumber), int.Parse(bl.ToString(), System.Globalization.NumberStyles.HexNumber), 255);
                }
            }
            else if (colorUpper.Length == 6)
            {
                // Same as the # form without the prefix, so "FF0000" gives 255, 0, 0.
                System.Text.StringBuilder re = new System.Text.StringBuilder("aa");
                System.Text.StringBuilder gr = new System.Text.StringBuilder("aa");
                System.Text.StringBuilder bl = new System.Text.StringBuilder("aa");
                re[0] = colorUpper[0];
                re[1] = colorUpper[1];
                gr[0] = colorUpper[2];
                gr[1] = colorUpper[3];
                bl[0] = colorUpper[4];
                bl[1] = colorUpper[5];

                return Color.FromNonPremultiplied(int.Parse(re.ToString(), System.Globalization.NumberStyles.HexNumber), int.Parse(gr.ToString(), System.Globalization.NumberStyles.HexNumber), int.Parse(bl.ToString(), System.Globalization.NumberStyles.HexNumber), 255);
            }

            if(colorUpper.Length == 4)
            {
                // The first of four characters is skipped whatever it is. Short forms multiply
                // each digit by 17, so "#F80" gives 255, 136, 0.
                System.Text.StringBuilder re = new System.Text.StringBuilder("a");
                System.Text.StringBuilder gr = new System.Text.StringBuilder("a");
                System.Text.StringBuilder bl = new System.Text.StringBuilder("a");
                re[0] = colorUpper[1];
                gr[0] = colorUpper[2];
                bl[0] = colorUpper[3];

                return Color.FromNonPremultiplied(int.Parse(re.ToString(), System.Globalization.NumberStyles.HexNumber) * 17, int.Parse(gr.ToString(), System.Globalization.NumberStyles.HexNumber) * 17, int.Parse(bl.ToString(), System.Globalization.NumberStyles.HexNumber) * 17, 255);
            }else if(colorUpper.Length == 3)
            {
                // Three-character form: "0F8" gives 0, 255, 136.
                System.Text.StringBuilder re = new System.Text.StringBuilder("a");
                System.Text.StringBuilder gr = new System.Text.StringBuilder("a");
                System.Text.StringBuilder bl = new System.Text.StringBuilder("a");
                re[0] = colorUpper[0];
                gr[0] = colorUpper[1];
                bl[0] = colorUpper[2];

                return Color.FromNonPremultiplied(int.Parse(re.ToString(), System.Globalization.NumberStyles.HexNumber) * 17, int.Parse(gr.ToString(), System.Globalization.NumberStyles.HexNumber) * 17, int.Parse(bl.ToString(), System.Globalization.NumberStyles.HexNumber) * 17, 255);
            }


            // Reached for unsupported lengths and for seven-character strings that lack the #.
            return Color.Black;
        }

        /// <summary>
        /// The base element measures zero, so it takes no vertical space when stacked in a
        /// collection.
        /// </summary>
        public virtual Vector2Int Size
        {
            get
            {
                return Vector2Int.Zero;
            }
        }
        public virtual void Draw(GameTime gameTime, Growalone growalone, Vector2 pos)
        {
        }

        /// <summary>
        /// The collection treats any non-empty result as a click but acts on it only for Button
        /// elements.
        /// </summary>
        public virtual string Update(GameTime gameTime, Growalone growalone, Vector2 pos)
        {
            return "InvalidAction";
        }
    }

    public class Label : UIElement
    {
        public string text;
        public SpriteFont spriteFont;
        /// <summary>
        /// Scale applied both to the measured text size and when drawing; it stays 0.4 unless the
        /// three-argument constructor sets it.
        /// </summary>
        public float size = 0.4f;
        public Label(SpriteFont sf, string t, float s)
        {
            spriteFont = sf;
            size = s;
            text = t;
        }

        public Label(SpriteFont sf, string t)
        {
            spriteFont = sf;
            text = t;
        }

        public override Vector2Int Size
        {
            get
            {
                // The measured size is scaled and then truncated to whole pixels, so text
                // measuring 100x20 at 0.4 reports 40x8.
                return Vector2Int.FromVec2(spriteFont.MeasureString(text) * size);
            }
        }
        public override void Draw(GameTime gameTime, Growalone growalone, Vector2 pos)
        {
            // A Label draws white text only, with no background panel.
            growalone.spriteBatch.DrawString(spriteFont, text, pos, Color.White, 0f, Vector2.Zero, size, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
        }

        public override string Update(GameTime gameTime, Growalone growalone, Vector2 pos)
        {
            Microsoft.Xna.Framework.Input.MouseState mouseState = VMouse.GetState();
            Point cursorPos = new Point(mouseState.X, mouseState.Y);
            // Both branches return an empty string, so a Label never reports a click to its
            // collection.
            if (new Rectangle((int)pos.X, (int)pos.Y, Size.X, Size.Y).Contains(cursorPos) && mouseState.LeftButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
            {
                return "";
            }
            else
                return "";
        }
    }
    public class TextBox : UIElement
    {
        public delegate void OnClickHandle();

        public event OnClickHandle ClickedFunction;

        public string text;
        public SpriteFont spriteFont;
        public float size = 0.4f;

        /// <summary>
        /// Left as default(Color), which is transparent black, when a constructor without a colour
        /// is used.
        /// </summary>
        public Color Color;

        public TextBox(SpriteFont sf, string t, float s, Color color)
        {
            spriteFont = sf;
            size = s;
            text = t;
            Color = color;
        }

        public TextBox(SpriteFont sf, string t, float s)
        {
            spriteFont = sf;
            size = s;
            text = t;
        }

        public TextBox(SpriteFont sf, string t)
        {
            spriteFont = sf;
            text = t;
        }

        public override Vector2Int Size
        {
            get
            {
                return Vector2Int.FromVec2(spriteFont.MeasureString(text) * size);
            }
        }
        public override void Draw(GameTime gameTime, Growalone growalone, Vector2 pos)
        {
            // The panel covers exactly the scaled text bounds and is drawn first, so the text
            // appears on top of it.
            growalone.spriteBatch.Draw(growalone.flatPanel, new Rectangle((int)pos.X, (int)pos.Y, Size.X, Size.Y), Color);
            growalone.spriteBatch.DrawString(spriteFont, text, pos, Color.White, 0f, Vector2.Zero, size, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
        }

        public override string Update(GameTime gameTime, Growalone growalone, Vector2 pos)
        {
            Microsoft.Xna.Framework.Input.MouseState mouseState = VMouse.GetState();
            Point cursorPos = new Point(mouseState.X, mouseState.Y);
            // The test checks that the button is held, not that it was newly pressed, so it
            // succeeds on every Update call while the mouse stays down over the text.
            if (new Rectangle((int)pos.X, (int)pos.Y, Size.X, Size.Y).Contains(cursorPos) && mouseState.LeftButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
            {
                // With no handlers attached the call is skipped, but the click is still reported
                // through the return value.
                ClickedFunction?.Invoke();
                return "ButtonClickEvent";
            }
            else
                return "";
        }
    }
    /// <summary>
    /// Behaves like TextBox; the difference is that the collection deactivates itself only when an
    /// element of this type reports a click.
    /// </summary>
    public class Button : UIElement
    {
        public delegate void OnClickHandle();

        public event OnClickHandle ClickedFunction;

        public string text;
        public SpriteFont spriteFont;
        public float size = 0.4f;

        public Color Color;

        public Button(SpriteFont sf, string t, float s, Color color)
        {
            spriteFont = sf;
            size = s;
            text = t;
            Color = color;
        }

        public Button(SpriteFont sf, string t, float s)
        {
            spriteFont = sf;
            size = s;
            text = t;
        }

        public Button(SpriteFont sf, string t)
        {
            spriteFont = sf;
            text = t;
        }

        public override Vector2Int Size
        {
            get
            {
                return Vector2Int.FromVec2(spriteFont.MeasureString(text) * size);
            }
        }
        public override void Draw(GameTime gameTime, Growalone growalone, Vector2 pos)
        {
            growalone.spriteBatch.Draw(growalone.flatPanel, new Rectangle((int)pos.X, (int)pos.Y, Size.X, Size.Y), Color);
            growalone.spriteBatch.DrawString(spriteFont, text, pos, Color.White, 0f, Vector2.Zero, size, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
        }

        public override string Update(GameTime gameTime, Growalone growalone, Vector2 pos)
        {
            Microsoft.Xna.Framework.Input.MouseState mouseState = VMouse.GetState();
            Point cursorPos = new Point(mouseState.X, mouseState.Y);
            // Same hit test as TextBox: the rectangle starts at pos and has the element's scaled
            // text size.
            if(new Rectangle((int)pos.X, (int)pos.Y, Size.X, Size.Y).Contains(cursorPos) && mouseState.LeftButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
            {
                ClickedFunction?.Invoke();
                return "ButtonClickEvent";
            }
            else
                return "";
        }
    }
    public class UIElementCollection
    {
        public List<UIElement> Items = new List<UIElement>();
        /// <summary>
        /// Set when a Button reports a click during Update and cleared again by Generate; nothing
        /// here stops Update or Draw while it is set.
        /// </summary>
        public bool IsInactive = false;
        /// <summary>
        /// Padding in pixels, applied on both sides, horizontally and vertically, around the
        /// stacked elements.
        /// </summary>
        public Point Border = new Point(10, 10);
        public UIElementCollection()
        {
        }

        /// <summary>
        /// Appends to Items rather than replacing them, so calling it twice shows both sets. Lines
        /// are split on \n alone, and any line whose first field is not a known command, including
        /// an empty line, is ignored.
        /// </summary>
        public void Generate(string dialogData, SpriteFont sf, Texture2D[,] tileTextures)
        {
            foreach(string l in dialogData.Split('\n'))
            {
                string[] attributes = l.Split('|');
                switch(attributes[0])
                {
                    case "add_label":
                        AddLabel(attributes, sf);
                        break;
                    case "add_button":
                        AddButton(attributes, sf);
                        break;
                }
            }
            IsInactive = false;
        }

        /// <summary>
        /// The field count picks the constructor: text only, text and scale, or text, scale and
        /// colour; the text field itself must be present.
        /// </summary>
        private void AddButton(string[] attributes, SpriteFont sf)
        {
            if(attributes.Length > 3)
            {
                // Scale is parsed with the invariant culture, so "0.5" is read the same way under
                // any locale.
                Items.Add(new Button(sf, attributes[1], float.Parse(attributes[2], System.Globalization.CultureInfo.InvariantCulture), UIElement.ParseColour(attributes[3])));
            }
            else if(attributes.Length > 2)
            {
                Items.Add(new Button(sf, attributes[1], float.Parse(attributes[2], System.Globalization.CultureInfo.InvariantCulture)));
            }
            else
            {
                Items.Add(new Button(sf, attributes[1]));
            }
        }

        private void AddLabel(string[] attributes, SpriteFont sf)
        {
            if (attributes.Length > 2)
            {
                Items.Add(new Label(sf, attributes[1], float.Parse(attributes[2], System.Globalization.CultureInfo.InvariantCulture)));
            }
            else
            {
                Items.Add(new Label(sf, attributes[1]));
            }
        }

        /// <summary>
        /// Width is the widest element and height is the sum of all heights, each plus the border
        /// on both sides; elements of 40x8 and 60x10 with a 10-pixel border give 80x38.
        /// </summary>
        public Vector2Int GetSize()
        {
            int maxX = 0;
            int maxY = 0;
            foreach(UIElement uie in Items)
            {
                maxX = Math.Max(maxX, uie.Size.X);
                maxY += uie.Size.Y;
            }

            return new Vector2Int(maxX + Border.X * 2, maxY + Border.Y * 2);
        }

        public void Update(GameTime gameTime, Growalone growalone)
        {
            Vector2Int size = GetSize();
            // Top-left corner that centres the block; on an 800-wide viewport, an 80-wide block
            // starts at x 360.
            Vector2Int cen = new Vector2Int((growalone.GraphicsDevice.Viewport.Width - size.X) / 2, (growalone.GraphicsDevice.Viewport.Height - size.Y) / 2);
            int borderx = Border.X;
            int bordery = Border.Y;
            foreach(UIElement uie in Items)
            {
                // Each element is tested at the same position Draw gives it, so hit areas match
                // what is drawn; the two loops must advance identically.
                if(uie.Update(gameTime, growalone, new Vector2(borderx + cen.X, bordery + cen.Y)) != "")
                {
                    if(uie is Button)
                    {
                        // A TextBox click still fires its handler but leaves the collection
                        // active.
                        IsInactive = true;
                    }
                }
                // Moving down by the element's height puts the next element directly below it with
                // no gap.
                bordery += uie.Size.Y;
            }
        }

        public void Draw(GameTime gameTime, Growalone growalone)
        {
            Vector2Int size = GetSize();
            Vector2Int cen = new Vector2Int((growalone.GraphicsDevice.Viewport.Width - size.X) / 2, (growalone.GraphicsDevice.Viewport.Height - size.Y) / 2);
            int borderx = Border.X;
            int bordery = Border.Y;
            foreach (UIElement uie in Items)
            {
                // Only the elements are drawn; the collection adds no background of its own.
                uie.Draw(gameTime, growalone, new Vector2(borderx + cen.X, bordery + cen.Y));
                bordery += uie.Size.Y;
            }
        }
    }
}
