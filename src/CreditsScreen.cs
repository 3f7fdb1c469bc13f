/*
 * Scrolls the credit lines up from below the viewport while a music cue plays, then closes itself.
 * Draw lays the lines out from y and leaves yy at the bottom of the block. Update uses yy to set
 * the scroll speed and to exit once the block has passed the top edge. Escape exits early. The
 * Exiting handler stops and disposes the music.
 */
namespace Ixmetix {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;

    internal class CreditsScreen : GameScreen {

        /// <summary>
        /// The whole scroll takes this many seconds, whatever the window and text height.
        /// </summary>
        private const float time = 33; // Trvanie credits v sekundach

        private float speed;
        private Cue music;

        private bool started;

        float y;

        /// <summary>
        /// A line starting with '#' is drawn in the title font with the '#' removed. An empty
        /// string adds a 30 px gap.
        /// </summary>
        static readonly string[] lines = new string[] {
            "KÓD",
            "#Jozef Novák",
            "",
            "GRAFIKA",
            "#Mária Kováčová",
            "",
            "ZVUK A HUDBA",
            "#Peter Horák",
            "",
            "",
            "",
            "",
            "",
            "TESTOVANIE",
            "#Ivan Svoboda",
            "#Karel Dvořák",
            "#Pavel Černý",
            "#Eva Kováčová"
        };

        public CreditsScreen() {
            y = TileSet.game.GraphicsDevice.Viewport.Height;
            this.Exiting += CreditsScreen_Exiting;
        }

        private void CreditsScreen_Exiting(object sender, System.EventArgs e) {
            this.music.Stop(AudioStopOptions.Immediate);
            // The cue comes from LoadContent and is untracked by AudioManager, so it is stopped
            // and disposed here.
            this.music.Dispose();
        }

        public override void LoadContent() {
            this.music = AudioManager.Instance.GetCue("Credits");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            if(InputManager.IsKeyTriggered(Microsoft.Xna.Framework.Input.Keys.Escape)) {
                this.ExitScreen();
            }

            // yy is the bottom of the text as of the last Draw, so a negative value means the text
            // has fully left the screen.
            if(yy < 0) {
                this.ExitScreen();
            }

            y -= (speed * gameTime.ElapsedGameTime.Milliseconds) / 1000f;

            // yy stays 0 until the first Draw, so speed is fixed on the first update after
            // drawing. With a 720 px viewport and a 500 px block, yy = 1220 and speed ≈ 37 px/s,
            // so the bottom reaches 0 after 33 s.
            if(speed == 0 && yy != 0) {
                speed = yy / time;
            }

            if(!started) {
                music.Play();
                started = true;
            }
        }

        float yy;

        public override void Draw(GameTime gameTime) {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            spriteBatch.GraphicsDevice.Clear(Color.Black);
            int width = spriteBatch.GraphicsDevice.Viewport.Width;
            yy = y;
            spriteBatch.Begin();
            SpriteFont font;
            string line;
            Vector2 measure;
            foreach(string l in lines) {
                line = l;
                if(string.IsNullOrEmpty(line)) {
                    yy += 30;
                } else {
                    if(line[0]=='#') {
                        font = Fonts.creditstitlefont;
                        line = line.Substring(1);
                    } else {
                        font = Fonts.creditstextfont;
                    }
                    measure = font.MeasureString(line);
                    // Each line is centred horizontally and advances by 1.5 times its measured
                    // height.
                    spriteBatch.DrawString(font, line, new Vector2((width - measure.X)/2, yy), Color.White);
                    yy += (measure.Y) * 1.5f;
                }
            }
            spriteBatch.End();
        }
    }
}
