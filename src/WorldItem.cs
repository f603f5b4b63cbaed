/*
 * Handles an item stack dropped in the world. Draw shows it at half size, offset by the camera.
 * Update adds it to the player's inventory on contact and resets it to the empty marker. The
 * equality operators let a slot be compared against that marker by value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GrowaloneXNAEdition
{
    /// <summary>
    /// A stack of items lying in the world at a pixel position; (0, 0, -100, -100) marks an empty
    /// slot, so items compare by value.
    /// </summary>
    [Serializable]
    public class WorldItem
    {
        public int ID;
        public int Amount;
        public int X;
        public int Y;

        public WorldItem(int id, int amount, int x, int y)
        {
            ID = id;
            Amount = amount;
            X = x;
            Y = y;
        }

        public void Draw(SpriteBatch spriteBatch, Growalone growalone, Vector2 cameraPixels, int actualCameraX)
        {
            // Uses layer 0 of the tile texture table; an ID with no texture there is not drawn,
            // and the 32x32 source is scaled into a 16x16 box.
            Texture2D texture = growalone.tileTextures[ID, 0];
            if (texture != null)
                spriteBatch.Draw(texture, new Rectangle((int)(X - cameraPixels.X), (int)(Y - cameraPixels.Y), 16, 16), new Rectangle(0, 0, 32, 32), Color.White);
        }

        /// <summary>
        /// Picked up when the player's 32x32 box overlaps the item's 16x16 box.
        /// </summary>
        public void Update(int playerX, int playerY, Growalone growalone, GameTime gameTime)
        {
            // With the player at (0, 0), the box covers x 0 to 31; an item at X = 31 is picked up,
            // but one at X = 32 is not, because Intersects needs a strict overlap.
            if (new Rectangle(playerX, playerY, 32, 32).Intersects(new Rectangle(X, Y, 16, 16)))
            {
                growalone.AddItem(ID, Amount);
                ID = 0;
                Amount = 0;
                X = -100;
                Y = -100;
            }
        }

        public static bool operator ==(WorldItem a, WorldItem b)
        {
            // Two nulls are equal, and null against an item is unequal, so the field comparison
            // never sees null.
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.ID == b.ID && a.Amount == b.Amount && a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(WorldItem a, WorldItem b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // Any obj that is not a WorldItem becomes null, which makes Equals return false
            // because this is never null.
            return this == obj as WorldItem;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(ID, Amount, X, Y);
        }
    }
}
