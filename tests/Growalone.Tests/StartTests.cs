/*
 * Enters a fresh world through the shared game fixture, lifts the player five units and runs 180
 * frames so it falls. It then checks that the player stays still on the door row, one above the
 * map's vertical middle.
 */
using GrowaloneXNAEdition;
using Xunit;

namespace Growalone.Tests
{
    [Collection("game")]
    public class StartTests
    {
        readonly GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void NewWorldPlayerFallsAndRestsOnTheGround()
        {
            var game = fixture.Game;
            game.EnterWorld("startworld");
            Assert.Same(game.world, game.platformer.world);
            game.platformer.fPlayerPosY -= 5;
            for (int i = 0; i < 180; i++)
                fixture.Step();
            float y = game.platformer.fPlayerPosY;
            for (int i = 0; i < 30; i++)
                fixture.Step();
            // An unchanged position after thirty more frames shows the player has stopped rather
            // than still falling.
            Assert.Equal(y, game.platformer.fPlayerPosY);
            Assert.Equal(game.world.Height / 2 - 1, (int)System.Math.Round(y));
            Assert.Equal(BlockIDs.WHITE_DOOR, game.world.Map[game.world.Width / 2, game.world.Height / 2 - 1, 0].ID);
        }
    }
}
