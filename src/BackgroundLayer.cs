/*
 * A grid of tiles with a size and an offset, where Fill stamps one tile over a rectangle. Being a
 * struct, copies get their own size and position fields but share the tiles array.
 */
namespace Ixmetix {
    using Microsoft.Xna.Framework.Graphics;

    internal struct BackgroundLayer {
        public int width;
        public int height;
        public int x;
        public int y;

        public Tile[,] tiles;

        public BackgroundLayer(int width, int height, int x, int y) {
            this.width = width;
            this.height = height;
            this.x = x;
            this.y = y;
            this.tiles = new Tile[width, height];
        }

        /// <summary>
        /// The end bounds are exclusive, so Fill(0, 0, 2, 3, t) sets 6 cells. Indices outside the
        /// grid throw.
        /// </summary>
        public void Fill(int sx, int sy, int ex, int ey, Tile t) {
            for (int cx = sx; cx < ex; ++cx) {
                for (int cy = sy; cy < ey; ++cy) {
                    this.tiles[cx, cy] = t;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, float sx, float sy, float scale) {
            for (int cx = 0; cx < this.width; ++cx) {
                for (int cy = 0; cy < this.height; ++cy) {
                    Tile t = this.tiles[cx, cy];
                }
            }
        }
    }
}
