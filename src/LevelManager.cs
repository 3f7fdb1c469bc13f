/*
 * Tracks which levels are finished in a small binary save file, builds the seven fixed level
 * boards from hard-coded layouts, and defines the board those levels run on. Storage.path must be
 * set before LoadLS or SaveLS runs. A Levels method creates a Board, then fills its characters,
 * collision map and items. Board answers tile queries through GetStatus, which MoveChar uses to
 * decide each step, push, pull, jump and turn. Clone deep-copies the board's mutable parts so a
 * copy can change without touching the original.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Collections.Generic;
using System;


namespace Ixmetix
{
	class LevelStatus
	{
		/// <summary>
		/// The array length fixes how many booleans LoadLS reads and SaveLS writes; a new instance
		/// has every flag false.
		/// </summary>
		public bool[] levelsFinished = new bool[7];
	}

	static class Storage
	{
		/// <summary>
		/// Directory holding levels.sav; Path.Combine throws ArgumentNullException while this is
		/// still null.
		/// </summary>
		public static string path;

		/// <summary>
		/// Reads one byte-sized boolean per flag, in array order, which is the order SaveLS writes
		/// them.
		/// </summary>
		public static LevelStatus LoadLS()
		{
			string filename = Path.Combine(path, "levels.sav");
			FileStream stream;
			try
			{
				stream = File.Open(filename, FileMode.Open);
			}
			catch(FileNotFoundException)
			{
				// A missing save file is not an error; the result has every level unfinished.
				return new LevelStatus();
			}
			BinaryReader reader = new BinaryReader(stream);

			LevelStatus ret = new LevelStatus();

			for(int i = 0; i < ret.levelsFinished.Length; i++)
			{
				// A file shorter than the flag count makes ReadBoolean throw EndOfStreamException.
				ret.levelsFinished[i] = reader.ReadBoolean();
			}

			reader.Close();
			stream.Close();

			return ret;
		}

		public static void SaveLS(LevelStatus status)
		{
			string filename = Path.Combine(path, "levels.sav");
			// OpenOrCreate does not truncate, but each save writes the same number of bytes from
			// the start of the file, so the old contents are fully replaced.
			FileStream stream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Write);
			BinaryWriter writer = new BinaryWriter(stream);

			for(int i = 0; i < status.levelsFinished.Length; i++)
			{
				writer.Write(status.levelsFinished[i]);
			}

			writer.Close();
			stream.Close();
		}
	}

	static class Levels
	{
		/// <summary>
		/// Level1's layout and characters with every item removed.
		/// </summary>
		public static Board Debug0()
		{
			Board ret = Level1();
			ret.items.Clear();
			return ret;
		}

		public static Board Level1()
		{
			// The third argument is appended to the background texture path, so each level loads
			// its own image.
			Board ret = new Board(12, 9, 1);

			ret.ex = 3;
			ret.ey = 1;

			ret.characters[0] = new Character(CharName.Ged, 10, 4, Direction.Left);
			ret.characters[1] = new Character(CharName.Tehanu, 10, 5, Direction.Left);
			ret.characters[2] = new Character(CharName.Tenar, 10, 6, Direction.Left);

			// The string is read row by row, 12 characters per row: '#' is a wall, 'O' a hole and
			// any other character free floor.
			ret.collisionmap = Board.CollisionmapFromString( 12, 9, 
					"###############.####.######......######..#...####..........##..........##....##.#..#####.###################");

			ret.items.Add(new Item(1, 1, 9, 4, "sud-zboku", new bool[,]{{true}}, false));
			ret.items.Add(new Item(1, 2, 8, 3, "skrina", new bool[,]{{true}, {true}}, false));
			ret.items.Add(new Item(1, 2, 7, 5, "latrina", new bool[,]{{true}, {true}}, false));
			ret.items.Add(new Item(2, 2, 6, 3, "rohovypolicovyregal", new bool[,]{{false, true}, {true, true}}, false));
			ret.items.Add(new Item(2, 2, 4, 2, "rohovypolicovyregal2", new bool[,]{{true, true}, {true, false}}, false));
			ret.items.Add(new Item(3, 2, 1, 4, "sprcha", new bool[,]{{true, true, true}, {false, false, true}}, false));

			return ret;
		}

		public static Board Level2()
		{
			// A 12 by 12 map needs 144 characters in the string below.
			Board ret = new Board(12, 12, 2);

			ret.ex = 10;
			ret.ey = 7;

			ret.characters[0] = new Character(CharName.Ged, 2, 3, Direction.Down);
			ret.characters[1] = new Character(CharName.Tehanu, 2, 4, Direction.Down);
			ret.characters[2] = new Character(CharName.Tenar, 2, 1, Direction.Down);

			ret.collisionmap = Board.CollisionmapFromString( 12, 12,
					"##############.###########.###########.##..#######.#....######......######...#..######.##......##........####......#.#######..##################");

			ret.items.Add(new Item(1, 1, 2, 9, "sud-zboku", new bool[,]{{true}}, false));
			ret.items.Add(new Item(1, 1, 4, 9, "sud-zboku", new bool[,]{{true}}, false));
			ret.items.Add(new Item(1, 1, 5, 9, "sud-zboku", new bool[,]{{true}}, false));
			ret.items.Add(new Item(1, 1, 2, 7, "sud-zboku", new bool[,]{{true}}, false));
			ret.items.Add(new Item(3, 1, 3, 8, "okno", new bool[,]{{true, true, true}}, false));
			ret.items.Add(new Item(2, 2, 2, 5, "rohovypolicovyregal1", new bool[,]{{true, true}, {true, false}}, false));
			ret.items.Add(new Item(2, 2, 5, 7, "rohovypolicovyregal3", new bool[,]{{true, true}, {false, true}}, false));
			ret.items.Add(new Item(2, 2, 5, 5, "rohovypolicovyregal4", new bool[,]{{true, true}, {false, true}}, false));
			ret.items.Add(new Item(2, 1, 5, 4, "skrina2", new bool[,]{{true, true}}, false));

			return ret;
		}

		public static Board Level3()
		{
			Board ret = new Board(12, 14, 3);

			ret.ex = 5;
			ret.ey = 1;

			ret.characters[0] = new Character(CharName.Ged, 6, 8, Direction.Up);
			ret.characters[1] = new Character(CharName.Tehanu, 6, 9, Direction.Up);
			ret.characters[2] = new Character(CharName.Tenar, 5, 9, Direction.Up);

			// This layout contains 'O' characters, so these tiles become holes.
			ret.collisionmap = Board.CollisionmapFromString( 12, 14,
					"#################..#########....########....#######......#####........###....O.....##.O........##..........###........#####......#######..O.#########..#################");
		
			ret.items.Add(new Item(1, 4, 4, 3, "strom4x1", new bool[,]{{true},{true},{true},{true}}, false));
			ret.items.Add(new Item(1, 4, 7, 7, "strom4x1", new bool[,]{{true},{true},{true},{true}}, false));
			ret.items.Add(new Item(3, 1, 4, 7, "strom3x1", new bool[,]{{true, true, true}}, false));
			ret.items.Add(new Item(3, 1, 4, 10, "strom3x1", new bool[,]{{true, true, true}}, false));
			ret.items.Add(new Item(1, 2, 3, 8, "strom2x1", new bool[,]{{true},{true}}, false));
			ret.items.Add(new Item(1, 2, 4, 8, "strom2x1", new bool[,]{{true},{true}}, false));
			ret.items.Add(new Item(2, 1, 8, 8, "strom2x11", new bool[,]{{true, true}}, false));
			ret.items.Add(new Item(2, 1, 6, 2, "strom2x11", new bool[,]{{true, true}}, false));
			ret.items.Add(new Item(3, 2, 7, 5, "strom-zlomeny",  new bool[,]{{false, false, true}, {true, true, true}}, false));

			return ret;
		}

		public static Board Level4()
		{
			// Boards need not be square; this one is 17 wide and 10 high.
			Board ret = new Board(17, 10, 4);


			ret.ex = 15;
			ret.ey = 5;

			ret.characters[0] = new Character(CharName.Ged, 2, 4, Direction.Right);
			ret.characters[1] = new Character(CharName.Tehanu, 14, 1, Direction.Left);
			ret.characters[2] = new Character(CharName.Tenar, 1, 5, Direction.Right);

			ret.collisionmap = Board.CollisionmapFromString( 17, 10, 
					"#####################...OO.O....######...OOOO...#######....O.#...#####......OOO....###.........O.....######..#####..########.........########.........####################");
		
			// The same item name may be added more than once; each call makes a separate Item at
			// its own position.
			ret.items.Add(new Item(3, 1, 4, 1, "okno", new bool[,]{{true, true, true}}, false));
			ret.items.Add(new Item(3, 1, 8, 7, "okno", new bool[,]{{true, true, true}}, false));
			ret.items.Add(new Item(3, 1, 3, 5, "okno", new bool[,]{{true, true, true}}, false));
			ret.items.Add(new Item(2, 2, 4, 2, "schody", new bool[,]{{true, true}, {true, false}}, false));
			ret.items.Add(new Item(2, 2, 5, 7, "manzelskapostel", new bool[,]{{true, true}, {true, true}}, false));
			ret.items.Add(new Item(2, 3, 11, 6, "sibenica", new bool[,]{{false, true}, {false, true}, {true, true}}, false));
			ret.items.Add(new Item(3, 2, 11, 4, "sprcha2", new bool[,]{{true, false, false}, {true, true, true}}, false));
			ret.items.Add(new Item(1, 1, 12, 4, "nocnystolik", new bool[,]{{true}}, false));
			ret.items.Add(new Item(1, 2, 14, 4, "komoda", new bool[,]{{true}, {true}}, false));
			ret.items.Add(new Item(1, 2, 11, 1, "stol2", new bool[,]{{true}, {true}}, false));
			ret.items.Add(new Item(1, 2, 13, 1, "stol", new bool[,]{{true}, {true}}, false));
			ret.items.Add(new Item(2, 2, 12, 2, "rohovypolicovyregal5", new bool[,]{{true, false}, {true, true}}, false));

			return ret;
		}

		public static Board Level5()
		{
			Board ret = new Board(11, 15, 5);

			ret.ex = 5;
			ret.ey = 1;

			ret.characters[0] = new Character(CharName.Ged, 2, 12, Direction.Right);
			ret.characters[1] = new Character(CharName.Tehanu, 3, 12, Direction.Right);
			ret.characters[2] = new Character(CharName.Tenar, 1, 13, Direction.Right);

			ret.collisionmap = Board.CollisionmapFromString( 11, 15,
					"################.########.#..######......#####.....#####.........###.#.....###....#.#..##.........##..#....####........###..#...#.####...#...###.......##############");
		
			ret.items.Add(new Item(3, 3, 4, 4, "luster", new bool[,]{{false, true, false}, {true, true, true}, {false, true, false}}, false));
			ret.items.Add(new Item(3, 1, 6, 8, "okno", new bool[,]{{true, true, true}}, false));
			ret.items.Add(new Item(1, 2, 9, 7, "truhlica", new bool[,]{{true},{true}}, false));
			ret.items.Add(new Item(2, 2, 3, 2, "schody2", new bool[,]{{true, false}, {true, true}}, false));
			ret.items.Add(new Item(2, 3, 5, 9, "stupnevitazov", new bool[,]{{false, true}, {true, true}, {false, true}}, false));

			return ret;
		}

		public static Board Level6()
		{
			// Character positions must land on free tiles of the map, since nothing here checks
			// them.
			Board ret = new Board(13, 15, 6);
			
			ret.ex = 10;
			ret.ey = 1;

			ret.characters[0] = new Character(CharName.Ged, 6, 8, Direction.Up);
			ret.characters[1] = new Character(CharName.Tehanu, 7, 9, Direction.Up);
			ret.characters[2] = new Character(CharName.Tenar, 5, 9, Direction.Up);

			ret.collisionmap = Board.CollisionmapFromString(13, 15, 
					"###############.####..#..###..###.....##.......#...###.#........###......#.####.......#.######.##.##.#####......#..#####.#...#...####.#####..####..........###....###.######...####################");
			
			ret.items.Add(new Item(2, 3, 6, 3, "krb", new bool[,]{{false, true}, {true, true}, {true, false}}, false));
			ret.items.Add(new Item(1, 3, 2, 3, "okno2", new bool[,]{{true}, {true}, {true}}, false));
			ret.items.Add(new Item(1, 1, 1, 6, "nocnystolik", new bool[,]{{true}}, false));
			ret.items.Add(new Item(1, 1, 7, 2, "sud-zboku", new bool[,]{{true}}, false));
			ret.items.Add(new Item(1, 1, 4, 13, "sud-zboku", new bool[,]{{true}}, false));
			ret.items.Add(new Item(1, 1, 6, 9, "zlomena-postel", new bool[,]{{true}}, false));
			ret.items.Add(new Item(1, 1, 7, 8, "zlomena-postel2", new bool[,]{{true}}, false));
			ret.items.Add(new Item(1, 2, 3, 10, "stol2", new bool[,]{{true}, {true}}, false));
			ret.items.Add(new Item(1, 2, 10, 10, "komoda", new bool[,]{{true}, {true}}, false));
			ret.items.Add(new Item(2, 2, 3, 5, "rohovypolicovyregal", new bool[,]{{false, true}, {true, true}}, false));

			return ret;
		}

		public static Board Level7()
		{
			Board ret = new Board(19, 10, 7);

			ret.ex = 13;
			ret.ey = 1;

			ret.characters[0] = new Character(CharName.Ged, 4, 2, Direction.Down);
			ret.characters[1] = new Character(CharName.Tehanu, 4, 3, Direction.Down);
			ret.characters[2] = new Character(CharName.Tenar, 1, 3, Direction.Right);

			ret.collisionmap = Board.CollisionmapFromString( 19, 10, 
					"#######################.########.#######...########..#####....########...#####................##...............######.............#####...########....######.#########.#######################");
			
			// Tenar starts facing Right while the other two face Down; facing matters because
			// MoveChar turns a character before it can step.
			ret.items.Add(new Item(2, 3, 2, 2, "kon", new bool[,]{{true, true}, {false, true}, {true, true}}, false));
			ret.items.Add(new Item(3, 1, 6, 5, "lavicka!", new bool[,]{{true, true, true}}, false));
			ret.items.Add(new Item(3, 1, 9, 5, "lavicka!", new bool[,]{{true, true, true}}, false));
			ret.items.Add(new Item(1, 3, 5, 4, "lavicka!!!", new bool[,]{{true}, {true}, {true}}, false));
			ret.items.Add(new Item(1, 3, 12, 4, "lavicka!!", new bool[,]{{true}, {true}, {true}}, false));

			return ret;
		}


	}

	/// <summary>
	/// Grid state for one level: size, a collision map indexed [x, y], three character slots,
	/// items, and the target tile ex, ey.
	/// </summary>
	class Board : ICloneable
	{
		public Int32 width, height;
		public Int32 ex, ey;
		public CollisionType[,] collisionmap;
		/// <summary>
		/// A slot is set to null once its character reaches ex, ey, so every reader checks for
		/// null.
		/// </summary>
		public Character[] characters;
		public List<BackgroundLayer> backgroundlayers = new List<BackgroundLayer>();
		/// <summary>
		/// Shared by reference between a board and its clones.
		/// </summary>
		Texture2D background;
		public List<Item> items = new List<Item>();

		/// <summary>
		/// Fills the map left to right, wrapping to the next row after w characters; a w by h map
		/// takes w*h characters, and a longer string indexes past the last row and throws.
		/// </summary>
		public static CollisionType[,] CollisionmapFromString(Int32 w, Int32 h, String smap)
		{
			CollisionType[,] ret = new CollisionType[w,h];
			int x = 0, y = 0;
			for(int i = 0; i < smap.Length; i++)
			{
				switch(smap[i])
				{
					case '#':
						ret[x, y] = CollisionType.Wall;
						break;
					case 'O':
						ret[x, y] = CollisionType.Hole;
						break;
					default:
						ret[x, y] = CollisionType.Free;
						break;
				}
				x++;
				if(x >= w)
				{
					x = 0;
					y++;
				}
			}

			return ret;
		}

		/// <summary>
		/// A null id skips loading the texture; Clone uses this and copies the reference instead.
		/// </summary>
		public Board(Int32 width, Int32 height, Int32? id)
		{
			this.width = width;
			this.height = height;
			characters = new Character[3];
			collisionmap = new CollisionType[width, height];
			if(id != null)
				background = TileSet.game.Content.Load<Texture2D>("Textures\\LevelBackgrounds\\" + id);
		}

		#region ICloneable member

		/// <summary>
		/// Collision map, characters and items are copied so moves on the clone leave this board
		/// unchanged; empty character slots stay null.
		/// </summary>
		public object Clone()
		{
			Board b = new Board(width, height, null);
			b.background = background;
			b.ex = this.ex;
			b.ey = this.ey;

			b.collisionmap = (CollisionType[,])collisionmap.Clone();
			for(int i = 0; i < characters.Length; i++)
			{
				if(characters[i] != null)
					b.characters[i] = (Character)characters[i].Clone();
			}

			for(int i = 0; i < items.Count; i++)
			{
				b.items.Add((Item)items[i].Clone());
			}
				
			return b;
		}

		#endregion
		public void Draw(SpriteBatch spriteBatch, LevelScreen ls)
		{
			spriteBatch.Begin();
			float factorx = spriteBatch.GraphicsDevice.Viewport.Width * 0.9f;
			float factory = spriteBatch.GraphicsDevice.Viewport.Height * 0.9f;
			// Tiles are 64 pixels; the scale fits the board into 90% of the viewport and is capped
			// at 1 so it never enlarges. For a 1280 by 720 viewport and a 12 by 9 board: 1152/768
			// = 1.5 and 648/576 = 1.125, so the factor is 1.
			Single factor = Math.Min(factorx / (width * 64), factory / (height * 64));
			factor = Math.Min(factor, 1);

			// Centers the scaled board; in the same example sx = 640 - 384 = 256 and sy = 360 -
			// 288 = 72.
			Single sx = spriteBatch.GraphicsDevice.Viewport.Width / 2f - factor * 64 * width / 2;
			Single sy = spriteBatch.GraphicsDevice.Viewport.Height / 2f - factor * 64 * height / 2;

			spriteBatch.Draw(background, new Vector2(sx, sy), null, Color.White, 0, Vector2.Zero, factor, SpriteEffects.None, 0);

			for(Int32 x = 0; x < width; x++)
			{
				for(Int32 y = 0; y < height; y++)
				{
					foreach(Item i in items)
						i.Draw(spriteBatch, sx, sy, factor);

					for(Int32 i = 0; i < characters.Length; i++)
					{
						if(characters[i] != null)
						characters[i].Draw(spriteBatch, sx, sy, factor, i == ls.activechar);
					}
				}
			}

			spriteBatch.End();
		}

		/// <summary>
		/// Same query when the caller does not need the blocking character's index.
		/// </summary>
		public TileStatus GetStatus(Int32 charid, Int32 x, Int32 y, out Item item)
		{
			int cx;
			return GetStatus(charid, x, y, out item, out cx);
		}

		/// <summary>
		/// Checks in a fixed order: bounds, wall, item, hole, character. charid -1 means no asking
		/// character.
		/// </summary>
		public TileStatus GetStatus(Int32 charid, Int32 x, Int32 y, out Item item, out Int32 bcharid)
		{
			item = null;
			bcharid = -1;

			if(x >= width || x < 0 || y >= height || y < 0)
				return TileStatus.OutOfBounds;

			if(collisionmap[x,y] == CollisionType.Wall)
				return TileStatus.Wall;

			foreach(Item i in items)
			{
				if(i.IsOn(x, y))
				{
					item = i;
					break;
				}
			}

			// A hole outranks an item on the same tile, but item stays set, so callers can tell a
			// covered hole from a bare one.
			if(collisionmap[x,y] == CollisionType.Hole)
				return TileStatus.Hole;

			if(item != null)
				return TileStatus.Item;

			for(Int32 i = 0; i < characters.Length; i++)
			{
				// Set before the null check, so bcharid names the matching character only when
				// Character is returned.
				bcharid = i;
				Character c = characters[i];

				if(c == null)
					continue;

				if(c.x == x && c.y == y)
					return TileStatus.Character;

				// The second tile of each character blocks everyone except Tenar, so Tenar is
				// tested only against head tiles.
				if(charid == -1 || characters[charid].charname != CharName.Tenar)
					if(c.secondx == x && c.secondy == y)
						return TileStatus.Character;
			}

			return TileStatus.Free;
		}


		/// <summary>
		/// Returns true only when the character stepped, jumped or turned; a blocked step or turn
		/// returns false.
		/// </summary>
		public Boolean MoveChar(Int32 charid, Direction direction)
		{
			// Facing a new direction costs a call: a character only moves when it already faces
			// the requested way.
			if(characters[charid].direction == direction)
			{
				bool moved = false;
				
				Int32 deltax = direction == Direction.Left ? -1 : direction == Direction.Right ? 1 : 0;
				Int32 deltay = direction == Direction.Down ? 1 : direction == Direction.Up ? -1 : 0;

				Int32 newx = characters[charid].x + deltax;
				Int32 newy = characters[charid].y + deltay;

				// Tenar tests the tile two steps ahead and steps back by one when the move is
				// allowed, so the net move is still one tile. Tenar at (5, 9) moving Up tests (5,
				// 7) and ends on (5, 8).
				if(characters[charid].charname == CharName.Tenar)
				{
					newx += deltax;
					newy += deltay;
				}


				Boolean pull = false;

				// Only Ged pulls, and only while a Shift key is held.
				if(characters[charid].charname == CharName.Ged)
				{
					if(InputManager.IsKeyPressed(Keys.RightShift) || InputManager.IsKeyPressed(Keys.LeftShift))
						pull = true;
				}

				Boolean canmove = false;

				Boolean skip = false;
				Item item;
				TileStatus status = GetStatus(charid, newx, newy, out item);
				if(status == TileStatus.Free)
					canmove = true;
				else if( status == TileStatus.Item && characters[charid].charname == CharName.Tehanu)
				{
					List<Item> itempush;
					// CanMove returns the chain of items the push would move, or null when it is
					// blocked.
					itempush = item.CanMove(this, deltax, deltay, null, new int[] { charid });
					if(itempush != null)
					{
						Boolean heavy = false;
						foreach(Item i in itempush)
							if(i.heavy)
							{
								heavy = true;
								break;
							}

						// One heavy item anywhere in the chain blocks the whole push, and Tehanu
						// stays put.
						if(!heavy)
						{
							canmove = true;
							moved = true;
							for(Int32 i = 0; i < itempush.Count; i++)
							{
								itempush[i].x += deltax;
								itempush[i].y += deltay;
							}
									
						}
					}
				}
				else if(status == TileStatus.Hole && item == null && characters[charid].charname == CharName.Tehanu)
				{
					// Only Tehanu jumps, and only over a hole with no item on it; the landing tile
					// one past the hole must be Free, and the character then moves two tiles.
					status = GetStatus(charid, newx + deltax, newy + deltay, out item);
					if(status == TileStatus.Free)
					{
						canmove = true;
						newx += deltax;
						newy += deltay;
						skip = true;
					}
				}

				if(canmove)
				{
					// Undoes Tenar's extra look-ahead step.
					if(characters[charid].charname == CharName.Tenar)
					{
						newx += -deltax;
						newy += -deltay;
					}

					if(pull)
					{
						//check for pulling
						Item itempull;
						// Looks at the tile just behind the character's old position. Ged at (4,
						// 2) moving Down to (4, 3) checks (4, 1), and an item there moves to (4,
						// 2).
						GetStatus(charid, newx - 2 * deltax, newy - 2 * deltay, out itempull);
						if(itempull != null)
						{
							List<Item> itempush;
							itempush = itempull.CanMove(this, deltax, deltay, null, new int[] { charid });
							if(itempush != null)
							{
								// A heavy item anywhere in the chain stops the pull, and only the
								// pull; the character still moves.
								Boolean heavy = false;
								foreach(Item i in itempush)
									if(i.heavy)
									{
										heavy = true;
										break;
									}

								if(!heavy)
								{
									moved = true;
									foreach(Item i in itempush)
									{
										i.x += deltax;
										i.y += deltay;
									}
								
								}
							}
						}

					}

					characters[charid].x = newx;
					characters[charid].y = newy;
					// Reaching ex, ey with the head tile, or with Tenar's second tile, removes the
					// character from the board.
					if(newx == ex && newy == ey || (characters[charid].charname == CharName.Tenar && characters[charid].secondx == ex && characters[charid].secondy == ey))
						characters[charid] = null;

					Boolean itemfall = false;
					if(moved)
					{
						// After a push or pull, any item that now sits on a hole is removed; the
						// index is stepped back so the element shifted into slot i is not skipped.
						for(Int32 i = 0; i < items.Count; i++)
						{
							if(items[i].OnHole(this))
							{
								items.RemoveAt(i);
								i--;
								itemfall = true;
							}
						}
					}

					// One sound per move, by priority: fall, then push, then jump, then steps.
					if(itemfall)
						AudioManager.Instance.Play("Fall");
					else if(moved)
						AudioManager.Instance.Play("Push");
					else if(skip)
						AudioManager.Instance.Play("Jump");
					else if(canmove)
					{
						// The slot may be null here after reaching ex, ey, so the plain step sound
						// plays.
						if(characters[charid] != null && characters[charid].charname == CharName.Tenar)
							AudioManager.Instance.Play("XoditkoSteps");
						else
							AudioManager.Instance.Play("Steps");
					}

					if(canmove)
						return true;
				}

			}
			else  //turning
			{
                // Directions are handled as degrees, wrapping at 360. A change above 180, or
                // between -270 and 0, turns by -90, otherwise by +90: 0 to 270 gives -90, and 270
                // to 0 gives -270, so +90. A 180 change takes two calls.
                Int32 dirchange = (Int32)direction - (Int32)characters[charid].direction;

                Int32 dir = 90;
				if(dirchange > 180 || dirchange < 0 && dirchange > -270)
					dir = -90;

                if (characters[charid].charname == CharName.Tenar)
				{
					// Tenar covers two tiles, x/y and secondx/secondy. This offset from the head
					// to the second tile is rotated a quarter turn; then both the tile beside the
					// head and the tile diagonal from it must be Free.
					Int32 newdeltax = characters[charid].secondx - characters[charid].x;
					Int32 newdeltay = characters[charid].secondy - characters[charid].y;
					Int32 xnewdeltax = newdeltax;
					Int32 xnewdeltay = newdeltay;

					// Turning by +90 maps the offset (dx, dy) to (-dy, dx), and -90 maps it to
					// (dy, -dx). From offset (0, 1), +90 gives (-1, 0).
					if(dir == 90)
					{
						Int32 odeltax = newdeltax;
						newdeltax = -newdeltay;
						newdeltay = odeltax;
					}
					else
					{
						Int32 odeltax = newdeltax;
						newdeltax = newdeltay;
						newdeltay = -odeltax;
					}

					// The sum of old and new offsets is the diagonal tile the body sweeps through;
					// in the example (-1, 1).
					xnewdeltax += newdeltax;
					xnewdeltay += newdeltay;

					Item item;
					TileStatus newstatus = GetStatus(charid, characters[charid].x + newdeltax, characters[charid].y + newdeltay, out item);
					TileStatus xnewstatus = GetStatus(charid, characters[charid].x + xnewdeltax, characters[charid].y + xnewdeltay, out item);
					// If either tile is not Free, the turn is tried the other way, using the
					// mirrored side tile and the diagonal next to it.
					if(newstatus != TileStatus.Free || xnewstatus != TileStatus.Free)
					{
						newdeltax = -newdeltax;
						newdeltay = -newdeltay;
						// The mirrored diagonal is the old offset plus the negated new one: (-1,
						// 1) + (2, 0) = (1, 1).
						xnewdeltax += 2 * newdeltax;
						xnewdeltay += 2 * newdeltay;

						newstatus = GetStatus(charid, characters[charid].x + newdeltax, characters[charid].y + newdeltay, out item);
						xnewstatus = GetStatus(charid, characters[charid].x + xnewdeltax, characters[charid].y + xnewdeltay, out item);
						// When both sides are blocked, dir becomes 0 and the character does not
						// turn; otherwise it turns the opposite way from the one asked for.
						if(newstatus != TileStatus.Free || xnewstatus != TileStatus.Free)
							dir = 0;
						else
							dir = -dir;
					}

				}

				// Adding ±90 can step outside 0 to 359, so the next lines fold the value back into
				// that range.
				characters[charid].direction += dir;
				if(characters[charid].direction >= (Direction)360)
					characters[charid].direction -= 360;
				if (characters[charid].direction < (Direction)0)
					characters[charid].direction += 360;

				if(dir != 0 && characters[charid].charname == CharName.Tenar)
					AudioManager.Instance.Play("Xoditko");

				// A blocked turn, with dir 0, falls through and returns false.
				if(dir != 0)
					return true;
			}

			return false;
		}


	}
}
