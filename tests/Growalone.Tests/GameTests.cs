/*
 * Checks the message box and the inventory helpers on the one game instance that the whole test
 * collection shares. Inventory state carries over from earlier tests, so amounts are measured
 * against values read just before each change instead of fixed counts.
 */
using GrowaloneXNAEdition;
using Xunit;

namespace Growalone.Tests
{
    [Collection("game")]
    public class GameTests
    {
        readonly GameFixture fixture;
        readonly GrowaloneXNAEdition.Growalone game;

        public GameTests(GameFixture fixture)
        {
            this.fixture = fixture;
            game = fixture.Game;
        }

        [Fact]
        public void MessageBoxOkRunsItsActionAndCancelDoesNot()
        {
            int runs = 0;
            // The action runs only on an OK answer. A cancel closes the box and leaves the counter
            // at zero, and the second box shows that the same kind of action does run once on
            // true.
            game.ShowMsgBox(new ExecuteLambdaAction(() => runs++), "Run it?", "Test", BlockIDs.DIRT);
            Assert.True(game.msgBoxShown);
            game.AnswerMsgBox(false);
            Assert.False(game.msgBoxShown);
            Assert.Equal(0, runs);
            game.ShowMsgBox(new ExecuteLambdaAction(() => runs++), "Run it?", "Test", BlockIDs.DIRT);
            game.AnswerMsgBox(true);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void AddItemStacksOrFillsTheFirstEmptySlotAndDrainItemEmptiesAtZero()
        {
            // The test needs the loaded player to hold dirt, because the index found here is used
            // without checking for -1.
            game.LoadPlayer();
            int dirt = game.FindItemIndex(BlockIDs.DIRT);
            int before = game.Inventory[dirt].Amount;
            game.AddItem(BlockIDs.DIRT, 3);
            Assert.Equal(before + 3, game.Inventory[dirt].Amount);

            Assert.Equal(-1, game.FindItemIndex(BlockIDs.GOLDEN_BLOCK));
            // The search starts at index 1, so slot 0 is never the empty slot counted here. The
            // new golden blocks are expected in the first empty slot at or after 1.
            int empty = System.Array.FindIndex(game.Inventory, 1, item => item.Amount == 0);
            game.AddItem(BlockIDs.GOLDEN_BLOCK, 2);
            Assert.Equal(empty, game.FindItemIndex(BlockIDs.GOLDEN_BLOCK));

            // Two golden blocks, drained one at a time: the amount first drops to 1. At zero the
            // slot's ID resets to 0, so FindItemIndex returns -1 again.
            game.DrainItem(empty, 1);
            Assert.Equal(1, game.Inventory[empty].Amount);
            game.DrainItem(empty, 1);
            Assert.Equal(0, game.Inventory[empty].ID);
            Assert.Equal(-1, game.FindItemIndex(BlockIDs.GOLDEN_BLOCK));
        }
    }
}
