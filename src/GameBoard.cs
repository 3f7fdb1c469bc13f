/*
 * Declares the enums the board logic shares: movement direction, what occupies a tile, the kind of
 * collision, and the names of the playable characters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Ixmetix
{
    enum Direction
    {
        Up = 0,
        Right = 90,
        Down = 180,
        Left = 270
    }

    enum TileStatus
    {
        Free,
        Wall,
        Item,
        Hole,
        Character,
        OutOfBounds
    }

    enum CollisionType
    {
        Free,
        Wall,
        Hole
    }

    enum CharName
    {
        Ged,
        Tenar,
        Tehanu
    }

}
