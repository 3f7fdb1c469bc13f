/*
 * A map marker for one level, drawn with a solved or unsolved texture. Clicking inside a circle
 * around it opens a LevelScreen on the game's screen manager. It then calls the clicked handler
 * with that new screen as sender. The solved flag is read from Storage at construction and again
 * whenever the opened level screen exits. Both textures are static and loaded by the first button
 * made.
 */
namespace Ixmetix {
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    internal class LevelButton : IMenuButton {

        private const float radius = 64f;

        Vector2 pos;
        int levelid;
        EventHandler clicked;

        static Texture2D unsolved;
        static Texture2D solved;

        bool issolved;

        public LevelButton(Vector2 pos, int levelid, EventHandler clicked) {
            this.pos = pos;
            this.levelid = levelid;
            this.clicked = clicked;
            // Both textures load together, so checking one is enough.
            if(unsolved == null) {
                unsolved = TileSet.game.Content.Load<Texture2D>(@"Textures\Menu\Unsolved");
                solved = TileSet.game.Content.Load<Texture2D>(@"Textures\Menu\Solved");
            }
            this.issolved = this.CheckSolved();
        }

        public bool CheckSolved() {
            LevelStatus ls = Storage.LoadLS();
            // Level ids start at 1, so level 1 reads index 0. An id out of range throws.
            return ls.levelsFinished[levelid - 1];
        }

        public bool CheckClick(float scale) {
            // The mouse is mapped back to unscaled map pixels: at scale 0.5, a mouse at (200, 300)
            // becomes (400, 600).
            scale = 1 / scale;
            float d = Vector2.Distance(new Vector2(InputManager.currentMouseState.X * scale, InputManager.currentMouseState.Y * scale), pos + new Vector2(unsolved.Width, unsolved.Height) / 2);
            // Hit area is a circle with a 64 px radius in map pixels around the centre of the
            // marker, which is drawn with its top-left corner at pos.
            if(d < radius) {
                GameScreen screen = new LevelScreen(levelid);
                screen.Exiting += levelscreen_Exiting;
                ((GameMain)TileSet.game).screenManager.AddScreen(screen);
                if(this.clicked != null) {
                    // The sender is the new screen and the args are null. MainMenuScreen casts the
                    // sender to LevelScreen.
                    this.clicked(screen, null);
                }
                return true;
            }
            return false;
        }

        private void levelscreen_Exiting(object sender, EventArgs e) {
            this.issolved = this.CheckSolved();
        }

        public void Draw(SpriteBatch spriteBatch, float scale) {
            // The same scale is applied to position and sprite size, so markers stay aligned with
            // the scaled background.
            Vector2 spritepos = new Vector2(pos.X * scale, pos.Y * scale);
            if(issolved) {
                spriteBatch.Draw(solved, spritepos, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            } else {
                spriteBatch.Draw(unsolved, spritepos, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
        }
    }
}
