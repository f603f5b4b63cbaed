/*
 * Holds the player's persistent state as one serializable object; a new instance starts with the
 * OS user name, today's date as a culture-formatted short string, level 1, two upgraded backpack
 * slots and a null Inventory.
 */
using System;

namespace GrowaloneXNAEdition
{
    /// <summary>
    /// Everything saved about the player, the inventory included.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public string PlayerName = Environment.UserName;
        public string JoinDate = DateTime.Now.ToShortDateString();
        public int Gems;
        public int Level = 1;
        public int EnemyPoints;
        public int BackPackSlotsUpgraded = 2;
        public int Stars;
        public Statistics statistics = new Statistics();
        public Achievements achievements = new Achievements();
        public int MaskCloth;
        public int WingCloth;
        public int PetsCloth;
        public int Set_ID;
        public bool DoesShowFancyGraphics = true;
        public bool Experimental3D;
        public Item[] Inventory;
    }
}
