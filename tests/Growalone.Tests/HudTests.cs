/*
 * Drives the HUD actions of the shared game by calling its methods and its update pass directly:
 * trashing, using, dropping and reading items, chat, the pause dialog and plugins. Before every
 * test the constructor reloads the player, enters the world "hud" and clears the static script
 * queue, so no command queued by an earlier test runs during these. Confirmations are answered
 * through AnswerMsgBox. Dialog buttons are pressed by invoking their private click handler through
 * reflection. The TestsPlugin class at the end lets the plugin test load this test assembly as a
 * plugin.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GrowaloneXNAEdition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Growalone.Tests
{
    [Collection("game")]
    public class HudTests
    {
        readonly GameFixture fixture;
        readonly GrowaloneXNAEdition.Growalone game;

        public HudTests(GameFixture fixture)
        {
            this.fixture = fixture;
            game = fixture.Game;
            game.LoadPlayer();
            game.EnterWorld("hud");
            GrowaloneXNAEdition.Growalone.scriptProcessor.commandQueue.Clear();
        }

        [Fact]
        public void TrashEmptiesTheSlotAndCountsTheItemsButNotForInfiniteOnes()
        {
            // Select adds 4 granite and returns the slot. The amount is read back because granite
            // left by earlier tests in the shared inventory may already be in that slot.
            int slot = fixture.Select(BlockIDs.GRANITE, 4);
            int amount = game.Inventory[slot].Amount;
            int trashed = game.playerData.statistics.HowManyItemsTrashed;
            // Trashing asks first. The OK answer empties the slot and adds the whole stack, not
            // one item, to HowManyItemsTrashed.
            game.TrashSelected();
            game.AnswerMsgBox(true);
            Assert.Equal(0, game.Inventory[slot].Amount);
            Assert.Equal(trashed + amount, game.playerData.statistics.HowManyItemsTrashed);

            // For the wrench no confirmation box opens at all.
            fixture.Select(BlockIDs.WRENCH);
            game.TrashSelected();
            Assert.False(game.msgBoxShown);
        }

        [Fact]
        public void TheIronFistGoesOnAndTheSmasherTurnsItIntoScrap()
        {
            // Using item 247 puts it in inventory slot 0, which the next assert reads.
            fixture.Select(247);
            game.UseSelected();
            Assert.Equal(247, game.Inventory[0].ID);
            // The current count of item 246, or 0 if it is absent, so that the check for 25 more
            // below is relative.
            int scrap = game.FindItemIndex(246) >= 0 ? game.Inventory[game.FindItemIndex(246)].Amount : 0;
            int smasher = fixture.Select(248, 2);
            int smashers = game.Inventory[smasher].Amount;
            // Using item 248 asks first. After OK, slot 0 holds ID 0 with amount 255, item 246
            // grows by 25 and one 248 is used up.
            game.UseSelected();
            game.AnswerMsgBox(true);
            Assert.Equal(0, game.Inventory[0].ID);
            Assert.Equal(255, game.Inventory[0].Amount);
            Assert.Equal(scrap + 25, game.Inventory[game.FindItemIndex(246)].Amount);
            Assert.Equal(smashers - 1, game.Inventory[smasher].Amount);
        }

        [Fact]
        public void UsePutsAMaskOnAndOffAndSwitchesTheSuit()
        {
            // MaskCloth is zeroed so that the first use of item 280 puts it on and the second use
            // of the same item takes it off. After that, items 162 and 164 set Set_ID to 1 and
            // then back to 0.
            game.playerData.MaskCloth = 0;
            fixture.Select(280);
            game.UseSelected();
            Assert.Equal(280, game.playerData.MaskCloth);
            game.UseSelected();
            Assert.Equal(0, game.playerData.MaskCloth);

            fixture.Select(162);
            game.UseSelected();
            Assert.Equal(1, game.playerData.Set_ID);
            fixture.Select(164);
            game.UseSelected();
            Assert.Equal(0, game.playerData.Set_ID);
        }

        [Fact]
        public void DropPutsTheStackTwoTilesAheadAndInfoCountsReads()
        {
            // Facing right fixes the side of the drop. It lands at the player's tile X plus 2,
            // times 32 pixels, plus 8: fPlayerPosX 10.5 gives (int)(12.5 * 32) + 8 = 408.
            game.platformer.playerSprite.facesRight = true;
            int slot = fixture.Select(BlockIDs.ICE, 3);
            int amount = game.Inventory[slot].Amount;
            game.DropSelected();
            Assert.Equal(0, game.Inventory[slot].Amount);
            // The last matching item is taken, because the item array can hold null entries and
            // ice dropped earlier in this world.
            WorldItem dropped = game.world.worldItems.Last(i => i != null && i.ID == BlockIDs.ICE);
            Assert.Equal(amount, dropped.Amount);
            Assert.Equal((int)((game.platformer.fPlayerPosX + 2) * 32) + 8, dropped.X);

            int reads = game.playerData.statistics.HowManyTimesThePlayerHasReadInfos;
            fixture.Select(BlockIDs.GRASS);
            // The read counter is checked after a cancel, so an info read counts without an OK
            // answer.
            game.InfoSelected();
            Assert.True(game.msgBoxShown);
            game.AnswerMsgBox(false);
            Assert.Equal(reads + 1, game.playerData.statistics.HowManyTimesThePlayerHasReadInfos);
        }

        [Fact]
        public void ChatSendsACensoredLineAndEscapeCancels()
        {
            // Each Step is one update pass with that key newly pressed. Enter starts typing, the
            // letters are typed one pass each, and the second Enter sends the line.
            fixture.Step(Keys.Enter);
            Assert.True(game.isTypingThings);
            foreach (Keys key in new[] { Keys.D, Keys.I, Keys.C, Keys.K, Keys.Space, Keys.O, Keys.K })
                fixture.Step(key);
            fixture.Step(Keys.Enter);
            Assert.False(game.isTypingThings);
            // The sent line is prefixed with the player name in angle brackets, and the censored
            // word becomes four hashes.
            Assert.Equal("<" + game.playerData.PlayerName + "> #### ok", game.consoleLines.Last().Text);

            fixture.Step(Keys.Enter);
            fixture.Step(Keys.A);
            // Escape takes effect only on the following pass: typing is still on right after it
            // and off after an empty Step. The last console line is still the earlier message, so
            // the cancelled text was not sent.
            fixture.Step(Keys.Escape);
            Assert.True(game.isTypingThings);
            fixture.Step();
            Assert.False(game.isTypingThings);
            Assert.EndsWith("#### ok", game.consoleLines.Last().Text);
        }

        public static void Press(CustomDialogue dialog, string prefix)
        {
            // Single throws unless exactly one button's text starts with the prefix. The private
            // ClickedFunction delegate is read by reflection and invoked with no arguments, which
            // runs the button's action without a simulated mouse click.
            Button button = dialog.uiElementCollection.Items.OfType<Button>().Single(b => b.text.StartsWith(prefix));
            var handler = (Delegate)typeof(Button).GetField("ClickedFunction", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button);
            handler.DynamicInvoke();
        }

        [Fact]
        public void ThePauseDialogTogglesExperimental3DAndResumes()
        {
            // Setting Paused makes the next update pass build pauseDialog, whose buttons are then
            // pressed directly.
            game.playerData.Experimental3D = false;
            game.platformer.Paused = true;
            fixture.Step();
            Assert.NotNull(game.pauseDialog);
            Press(game.pauseDialog, "Experimental 3D");
            Assert.True(game.playerData.Experimental3D);
            Press(game.pauseDialog, "Resume");
            Assert.False(game.platformer.Paused);
            // The flag is reset because the player data is shared with later tests.
            game.playerData.Experimental3D = false;
        }

        [Fact]
        public void APluginInThePluginsFolderIsLoadedAndUpdatedWithTheGame()
        {
            // The DLL from the test output is copied into a Plugins folder there, with overwrite
            // on, so an earlier copy does not make the copy throw.
            string folder = Path.Combine(AppContext.BaseDirectory, "Plugins");
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "TestPlugin.dll"), Path.Combine(folder, "TestPlugin.dll"), true);
            // LoadPlugins and then one update pass must reach the plugin's OnUpdate, which writes
            // the console line checked below.
            game.LoadPlugins();
            fixture.Step();
            Assert.Contains(game.consoleLines, line => line.Text == "Test plugin updated");

            // Plugin.Load is given this test assembly's path. Its OnUpdate then reaches
            // TestsPlugin, whose message becomes the last console line.
            Plugin own = new Plugin();
            own.Load(typeof(HudTests).Assembly.Location);
            own.OnUpdate(game, GameFixture.Frame());
            Assert.Equal("Tests plugin updated", game.consoleLines.Last().Text);
        }
    }

    /// <summary>
    /// A second plugin, in the tests' own file.
    /// </summary>
    public class TestsPlugin : PluginInterface
    {
        /// <summary>
        /// Only OnUpdate has a body; the other callbacks are empty so that the class meets
        /// PluginInterface.
        /// </summary>
        public void OnStart(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, ContentManager contentManager, GrowaloneXNAEdition.Growalone growalone) { }
        public void OnLoadContent(ContentManager contentManager, GrowaloneXNAEdition.Growalone growalone) { }
        public void OnLoadGame(GrowaloneXNAEdition.Growalone growalone) { }
        public void OnDraw(GrowaloneXNAEdition.Growalone growalone, GameTime gameTime) { }
        public void OnUpdatePG(GrowaloneXNAEdition.Growalone growalone, GameTime gameTime) { }
        public void OnDrawPG(GrowaloneXNAEdition.Growalone growalone, GameTime gameTime) { }

        public void OnUpdate(GrowaloneXNAEdition.Growalone growalone, GameTime gameTime)
        {
            growalone.ConsoleWrite("Tests plugin updated");
        }
    }
}
