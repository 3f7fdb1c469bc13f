/*
 * Checks the start-up stack, which the fixture captured in its first frame before any test changed
 * it.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Ixmetix.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game) { this.game = game; }

        [Fact]
        public void StartsWithIntroOverStoryOverMapAndEscapeLeavesTheStory()
        {
            Assert.Equal(new[] { typeof(MainMenuScreen), typeof(StoryScreen), typeof(IntroScreen) },
                game.StartScreens.Select(s => s.GetType()));

            game.Run(gameTime =>
            {
                game.Show(game.StartScreens);
                // Escape on the intro removes only the intro, leaving the story over the map.
                game.Press(gameTime, Keys.Escape);
                Assert.IsType<StoryScreen>(game.Top);
                Assert.Equal(2, game.Game.screenManager.GetScreens().Length);
            });
        }
    }
}
