/*
 * Holds item stacks and the static item catalogue parsed from Content/itemdata.txt.
 * ItemData.Initialize must run before any lookup, since every lookup reads the shared dictionary s
 * keyed by item ID. The property lookups catch the error for an unknown ID and return a fixed
 * fallback, while the name and description lookups let it throw. GetSolidity turns an item's
 * property list into a collision code by first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrowaloneXNAEdition
{
    [Serializable]
    public class Item
    {
        public int ID;
        public int Amount;
        public string Unit = "kg";
        public Item()
        {
            ID = 0;
            Amount = 0;
        }
        public Item(int id, int amount)
        {
            this.ID = id;
            this.Amount = amount;
        }
    }
    /// <summary>
    /// One catalogue entry; properties and texture names come from comma-separated strings, so a
    /// properties line of Seed,Block gives two entries.
    /// </summary>
    public struct AnItemData
    {
        public List<string> properties;
        public string description;
        public string name;
        public string[] texturenames;
        public AnItemData(string propertiesSplitByComma, string desc, string itemName, string tn)
        {
            properties = propertiesSplitByComma.Split(',').ToList<string>();
            description = desc;
            name = itemName;
            // Either branch yields at least one texture name, since an empty list becomes a single
            // empty name.
            if (tn.Length == 0)
            {
                texturenames = new string[] { "" };
            }
            else
            {
                texturenames = tn.Split(',');
            }
        }
    }
    public class ItemData
    {
        public static Dictionary<int, AnItemData> s = new Dictionary<int, AnItemData>();
        public static void Initialize()
        {
            string text = System.IO.File.ReadAllText("Content/itemdata.txt");
            // Entries are separated by a line of seven dashes between CRLF breaks; a file with
            // LF-only endings stays one entry.
            string[] entries = text.Split(new string[] { "\r\n-------\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string en in entries)
            {
                // An entry with a non-numeric ID or fewer than four lines throws inside and is
                // skipped silently.
                try
                {
                    // Lines are ID, name, escaped description, comma-separated properties, then
                    // optional texture names. Blank lines are dropped, so an empty line inside an
                    // entry shifts the later fields up.
                    string[] entry = en.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    // Regex.Unescape turns escapes such as \n in the description into real
                    // characters; a repeated ID overwrites the earlier entry.
                    if (entry.Length>4) s[Int32.Parse(entry[0])] = new AnItemData(entry[3], System.Text.RegularExpressions.Regex.Unescape(entry[2]), entry[1], entry[4]);
                    else s[Int32.Parse(entry[0])] = new AnItemData(entry[3], System.Text.RegularExpressions.Regex.Unescape(entry[2]), entry[1], "");
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Returns the largest ID, counting int.MaxValue as 0 and never going below 0; e.g. keys 3,
        /// 12, 7 give 12, and an empty catalogue gives 0.
        /// </summary>
        public static int GetLastItem()
        {
            int a = 0;
            foreach (KeyValuePair<int, AnItemData> kvp in s)
            {
                a = Math.Max(a, kvp.Key == int.MaxValue ? 0 : kvp.Key);
            }
            return a;
        }
        public static bool GetProperty(int i, string property)
        {
            // An unknown ID makes the dictionary throw, which is caught and reported as false;
            // property matching is exact and case-sensitive.
            try
            {
                return s[i].properties.Contains(property);
            }
            catch
            {
                return false;
            }
        }
        public static string[] GetProperties(int i)
        {
            try
            {
                return s[i].properties.ToArray();
            }
            catch
            {
                // An unknown ID gives a one-element array holding the text null, not an empty
                // array.
                return new string[] { "null" };
            }
        }
        public static int GetTier(int itemID)
        {
            return 0;
        }
        public static bool IsPlantable(int itemID)
        {
            try
            {
                return s[itemID].properties.Contains("Seed");
            }
            catch
            {
                return false;
            }
        }
        public static bool IsRemovable(int itemID)
        {
            try
            {
                return !(s[itemID].properties.Contains("Infinite"));
            }
            catch
            {
                // An unknown ID counts as not removable, whereas GetBreakableness treats it as
                // breakable.
                return false;
            }
        }
        public static int GetMaxTreeFruitDrop(int itemID)
        {
            return 13;
        }
        public static bool GetBreakableness(int itemID)
        {
            try
            {
                return !(s[itemID].properties.Contains("Unbreakable"));
            }
            catch
            {
                return true;
            }
        }
        public static string ReturnItemInfo(int i)
        {
            if (i == 20)
            {
                // Hours 8 through 18 inclusive swap night for morning in item 20's description;
                // every other case returns the stored text, and unknown IDs throw.
                if (DateTime.Now.Hour < 19 && DateTime.Now.Hour > 7)
                {
                    return s[i].description.Replace("night", "morning");
                }
                else
                {
                    return s[i].description;
                }
            }
            else
            {
                return s[i].description;
            }
        }
        /// <summary>
        /// Each of the three name lookups returns the same stored name and throws for an unknown
        /// ID.
        /// </summary>
        public static string ReturnItemName(int i)
        {
            return s[i].name;
        }
        public static string ReturnItemName2(int i)
        {
            return s[i].name;
        }
        public static string ReturnItemNamePlural(int i)
        {
            return s[i].name;
        }
        /// <summary>
        /// The first matching property wins in the order below, so an item with both Water and
        /// Block gives 4, not 1. Exact matching keeps SwitcherinoBlock from also catching
        /// SwitcherinoBlockTF. Block is tested after every special kind; Prop, no match and an
        /// unknown ID give 0.
        /// </summary>
        public static int GetSolidity(int i)
        {
            if (GetProperty(i, "Water")) return 4;
            else if (GetProperty(i, "Platform")) return 2;
            else if (GetProperty(i, "DeathBlock")) return 3;
            else if (GetProperty(i, "Spring")) return 5;
            else if (GetProperty(i, "Slippery")) return 6;
            else if (GetProperty(i, "HalfSlab")) return 7;
            else if (GetProperty(i, "Cannon")) return 8;
            else if (GetProperty(i, "PainBlock")) return 9;
            else if (GetProperty(i, "SemiSolid")) return 10;
            else if (GetProperty(i, "RaceStart")) return 11;
            else if (GetProperty(i, "RaceEnd")) return 12;
            else if (GetProperty(i, "Pole")) return 13;
            else if (GetProperty(i, "SwitcherinoBlock")) return 14;
            else if (GetProperty(i, "SwitchedBlockOn")) return 15;
            else if (GetProperty(i, "SwitchedBlockOff")) return 16;
            else if (GetProperty(i, "LevelEnd")) return 17;
            else if (GetProperty(i, "Coin")) return 18;
            else if (GetProperty(i, "Piston")) return 19;
            else if (GetProperty(i, "SwitcherinoBlockTF")) return 20;
            else if (GetProperty(i, "SwitchedBlockTrue")) return 21;
            else if (GetProperty(i, "SwitchedBlockFalse")) return 22;
            else if (GetProperty(i, "SwitcherinoBlockNJ")) return 23;
            else if (GetProperty(i, "SwitchedBlockI")) return 24;
            else if (GetProperty(i, "SwitchedBlockO")) return 25;
            else if (GetProperty(i, "OneWayPlatform")) return 26;
            else if (GetProperty(i, "Block")) return 1;
            else if (GetProperty(i, "Prop")) return 0;
            else return 0;
        }
    }
}
