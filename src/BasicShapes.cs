using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GrowaloneXNAEdition
{
    /// <summary>
    /// Draws primitives by stretching one shared white pixel through the given SpriteBatch, so
    /// calls must fall between that batch's Begin and End.
    /// </summary>
    public class BasicShapes
    {
        public Texture2D t;
        public SpriteBatch sb;

        public BasicShapes(GraphicsDevice device, SpriteBatch spr)
        {
            // A 1x1 white texel lets the tint colour alone decide the drawn colour.
            t = new Texture2D(device, 1, 1);
            Color[] data = new Color[] {
 Color.FromNonPremultiplied(255, 255, 255, 255)
};
            t.SetData(data);
            sb = spr;
        }

        public void FillRectangle(Rectangle rect, Color color)
        {
            sb.Draw(t, rect, color);
        }

        public void DrawRectangle(Rectangle rect, Color color)
        {
            DrawLine(new Vector2(rect.X, rect.Y), new Vector2(rect.X + rect.Width, rect.Y), color);
            DrawLine(new Vector2(rect.X, rect.Y), new Vector2(rect.X, rect.Y + rect.Height), color);
            // The right and bottom edges start from the far corner (X+Width, Y+Height) and run
            // back toward the top-right and bottom-left corners.
            DrawLine(new Vector2(rect.X + rect.Width, rect.Y + rect.Height), new Vector2(rect.X + rect.Width, rect.Y), color);
            DrawLine(new Vector2(rect.X + rect.Width, rect.Y + rect.Height), new Vector2(rect.X, rect.Y + rect.Height), color);
        }

        public void DrawLine(Vector2 start, Vector2 end, Color color)
        {
            var edge = end - start;
            float angle =
                (float)System.Math.Atan2(edge.Y, edge.X);

            sb.Draw(t,
                new Rectangle(// rectangle defines shape of line and position of start of line
                    (int)start.X,
                    (int)start.Y,
                    (int)edge.Length(), //sb will strech the texture to fill this rectangle
                    1), //width of line, change this to make thicker line
                null,
                color, //colour of line
                angle,     //angle of line (calulated above)
                new Vector2(0, 0), // point in line about which to rotate
                SpriteEffects.None,
                0);
        }

        public void DrawLinedTexture(Vector2 start, Vector2 end, Texture2D texture, int thickness)
        {
            var edge = end - start;
            float angle =
                (float)System.Math.Atan2(edge.Y, edge.X);

            sb.Draw(texture,
                new Rectangle(// rectangle defines shape of line and position of start of line
                    (int)start.X,
                    (int)start.Y,
                    (int)edge.Length(), //sb will strech the texture to fill this rectangle
                    thickness), //width of line, change this to make thicker line
                null,
                Color.White, //colour of line
                angle,     //angle of line (calulated above)
                new Vector2(-2, thickness / 2), // point in line about which to rotate
                SpriteEffects.None,
                0);
        }
    }
}
