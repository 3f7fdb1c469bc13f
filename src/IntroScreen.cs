/*
 * Plays a timed intro sequence. On the first update it records the start time and starts the music
 * cue. Every update then derives the elapsed milliseconds, a fade factor and which of six logo
 * frames to show. Draw uses the smoothed fade for both the image alpha and the intro volume. The
 * screen exits itself after 26000 ms or on Escape, and unloading stops the music immediately.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Ixmetix
{
    class IntroScreen : GameScreen
    {
        const int fadeInStart = 0;
        const int fadeInEnd = 3000;
        const int fadeOutStart = 24000;
        const int fadeOutEnd = 26000;

        /// <summary>
        /// -1 means the intro has not started yet; the first Update replaces it with the current
        /// total game time.
        /// </summary>
        int introStartTime = -1;
        Texture2D[] logoFrames;

        Cue introMusic;

        float fadeProgress;

        bool fadein;

        int frame;

        /// <summary>
        /// Start time in ms for each entry of logoFrames. The values must stay ascending and match
        /// the number of loaded frames for the selection loop in Update to work.
        /// </summary>
        static readonly int[] frameTimings =
            new int[] { 0, 10 * 1000, 11500, 13200, 14500, 19500 };

        public IntroScreen()
        {
            TransitionOnTime = TimeSpan.Zero;
            TransitionOffTime = TimeSpan.Zero;
        }

        public override void LoadContent()
        {
            logoFrames = new Texture2D[6];
            logoFrames[0] = ScreenManager.Game.Content.Load<Texture2D>("Textures\\IntroFrames\\frame0");
            logoFrames[1] = ScreenManager.Game.Content.Load<Texture2D>("Textures\\IntroFrames\\frame1");
            logoFrames[2] = ScreenManager.Game.Content.Load<Texture2D>("Textures\\IntroFrames\\frame2");
            logoFrames[3] = ScreenManager.Game.Content.Load<Texture2D>("Textures\\IntroFrames\\frame3");
            logoFrames[4] = ScreenManager.Game.Content.Load<Texture2D>("Textures\\IntroFrames\\frame4");
            logoFrames[5] = ScreenManager.Game.Content.Load<Texture2D>("Textures\\IntroFrames\\frame5");

            // The busy wait on IsPreparing holds LoadContent until the cue is ready, so the Play
            // in the first Update starts it without delay.
            introMusic = AudioManager.Instance.GetCue("IntroMusic");
            while (introMusic.IsPreparing);
        }

        public override void UnloadContent()
        {
            introMusic.Stop(AudioStopOptions.Immediate);
        }

        public override void HandleInput()
        {
            if (InputManager.IsKeyTriggered(Keys.Escape))
            {
                ExitScreen();
                return;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (introStartTime == -1)
            {
                // Uses total game time, which follows the wall clock while frames keep up.
                introStartTime = (int)Math.Floor(gameTime.TotalGameTime.TotalMilliseconds);
                introMusic.Play();
            }

            int currenttime = (int)Math.Floor(gameTime.TotalGameTime.TotalMilliseconds) - introStartTime;

            fadein = (currenttime < fadeInEnd);

            // Past 26000 ms the screen exits before the fade or frame is computed, so the last
            // drawn fade is near 0.
            if (currenttime > fadeOutEnd)
            {
                ExitScreen();
                return;
            }

            fadeProgress = 1.0f;
            // Fade ramps from 0 to 1 over the first 3000 ms, holds at 1, then falls back to 0
            // between 24000 and 26000 ms. For example, at 25000 ms it is 1 - 1000 / 2000 = 0.5.
            if (currenttime <= fadeInEnd )
                fadeProgress = currenttime / (float)fadeInEnd;
            else if (currenttime >= fadeOutStart)
                fadeProgress = 1 - ((currenttime - fadeOutStart) / (float)(fadeOutEnd - fadeOutStart));

            int curframe = 0;
            // Keeps the last index whose timing has been reached. For example, at 12000 ms the
            // timings 0, 10000 and 11500 have all passed, so frame = 2.
            foreach (int timing in frameTimings)
            {
                if (currenttime >= timing )
                {
                    frame = curframe;
                }
                curframe++;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = ScreenManager.SpriteBatch;
            Viewport vp = ScreenManager.Game.GraphicsDevice.Viewport;

            // The background is cornflower blue during the fade-in window and black afterwards.
            if (fadein)
            {
                ScreenManager.Game.GraphicsDevice.Clear(Color.CornflowerBlue);
            }
            else
            {
                ScreenManager.Game.GraphicsDevice.Clear(Color.Black);
            }

            sb.Begin(0, BlendState.NonPremultiplied);
            // Alpha is SmoothStep of fadeProgress scaled to 0–255, so the 0.5 midpoint gives 127
            // after flooring.
            sb.Draw(
                logoFrames[frame],
                new Rectangle(0, 0, vp.Width, vp.Height),
                new Color(255, 255, 255, (int)Math.Floor(MathHelper.SmoothStep(0, 255, fadeProgress))));
            sb.End();

            // The intro volume uses the same eased curve, so the sound fades in step with the
            // image.
            AudioManager.Instance.SetVolume("Intro", MathHelper.SmoothStep(0, 1, fadeProgress));
        }
    }
}
