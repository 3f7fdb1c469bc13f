namespace Ixmetix
{
    using System;

    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// </summary>
    public abstract class GameScreen
    {
        // Properties
        bool isPopup = false;
        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }

        TimeSpan transitionOnTime = TimeSpan.Zero;
        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        TimeSpan transitionOffTime = TimeSpan.Zero;
        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        float transitionPosition = 1;
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }

        /// <summary>
        /// Inverts the position: 0 (fully on) gives 255, 1 (fully off) gives 0, and 0.5 gives 127
        /// after truncation.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        ScreenState screenState;
        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }

        bool isExiting = false;
        public bool IsExiting
        {
            get { return isExiting; }
            // Raises Exiting only on the false-to-true edge, so setting it true twice fires the
            // event once.
            protected internal set
            {
                bool before = isExiting;
                isExiting = value;
                if (!before && isExiting && this.Exiting != null)
                {
                    this.Exiting(this, EventArgs.Empty);
                }
            }
        }

        bool otherScreenHasFocus;
        /// <summary>
        /// Screens still transitioning off count as inactive even when they hold focus.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                    (screenState == ScreenState.TransitionOn ||
                     screenState == ScreenState.Active);
            }
        }

        ScreenManager screenManager;
        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }

        public event EventHandler Exiting;

        // Methods

        public virtual void LoadContent() { }
        public virtual void UnloadContent() { }

        public virtual void Update(Microsoft.Xna.Framework.GameTime gameTime,
                           bool otherScreenHasFocus,
                           bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;
            // An exiting screen keeps fading out each frame and removes itself once the position
            // reaches 1.
            if (IsExiting)
            {
                // If the screen is going away to die, it should transition off.
                screenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Active;
                }
            }
        }

        /// <summary>
        /// Returns true while the fade is still in progress and false once it has reached and been
        /// clamped to 0 or 1.
        /// </summary>
        bool UpdateTransition(Microsoft.Xna.Framework.GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration jumps the whole range in one frame instead of dividing by zero.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if ((transitionPosition <= 0) || (transitionPosition >= 1))
            {
                // Overshoot from a long frame is clamped so TransitionAlpha stays within 0 to 255.
                transitionPosition = Microsoft.Xna.Framework.MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }

        public virtual void HandleInput() { }

        public virtual void Draw(Microsoft.Xna.Framework.GameTime gameTime) { }

        /// <summary>
        /// With no off-transition the screen is removed at once, since Update would otherwise wait
        /// a frame to remove it.
        /// </summary>
        public void ExitScreen()
        {
            IsExiting = true;
            if (TransitionOffTime == TimeSpan.Zero)
            {
                this.ScreenManager.RemoveScreen(this);
            }
        }
    }
}
