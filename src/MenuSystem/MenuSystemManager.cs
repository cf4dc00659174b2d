/*
 * Keeps an ordered stack of menu screens, with the last one added on top, and runs their content
 * loading, update, input and drawing. Update walks a snapshot of the stack from top to bottom.
 * Only the topmost screen that is transitioning on or active may handle input, and lower screens
 * are told whether a non-popup screen covers them. Input is throttled by a millisecond counter:
 * after a screen reports a poll, no screen gets input again until more than POLL_DELAY ms have
 * passed. Draw runs from bottom to top, so higher screens paint over lower ones.
 */
#region USING STATEMENTS
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlphaMorph.Event;
#endregion

using AlphaMorph.MenuSystem.Screens;

namespace AlphaMorph.MenuSystem
{
    public class MenuSystemManager : IMenuSystemManager
    {
        #region CONSTANTS

        /// <summary>
        /// Milliseconds that ticker must exceed before the top screen may handle input again after
        /// a poll. At 60 frames per second, about 16 ms each, the counter goes 16, 32, 48, 64, so
        /// input returns on the fourth frame.
        /// </summary>
        private const int POLL_DELAY = 50; 

        #endregion
		#region DATA MEMBERS

        private SpriteBatch spriteBatch;
        private ContentManager content;
        private SpriteFont font;
        private Texture2D blankTexture;
        /// <summary>
        /// Index 0 is the bottom screen and the last entry is the top; Draw and Update both rely on
        /// this order.
        /// </summary>
        private List<Screen> screens = new List<Screen>();
        /// <summary>
        /// Per-frame snapshot that Update consumes from the end. RemoveScreen also removes from it,
        /// so a screen removed during another screen's update or input is not updated later in the
        /// same frame.
        /// </summary>
        private List<Screen> screensToUpdate = new List<Screen>();
        /// <summary>
        /// Set by Initialize. AddScreen and RemoveScreen only load or unload a screen's content
        /// once this is true, and RemoveAllScreens does nothing before it.
        /// </summary>
        private bool isInitialized;
        private bool traceEnabled;

        private IEventManager eventManager;
        /// <summary>
        /// Captured in Initialize and restored at the start of every Draw.
        /// </summary>
        private Viewport fullScreenViewport;

        //the milliseconds elapsed since polling was last allowed
        int ticker;
        bool allowPoll;
        #endregion

        #region PROPERTIES

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public SpriteFont MenuFont
        {
            get { return font; }
        }

        public ContentManager Content
        {
            get { return content; }
        }

        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

		#endregion

		#region PUBLIC METHODS

        /// <summary>
        /// Registers this instance as the IMenuSystemManager service so other components can fetch
        /// it through Game.Services.
        /// </summary>
        public MenuSystemManager(Game game)
        {
            // Need to register ourselves so others have access to our instance.
            game.Services.AddService(typeof(IMenuSystemManager), this);
        }

        /// <summary>
        /// Takes the shared SpriteBatch and the IEventManager service from the global game object,
        /// so both must exist before this runs, then subscribes to GamePaused.
        /// </summary>
        public void Initialize()
        {
            spriteBatch = Globals.alphaMorph.SpriteBatch;
            eventManager = (IEventManager)Globals.alphaMorph.Services.GetService(typeof(IEventManager));
            fullScreenViewport = Globals.alphaMorph.GraphicsDevice.Viewport;
            RegisterEvents();
            isInitialized = true;
        }

        private void RegisterEvents()
        {
            this.eventManager.GamePaused += new EventHandler<PlayerIndexEventArg>(OnGamePaused);
        }

		#endregion

		#region PRIVATE METHODS

        /// <summary>
        /// Loads the menu font and the blank texture used by FadeBackBufferToBlack, then loads
        /// content for every screen already on the stack.
        /// </summary>
        public void LoadContent()
        {
            content = Globals.alphaMorph.Content;
            font = content.Load<SpriteFont>("Fonts/menufont");
            blankTexture = content.Load<Texture2D>("Textures/Menu/blank");

            foreach (Screen screen in screens)
            {
                screen.LoadContent();
            }
        }

        public void UnloadContent()
        {
            foreach (Screen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        public void Update(GameTime gameTime)
        {
            // Snapshot the stack so screens can add or remove screens while being updated without
            // breaking this loop.
            screensToUpdate.Clear();

            // Copy them over
            foreach (Screen screen in screens)
            {
                screensToUpdate.Add(screen);
            }

            // Focus counts as taken while the game window is inactive, so no screen handles input
            // during that frame.
            bool otherScreenHasFocus = !Globals.alphaMorph.IsActive;
            bool coveredByOtherScreen = false;
            bool foundPolled = false;
            
            // ticker keeps growing across frames until a poll resets it.
            ticker += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Pops from the end, so screens are visited from top to bottom. The first screen that
            // is transitioning on or active takes focus, and every screen below a non-popup one is
            // told it is covered.
            while (screensToUpdate.Count > 0)
            {
                // Our update method doesn't allow modifications to the
                // collection.
                Screen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                    
                if (screen.ScreenState == ScreenStates.TRANSITION_ON ||
                    screen.ScreenState == ScreenStates.ACTIVE)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        // only poll if number of ticks have passed without polling
                        // to allow no quick screen changes and also so the delayed popup is
                        // allowed
                        if (ticker > POLL_DELAY)
                        {
                            // Cleared before HandleInput, so afterwards Poll is true only if this
                            // screen set it during this call.
                            screen.Poll = false;
                            screen.HandleInput();

                            foundPolled = screen.Poll;
                        }
                      
                        // Set even when the delay skipped the poll, so lower screens never receive
                        // input while a higher screen is active.
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;

                }
            }

            // Reset only when the polled screen set Poll. Otherwise ticker stays above POLL_DELAY
            // and the top screen is offered input again next frame.
            if (foundPolled && ticker > POLL_DELAY)
            {
                ticker = 0;
            }
        }

        public void Draw(GameTime gameTime)
        {
            // Menus draw over the whole screen whatever viewport was set before.
            Globals.alphaMorph.GraphicsDevice.Viewport = fullScreenViewport;
            foreach (Screen screen in screens)
            {
                if (screen.ScreenState == ScreenStates.HIDDEN)
                    continue;

                screen.Draw(gameTime);
            }
        }

        private void OnGamePaused(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the controlling player and back-reference, clears IsExiting and initializes the
        /// screen. Content is loaded here only if Initialize has already run; otherwise LoadContent
        /// loads it later. The screen goes on top of the stack.
        /// </summary>
        public void AddScreen(Screen screen, PlayerIndex? controllingPlayer = null)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.MenuSystemManager = this;
            screen.IsExiting = false;

            screen.Initialize();

            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Unloads content once initialized, then drops the screen from both the stack and the
        /// current frame's snapshot.
        /// </summary>
        public void RemoveScreen(Screen screen)
        {
			if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// Empties both lists from the front without calling UnloadContent on the removed screens.
        /// </summary>
        public void RemoveAllScreens()
        {
			if (isInitialized)
            {
                while (screens.Count > 0)
                {
                    screensToUpdate.Remove(screens[0]);
                    screens.Remove(screens[0]);
                }
            }
        }

        /// <summary>
        /// Returns a copy, so callers can add or remove screens while iterating the result.
        /// </summary>
        public Screen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Covers the current viewport with black at the given alpha. The Byte cast keeps only the
        /// low 8 bits in an unchecked context, so 255 is opaque, 0 leaves the frame unchanged and
        /// 256 acts like 0. It calls Begin and End itself, so it must not run while the shared
        /// SpriteBatch is already begun.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = Globals.alphaMorph.GraphicsDevice.Viewport;

            spriteBatch.Begin();
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(0, 0, 0, (int)(Byte)alpha));
            spriteBatch.End();
        }

		#endregion
	}
}
