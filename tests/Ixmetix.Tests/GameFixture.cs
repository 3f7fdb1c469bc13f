using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Ixmetix.Tests
{
    /// <summary>
    /// Runs one real GameMain (AudioManager allows one per process) on its own thread, in its
    /// own save folder. Tests hand it actions, which run between two screen updates of a frame.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action<GameTime>> work = new BlockingCollection<Action<GameTime>>();
        readonly Thread thread;
        Exception crash;

        internal GameMain Game;
        internal GameScreen[] StartScreens;

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("ixmetix").FullName);
            thread = new Thread(() =>
            {
                try
                {
                    Game = new GameMain();
                    Game.Components.Add(new Pump(Game, work));
                    Game.Run();
                }
                catch (Exception e) { crash = e; }
            });
            thread.Start();
            Run(gameTime => StartScreens = Game.screenManager.GetScreens());
        }

        /// <summary>Runs the action on the game's thread inside a frame and waits for it.</summary>
        internal void Run(Action<GameTime> action)
        {
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            work.Add(gameTime =>
            {
                try { action(gameTime); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                done.Set();
            });
            while (!done.Wait(100))
                Assert.True(thread.IsAlive, "the game stopped: " + crash);
            error?.Throw();
        }

        /// <summary>Replaces the screen stack, bottom to top.</summary>
        internal void Show(params GameScreen[] screens)
        {
            foreach (GameScreen screen in Game.screenManager.GetScreens())
                Game.screenManager.RemoveScreen(screen);
            foreach (GameScreen screen in screens)
                Game.screenManager.AddScreen(screen);
        }

        internal GameScreen Top
        {
            get { GameScreen[] screens = Game.screenManager.GetScreens(); return screens[screens.Length - 1]; }
        }

        /// <summary>Sets the keys down this frame, with none down the frame before.</summary>
        internal static void Hold(params Keys[] keys)
        {
            InputManager.previousKeyboardState = new KeyboardState();
            InputManager.currentKeyboardState = new KeyboardState(keys);
        }

        /// <summary>Holds the keys, then the screens update.</summary>
        internal void Press(GameTime gameTime, params Keys[] keys)
        {
            Hold(keys);
            Game.screenManager.Update(gameTime);
        }

        /// <summary>A left click at window pixel (x, y), then the screens update.</summary>
        internal void Click(GameTime gameTime, int x, int y)
        {
            InputManager.previousMouseState = new MouseState();
            InputManager.currentMouseState = new MouseState(x, y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            Game.screenManager.Update(gameTime);
        }

        internal static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public void Dispose()
        {
            Run(gameTime => Game.Exit());
            thread.Join();
        }

        class Pump : GameComponent
        {
            readonly BlockingCollection<Action<GameTime>> work;

            public Pump(Game game, BlockingCollection<Action<GameTime>> work) : base(game) { this.work = work; }

            public override void Update(GameTime gameTime)
            {
                while (work.TryTake(out Action<GameTime> action))
                    action(gameTime);
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
