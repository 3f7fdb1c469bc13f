/*
 * Keeps the keyboard and mouse states from this update and the previous one, so callers can tell a
 * held key from one just pressed. Update shifts current to previous before sampling, so it should
 * run once per frame before screens read input.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Ixmetix
{
    static class InputManager
    {
        public static KeyboardState currentKeyboardState;
        public static KeyboardState previousKeyboardState;
        public static MouseState currentMouseState;
        public static MouseState previousMouseState;

        public static bool IsKeyPressed(Keys key)
        {
            return currentKeyboardState.IsKeyDown(key);
        }

        /// <summary>
        /// True only on the first update in which the key is down; while the key stays held, the
        /// previous state also shows it down and this returns false.
        /// </summary>
        public static bool IsKeyTriggered(Keys key)
        {
            return currentKeyboardState.IsKeyDown(key) && previousKeyboardState.IsKeyUp(key);
        }

        public static void Update()
        {
            previousKeyboardState = currentKeyboardState;
            currentKeyboardState = Keyboard.GetState();

            previousMouseState = currentMouseState;
            currentMouseState = Mouse.GetState();
        }
    }
}
