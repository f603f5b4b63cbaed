/*
 * The base Execute shows an "Invalid action" error box, and subclasses override it with their own
 * effect on the game.
 */
using System;

namespace GrowaloneXNAEdition
{
    public class SmashIronFistAction : MessageBoxAction
    {
        public Growalone growalone;

        public SmashIronFistAction(Growalone growalone) : base()
        {
            this.growalone = growalone;
        }

        /// <summary>
        /// Order matters: item 248 is looked up after slot 0 is replaced and item 246 is added, and
        /// its slot is emptied once draining leaves zero.
        /// </summary>
        public override void Execute()
        {
            growalone.Inventory[0] = new Item(0, 255);
            growalone.AddItem(246, 25);

            int ironIndex = growalone.FindItemIndex(248);

            growalone.DrainItem(ironIndex, 1);

            if (growalone.Inventory[ironIndex].Amount == 0)
                growalone.Inventory[ironIndex] = new Item();
        }
    }

    public class MessageBoxAction
    {
        public static string sdasasdadsasdadsadsadsa = "If you see this then congratulations!";

        public MessageActionArgument[] args;

        public virtual void Execute()
        {
            MessageBoxGrowalone.Show("Invalid action", "Error!", new Action(() =>
            {

            }));
        }

        public MessageBoxAction(params MessageActionArgument[] args)
        {
            this.args = args;
        }
    }
}
