/*
 * Checks the level rules on the shared game thread, where each test hands one action to game.Run.
 * Most tests build a Board from Levels, set a character with Place and call MoveChar, then check
 * the bool it returns and the new positions. The rest open a LevelScreen over a MainMenuScreen and
 * drive it with Press and Click, reaching the private board through GameFixture.Field. The tests
 * treat characters[0] as Ged, [1] as Tehanu and [2] as Tenar.
 */
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Ixmetix.Tests
{
    /// <summary>
    /// Joining the Game collection gives every test class one shared GameFixture, so the tests run
    /// one at a time against a single game, and held keys and the save file carry over between
    /// them.
    /// </summary>
    [Collection("Game")]
    public class LevelTests
    {
        readonly GameFixture game;

        public LevelTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Writes position and facing without going through MoveChar, so nothing checks that the
        /// tile is free; secondx and secondy are left unchanged.
        /// </summary>
        static void Place(Character c, int x, int y, Direction direction)
        {
            c.x = x;
            c.y = y;
            c.direction = direction;
        }

        [Fact]
        public void EachLevelOpensWithBackgroundItemsAndThreeCharacters()
        {
            game.Run(gameTime =>
            {
                for (int id = 1; id <= 7; id++)
                {
                    LevelScreen screen = new LevelScreen(id);
                    // Show empties the stack first, so only the map and this level are live; the
                    // background needs 64 pixels per tile, so a board 10 tiles wide needs a
                    // 640-pixel texture.
                    game.Show(new MainMenuScreen(), screen);
                    Board board = GameFixture.Field<Board>(screen, "board");
                    Texture2D background = GameFixture.Field<Texture2D>(board, "background");
                    Assert.Equal(board.width * 64, background.Width);
                    Assert.Equal(board.height * 64, background.Height);
                    Assert.NotEmpty(board.items);
                    Assert.All(board.characters, Assert.NotNull);
                    game.Game.screenManager.Draw(gameTime);
                }
            });
        }

        [Fact]
        public void AnotherDirectionOnlyTurnsAndTheSameKeyMoves()
        {
            game.Run(gameTime =>
            {
                Board b = Levels.Level1();
                Character tehanu = b.characters[1];
                // A direction other than the one faced only turns: MoveChar still returns true and
                // the position stays (10, 5), and the second Left is a real step to (9, 5).
                Assert.True(b.MoveChar(1, Direction.Down));
                Assert.Equal((10, 5, Direction.Down), (tehanu.x, tehanu.y, tehanu.direction));
                Assert.True(b.MoveChar(1, Direction.Left));
                Assert.Equal((10, 5, Direction.Left), (tehanu.x, tehanu.y, tehanu.direction));
                Assert.True(b.MoveChar(1, Direction.Left));
                Assert.Equal((9, 5), (tehanu.x, tehanu.y));
            });
        }

        [Fact]
        public void TehanuPushesAChainUntilAWallBlocksIt()
        {
            game.Run(gameTime =>
            {
                Board b = Levels.Level2();
                Item first, second;
                b.GetStatus(-1, 4, 9, out first);
                b.GetStatus(-1, 5, 9, out second);
                Place(b.characters[1], 3, 9, Direction.Right);

                // Facing right from (3, 9), Tehanu pushes the whole chain one tile: the items go
                // to 5 and 6 and she takes 4.
                Assert.True(b.MoveChar(1, Direction.Right));
                Assert.Equal((5, 9, 6, 9), (first.x, first.y, second.x, second.y));
                Assert.Equal(4, b.characters[1].x);

                // Once the front item is blocked, the push fails as a whole: false is returned and
                // nothing moves.
                Assert.False(b.MoveChar(1, Direction.Right));
                Assert.Equal((5, 6), (first.x, second.x));
                Assert.Equal(4, b.characters[1].x);

                // Only Tehanu pushes.
                Place(b.characters[0], 1, 9, Direction.Right);
                Item barrel;
                b.GetStatus(-1, 2, 9, out barrel);
                // Ged already faces right, so this is a step, not a turn, and it is refused.
                Assert.False(b.MoveChar(0, Direction.Right));
                Assert.Equal((1, 2), (b.characters[0].x, barrel.x));
            });
        }

        [Fact]
        public void GedPullsTheItemBehindHimOnlyWithShift()
        {
            game.Run(gameTime =>
            {
                foreach (bool shift in new[] { false, true })
                {
                    Board b = Levels.Level1();
                    Item barrel;
                    b.GetStatus(-1, 9, 4, out barrel);
                    barrel.x = 8;
                    barrel.y = 2;
                    Place(b.characters[0], 7, 2, Direction.Left);
                    GameFixture.Hold(shift ? new[] { Keys.LeftShift } : new Keys[0]);

                    Assert.True(b.MoveChar(0, Direction.Left));
                    Assert.Equal(6, b.characters[0].x);
                    // Ged reaches 6 either way; only with Shift held does the barrel behind him
                    // follow to 7.
                    Assert.Equal(shift ? 7 : 8, barrel.x);
                }
                // Clears the held keys so later tests on the shared fixture do not run with Shift
                // down.
                GameFixture.Hold();
            });
        }

        [Fact]
        public void TehanuJumpsASingleHoleOntoAFreeTileAndNobodyWalksIntoIt()
        {
            game.Run(gameTime =>
            {
                Board b = Levels.Level3();
                Character ged = b.characters[0], tehanu = b.characters[1];
                Place(tehanu, 1, 7, Direction.Right);
                // From (1, 7) she lands on (3, 7), clearing the hole at (2, 7).
                Assert.True(b.MoveChar(1, Direction.Right));
                Assert.Equal((3, 7), (tehanu.x, tehanu.y));

                Place(ged, 1, 7, Direction.Right);
                Assert.False(b.MoveChar(0, Direction.Right));
                Assert.Equal((1, 7), (ged.x, ged.y));

                // The landing tile is taken by Ged, so Tehanu does not jump back.
                tehanu.direction = Direction.Left;
                // Her facing was set by hand, so this is a jump, and it fails because Ged is on
                // the landing tile (1, 7).
                Assert.False(b.MoveChar(1, Direction.Left));
                Assert.Equal((3, 7), (tehanu.x, tehanu.y));
            });
        }

        [Fact]
        public void TenarIsTwoTilesLongWhenMovingAndTurning()
        {
            game.Run(gameTime =>
            {
                Board b = Levels.Level1();
                Character tenar = b.characters[2];
                // The tile past her head (9, 6) is a wall.
                Assert.False(b.MoveChar(2, Direction.Left));
                Assert.Equal(10, tenar.x);

                Place(tenar, 4, 6, Direction.Left);
                Assert.True(b.MoveChar(2, Direction.Left));
                // After the step her head is at (3, 6) and her second tile is at (2, 6), one tile
                // further in the facing direction.
                Assert.Equal((3, 6, 2, 6), (tenar.x, tenar.y, tenar.secondx, tenar.secondy));

                // Turning up sweeps (3, 5), an item, and the other way (3, 7), a wall.
                Assert.False(b.MoveChar(2, Direction.Up));
                // With both turns blocked, the call returns false and her direction is unchanged.
                Assert.Equal(Direction.Left, tenar.direction);

                // Turning right from up is blocked by the item at (3, 5), so she turns left.
                Place(tenar, 2, 6, Direction.Up);
                // Asking for Right returns true, yet she ends up facing Left, and the second tile
                // is recomputed to (1, 6).
                Assert.True(b.MoveChar(2, Direction.Right));
                Assert.Equal(Direction.Left, tenar.direction);
                Assert.Equal((1, 6), (tenar.secondx, tenar.secondy));
            });
        }

        [Fact]
        public void AnItemPushedWhollyOverHolesFalls()
        {
            game.Run(gameTime =>
            {
                Board b = Levels.Level4();
                Item table;
                b.GetStatus(-1, 12, 4, out table);
                // Placing the table just right of Tehanu means one push moves it to where the test
                // expects holes under all of it.
                table.x = 7;
                table.y = 3;
                Place(b.characters[1], 6, 3, Direction.Right);
                int count = b.items.Count;

                Assert.True(b.MoveChar(1, Direction.Right));
                Assert.DoesNotContain(table, b.items);
                // The count falls by exactly one, so only the table was removed, and Tehanu takes
                // its old tile.
                Assert.Equal(count - 1, b.items.Count);
                Assert.Equal(7, b.characters[1].x);
            });
        }

        [Fact]
        public void ACharacterOnTheExitLeavesAndTabSkipsItsSlot()
        {
            game.Run(gameTime =>
            {
                LevelScreen screen = new LevelScreen(1);
                game.Show(new MainMenuScreen(), screen);
                Board b = GameFixture.Field<Board>(screen, "board");
                Place(b.characters[1], 3, 2, Direction.Up);
                screen.activechar = 1;

                game.Press(gameTime, Keys.Up);
                // The slot of a character that has left becomes null instead of being removed, so
                // the indexes stay fixed, and control passes to slot 2.
                Assert.Null(b.characters[1]);
                Assert.Equal(2, screen.activechar);
                // Tab cycles through live slots only: from 2 to 0, then from 0 straight to 2,
                // skipping the empty slot 1.
                game.Press(gameTime, Keys.Tab);
                Assert.Equal(0, screen.activechar);
                game.Press(gameTime, Keys.Tab);
                Assert.Equal(2, screen.activechar);
            });
        }

        [Fact]
        public void BackRestoresTheBoardFromBeforeEachMove()
        {
            game.Run(gameTime =>
            {
                LevelScreen screen = new LevelScreen(1);
                game.Show(new MainMenuScreen(), screen);
                screen.activechar = 1;
                // Tehanu starts at (10, 5) facing left, so Left steps her to (9, 5) and Down only
                // turns her.
                game.Press(gameTime, Keys.Left);
                game.Press(gameTime, Keys.Down);

                // Reads the board field on every call, so the checks hold whether Back restores
                // the board in place or swaps in another Board object.
                Character Tehanu() => GameFixture.Field<Board>(screen, "board").characters[1];
                Assert.Equal((9, 5, Direction.Down), (Tehanu().x, Tehanu().y, Tehanu().direction));
                // Each Back undoes one MoveChar call, turns included: first the turn down, then
                // the step left.
                game.Press(gameTime, Keys.Back);
                Assert.Equal((9, 5, Direction.Left), (Tehanu().x, Tehanu().y, Tehanu().direction));
                game.Press(gameTime, Keys.Back);
                Assert.Equal((10, 5, Direction.Left), (Tehanu().x, Tehanu().y, Tehanu().direction));
                game.Press(gameTime, Keys.Back);
                Assert.Equal((10, 5), (Tehanu().x, Tehanu().y));
            });
        }

        [Fact]
        public void FinishingALevelSavesItShowsTheStoryAndMarksTheMap()
        {
            game.Run(gameTime =>
            {
                // An earlier test may have saved other levels, so the save is deleted first.
                File.Delete(Path.Combine(Storage.path, "levels.sav"));
                MainMenuScreen map = new MainMenuScreen();
                game.Show(map);
                // At the 0.75 scale, window pixel (136, 605) is map pixel (181.3, 806.7), inside
                // the first marker.
                game.Click(gameTime, 136, 605);
                LevelScreen level = Assert.IsType<LevelScreen>(game.Top);
                Assert.Equal(1, level.levelid);

                Board b = GameFixture.Field<Board>(level, "board");
                // Emptying the other two slots makes Tehanu the last character, so her step onto
                // the exit finishes the level.
                b.characters[0] = null;
                b.characters[2] = null;
                Place(b.characters[1], 3, 2, Direction.Up);
                level.activechar = 1;
                game.Press(gameTime, Keys.Up);

                Assert.True(File.Exists(Path.Combine(Storage.path, "levels.sav")));
                // Only index 0 is saved, and the same map instance marks its first button without
                // being rebuilt.
                Assert.Equal(new[] { true, false, false, false, false, false, false }, Storage.LoadLS().levelsFinished);
                Assert.IsType<StoryScreen>(game.Top);
                Assert.DoesNotContain(level, game.Game.screenManager.GetScreens());
                object marker = GameFixture.Field<System.Collections.Generic.List<IMenuButton>>(map, "buttons")[0];
                Assert.True(GameFixture.Field<bool>(marker, "issolved"));
            });
        }
    }
}
