using GrowaloneXNAEdition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TestPlugin
{
    /// <summary>
    /// A plugin as a player would write one: it says so in the console on its first update.
    /// </summary>
    public class ConsolePlugin : PluginInterface
    {
        bool updated;

        public void OnStart(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, ContentManager contentManager, Growalone growalone) { }
        public void OnLoadContent(ContentManager contentManager, Growalone growalone) { }
        public void OnLoadGame(Growalone growalone) { }
        public void OnDraw(Growalone growalone, GameTime gameTime) { }
        public void OnUpdatePG(Growalone growalone, GameTime gameTime) { }
        public void OnDrawPG(Growalone growalone, GameTime gameTime) { }

        public void OnUpdate(Growalone growalone, GameTime gameTime)
        {
            if (!updated)
                growalone.ConsoleWrite("Test plugin updated");
            updated = true;
        }
    }
}
