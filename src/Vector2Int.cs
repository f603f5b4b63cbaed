/*
 * A mutable integer pair for pixel sizes and positions. FromVec2 truncates toward zero, so (3.9,
 * -1.7) becomes (3, -1), and Zero builds a new instance on each access.
 */
using Microsoft.Xna.Framework;

namespace GrowaloneXNAEdition
{
    public class Vector2Int
    {
        public int X = 0;
        public int Y = 0;
        public Vector2Int(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

        public static Vector2Int Zero => new Vector2Int(0, 0);

        public static Vector2Int FromVec2(Vector2 vec)
        {
            return new Vector2Int((int)vec.X, (int)vec.Y);
        }
    }
}
