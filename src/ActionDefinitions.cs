/*
 * Concrete MessageBoxAction and InputBoxAction subclasses, each of whose Execute does one deferred
 * job: moving a tile's stored items into the player's inventory, deleting a saved world file, or
 * running a supplied delegate. Each class captures what it needs in its constructor and does
 * nothing until Execute is called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using LitJson;

namespace GrowaloneXNAEdition
{
    public class ItemSuckerAction : MessageBoxAction
    {
        private int tileX, tileY;
        Growalone growalone;
        public override void Execute()
        {
            // Layer 0 of the tile holds the stored item ID in IntData[0] and the stored count in
            // IntData[1].
            int itemID = growalone.world.Map[tileX, tileY, 0].IntData[0];
            int amountInside = growalone.world.Map[tileX, tileY, 0].IntData[1];
            // The count is cleared before the items are granted, so the tile always ends empty; a
            // zero or negative count is cleared without adding anything.
            growalone.world.Map[tileX, tileY, 0].IntData[1] = 0;
            if (amountInside > 0)
            {
                growalone.AddItem(itemID, amountInside);
            }
        }
        public ItemSuckerAction(Growalone growalone, int tileX, int tileY)
            : base()
        {
            this.growalone = growalone;
            this.tileX = tileX;
            this.tileY = tileY;
        }
    }

    public class DeleteWorldAction : MessageBoxAction
    {
        public string WorldToDelete;
        public Action<MessageBoxAction, string, string, int> func;
        public override void Execute()
        {
            // The path is the world name plus the .gaw extension in a fixed worlds folder;
            // File.Delete does not throw when the file is absent.
            System.IO.File.Delete("C:/growalone_maps/worlds/" + WorldToDelete + ".gaw");
        }
        public DeleteWorldAction(Action<MessageBoxAction, string, string, int> function, string worldToDelete)
            : base()
        {
            func = function;
            WorldToDelete = worldToDelete;
        }
    }

    public class ExecuteLambdaAction : MessageBoxAction
    {
        public Action event_;
        public override void Execute()
        {
            if (event_ != null)
                event_();
        }
        public ExecuteLambdaAction(Action act)
            : base()
        {
            event_ = act;
        }
    }

    public class ExecuteLambdaAction_IB : InputBoxAction
    {
        public Action<string> event_;
        public override void Execute()
        {
            if (event_ != null)
                event_(args[0].StringParam);
        }
        public ExecuteLambdaAction_IB(Action<string> act)
            : base()
        {
            event_ = act;
            // The single slot starts null, so args[0] must hold a string argument before Execute
            // runs, or reading StringParam throws.
            args = new MessageActionArgument[1];
        }
    }
}
