/*
 * Represents one serializable map cell: an ID plus general-purpose slots (five strings, five ints,
 * a float and a facing flag) whose meaning depends on which constructor built it, such as sign
 * text, door data, growth counters or packed chest items. Chest entries and growth values share
 * the same IntData slots.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization.Formatters.Binary;

namespace GrowaloneXNAEdition
{
    [Serializable]
    public class Block
    {
        /// <summary>
        /// Marked NonSerialized, so BinaryFormatter leaves these two scratch fields out and they
        /// come back as false and 0 after loading.
        /// </summary>
        [NonSerialized]
        public bool tempBoolFlag;
        [NonSerialized]
        public int tempIntValue;

        public int ID;
        /// <summary>
        /// The constructors set at most slots 0-2; slots 3 and 4 stay null, which ToString prints
        /// as empty text.
        /// </summary>
        public string[] StringData = new string[5];
        /// <summary>
        /// Index 0: GrownItemID, Index 1: GrowTimeInTicks, Index 2: growValue, Index 3: growing (1=true, 0=false)
        /// </summary>
        public int[] IntData = new int[5];
        public float FloatData;
        public bool facingLeft;

        public Block(int ID)
        {
            this.ID = ID;
            StringData[1] = "";
            StringData[0] = "";
            StringData[2] = "";
        }
        /// <summary>
        /// Leaves every StringData entry null, as the growth constructor also does, while the other
        /// constructors fill slots 0-2 with text.
        /// </summary>
        public Block(int ID, bool facesLeft)
        {
            this.ID = ID;
            this.facingLeft = facesLeft;
        }
        public Block(int ID, string signMessage)
        {
            this.ID = ID;
            StringData[0] = signMessage;
            StringData[1] = "";
            StringData[2] = "";
        }
        public Block(int ID, string sdata0, string sdata1, string sdata2)
        {
            this.ID = ID;
            StringData[0] = sdata0;
            StringData[1] = sdata1;
            StringData[2] = sdata2;
        }
        /// <summary>
        /// Stores the grown item in slot 0 and the duration in slot 1, and resets slot 2
        /// (growValue) and slot 3 (growing flag) to 0, so growth starts stopped.
        /// </summary>
        public Block(int ID, int growTimeInTicks, int GrownItemID)
        {
            this.ID = ID;
            IntData[0] = GrownItemID;
            IntData[1] = growTimeInTicks;
            IntData[2] = 0;
            IntData[3] = 0;
        }

        /// <summary>
        /// Copies the door label, destination and ID into StringData slots 0, 1 and 2, in that
        /// order.
        /// </summary>
        public Block(int ID, DoorData doorData)
        {
            this.ID = ID;
            StringData[0] = doorData.displayLabel;
            StringData[1] = doorData.destination;
            StringData[2] = doorData.ID;
        }

        public Block()
        {
            StringData[1] = "";
            StringData[0] = "";
            StringData[2] = "";
        }

        public Item GetItemFromChest3(int fromItems)
        {
            return new Item(fromItems * 2, fromItems);
        }

        /// <summary>
        /// Reverses SetItemInChest: shifting right by 16 yields the ID and % 65536 yields the
        /// amount; for example, ID 18 with 5 items is stored as 18 * 65536 + 5 = 1179653, which
        /// decodes back to 18 and 5.
        /// </summary>
        public Item GetItemFromChest(int fromItems)
        {
            return new Item(IntData[fromItems] >> 16, IntData[fromItems] % 65536);
        }

        /// <summary>
        /// The index must be 0-4 because IntData has five slots; an Amount of 65536 or more spills
        /// into the ID bits and decodes as a different item.
        /// </summary>
        public void SetItemInChest(int index, Item item)
        {
            //stores item data as Int32, first sixteen bits (leftmost bits) represent ItemID for that item, last sixteen bits represent item.Amount value
            IntData[index] = (item.ID << 16) + item.Amount;
        }

        public override string ToString()
        {
            string str = "";
            str += "IntData[0] = " + IntData[0].ToString() + "\n";
            str += "IntData[1] = " + IntData[1].ToString() + "\n";
            str += "IntData[2] = " + IntData[2].ToString() + "\n";
            str += "IntData[3] = " + IntData[3].ToString() + "\n";
            str += "IntData[4] = " + IntData[4].ToString() + "\n\n";
            str += "StringData[0] = \"" + StringData[0] + "\"\n";
            str += "StringData[1] = \"" + StringData[1] + "\"\n";
            str += "StringData[2] = \"" + StringData[2] + "\"\n";
            str += "StringData[3] = \"" + StringData[3] + "\"\n";
            str += "StringData[4] = \"" + StringData[4] + "\"\n\n";
            str += "FloatData = " + FloatData.ToString() + "\n";
            str += "ID = " + ID.ToString() + "\n";
            str += "facingLeft = " + facingLeft.ToString();
            return str;
        }

    }
}
