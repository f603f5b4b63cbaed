using System;
using System.IO;
using GrowaloneXNAEdition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Growalone.Tests
{
    /// <summary>
    /// One real game, started headless under Xvfb, shared by the game tests; saves start empty.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public GrowaloneXNAEdition.Growalone Game;

        public GameFixture()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (Directory.Exists("C:"))
                Directory.Delete("C:", true);
            Game = new GrowaloneXNAEdition.Growalone();
            Game.RunOneFrame();
        }

        public static GameTime Frame(double seconds = 1 / 60.0)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// One pass of the game's own update with these keys newly pressed and no mouse input.
        /// </summary>
        public void Step(params Keys[] keys)
        {
            Game.UpdateGame(Frame(), new KeyboardState(keys), keys, new MouseState(), false, false);
        }

        /// <summary>
        /// Adds the item to the inventory and selects its slot.
        /// </summary>
        public int Select(int id, int amount = 1)
        {
            Game.AddItem(id, amount);
            Game.selectedItem = Game.FindItemIndex(id);
            return Game.selectedItem;
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
