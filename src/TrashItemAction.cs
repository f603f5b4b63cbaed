/*
 * Empties one inventory slot when executed, carrying the slot index as the single argument stored
 * by the base class.
 */
namespace GrowaloneXNAEdition
{
    public class TrashItemAction : MessageBoxAction
    {
        public Growalone g;

        public TrashItemAction(Growalone growalone, int ItemIndex) : base(new MessageActionArgument[] { })
        {
            args = new MessageActionArgument[1] {
                new MessageActionArgument(ItemIndex)
            };

            g = growalone;
        }

        public override void Execute()
        {
            // Reads the amount before the next line replaces the slot with an empty item.
            g.playerData.statistics.HowManyItemsTrashed += g.Inventory[args[0].IntParam].Amount;
            g.Inventory[args[0].IntParam] = new Item(0, 0);
        }
    }
}
