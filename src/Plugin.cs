/*
 * Loads a plugin assembly and forwards the game's lifecycle calls to the single plugin object
 * found in it. Load must run first and find a matching type; otherwise every On method
 * dereferences a null pluginInterface and throws.
 */
using Microsoft.VisualBasic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;

namespace GrowaloneXNAEdition
{
    public class Plugin
    {
        PluginInterface pluginInterface;

        public void Load(string FileName)
        {
            Assembly asm = Assembly.LoadFrom(FileName);

            // Scans only the file just loaded. Each matching type is instantiated, and the last
            // one found replaces any earlier one.
            foreach (Type type in asm.GetTypes())
            {
                // Matches by interface name only, so any interface called PluginInterface in any
                // namespace counts; if the type does not implement this program's PluginInterface,
                // the as-cast yields null.
                if (type.GetInterface("PluginInterface") != null)
                {
                    try
                    {

                        this.pluginInterface = Activator.CreateInstance(type) as PluginInterface;
                    }
                    catch (Exception err)
                    {
                        // A failed construction is reported and the scan goes on, leaving any
                        // earlier instance in place.
                        MessageBox.Show(err.ToString());
                    }
                }
            }
        }

        public void OnStart(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, ContentManager contentManager, Growalone growalone)
        {
            pluginInterface.OnStart(spriteBatch, graphicsDevice, contentManager, growalone);
        }

        public void OnLoadContent(ContentManager content, Growalone g)
        {
            pluginInterface.OnLoadContent(content, g);
        }

        public void OnLoadGame(Growalone growalone)
        {
            pluginInterface.OnLoadGame(growalone);
        }

        public void OnUpdate(Growalone g, GameTime t)
        {
            pluginInterface.OnUpdate(g, t);
        }

        public void OnDraw(Growalone g, GameTime t)
        {
            pluginInterface.OnDraw(g, t);
        }

        /// <summary>
        /// The PG hooks are separate entry points passed through unchanged; the caller decides when
        /// they run.
        /// </summary>
        public void OnUpdatePG(Growalone g, GameTime t)
        {
            pluginInterface.OnUpdatePG(g, t);
        }

        public void OnDrawPG(Growalone g, GameTime t)
        {
            pluginInterface.OnDrawPG(g, t);
        }

    }
}
