/*
 * Shows story text one line at a time over a black screen. The set of lines is chosen by how many
 * levels the saved progress marks finished. Space advances and exits after the last line; Escape
 * exits at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Ixmetix
{
    class StoryScreen : GameScreen
    {
        string[] lines;
        int currentline;

        public StoryScreen()
        {
            // Only the count of finished levels matters, not which ones. For example, levels 1 and
            // 3 finished gives 2.
            int linenum = 0;

            LevelStatus ls = Storage.LoadLS();
            for (int i = 0; i < ls.levelsFinished.Length; i++ )
            {
                if (ls.levelsFinished[i])
                    linenum++;
            }

            lines = StoryLines.GetLines(linenum);
        }

        public override void HandleInput()
        {
            if (InputManager.IsKeyTriggered(Keys.Escape))
            {
                ExitScreen();
                return;
            }

            if (InputManager.IsKeyTriggered(Keys.Space))
            {
                currentline++;
                // Exits as soon as the index passes the last line, so Draw never indexes past the
                // array.
                if (currentline >= lines.Length)
                {
                    ExitScreen();
                    return;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = ScreenManager.SpriteBatch;

            sb.GraphicsDevice.Clear(Color.Black);

            sb.Begin();
            Fonts.DrawCenteredWrap(sb, Fonts.storyfont, lines[currentline], Color.White);
            string info = "Stlač medzerník pre pokračovanie ...";
            Vector2 size = Fonts.menufont.MeasureString(info);
            // The prompt sits in the bottom-right corner with a 10-pixel margin on each side.
            Vector2 position =
                new Vector2(
                    (sb.GraphicsDevice.Viewport.Width - size.X) - 10,
                    sb.GraphicsDevice.Viewport.Height - size.Y - 10);
            sb.DrawString(Fonts.menufont, info, position, Color.White);
            sb.End();
        }
    }
}
