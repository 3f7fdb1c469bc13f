/*
 * The main menu is a map scaled to fit the window, with seven level markers and Credits and Exit
 * buttons. Update passes a fresh left click to the buttons in list order until one accepts it. It
 * also plays the intro cue and then the second cue. Opening a level or the credits mutes the
 * MainMenu audio category, and the volume is restored when that screen exits. All positions are
 * unscaled map pixels. The one scale value is passed to each button for drawing and hit testing.
 */
namespace Ixmetix
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    internal class MainMenuScreen : GameScreen
    {
        private List<IMenuButton> buttons;
        private Texture2D background;
        private float scale;
        private Cue music1;
        private Cue music2;
        private bool intro = true;

        private bool started = false;

        public MainMenuScreen()
        {
            // The screen fades in over half a second. Because the off time is zero, ExitScreen
            // removes it at once.
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5f);
            this.TransitionOffTime = TimeSpan.FromSeconds(0f);
            this.buttons = new List<IMenuButton>();
            // Each marker's top-left corner is given in map pixels. The ids 1 to 7 index the saved
            // level progress.
            this.buttons.Add(new LevelButton(new Vector2(150, 775), 1, handler_level));
            this.buttons.Add(new LevelButton(new Vector2(280, 590), 2, handler_level));
            this.buttons.Add(new LevelButton(new Vector2(570, 680), 3, handler_level));
            this.buttons.Add(new LevelButton(new Vector2(530, 550), 4, handler_level));
            this.buttons.Add(new LevelButton(new Vector2(920, 375), 5, handler_level));
            this.buttons.Add(new LevelButton(new Vector2(1120, 160), 6, handler_level));
            this.buttons.Add(new LevelButton(new Vector2(1130, 400), 7, handler_level));
            this.buttons.Add(new MenuButton(
                new Rectangle(1000, 675, 50, 50),
                "Credits",
                Color.Wheat,
                handler_credits));
            this.buttons.Add(new MenuButton(
                new Rectangle(1000, 750, 50, 50),
                "Exit",
                Color.Wheat,
                handler_exit));
        }

        private void handler_level(object levelscreen, EventArgs e) {
            // LevelButton passes the new LevelScreen as sender, which is why this cast holds. Its
            // Exiting event restores the volume.
            AudioManager.Instance.SetVolume("MainMenu", 0);
            ((LevelScreen)levelscreen).Exiting += levelexit;
        }

        private void levelexit(object sender, EventArgs e) {
            AudioManager.Instance.SetVolume("MainMenu", 1);
        }

        private void handler_credits(object sender, EventArgs e) {
            AudioManager.Instance.SetVolume("MainMenu", 0);
            GameScreen screen = new CreditsScreen();
            // CreditsScreen also stops its own music on Exiting, so on exit the credits cue stops
            // and the menu volume returns.
            screen.Exiting += credits_Exiting;
            ((GameMain)TileSet.game).screenManager.AddScreen(screen);
        }

        private void credits_Exiting(object sender, EventArgs e) {
            AudioManager.Instance.SetVolume("MainMenu", 1);
        }

        private void handler_exit(object sender, EventArgs e) {
            this.ExitScreen();
        }

        public override void LoadContent()
        {
            this.music1 = AudioManager.Instance.GetCue("MainMenu1");
            this.music2 = AudioManager.Instance.GetCue("MainMenu2");

            this.background = this.ScreenManager.Game.Content.Load<Texture2D>(@"Textures\Menu\MainMenuMap");
            float width, height;
            Viewport view = TileSet.game.GraphicsDevice.Viewport;
            width = view.Width;
            height = TileSet.game.GraphicsDevice.Viewport.Height;
            // The smaller ratio makes the whole map fit, and the cap of 1 means it is never
            // enlarged. A 1280×720 view of a 1400×900 map gives min(0.914, 0.8) = 0.8.
            this.scale = Math.Min(width / this.background.Width, height / this.background.Height);
            this.scale = Math.Min(scale, 1f);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // base.Update has already run, so transitions continue while another screen has focus.
            // Input and the music switch wait until the menu has focus again.
            if (otherScreenHasFocus) {
                return;
            }
            if (InputManager.IsKeyTriggered(Keys.Escape)) {
                this.ExitScreen();
            }
            // A click only counts on the frame the button goes from released to pressed, so
            // holding it does not repeat.
            if (InputManager.currentMouseState.LeftButton == ButtonState.Pressed
                && InputManager.previousMouseState.LeftButton == ButtonState.Released) {
                foreach (IMenuButton btn in buttons) {
                    // Buttons are tried in list order, and the first to accept the click ends the
                    // search.
                    if (btn.CheckClick(scale)) {
                        break;
                    }
                }
            }

            // The first focused update starts the intro cue. Later updates poll it, and once it
            // has stopped it is disposed and the second cue starts. Clearing intro ends the
            // polling.
            if (intro && !started) {
                music1.Play();
                started = true;
            } else if (intro && !music1.IsPlaying) {
                music1.Dispose();
                intro = false;
                music2.Play();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            spriteBatch.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            // The background is drawn at the origin with the same scale the buttons use.
            spriteBatch.Draw(this.background, Vector2.Zero, null, Color.White, 0, Vector2.Zero, this.scale, SpriteEffects.None, 0);
            foreach (IMenuButton btn in buttons) {
                btn.Draw(spriteBatch, scale);
            }
            spriteBatch.End();
        }
    }
}
