/*
 * Places a door block from five arguments: map x, y and layer, a block id, and a colon-separated
 * key string.
 */
using System;

namespace GrowaloneXNAEdition
{
    public class PlaceDoorAction : InputBoxAction
    {
        public World world;

        public PlaceDoorAction(World world, params MessageActionArgument[] args) : base()
        {
            this.args = args;
            this.world = world;
        }

        public override void Execute()
        {
            try
            {
                // The parts are reordered, so "A:B:C" becomes DoorData("B", "A", "C"). Fewer than
                // three parts or bad coordinates throw, the catch swallows it, and the map is left
                // unchanged.
                string[] splitStr = args[4].StringParam.Split(':');

                string keyToUse = splitStr[0];
                string keyToCheck = splitStr[1];
                string keyWhenFound = splitStr[2];

                DoorData doorData = new DoorData(keyToCheck, keyToUse, keyWhenFound);

                world.Map[args[0].IntParam, args[1].IntParam, args[2].IntParam] = new Block(args[3].IntParam, doorData);
            }
            catch
            {
            }
        }
    }
}
