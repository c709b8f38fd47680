using System.Windows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Chapayev
{
    public class App : Application
    {
        /// <summary>
        /// Provides access to a ContentManager for the application.
        /// </summary>
        public ContentManager Content { get; private set; }

        public App()
        {
            // As a phone XNA application does: one graphics device that the pages share with
            // Silverlight (SharedGraphicsDeviceManager.Current), and one content manager.
            new SharedGraphicsDeviceManager();
            Content = new ContentManager(null, "Content");
        }
    }
}
