/*
 * Places a layer-0 block at a position and id fixed at construction, taking its last string from
 * the single argument slot.
 */
using System.Windows.Forms;

namespace GrowaloneXNAEdition
{
    public class PlaceLevelStarterAction : InputBoxAction
    {
        public World world;
        private int x;
        private int y;
        private int id;

        public PlaceLevelStarterAction(World world, int x, int y, int id) : base(new MessageActionArgument[1])
        {
            this.x = x;
            this.y = y;
            this.id = id;
            this.world = world;
        }

        public override void Execute()
        {
            try
            {
                // Any failure, such as an unfilled slot or coordinates off the map, is swallowed
                // and the map is left unchanged.
                world.Map[x, y, 0] = new Block(id, "", "", args[0].StringParam);
            }
            catch
            {
            }

        }
    }
}
