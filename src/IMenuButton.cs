/*
 * Contract for a menu button that can report whether it was clicked and draw itself, both at a
 * given scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Ixmetix
{
    interface IMenuButton
    {
        bool CheckClick(float scale);
        void Draw(SpriteBatch spriteBatch, float scale);
    }
}
