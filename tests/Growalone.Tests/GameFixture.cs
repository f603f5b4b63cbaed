using System;
using System.IO;
using GrowaloneXNAEdition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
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
            Game.UpdateGame(Frame(), new KeyboardState(keys), keys, new MouseState(), new TouchCollection(), false, false);
        }

        /// <summary>
        /// One pass of the game's own update with the left button down at that screen point:
        /// a new press, or one held since the last pass.
        /// </summary>
        public void PressAt(Point at, bool newPress = true)
        {
            MouseState mouse = new MouseState(at.X, at.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            TouchCollection touches = new TouchCollection(new[] { new TouchLocation(0, TouchLocationState.Pressed, at.ToVector2()) });
            Game.UpdateGame(Frame(), new KeyboardState(), new Keys[0], mouse, touches, newPress, false);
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
