/*
 * Plays the shared game in a fresh world for each test, with tile clicks, punches and update
 * passes, and checks the world, the inventory and the player afterwards. The constructor enters a
 * world under a new GUID name, clears its enemies and the static script queue, and records the
 * spawn point: doorX is its column and groundY the row below it. Click and Punch call UseTile with
 * a frame lasting PunchInterval, so each call counts as one punch or one use. DrawnBox renders the
 * world view off-screen and finds tiles by the exact colour of their pixels.
 */
using System.Linq;
using GrowaloneXNAEdition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Growalone.Tests
{
    [Collection("game")]
    public class PlayTests
    {
        readonly GameFixture fixture;
        readonly GrowaloneXNAEdition.Growalone game;
        /// <summary>
        /// These are read from the world just entered; each test offsets its tiles from them.
        /// </summary>
        readonly int doorX, groundY;

        public PlayTests(GameFixture fixture)
        {
            this.fixture = fixture;
            game = fixture.Game;
            game.LoadPlayer();
            // A new GUID in the name gives a world that no earlier test has changed.
            game.EnterWorld("play" + System.Guid.NewGuid().ToString("N"));
            game.world.enemies_.Clear();
            GrowaloneXNAEdition.Growalone.scriptProcessor.commandQueue.Clear();
            doorX = game.SpawnPointX;
            groundY = game.SpawnPointY + 1;
        }

        void Click(int x, int y)
        {
            // Uses the selected item once on the tile, with the third argument true like the first
            // call of Punch.
            game.UseTile(new Point(x, y), true, true, GameFixture.Frame(GrowaloneXNAEdition.Growalone.PunchInterval));
        }

        void Punch(int x, int y, int times)
        {
            // Slot 0 is selected before punching. Only the first call passes true as the third
            // argument, so the later calls continue the same press, and the PunchInterval frame
            // makes every call add one crack.
            game.selectedItem = 0;
            for (int i = 0; i < times; i++)
                game.UseTile(new Point(x, y), true, i == 0, GameFixture.Frame(GrowaloneXNAEdition.Growalone.PunchInterval));
        }

        /// <summary>
        /// The bounding box of the pixels of that exact colour in the world view, drawn by
        /// Platformer.Draw into a target the size of the window.
        /// </summary>
        Rectangle DrawnBox(Color colour)
        {
            // One Platformer.Draw goes into a render target the size of the back buffer. The
            // target is unset before GetData reads the pixels back.
            GraphicsDevice device = game.GraphicsDevice;
            int width = device.PresentationParameters.BackBufferWidth, height = device.PresentationParameters.BackBufferHeight;
            using RenderTarget2D target = new RenderTarget2D(device, width, height);
            device.SetRenderTarget(target);
            game.spriteBatch.Begin();
            game.platformer.Draw(GameFixture.Frame(), game);
            game.spriteBatch.End();
            device.SetRenderTarget(null);
            Color[] pixels = new Color[width * height];
            target.GetData(pixels);
            // Pixel index i lies at column i % width, row i / width: with width 800, index 1605 is
            // column 5, row 2. An empty rectangle means the colour was not drawn.
            int[] found = Enumerable.Range(0, pixels.Length).Where(i => pixels[i] == colour).ToArray();
            if (found.Length == 0)
                return Rectangle.Empty;
            int left = found.Min(i => i % width), top = found.Min(i => i / width);
            return new Rectangle(left, top, found.Max(i => i % width) - left + 1, found.Max(i => i / width) - top + 1);
        }

        [Fact]
        public void PunchesBreakABlockAtMaxDurabilityAndItsDropsArePickedUp()
        {
            // Starting BlocksBroken at 5 gives a known value for the count of 6 checked after the
            // break.
            int x = doorX + 3;
            game.playerData.statistics.BlocksBroken = 5;
            // One punch fewer than MaxDurability leaves the grass with that many cracks. The next
            // punch breaks it, and two items with X at or above 0 lie in the world.
            Punch(x, groundY, game.MaxDurability - 1);
            Assert.True(game.isPunching);
            Assert.Equal(game.MaxDurability - 1, game.world.Cracks[x, groundY]);
            Assert.Equal(BlockIDs.GRASS, game.world.Map[x, groundY, 0].ID);
            Punch(x, groundY, 1);
            Assert.Equal(0, game.world.Map[x, groundY, 0].ID);
            Assert.Equal(6, game.playerData.statistics.BlocksBroken);
            Assert.Equal(2, game.world.worldItems.Count(i => i != null && i.X >= 0));

            int grass = game.Inventory[game.FindItemIndex(BlockIDs.GRASS)].Amount;
            // Putting the player on the broken tile and running one full frame picks the drops up:
            // one more grass and an item GRASS + 1.
            game.platformer.fPlayerPosX = x;
            game.platformer.fPlayerPosY = groundY;
            game.RunOneFrame();
            Assert.Equal(grass + 1, game.Inventory[game.FindItemIndex(BlockIDs.GRASS)].Amount);
            Assert.True(game.FindItemIndex(BlockIDs.GRASS + 1) >= 0);
        }

        [Fact]
        public void BedrockDoesNotBreak()
        {
            // Twice MaxDurability punches still leave the bedrock under the spawn column.
            Punch(doorX, groundY, game.MaxDurability * 2);
            Assert.Equal(BlockIDs.BEDROCK, game.world.Map[doorX, groundY, 0].ID);
        }

        [Fact]
        public void TheFirstBlockBrokenEarnsAStarOnce()
        {
            // The count and achievements are reset so that the first of two breaks is the first
            // block ever. Only one star is gained and a script command is queued, which is then
            // cleared for later tests.
            game.playerData.statistics.BlocksBroken = 0;
            game.playerData.achievements = new Achievements();
            int stars = game.playerData.Stars;
            Punch(doorX - 3, groundY, game.MaxDurability);
            Punch(doorX - 4, groundY, game.MaxDurability);
            Assert.Equal(stars + 1, game.playerData.Stars);
            Assert.NotEmpty(GrowaloneXNAEdition.Growalone.scriptProcessor.commandQueue);
            GrowaloneXNAEdition.Growalone.scriptProcessor.commandQueue.Clear();
        }

        [Fact]
        public void PlacingPutsTheBlockAndDrainsTheSlot()
        {
            // Two bricks and two clicks empty the slot and take BlocksPlaced from 3 to 5. A cave
            // wall clicked onto the brick's tile goes to layer 1 behind it.
            int slot = fixture.Select(BlockIDs.BRICKS, 2);
            game.playerData.statistics.BlocksPlaced = 3;
            Click(doorX + 2, groundY - 2);
            Click(doorX + 2, groundY - 3);
            Assert.Equal(BlockIDs.BRICKS, game.world.Map[doorX + 2, groundY - 2, 0].ID);
            Assert.Equal(0, game.Inventory[slot].Amount);
            Assert.Equal(5, game.playerData.statistics.BlocksPlaced);

            fixture.Select(BlockIDs.CAVE_WALL, 1);
            Click(doorX + 2, groundY - 2);
            Assert.Equal(BlockIDs.CAVE_WALL, game.world.Map[doorX + 2, groundY - 2, 1].ID);

            // Placing item 38 locks the world and sets Locked[0, 0] to 1. Player and camera are
            // then moved to column 1, next to the map's edge, before drawing.
            fixture.Select(38);
            Click(doorX - 2, groundY - 1);
            Assert.True(game.WorldLocked);
            Assert.Equal(1, game.world.Locked[0, 0]);
            game.platformer.fPlayerPosX = game.platformer.fCameraPosX = 1;
            // The locked tiles on the map's edge are drawn without a throw.
            DrawnBox(Color.Yellow);
        }

        [Fact]
        public void ALedgeAndACountryFlagAreDrawnOnTheirOwnTiles()
        {
            // Granite, block 94 and block 130 are placed side by side three rows above the ground
            // and drawn after one update. The granite box must be square, and the other two
            // colours must give the same box moved one and two widths right, so each is drawn
            // within its own tile.
            int y = groundY - 3;
            game.world.Map[doorX + 1, y, 0] = new Block(BlockIDs.GRANITE);
            game.world.Map[doorX + 2, y, 0] = new Block(94);
            game.world.Map[doorX + 3, y, 0] = new Block(130);
            fixture.Step();
            Rectangle granite = DrawnBox(new Color(0x08, 0xa5, 0x8b));
            Assert.Equal(granite.Width, granite.Height);
            Rectangle ledge = granite, flag = granite;
            ledge.Offset(granite.Width, 0);
            flag.Offset(granite.Width * 2, 0);
            Assert.Equal(ledge, DrawnBox(new Color(0x6d, 0xf2, 0xa2)));
            Assert.Equal(flag, DrawnBox(new Color(0x0a, 0xcc, 0x2f)));
        }

        [Fact]
        public void LavaCostsOneHitATouchOfThePlayerAndNoneForACrateOnIt()
        {
            // With full hits, block 48 four rows above the ground and an upward velocity of -12,
            // the loop steps until a hit is lost and expects exactly one. A crate spawned over
            // block 48 then steps ten times without costing any hits.
            game.platformer.hits = game.platformer.MaxHits;
            game.world.Map[doorX, groundY - 4, 0] = new Block(48);
            game.platformer.fPlayerVelY = -12;
            int hits = game.platformer.hits;
            while (game.platformer.hits == hits)
                fixture.Step();
            Assert.Equal(hits - 1, game.platformer.hits);

            game.platformer.hits = game.platformer.MaxHits;
            game.world.Map[doorX + 6, groundY, 0] = new Block(48);
            game.world.SpawnEnemy(new EnemyCrate(doorX + 6, groundY - 1, 0, 0, game.platformer.spriteTiles[78, 0]));
            for (int i = 0; i < 10; i++)
                fixture.Step();
            Assert.Equal(game.platformer.MaxHits, game.platformer.hits);
        }

        [Fact]
        public void ACrateStopsAJumpIntoItFromBelow()
        {
            // Dirt is placed beside and below the crate, which sits at doorX + 0.5 on row y.
            // During the jump from the spawn column the smallest Y reached must stay between y +
            // 0.5 and y + 1, under the crate.
            int y = groundY - 3;
            game.world.Map[doorX + 1, y + 1, 0] = new Block(BlockIDs.DIRT);
            game.world.SpawnEnemy(new EnemyCrate(doorX + 0.5f, y, 0, 0, game.platformer.spriteTiles[78, 0]));
            game.platformer.fPlayerPosX = doorX;
            game.platformer.fPlayerVelY = -12;
            float top = game.platformer.fPlayerPosY;
            for (int i = 0; i < 30; i++)
            {
                fixture.Step();
                top = System.Math.Min(top, game.platformer.fPlayerPosY);
            }
            Assert.InRange(top, y + 0.5f, y + 1.0f);
        }

        [Fact]
        public void ASignAsksForItsTextWhichIsCensored()
        {
            // The sign is placed only after its text is entered: the tile stays empty while the
            // input box is open. Enter places the sign with the censored text in StringData[0].
            fixture.Select(BlockIDs.SIGN);
            Click(doorX - 2, groundY - 1);
            Assert.True(game.inputBoxShown);
            Assert.Equal(0, game.world.Map[doorX - 2, groundY - 1, 0].ID);
            foreach (Keys key in new[] { Keys.H, Keys.I, Keys.Space, Keys.S, Keys.H, Keys.I, Keys.T })
                fixture.Step(key);
            fixture.Step(Keys.Enter);
            Assert.False(game.inputBoxShown);
            Assert.Equal(BlockIDs.SIGN, game.world.Map[doorX - 2, groundY - 1, 0].ID);
            Assert.Equal("hi ####", game.world.Map[doorX - 2, groundY - 1, 0].StringData[0]);
        }

        [Fact]
        public void ASeedGrowsIntoATreeWhoseFruitDropsWhenBroken()
        {
            // Item GOLDEN_BLOCK + 1 planted here becomes a TREE whose IntData[0] is GOLDEN_BLOCK.
            int x = doorX + 4, y = groundY - 1;
            fixture.Select(BlockIDs.GOLDEN_BLOCK + 1);
            Click(x, y);
            Block tree = game.world.Map[x, y, 0];
            Assert.Equal(BlockIDs.TREE, tree.ID);
            Assert.Equal(BlockIDs.GOLDEN_BLOCK, tree.IntData[0]);
            // TreeGrowTicks - 1 calls leave IntData[3] at 0. The next call sets IntData[2] to 1020
            // and IntData[3] to 1, after which breaking the tree drops from 1 to
            // GetMaxTreeFruitDrop golden blocks.
            for (int i = 0; i < GrowaloneXNAEdition.Growalone.TreeGrowTicks - 1; i++)
                game.GrowTrees();
            Assert.Equal(0, tree.IntData[3]);
            game.GrowTrees();
            Assert.Equal(1020, tree.IntData[2]);
            Assert.Equal(1, tree.IntData[3]);

            Punch(x, y, game.MaxDurability);
            Assert.Equal(0, game.world.Map[x, y, 0].ID);
            WorldItem fruit = game.world.worldItems.Single(i => i != null && i.ID == BlockIDs.GOLDEN_BLOCK);
            Assert.InRange(fruit.Amount, 1, ItemData.GetMaxTreeFruitDrop(BlockIDs.GOLDEN_BLOCK));
        }

        [Fact]
        public void SeedsSpliceByTheRecipesInEitherOrder()
        {
            // CRYSTAL_BLOCK + 1 followed by GOLDEN_BLOCK + 1 on the same tile turns the tree's
            // IntData[0] into 126. Next, DIRT + 1 followed by ICE + 1 has no recipe: the dirt tree
            // stays, no seed is used and a console line is written.
            int x = doorX + 5, y = groundY - 1;
            fixture.Select(BlockIDs.CRYSTAL_BLOCK + 1);
            Click(x, y);
            fixture.Select(BlockIDs.GOLDEN_BLOCK + 1);
            Click(x, y);
            Assert.Equal(126, game.world.Map[x, y, 0].IntData[0]);

            fixture.Select(BlockIDs.DIRT + 1);
            Click(x - 1, y);
            // Select returns the slot, and its amount is kept to show that the failed splice takes
            // nothing.
            int seeds = game.Inventory[fixture.Select(BlockIDs.ICE + 1)].Amount;
            Click(x - 1, y);
            Assert.Equal(BlockIDs.DIRT, game.world.Map[x - 1, y, 0].IntData[0]);
            Assert.Equal(seeds, game.Inventory[game.selectedItem].Amount);
            Assert.EndsWith("don't splice.", game.consoleLines.Last().Text);
        }

        [Fact]
        public void WithTheChestOpenTheBarSelectsAStackThatTheChestTakesAndGivesBack()
        {
            // Clicking a chest with slot 0 selected opens the chest menu and leaves the chest
            // standing. A press at the centre of an inventory slot's rectangle still selects that
            // slot.
            int x = doorX + 1, y = groundY - 1;
            game.world.Map[x, y, 0] = new Block(BlockIDs.CHEST);
            game.selectedItem = 0;
            Click(x, y);
            Assert.True(game.ShowsChestMenu);
            Assert.Equal(BlockIDs.CHEST, game.world.Map[x, y, 0].ID);

            game.AddItem(BlockIDs.ICE, 7);
            int slot = game.FindItemIndex(BlockIDs.ICE);
            int amount = game.Inventory[slot].Amount;
            fixture.PressAt(game.SlotRect(slot).Center);
            Assert.Equal(slot, game.selectedItem);
            // The first click on chest slot 1 moves the whole selected stack in; the second gives
            // it back and empties the slot to ID 0.
            game.ClickChestSlot(1);
            Assert.Equal(0, game.Inventory[slot].Amount);
            Assert.Equal(amount, game.world.Map[x, y, 0].GetItemFromChest(1).Amount);
            game.ClickChestSlot(1);
            Assert.Equal(amount, game.Inventory[game.FindItemIndex(BlockIDs.ICE)].Amount);
            Assert.Equal(0, game.world.Map[x, y, 0].GetItemFromChest(1).ID);
            // The menu is closed here so later tests do not start with it open.
            game.ShowsChestMenu = false;
        }

        [Fact]
        public void TheClickOnABoxsOkDoesNotCrackTheTileBehindItButANewPressDoes()
        {
            // The press that closes the box must not reach the tile under the OK button: 40 held
            // passes afterwards leave no crack. A new press at the same point then does crack the
            // granite.
            game.selectedItem = 0;
            game.ShowMsgBox(new DefaultMsgAction(), "Hello", "Test", 0);
            Point ok = game.MsgBoxButton(0).Center;
            // MouseToWorld turns the OK button's centre into the tile beneath it, where granite is
            // placed as the target.
            Point tile = game.platformer.MouseToWorld(new TouchCollection(new[] { new TouchLocation(0, TouchLocationState.Pressed, ok.ToVector2()) }));
            game.world.Map[tile.X, tile.Y, 0] = new Block(BlockIDs.GRANITE);
            fixture.PressAt(ok);
            Assert.False(game.msgBoxShown);
            for (int i = 0; i < 40; i++)
                fixture.PressAt(ok, false);
            Assert.Equal(0, game.world.Cracks[tile.X, tile.Y]);

            fixture.PressAt(ok);
            for (int i = 0; i < 40; i++)
                fixture.PressAt(ok, false);
            Assert.True(game.world.Cracks[tile.X, tile.Y] > 0);
        }

        [Fact]
        public void ADoorTextThatPlacesNoDoorKeepsItInTheInventory()
        {
            // The door's text ABC is typed and confirmed with Enter. No door is placed, so the
            // tile stays empty and neither the door count nor BlocksPlaced changes.
            int x = doorX - 2, y = groundY - 1;
            int slot = fixture.Select(BlockIDs.TELEPORTER_DOOR);
            int doors = game.Inventory[slot].Amount, placed = game.playerData.statistics.BlocksPlaced;
            Click(x, y);
            foreach (Keys key in new[] { Keys.A, Keys.B, Keys.C, Keys.Enter })
                fixture.Step(key);
            Assert.False(game.inputBoxShown);
            Assert.Equal(0, game.world.Map[x, y, 0].ID);
            Assert.Equal(doors, game.Inventory[slot].Amount);
            Assert.Equal(placed, game.playerData.statistics.BlocksPlaced);
        }

        [Fact]
        public void ATeleporterDoorTakesThePlayerToTheDoorOfItsDestination()
        {
            int y = groundY - 1;
            // The two doors name each other in their first two strings. Standing on one, one step
            // moves the player to the other to within one decimal, a second step keeps them there,
            // and DoorOpenX is the arrival door's column.
            game.world.Map[doorX - 6, y, 0] = new Block(BlockIDs.TELEPORTER_DOOR, new DoorData("a", "b", "to b"));
            game.world.Map[doorX + 6, y, 0] = new Block(BlockIDs.TELEPORTER_DOOR, new DoorData("b", "a", "to a"));
            game.platformer.fPlayerPosX = doorX - 6;
            fixture.Step();
            Assert.Equal(doorX + 6, game.platformer.fPlayerPosX, 1);
            fixture.Step();
            Assert.Equal(doorX + 6, game.platformer.fPlayerPosX, 1);
            Assert.Equal(doorX + 6, game.DoorOpenX);
        }

        [Fact]
        public void ACheckpointMovesTheSpawnPoint()
        {
            int y = groundY - 1;
            // Stepping onto block 126 makes that tile the spawn point.
            game.world.Map[doorX + 8, y, 0] = new Block(126);
            game.platformer.fPlayerPosX = doorX + 8;
            fixture.Step();
            Assert.Equal(doorX + 8, game.SpawnPointX);
            Assert.Equal(y, game.SpawnPointY);
        }

        /// <summary>
        /// An upward velocity of -12 and then 30 update passes make the player jump into the tile
        /// above.
        /// </summary>
        void JumpIntoTheTileAbove()
        {
            game.platformer.fPlayerVelY = -12;
            for (int i = 0; i < 30; i++)
                fixture.Step();
        }

        [Fact]
        public void APistonHitFromBelowPushesTheBlockInFrontAndStaysPut()
        {
            int y = groundY - 1;
            // A piston with IntData[0] = 1 is hit from below. The same object stays in place with
            // IntData[1] set to 1, the tile above it stays empty, and the dirt at its right moves
            // one tile further right.
            Block piston = new Block(124);
            piston.IntData[0] = 1;
            game.world.Map[doorX, y - 2, 0] = piston;
            game.world.Map[doorX + 1, y - 2, 0] = new Block(BlockIDs.DIRT);
            JumpIntoTheTileAbove();
            Assert.Same(piston, game.world.Map[doorX, y - 2, 0]);
            Assert.Equal(1, piston.IntData[1]);
            Assert.Equal(0, game.world.Map[doorX, y - 3, 0].ID);
            Assert.Equal(0, game.world.Map[doorX + 1, y - 2, 0].ID);
            Assert.Equal(BlockIDs.DIRT, game.world.Map[doorX + 2, y - 2, 0].ID);
        }

        [Fact]
        public void ASwitchHitFromBelowFlipsOnce()
        {
            // Block 102 above the player, who stands at doorX + 0.5, must flip
            // SwitchingBlockOnPosition exactly once over the whole jump.
            game.world.Map[doorX, groundY - 3, 0] = new Block(102);
            game.platformer.fPlayerPosX = doorX + 0.5f;
            bool on = game.platformer.SwitchingBlockOnPosition;
            JumpIntoTheTileAbove();
            Assert.Equal(!on, game.platformer.SwitchingBlockOnPosition);
        }

        [Fact]
        public void TheWrenchOnTheItemSuckerGivesBackWhatWasPutIn()
        {
            int x = doorX + 2, y = groundY - 1;
            // Two clicks with roses on block 142 put two in, leaving 1. The wrench with an OK
            // answer gives both back, making 3 again.
            game.world.Map[x, y, 0] = new Block(142);
            int slot = fixture.Select(BlockIDs.ROSE, 3);
            Click(x, y);
            Click(x, y);
            Assert.Equal(1, game.Inventory[slot].Amount);
            fixture.Select(BlockIDs.WRENCH);
            Click(x, y);
            Assert.True(game.msgBoxShown);
            game.AnswerMsgBox(true);
            Assert.Equal(3, game.Inventory[game.FindItemIndex(BlockIDs.ROSE)].Amount);
        }

        [Fact]
        public void ALevelStarterAsksAndOkStartsTheTimedLevelThere()
        {
            int y = groundY - 1;
            // Block 144 gets "Run" as its third string. Standing on it opens a box, and OK starts
            // PlayMode with the spawn point moved to that tile; EndPlayMode is called so later
            // tests are not in play mode.
            game.world.Map[doorX + 3, y, 0] = new Block(144, "", "", "Run");
            game.platformer.fPlayerPosX = doorX + 3;
            fixture.Step();
            Assert.True(game.msgBoxShown);
            game.AnswerMsgBox(true);
            Assert.True(game.platformer.PlayMode);
            Assert.Equal(doorX + 3, game.SpawnPointX);
            game.platformer.EndPlayMode();
        }

        [Fact]
        public void TheWrenchCallsABuilderFromAGamerAndShowsThePlayerOnTheirOwnTile()
        {
            // The wrench on a GAMER_NPC tile spawns exactly one enemy, an EnemyBuilder. With
            // ChatTimer set to 60, two passes add exactly one greeting line. A click on the spawn
            // column then opens a box, which is cancelled.
            int x = doorX + 2, y = groundY - 1;
            game.world.Map[x, y, 0] = new Block(BlockIDs.GAMER_NPC);
            fixture.Select(BlockIDs.WRENCH);
            Click(x, y);
            EnemyBuilder builder = Assert.IsType<EnemyBuilder>(Assert.Single(game.world.enemies_));
            int greetings = game.consoleLines.Count(line => line.Text.EndsWith("Hi there!"));
            builder.ChatTimer = 60;
            fixture.Step();
            fixture.Step();
            Assert.Equal(greetings + 1, game.consoleLines.Count(line => line.Text.EndsWith("Hi there!")));
            Click(doorX, y);
            Assert.True(game.msgBoxShown);
            game.AnswerMsgBox(false);
        }
    }
}
