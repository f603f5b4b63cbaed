/*
 * Each test drives the one game instance shared by the "game" collection, so it first sets the
 * screen or enters a world under its own name. The game is stepped frame by frame through the
 * fixture, or its methods are called directly. Saved worlds and the player file are checked both
 * on disk and after reloading, covering typed world names, saving on leave, respawning at the
 * door, confirmed deletion, the recipes world and the player file.
 */
using System.IO;
using System.Linq;
using GrowaloneXNAEdition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Growalone.Tests
{
    [Collection("game")]
    public class WorldSelectTests
    {
        readonly GameFixture fixture;
        readonly GrowaloneXNAEdition.Growalone game;

        public WorldSelectTests(GameFixture fixture)
        {
            this.fixture = fixture;
            game = fixture.Game;
        }

        [Fact]
        public void TypedKeysMakeTheNameAndEnterGoesThere()
        {
            // The shared game may come from another test, so the screen and the typed name are
            // reset first.
            game.screen = ScreenType.WorldSelect;
            game.typedWorldName = "";
            fixture.Step(Keys.T);
            // With LeftShift held the Q comes out upper case, and D7 gives the digit, so the name
            // becomes "tQ7".
            fixture.Step(Keys.LeftShift, Keys.Q);
            fixture.Step(Keys.D7);
            Assert.Equal("tQ7", game.typedWorldName);
            fixture.Step(Keys.Enter);
            Assert.Equal(ScreenType.Playground, game.screen);
            Assert.Equal("tQ7", game.worldName);
        }

        [Fact]
        public void ANewWorldIsKeptWhenLeftAndLoadedAgain()
        {
            game.EnterWorld("keepme");
            Assert.Equal(2, game.world.enemies_.Count);
            game.world.Map[10, 10, 0] = new Block(BlockIDs.GOLDEN_BLOCK);
            // Clearing one block and checking its neighbour after reload shows the edit was saved
            // and untouched dirt was kept.
            game.world.Map[11, 31, 0] = new Block(0);
            game.LeaveWorld();
            Assert.Equal(ScreenType.WorldSelect, game.screen);
            Assert.Contains("keepme", game.savedWorlds);

            game.EnterWorld("keepme");
            Assert.Equal(BlockIDs.GOLDEN_BLOCK, game.world.Map[10, 10, 0].ID);
            Assert.Equal(0, game.world.Map[11, 31, 0].ID);
            Assert.Equal(BlockIDs.DIRT, game.world.Map[12, 31, 0].ID);
            Assert.Same(game.world, game.platformer.world);
        }

        [Fact]
        public void ARespawnOnTheMainDoorStaysInTheWorldAndExitWorldSavesIt()
        {
            game.EnterWorld("doorworld");
            int doorX = game.SpawnPointX;
            // Moving one unit off the door lets the assert after the respawn show that the player
            // was put back at doorX.
            game.platformer.fPlayerPosX = doorX + 1;
            fixture.Step();
            // With the enemies cleared, nothing can kill the player again while it respawns.
            game.world.enemies_.Clear();
            game.platformer.bDead = true;
            // The loop stops as soon as bDead clears, giving the respawn up to 200 frames.
            for (int i = 0; i < 200 && game.platformer.bDead; i++)
                fixture.Step();
            Assert.False(game.platformer.bDead);
            Assert.Equal(doorX, game.platformer.fPlayerPosX, 1);
            Assert.Equal(ScreenType.Playground, game.screen);
            // The respawn alone writes no world file; only leaving through the pause dialog saves
            // it.
            Assert.False(File.Exists(GrowaloneXNAEdition.Growalone.WorldsFolder + "doorworld.gaw"));

            // One step with Paused set lets the game update before the "Exit world" button is
            // pressed.
            game.platformer.Paused = true;
            fixture.Step();
            HudTests.Press(game.pauseDialog, "Exit world");
            Assert.Equal(ScreenType.WorldSelect, game.screen);
            Assert.True(File.Exists(GrowaloneXNAEdition.Growalone.WorldsFolder + "doorworld.gaw"));
        }

        [Fact]
        public void RightClickAsksToDeleteAndOnlyOkDeletes()
        {
            game.EnterWorld("deleteme");
            game.LeaveWorld();
            int index = System.Array.IndexOf(game.savedWorlds, "deleteme");
            Point row = game.WorldListRect(index).Center;

            // Passing true as the last argument opens a confirmation box instead of deleting at
            // once, so the first answer of false must leave the world listed.
            game.UpdateWorldSelect(new Keys[0], row, new TouchCollection(), true);
            Assert.True(game.msgBoxShown);
            game.AnswerMsgBox(false);
            Assert.Contains("deleteme", game.savedWorlds);

            game.UpdateWorldSelect(new Keys[0], row, new TouchCollection(), true);
            game.AnswerMsgBox(true);
            Assert.DoesNotContain("deleteme", game.savedWorlds);
            Assert.False(File.Exists(GrowaloneXNAEdition.Growalone.WorldsFolder + "deleteme.gaw"));
        }

        [Fact]
        public void RecipesWorldHasOneGrownTreePerRecipe()
        {
            // Deleting any saved copy makes the world build fresh rather than load.
            File.Delete(GrowaloneXNAEdition.Growalone.WorldsFolder + "RECIPES.gaw");
            game.EnterWorld("RECIPES");
            // The sorted tree results are compared with the sorted recipe results, so each recipe
            // needs exactly one tree, duplicates included.
            var results = game.world.Map.Cast<Block>().Where(b => b != null && b.ID == BlockIDs.TREE).Select(b => b.IntData[0]).OrderBy(i => i);
            Assert.Equal(Splicing.spliceData.Values.Select(v => v.result).OrderBy(i => i), results);
            Assert.True(game.WorldLocked);
        }

        [Fact]
        public void ThePlayerFileKeepsGemsInventoryAndStatistics()
        {
            game.LoadPlayer();
            game.playerData.Gems = 77;
            game.playerData.statistics.BlocksPlaced = 12;
            game.AddItem(BlockIDs.ICE, 9);
            game.SavePlayer();
            // Clearing both fields makes the checks below depend only on what LoadPlayer reads
            // back.
            game.playerData = null;
            game.Inventory = null;

            game.LoadPlayer();
            Assert.Equal(77, game.playerData.Gems);
            Assert.Equal(12, game.playerData.statistics.BlocksPlaced);
            Assert.Equal(9, game.Inventory[game.FindItemIndex(BlockIDs.ICE)].Amount);
            Assert.Equal(new Item(0, 255).Amount, game.Inventory[0].Amount);
        }
    }
}
