/*
 * Checks game logic mostly without the update loop: the item catalogue, suit loading, chest slot
 * packing, censoring, colour parsing, the script queue and saving a world. CatalogueTests joins
 * the game collection so the fixture's game and working directory exist before the catalogue is
 * read; LogicTests builds its own objects and takes no fixture. Test parallelization is off for
 * the whole assembly, which matters because the suit test changes the process-wide current
 * directory.
 */
using System;
using System.IO;
using GrowaloneXNAEdition;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Growalone.Tests
{
    [Collection("game")]
    public class CatalogueTests
    {
        /// <summary>
        /// The fixture is not used, but asking for it starts the game first. The fixture has also
        /// set the current directory to the test output, which the relative Content paths below
        /// resolve against.
        /// </summary>
        public CatalogueTests(GameFixture fixture)
        {
        }

        [Fact]
        public void KnownItemsHaveTheirPropertiesAndUnknownOnesTheDefaults()
        {
            Assert.True(ItemData.GetProperty(BlockIDs.BEDROCK, "Unbreakable"));
            Assert.False(ItemData.GetBreakableness(BlockIDs.BEDROCK));
            Assert.True(ItemData.IsPlantable(BlockIDs.DIRT + 1));
            Assert.Equal(4, ItemData.GetSolidity(BlockIDs.WATER));
            Assert.Contains("night", ItemData.s[BlockIDs.GRASS].description);

            // ID 9999 has no catalogue entry, so it gets the defaults: no Block property, the
            // single "null" property, breakable but not removable.
            Assert.False(ItemData.GetProperty(9999, "Block"));
            Assert.Equal(new[] { "null" }, ItemData.GetProperties(9999));
            Assert.True(ItemData.GetBreakableness(9999));
            Assert.False(ItemData.IsRemovable(9999));
        }

        [Fact]
        public void EveryTextureTheCatalogueNamesShips()
        {
            // Every texture name of every entry must exist as a PNG under Content/tiles, relative
            // to the current directory.
            foreach (var entry in ItemData.s)
                foreach (string name in entry.Value.texturenames)
                    Assert.True(File.Exists("Content/tiles/" + name + ".png"), entry.Key + ": " + name);
        }

        [Fact]
        public void SuitDataFallsBackOnAMissingFileAndABadHeader()
        {
            string home = Directory.GetCurrentDirectory();
            string temp = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // The empty temporary directory has no Content/SuitData.txt, so Initialize falls
                // back to its built-in entries. The static list is cleared first so that only this
                // Initialize call's result is checked.
                Directory.SetCurrentDirectory(temp);
                SuitData.suitDatas.Clear();
                SuitData.Initialize();
                Assert.Equal("minijario_noset", SuitData.suitDatas[1].TextureName);

                Directory.CreateDirectory("Content");
                // The file's first line is [SUITS]. After Initialize, entry 0 still has texture
                // minijario and triggerer 164, not the file's values.
                File.WriteAllLines("Content/SuitData.txt", new[] { "[SUITS]", "0|Other|1|other" });
                SuitData.suitDatas.Clear();
                SuitData.Initialize();
                Assert.Equal("minijario", SuitData.suitDatas[0].TextureName);
                Assert.Equal(164, SuitData.suitDatas[0].TriggererID);
            }
            finally
            {
                // The directory is restored before the temp folder is deleted, so later tests
                // resolve their relative paths from the test output again.
                Directory.SetCurrentDirectory(home);
                Directory.Delete(temp, true);
            }
        }
    }

    public class LogicTests
    {
        [Fact]
        public void ChestSlotsPackIdAndAmountIntoOneNumber()
        {
            // Item 247 with amount 300 goes into chest slot 2, and both ID and amount come back
            // from the single packed number. An untouched slot reads as ID 0.
            Block chest = new Block(BlockIDs.CHEST);
            chest.SetItemInChest(2, new Item(247, 300));
            Item back = chest.GetItemFromChest(2);
            Assert.Equal(247, back.ID);
            Assert.Equal(300, back.Amount);
            Assert.Equal(0, chest.GetItemFromChest(0).ID);
        }

        [Fact]
        public void CensorMasksEveryMatchWhateverItsCase()
        {
            // Case is ignored: both a capitalised and a lower-case word are matched, and each
            // match becomes ####. Text with no match is returned unchanged.
            Assert.Equal("what the ####, #### it", "what the Shit, fuck it".Censor());
            Assert.Equal("hello", "hello".Censor());
        }

        [Fact]
        public void ParseColourReadsLongAndShortForms()
        {
            // Six hex digits are accepted with or without a leading #. Three digits are each
            // doubled, so F80 gives FF, 88, 00 = 255, 136, 0. A non-hex character or a length of
            // five gives black.
            Assert.Equal(new Color(255, 128, 0), UIElement.ParseColour("#ff8000"));
            Assert.Equal(new Color(255, 136, 0), UIElement.ParseColour("F80"));
            Assert.Equal(Color.Black, UIElement.ParseColour("x123456"));
            Assert.Equal(Color.Black, UIElement.ParseColour("12345"));
        }

        [Fact]
        public void ScriptProcessorRunsOnlyTheHeadCommandAndGivesControlBackWhenEmpty()
        {
            // Only the head command runs on each Update. While ready is false both commands stay
            // queued and UserControl is off. Once ready is true, one Update removes the wait
            // condition and the next finishes the zero wait, which empties the queue and gives
            // control back.
            ScriptProcessor processor = new ScriptProcessor();
            MBool ready = new MBool(false);
            processor.AddCommand(new Command_WaitTillPropertyTrue(ready));
            processor.AddCommand(new Command_Wait(0));
            GameTime frame = GameFixture.Frame();
            processor.Update(frame);
            Assert.Equal(2, processor.commandQueue.Count);
            Assert.False(processor.UserControl);
            ready.value = true;
            processor.Update(frame);
            processor.Update(frame);
            Assert.Empty(processor.commandQueue);
            Assert.True(processor.UserControl);
        }

        [Fact]
        public void AWorldWithBlocksAndADroppedItemSavesAndLoadsBack()
        {
            // Blocks on layers 0 and 1, a lock, one dropped item and the weather are saved to a
            // temp file and loaded back. The item is compared with ==, and the enemy list comes
            // back empty.
            World world = new World();
            world.Map[3, 4, 0] = new Block(BlockIDs.SIGN, "hi");
            world.Map[3, 4, 1] = new Block(BlockIDs.CAVE_WALL);
            world.Locked[3, 4] = 1;
            world.worldItems[0] = new WorldItem(BlockIDs.DIRT, 5, 96, 128);
            world.weatherMachine = WeatherMachine.Night;
            string path = Path.GetTempFileName();
            try
            {
                DataHandler.SaveMap(world, path);
                World back = (World)DataHandler.LoadMap(path);
                Assert.Equal("hi", back.Map[3, 4, 0].StringData[0]);
                Assert.Equal(BlockIDs.CAVE_WALL, back.Map[3, 4, 1].ID);
                Assert.Equal(1, back.Locked[3, 4]);
                Assert.True(back.worldItems[0] == new WorldItem(BlockIDs.DIRT, 5, 96, 128));
                Assert.Equal(WeatherMachine.Night, back.weatherMachine);
                Assert.Empty(back.enemies_);
            }
            finally
            {
                // The file is deleted in finally, so a failed assert still removes it.
                File.Delete(path);
            }
        }
    }
}
