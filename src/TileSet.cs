/*
 * Caches one texture per tile-set name and draws 64×64 cells from it. A Tile names a set plus a
 * cell column and row. Creating a Tile loads its set through GetTileSet, so later drawing finds
 * the set already cached. The static game reference must be set before any set loads.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Ixmetix
{
    struct Tile
    {
        public string name;
        public int tx;
        public int ty;
        public float rotation;
        public SpriteEffects effects;

        // create pre-loaded Tile instance
        public Tile(string name, int tx, int ty, float rotation, SpriteEffects effects)
        {
            this.name = name;
            this.tx = tx;
            this.ty = ty;
            this.rotation = rotation;
            this.effects = effects;

            // The result is discarded; the call only loads and caches the set.
            TileSet.GetTileSet(name);
        }
    }

    class TileSet
    {
        static Dictionary<string, TileSet> tilesets = new Dictionary<string,TileSet>();
        public static Game game;

        public Texture2D texture;

        /// <summary>
        /// Lazy cache keyed by name. The first request loads the texture, and every later request
        /// returns the same instance.
        /// </summary>
        public static TileSet GetTileSet(string name)
        {
            if (!tilesets.ContainsKey(name))
            {
                tilesets.Add(name, new TileSet(name));
            }
            return tilesets[name];
        }

        TileSet(string name)
        {
            texture = game.Content.Load<Texture2D>("Textures\\TileSets\\" + name);
        }

        /// <summary>
        /// The source rectangle comes from the cell coordinates: tx 2, ty 1 gives (128, 64, 64,
        /// 64). The origin is Vector2.Zero, so rotation turns the tile around its top-left corner.
        /// </summary>
        public void DrawTile(SpriteBatch spriteBatch, int tx, int ty, Vector2 position, float rotation, float scale, SpriteEffects effects)
        {
            spriteBatch.Draw(
                    texture,
                    position,
                    new Rectangle(tx * 64, ty * 64, 64, 64),
                    Color.White,
                    rotation,
                    Vector2.Zero,
                    scale,
                    effects,
                    0);
        }

        public static void DrawTile(SpriteBatch spriteBatch, Tile tile, Vector2 position, float scale)
        {
            TileSet ts = GetTileSet(tile.name);

            ts.DrawTile(spriteBatch, tile.tx, tile.ty, position, tile.rotation, scale, tile.effects);
        }

    }
}
