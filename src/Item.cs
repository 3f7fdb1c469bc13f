/*
 * A movable piece made of a bool mask over width × height cells anchored at x, y. IsOn tests
 * whether a board cell is covered. OnHole tests whether every covered cell is a hole in the
 * board's collision map. CanMove finds out recursively whether a push by dx, dy is possible and
 * gathers every item that would move with it. Clone is shallow, so clones share the shape array
 * and texture.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ixmetix {
    internal class Item : System.ICloneable {
        public int width;
        public int height;
        public int x;
        public int y;
        public bool[,] shape;
        Texture2D texture;

        public bool heavy;

        public Item(int width, int height, int x, int y, string texture, bool[,] shape, bool heavy) {
            this.width = width;
            this.height = height;
            this.x = x;
            this.y = y;
            this.texture = TileSet.game.Content.Load<Texture2D>(@"Textures\Items\" + texture);
            // The caller's array is kept, so the shape is shared rather than copied.
            this.shape = shape;
            this.heavy = heavy;
        }

        public object Clone() {
            return this.MemberwiseClone();
        }

        public bool IsOn(int xx, int yy) {
            for(int cx = 0; cx < width; ++cx) {
                for(int cy = 0; cy < height; ++cy) {
                    // The mask is indexed [row, column]. For an item at (2, 5), shape[0, 1] true
                    // covers cell (3, 5).
                    if(shape[cy, cx] && (x + cx == xx) && (y + cy == yy)) {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool OnHole(Board board) {
            for(int cx = 0; cx < width; ++cx) {
                for(int cy = 0; cy < height; ++cy) {
                    // Every covered cell must lie inside the collision map. A mask with no true
                    // cells counts as on a hole.
                    if(shape[cy, cx] && board.collisionmap[x + cx, y + cy] != CollisionType.Hole) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns every item that moves along with this one, this one included, or null if the
        /// push is blocked. When sitems is given it is filled and returned as the same list, so it
        /// keeps its additions even when the push fails.
        /// </summary>
        public List<Item> CanMove(Board board, int dx, int dy, List<Item> sitems, int[] ignorechars) {
            List<Item> items = new List<Item>();
            if(sitems != null) {
                items = sitems;
            }
            // Adding this item before testing stops recursion loops. An item reached again through
            // a chain counts as already moving.
            items.Add(this);

            bool cont = true;
            for(int cx = 0; cx < width && cont; ++cx) {
                for(int cy = 0; cy < height && cont; ++cy) {
                    if(shape[cy, cx]) {
                        Item item;
                        int charid;
                        // Only the target cells of filled mask cells are tested.
                        TileStatus status = board.GetStatus(-1, this.x + cx + dx, this.y + cy + dy, out item, out charid);
                        switch(status) {
                            case TileStatus.Free:
                                break;
                            case TileStatus.Hole:
                                break;
                            case TileStatus.Character:
                                bool ignore = false;
                                // Characters whose id is in ignorechars do not block. ignorechars
                                // must be non-null once a character is met.
                                for(int c = 0; c < ignorechars.Length; c++) {
                                    if(charid == ignorechars[c]) {
                                        ignore = true;
                                        break;
                                    }
                                }
                                if(!ignore) {
                                    cont = false;
                                }
                                break;
                            case TileStatus.Item:
                                // Items already gathered, this one included, do not block.
                                if(items.Contains(item)) {
                                    break;
                                } else {
                                    // Pushing A right into B recurses on B with the same list. If
                                    // B's target cells are free, the result is [A, B]. If B is
                                    // blocked, null makes A blocked too.
                                    List<Item> il = item.CanMove(board, dx, dy, items, ignorechars);
                                    if(il == null) {
                                        cont = false;
                                        break;
                                    } else {
                                        foreach(Item i in il) {
                                            if(!items.Contains(i)) {
                                                items.Add(i);
                                            }
                                        }
                                        break;
                                    }
                                }
                            default:
                                // Any other status blocks the push.
                                cont = false;
                                break;
                        }
                    }
                }
            }
            if(cont) {
                return items;
            } else {
                return null;
            }
        }

        public void Draw(SpriteBatch spriteBatch, float sx, float sy, float scale) {
            // Items are drawn from the top-left of their anchor cell, while characters are centred
            // on theirs.
            spriteBatch.Draw(texture, new Vector2(sx + x * 64 * scale, sy + this.y * 64 * scale), null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }
    }
}
