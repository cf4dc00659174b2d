using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph;

using GameLibrary.Input;
using AlphaMorph.Event;
using Microsoft.Xna.Framework.Input;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Base menu screen. transitionPosition runs from 0 (fully shown) to 1 (fully hidden), and
    /// Update moves it toward one end based on exiting, covered or active state.
    /// </summary>
    public class Screen
    {
        #region Variables

        private bool isPopup;
        private TimeSpan transitionOnTime = TimeSpan.Zero;
        private TimeSpan transitionOffTime = TimeSpan.Zero;
        /// <summary>
        /// Starts at 1 so a new screen begins fully hidden and fades in.
        /// </summary>
        private float transitionPosition = 1;
        private ScreenStates screenState;
        private bool isExiting;
        private bool otherProgramHasFocus;

        // Game states, events and input
        protected IGameStateManager gameStateManager;
        protected IMenuSystemManager menuSystemManager;
        protected IEventManager eventManager;
        protected IInputHandler input;
        

        // Control
        protected PlayerIndex? controllingPlayer;

        protected SpriteBatch spriteBatch;
        protected ContentManager content;

        // Sprites
        protected SpriteFont controllerImageFont, textFont;

        #endregion


        #region Properties

        /// <summary>
        /// Is this screen a pop-up? Pop-ups do not hide other screens.
        /// </summary>
        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }


        /// <summary>
        /// How long the screen takes to transition on when it is activated.
        /// </summary>
        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }


        /// <summary>
        /// How long the screen takes to transition off when it is removed.
        /// </summary>
        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }


        /// <summary>
        /// The position of the screen on transition
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }


        /// <summary>
        /// The transition alpha (we can use this to draw screens).
        /// </summary>
        public byte TransitionAlpha
        {
            // Inverse of the position: 0 gives 255, 0.4 gives 153, 1 gives 0. The cast truncates
            // fractions.
            get { return (byte)(255 - TransitionPosition * 255); }
        }


        /// <summary>
        /// Screen's current state.
        /// </summary>
        public ScreenStates ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }


        /// <summary>
        /// Switch if this screen is exiting
        /// </summary>
        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set { isExiting = value; }
        }


        /// <summary>
        /// Checks if this screen can receive input events.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // Screens that are transitioning off or hidden, or running while another program
                // has focus, get no input, so an exiting screen ignores presses.
                return !otherProgramHasFocus &&
                       (screenState == ScreenStates.TRANSITION_ON ||
                        screenState == ScreenStates.ACTIVE);
            }
        }


        /// <summary>
        /// Property to access the ScreenManager of this screen
        /// </summary>
        public IMenuSystemManager MenuSystemManager
        {
            get { return menuSystemManager; }
            internal set { menuSystemManager = value; }
        }


        /// <summary>
        /// Public market for the controlling player.
        /// </summary>
        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }
        #endregion


        #region Constructor

        public Screen()
        {
        }

        #endregion


        #region Init and Load Content

        public virtual void Initialize()
        {
            //fetch game services
            input = (IInputHandler)Globals.alphaMorph.Services.GetService(typeof(IInputHandler));
            // Services are looked up by interface type; a service that was never registered comes
            // back null.
            gameStateManager = (IGameStateManager)Globals.alphaMorph.Services.GetService(typeof(IGameStateManager));
            menuSystemManager = (IMenuSystemManager)Globals.alphaMorph.Services.GetService(typeof(IMenuSystemManager));
            eventManager = (IEventManager)Globals.alphaMorph.Services.GetService(typeof(IEventManager));
            // Shares the game's SpriteBatch, which exists only after the game's Initialize has
            // run.
            spriteBatch = Globals.alphaMorph.SpriteBatch;
        }


        public virtual void LoadContent()
        {
            content = Globals.alphaMorph.Content;

            controllerImageFont = content.Load<SpriteFont>("Fonts/xboxControllerSpriteFont");
            textFont = content.Load<SpriteFont>("Fonts/hudFont");
        }


        public virtual void UnloadContent()
        {
            // Nothing to see here.
        }
        #endregion


        #region Handle Update and Input

        public virtual void Update(GameTime gameTime, bool otherProgramHasFocus,
                                                      bool coveredByOtherScreen)
        {
            // Stored so IsActive reflects the latest frame.
            this.otherProgramHasFocus = otherProgramHasFocus;

            // Exiting takes priority over being covered, so an exiting screen always fades out and
            // is removed.
            if (isExiting)
            {
                // Transitioning off.
                screenState = ScreenStates.TRANSITION_OFF;

                // False means the position has reached 1, so the screen is removed only once fully
                // faded out.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    MenuSystemManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // Another screen has focus.

                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning.
                    screenState = ScreenStates.TRANSITION_OFF;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenStates.HIDDEN;
                }
            }
            else
            {
                // This is the active screen (for menu navigation) and is either transitioning on or is active.

                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still transitioning
                    screenState = ScreenStates.TRANSITION_ON;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenStates.ACTIVE;
                }
            }
        }


        /// <summary>
        /// Splits & lerps the transition position.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            // A zero duration gives delta 1, which the factor of 5 turns into an instant jump to
            // the end.
            if (time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                // The factor of 5 applied below makes a transition last about time/5. A 16.67 ms
                // frame with a 500 ms time gives delta 0.0333, a step of 0.1667, so about 6
                // frames.
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }

            // Update the transition position.
            transitionPosition += transitionDelta * direction * 5;

            // Did we reach the end of the screen transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // Clamps the overshoot from the last step so the position stays within 0 to 1.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }


        public virtual void HandleInput()
        {
            // Override when needed
        }

        #endregion


        #region Helper Methods

        /// <summary>
        /// Renders this screen
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
        }

        public virtual void DrawCircle(GameTime gameTime)
        { 
        }


        /// <summary>
        /// Gets the screen call to exit itself.
        /// </summary>
        public void ExitScreen()
        {
            // With no off-transition time, the screen is removed at once and never enters the
            // exiting state.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                MenuSystemManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that we are exiting and let UpdateTransition method handle the rest
                isExiting = true;
            }
        }

        /// <summary>
        /// Helper method for checking to see if the players have requested a 
        /// pause mode.
        /// </summary>
        /// <param name="controllingPlayer">The controlling player.</param>
        /// <returns>True or False.</returns>
        protected bool WasPauseRequested(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Escape, Back or Start each count. Evaluation stops at the first match, so
            // playerIndex comes from the last check actually made.
            return input.KeyJustPressed(Keys.Escape, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.Back, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.Start, controllingPlayer, out playerIndex);            
        }

        /// <summary>
        /// Helper method to check if the players have requested cancellation of action.
        /// </summary>
        /// <param name="controllingPlayer">The controlling player.</param>
        protected bool WasCancelRequested(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Start is also a pause request, so one press can count as both pause and cancel.
            return input.ButtonJustPressed(Buttons.B, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.Start, controllingPlayer, out playerIndex);
        }
        #endregion


        #region Modifications - for differentiating between screens of the SAME type

        /// <summary>
        /// Set and read by callers to tell apart screens of the same type; nothing in this class
        /// reads it.
        /// </summary>
        public bool Poll { get; set; }

        #endregion
    }
}
