/*
 * A text button whose hit rectangle is in unscaled map pixels. CheckClick maps the mouse back to
 * those pixels and calls the handler with the button as sender. Draw scales the rectangle and
 * centres the text in it. The parameterless constructor leaves an empty rectangle and null text.
 */
namespace Ixmetix {
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    internal class MenuButton : IMenuButton {

        Rectangle pos;
        string text;
        Color color;
        EventHandler clicked;

        public MenuButton() {
        }

        public MenuButton(Rectangle pos, string text, Color color, EventHandler clicked) {
            this.pos = pos;
            this.text = text;
            this.color = color;
            this.clicked = clicked;
        }

        public bool CheckClick(float scale) {
            scale = 1/scale;
            // At scale 0.8, a mouse at (820, 610) maps to (1025, 762.5), which floors to (1025,
            // 762). That lies inside Rectangle(1000, 750, 50, 50), so it hits Exit. Contains
            // includes the left and top edges but not the right and bottom.
            if(pos.Contains((int)Math.Floor(InputManager.currentMouseState.X * scale), (int)Math.Floor(InputManager.currentMouseState.Y * scale))) {
                if(this.clicked != null) {
                    this.clicked(this, null);
                }
                return true;
            }
            return false;
        }

        public void Draw(SpriteBatch spriteBatch, float scale) {
            Rectangle scaledpos = new Rectangle(
                (int)Math.Floor(pos.X * scale),
                (int)Math.Floor(pos.Y * scale),
                (int)Math.Floor(pos.Width * scale),
                (int)Math.Floor(pos.Height * scale));
            Fonts.DrawCentered(spriteBatch, Fonts.menufont, text, scaledpos, color);
        }
    }
}
