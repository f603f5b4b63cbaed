using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GrowaloneXNAEdition
{
    public static class Program
    {
        /// <summary>
        /// The catalogues and the content manager read Content/... by relative path, so the game
        /// runs from its own folder. --developer turns on the developer keys.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using (Growalone game = new Growalone())
            {
                game.isDeveloper = args.Contains("--developer");
                game.Run();
            }
        }

        /// <summary>
        /// Loads Content/NAME.png straight from the file, on the content manager's device.
        /// </summary>
        public static Texture2D LoadTexture2D(ContentManager content, string name)
        {
            IGraphicsDeviceService service = (IGraphicsDeviceService)content.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return Texture2D.FromFile(service.GraphicsDevice, Path.Combine(content.RootDirectory, name + ".png"));
        }
    }
}
