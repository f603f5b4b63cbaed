/*
 * Picks a display colour for an item from its catalogue properties.
 */
using Microsoft.Xna.Framework;

namespace GrowaloneXNAEdition
{
    public class ItemType
    {
        /// <summary>
        /// The first matching property wins, so an item with both Consumable and Seed is purple;
        /// OldCloth, Wing, Mask and Pet give white, the lock kinds orange, Background RGB
        /// 210,199,123, and anything else, including an unknown ID, blue.
        /// </summary>
        public static Color ItemTypeToColor(int ItemID)
        {
            if (ItemData.GetProperty(ItemID, "OldCloth")) return Color.White;
            if (ItemData.GetProperty(ItemID, "Wing")) return Color.White;
            if (ItemData.GetProperty(ItemID, "Mask")) return Color.White;
            if (ItemData.GetProperty(ItemID, "Pet")) return Color.White;
            if (ItemData.GetProperty(ItemID, "Component")) return Color.Gray;
            if (ItemData.GetProperty(ItemID, "Consumable")) return Color.Purple;
            if (ItemData.GetProperty(ItemID, "SmallLock")) return Color.Orange;
            if (ItemData.GetProperty(ItemID, "MediumLock")) return Color.Orange;
            if (ItemData.GetProperty(ItemID, "LargeLock")) return Color.Orange;
            if (ItemData.GetProperty(ItemID, "WorldLock")) return Color.Orange;
            if (ItemData.GetProperty(ItemID, "Seed")) return Color.Green;
            if (ItemData.GetProperty(ItemID, "Background")) return new Color(210, 199, 123);
            return Color.Blue;
        }
    }
}
