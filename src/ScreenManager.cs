/*
 * Keeps an ordered list of screens, with the last one on top. Each frame it updates them from top
 * to bottom and draws them from bottom to top. During update, the first screen that is
 * transitioning on or active gets input, and every screen below it is told another screen has
 * focus. A non-popup screen also marks the screens below it as covered. Screens added after
 * Initialize load their content immediately; earlier ones load in LoadContent.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Ixmetix
{
    public class ScreenManager : DrawableGameComponent
    {
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }

        bool traceEnabled;
        public bool TraceEnabled 
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        SpriteBatch spriteBatch;

        bool isInitialized;
        
        
        public ScreenManager(Game game) : base(game) {}


        public override void Initialize()
        {
            base.Initialize();
            isInitialized = true;
        }


        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            foreach (GameScreen screen in screens)
                screen.LoadContent();
        }


        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
                screen.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Update walks a copy of the list, so screens can add or remove screens during their
            // own Update. RemoveScreen also drops a removed screen from this copy, so it is not
            // updated afterwards.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // While the game window is inactive, every screen sees focus as taken, and none
            // handles input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;
            
            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // Only the topmost screen that is transitioning on or active handles input;
                    // setting the flag stops any screen below it from handling input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput();

                        otherScreenHasFocus = true;
                    }

                    // Popup screens leave the screens below them uncovered.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            if (traceEnabled)
                TraceScreens();
        }

        private void TraceScreens()
        {
            List<string> names = new List<string>();

            foreach (GameScreen screen in screens)
                names.Add(screen.GetType().Name);

            // Reads the window through TileSet.game, which must already be set when tracing is on.
            TileSet.game.Window.Title = string.Join(", ", names.ToArray());
        }

        public override void Draw(GameTime gameTime)
        {
            // Screens draw in list order, so later screens paint over earlier ones.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        public void AddScreen(GameScreen screen)
        {
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // Before initialization, content is loaded later by LoadContent for every screen in
            // the list.
            if (isInitialized)
                screen.LoadContent();

            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            // Mirrors AddScreen: content is unloaded only once the manager is initialized.
            if (isInitialized)
                screen.UnloadContent();

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }
    }
}
