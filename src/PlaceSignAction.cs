/*
 * Places a sign block using the same five-argument layout as PlaceDoorAction, with args[4] as the
 * text; unlike the door action, nothing here catches bad indices or short args.
 */
namespace GrowaloneXNAEdition
{
    public class PlaceSignAction : InputBoxAction
    {
        public World world;

        public PlaceSignAction(World world, params MessageActionArgument[] args) : base()
        {
            this.args = args;
            this.world = world;
        }

        public override void Execute()
        {
            world.Map[args[0].IntParam, args[1].IntParam, args[2].IntParam] = new Block(args[3].IntParam, args[4].StringParam);
        }
    }
}
