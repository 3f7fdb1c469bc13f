/*
 * Checks the map, story, credits, audio and saved progress on the shared game thread. Clicks are
 * given in window pixels, which the map divides by its scale. Markers reads the private solved
 * flag of each level marker in list order. The music test polls across many separate Run calls so
 * the game keeps running frames between checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Ixmetix.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture game;

        public MenuTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Keeps only the LevelButton entries, so other menu buttons do not shift the indexes.
        /// </summary>
        static bool[] Markers(MainMenuScreen map)
        {
            return GameFixture.Field<List<IMenuButton>>(map, "buttons").OfType<LevelButton>()
                .Select(marker => GameFixture.Field<bool>(marker, "issolved")).ToArray();
        }

        [Fact]
        public void MapOpensLevelsAndCreditsAndClosesOnExitOrEscape()
        {
            game.Run(gameTime =>
            {
                MainMenuScreen map = new MainMenuScreen();
                game.Show(map);
                // 1280x1024 map pixels in a 1024x768 window: every position is scaled by 0.75.
                Assert.Equal(0.75f, GameFixture.Field<float>(map, "scale"));
                // (430, 512) is map pixel (573.3, 682.7), which the test expects to hit the level
                // 3 marker.
                game.Click(gameTime, 430, 512);
                Assert.Equal(3, Assert.IsType<LevelScreen>(game.Top).levelid);

                // Marker 1 is drawn from (150, 775) to (214, 839): beside it nothing opens,
                // near its lower-right corner it does.
                game.Show(map);
                // (80, 581) is map pixel (106.7, 774.7), to the left of the box and just above it.
                game.Click(gameTime, 80, 581);
                Assert.Same(map, game.Top);
                // (157, 626) is map pixel (209.3, 834.7), inside the box about five pixels from
                // its corner.
                game.Click(gameTime, 157, 626);
                Assert.Equal(1, Assert.IsType<LevelScreen>(game.Top).levelid);

                game.Show(map);
                game.Click(gameTime, 768, 524);
                Assert.IsType<CreditsScreen>(game.Top);

                game.Show(map);
                game.Click(gameTime, 768, 580);
                Assert.Empty(game.Game.screenManager.GetScreens());

                game.Show(map);
                // A later Show in the same action refills the stack, and because the action runs
                // in the fixture's component during base.Update, GameMain's empty-stack check
                // after it still finds a screen.
                game.Press(gameTime, Keys.Escape);
                Assert.Empty(game.Game.screenManager.GetScreens());

                // GameMain ends the program when no screen is left; the tests go on.
                game.Show(map);
            });
        }

        [Fact]
        public void MenuMusicPlaysItsFirstPartThenTheSecond()
        {
            MainMenuScreen map = null;
            game.Run(gameTime =>
            {
                map = new MainMenuScreen();
                game.Show(map);
                // With no keys pressed, this only runs one screen update, which starts the first
                // part.
                game.Press(gameTime);
                Assert.True(GameFixture.Field<Cue>(map, "music1").IsPlaying);
                Assert.False(GameFixture.Field<Cue>(map, "music2").IsPlaying);
            });

            bool second = false;
            // Polls every 50 ms for about five seconds, each check in its own Run, so frames run
            // in between and the screen can switch parts.
            for (int i = 0; i < 100 && !second; i++)
            {
                Thread.Sleep(50);
                game.Run(gameTime => second = GameFixture.Field<Cue>(map, "music2").IsPlaying);
            }
            Assert.True(second);
            // The first cue is disposed once the second has taken over.
            game.Run(gameTime => Assert.True(GameFixture.Field<Cue>(map, "music1").IsDisposed));
        }

        [Fact]
        public void ASoundPlayedByNameStopsByName()
        {
            game.Run(gameTime =>
            {
                AudioManager.Instance.Play("Fall");
                AudioManager.Instance.Stop("Fall");
                AudioEngine engine = GameFixture.Field<AudioEngine>(AudioManager.Instance, "audioEngine");
                // Looks in the engine's private ActiveCues list for a Fall cue that is still
                // playing.
                Assert.DoesNotContain(GameFixture.Field<List<Cue>>(engine, "ActiveCues"), cue => cue.Name == "Fall" && cue.IsPlaying);
            });
        }

        [Fact]
        public void StoryFollowsFinishedLevelsSpaceStepsAndEscapeCloses()
        {
            game.Run(gameTime =>
            {
                LevelStatus status = new LevelStatus();
                status.levelsFinished[0] = status.levelsFinished[4] = true;
                // The status is saved before the StoryScreen is built, because its lines are
                // already set at construction; the file stays on disk for later tests.
                Storage.SaveLS(status);
                StoryScreen story = new StoryScreen();
                Assert.Equal(StoryLines.GetLines(2), GameFixture.Field<string[]>(story, "lines"));

                MainMenuScreen map = new MainMenuScreen();
                game.Show(map, story);
                // The first Space moves currentline from 0 to 1; the next one closes the story.
                game.Press(gameTime, Keys.Space);
                Assert.Equal(1, GameFixture.Field<int>(story, "currentline"));
                game.Press(gameTime, Keys.Space);
                Assert.Same(map, game.Top);

                game.Show(map, new StoryScreen());
                game.Press(gameTime, Keys.Escape);
                Assert.Same(map, game.Top);
            });
        }

        [Fact]
        public void CreditsScrollUpAndCloseAtTheEndOrOnEscape()
        {
            game.Run(gameTime =>
            {
                MainMenuScreen map = new MainMenuScreen();
                CreditsScreen credits = new CreditsScreen();
                game.Show(map, credits);
                // A frame time of 999 ms makes each update scroll by almost a second, so the loop
                // counts roughly in seconds.
                GameTime second = new GameTime(gameTime.TotalGameTime, TimeSpan.FromMilliseconds(999));
                float top = GameFixture.Field<float>(credits, "y");
                int frames = 0;
                // The cap of 100 frames ends the loop if the screen never closes; Draw and an
                // update both run in each frame, as they do in the game loop.
                while (game.Game.screenManager.GetScreens().Contains(credits) && frames < 100)
                {
                    game.Game.screenManager.Draw(second);
                    game.Press(second);
                    frames++;
                }
                Assert.True(GameFixture.Field<float>(credits, "y") < top);
                // The whole text passes in about 33 seconds.
                Assert.InRange(frames, 32, 36);
                Assert.Same(map, game.Top);

                game.Show(map, new CreditsScreen());
                game.Press(gameTime, Keys.Escape);
                Assert.Same(map, game.Top);
            });
        }

        [Fact]
        public void ProgressIsSavedPerUserAndReadByTheMap()
        {
            game.Run(gameTime =>
            {
                // The fixture pointed XDG_DATA_HOME at a temporary folder, and .NET on Unix builds
                // LocalApplicationData from it, so the saves land there.
                Assert.Equal(Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Ixmetix"), Storage.path);
                File.Delete(Path.Combine(Storage.path, "levels.sav"));
                Assert.DoesNotContain(true, Markers(new MainMenuScreen()));

                LevelStatus status = new LevelStatus();
                status.levelsFinished[3] = true;
                Storage.SaveLS(status);
                // Index 3 in the saved status marks only the fourth marker.
                Assert.Equal(new[] { false, false, false, true, false, false, false }, Markers(new MainMenuScreen()));
            });
        }
    }
}
