using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ixmetix
{
    /// <summary>
    /// Sets up graphics, audio, fonts and the save folder, then runs the screens. The game ends
    /// when the last screen is gone.
    /// </summary>
    public class GameMain : Game
    {
        GraphicsDeviceManager graphics;

        public ScreenManager screenManager;


        public GameMain()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;

            // Set before any texture is loaded or any screen reads progress.
            TileSet.game = this;
            Storage.path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Ixmetix");
            Directory.CreateDirectory(Storage.path);

            // The audio engine comes first, since screens fetch their cues in LoadContent.
            AudioManager.CreateInstance(this);
            Components.Add(AudioManager.Instance);

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);
        }


        /// <summary>
        /// Screens are added bottom to top: the intro plays, then the opening story, then the map.
        /// </summary>
        protected override void Initialize()
        {
            Fonts.Init(Content);

            screenManager.AddScreen(new MainMenuScreen());
            screenManager.AddScreen(new StoryScreen());
            screenManager.AddScreen(new IntroScreen());

            base.Initialize();
        }


        protected override void Update(GameTime gameTime)
        {
            InputManager.Update();

            base.Update(gameTime);

            if (screenManager.GetScreens().Length == 0)
                Exit();
        }


        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }


        static void Main()
        {
            using (GameMain game = new GameMain())
                game.Run();
        }
    }
}
