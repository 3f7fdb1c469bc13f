/*
 * A character standing on one board cell and facing a direction, drawn as a sprite rotated by that
 * direction. Its texture is loaded by name at construction. The active-marker texture is loaded
 * once and shared by every instance. Clone is shallow, so copies share the textures. A Tenar also
 * occupies the cell in front of it, which secondx and secondy report.
 */
namespace Ixmetix {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class Character : System.ICloneable {
        public CharName charname;
        public int x;
        public int y;
        public Direction direction;
        Texture2D texture;
        static Texture2D aktivnytexture;

        /// <summary>
        /// For a Tenar at x = 3 facing Left this gives 2, and facing Up or Down it gives 3. Other
        /// characters give -1, meaning no second cell.
        /// </summary>
        public int secondx {
            get {
                if(this.charname == CharName.Tenar) {
                    return this.x + (this.direction == Direction.Left ? -1 : this.direction == Direction.Right ? 1 : 0);
                } else {
                    return -1;
                }
            }
        }

        public int secondy {
            get {
                if(this.charname == CharName.Tenar) {
                    return this.y + (this.direction == Direction.Up ? -1 : this.direction == Direction.Down ? 1 : 0);
                } else {
                    return -1;
                }

            }
        }

        public Character(CharName charname, int x, int y, Direction direction) {
            this.charname = charname;
            // The asset name is the enum value's name, so every CharName needs a matching texture.
            this.texture = TileSet.game.Content.Load<Texture2D>(@"Textures\Characters\" + charname.ToString());
            if(Character.aktivnytexture == null) {
                Character.aktivnytexture = TileSet.game.Content.Load<Texture2D>(@"Textures\Characters\aktivny");
            }
            this.x = x;
            this.y = y;
            this.direction = direction;
        }

        public object Clone() {
            return this.MemberwiseClone();
        }

        public void Draw(SpriteBatch spriteBatch, float sx, float sy, float scale, bool active) {
            if(active) {
                // Cells are 64 px and the sprite is placed at the cell centre: x = 2, scale 0.5,
                // sx = 0 gives 64 + 16 = 80. The marker is drawn first at 80 % size so the
                // character covers it.
                spriteBatch.Draw(aktivnytexture, new Vector2(sx + this.x * 64 * scale + 32 * scale, sy + this.y * 64 * scale + 32 * scale), null, Color.White, 0f, new Vector2(32, 32), scale * 0.8f, SpriteEffects.None, 0);
            }
            // The direction's integer value is used as degrees. A Tenar pivots 96 px down its
            // texture, so its sprite reaches beyond its own cell and turns with it.
            spriteBatch.Draw(texture, new Vector2(sx + this.x * 64 * scale + 32 * scale, sy + this.y * 64 * scale + 32 * scale), null, Color.White, MathHelper.ToRadians((int)direction), new Vector2(32, this.charname == CharName.Tenar ? 96 : 32), scale, SpriteEffects.None, 0);
        }
    }
}
