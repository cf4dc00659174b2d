using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

using AlphaMorph.MenuSystem.MenuScreens;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game 
    /// </summary>
    public class LoadingScreen : Screen
    {
        /// <summary>
        /// Screen's fade-in time
        /// </summary>
        protected const double FADE_IN_TIME = 0.5; //seconds

        /// <summary>
        /// Screen's fade-out time
        /// </summary>
        protected const double FADE_OUT_TIME = 0.5; //seconds

        /// <summary>
        /// Texture path
        /// </summary>
        protected string texturePath;

        /// <summary>
        /// Background texture
        /// </summary>
        protected Texture2D texture;
        
        /// <summary>
        /// Screen's current mode
        /// </summary>
        protected Mode mode;

        /// <summary>
        /// Screen's destination
        /// </summary>
        protected Destination destination;
        
        /// <summary>
        /// Fade amount (0.0f - 1.0f)
        /// </summary>
        protected float fade;

        /// <summary>
        /// The screen's timer
        /// </summary>
        protected double timer;

        /// <summary>
        /// If true, the player is purchasing the game after between transitions
        /// </summary>
        protected bool purchasing;

        /// <summary>
        /// Where the screen goes once its fade-out ends; PURCHASING is never checked by Transition,
        /// which goes by the purchasing flag instead.
        /// </summary>
        public enum Destination
        {
            /// <summary>
            /// Indicates that the user is exiting the game
            /// </summary>
            EXITING,

            /// <summary>
            /// Indicates that the user is purchasing the game
            /// </summary>
            PURCHASING,

            /// <summary>
            /// Indicates that the user is moving to the main menu
            /// </summary>
            MAIN_MENU
        }

        /// <summary>
        /// Indicates the screen's current mode
        /// </summary>
        protected enum Mode
        {
            /// <summary>
            /// Fade-in mode
            /// </summary>
            FADING_IN,
            
            /// <summary>
            /// Fade -out mode
            /// </summary>
            FADING_OUT,

            /// <summary>
            /// Activated mode (no transition is currently occuring
            /// </summary>
            ACTIVE
        }

        /// <summary>
        /// Player index for who started the loading screen
        /// </summary>
        private PlayerIndex? playerIndex;

        /// <summary>
        /// Player index of the player who last gave input
        /// </summary>
        private PlayerIndex pIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadingScreen"/> class.
        /// </summary>
        /// <param name="destination">The destination to travel to after the loading screen
        /// completes.</param>
        /// <param name="plyaerIndex">The index of the player who started the loading screen.</param>
        public LoadingScreen(Destination destination, PlayerIndex? plyaerIndex)
        {
            // Null means any controller may cancel or buy; a set index limits input to that one
            // player.
            this.playerIndex = plyaerIndex;
            this.destination = destination;

            // Both run here, so the texture is loaded before the first Update or Draw.
            Initialize();
            LoadContent();
        }

        /// <summary>
        /// Initializes the screen and all inherited screens
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The file name comes from the resources, so each language can point at its own
            // loading picture.
            texturePath = "Textures/Menu/LoadingScreen/" + Properties.Resources.PathLoadingScreen;
            
            // Only holds until the first FadeIn, which sets fade to between 0 and 1; Draw before
            // that gives full brightness, since Color clamps each channel to 1.
            fade = 255;

            timer = 0;

            // Every new loading screen starts by fading in from black, as the timer starts at 0.
            mode = Mode.FADING_IN;
            purchasing = false;
        }

        /// <summary>
        /// Loads the content for this and all inherited screens
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            texture = content.Load<Texture2D>(texturePath);
        }

        /// <summary>
        /// The update method for this screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherProgramHasFocus, 
            bool coveredByOtherScreen)
        {

            //If the game is not in trial mode, send player to the menu screen
            if (!Guide.IsTrialMode)
            {
                // Once the game is no longer a trial, which can happen after a purchase through
                // the store, any destination is replaced by the main menu.
                destination = Destination.MAIN_MENU;
                // A screen that is still fading in finishes first and then stays ACTIVE until
                // input comes; only an ACTIVE screen is sent straight to fading out here.
                if (mode == Mode.ACTIVE)
                    mode = Mode.FADING_OUT;
            }

            // Input is read before the fade step, so a press in this frame already moves the fade
            // in the same frame.
            CheckForAction();

            //Updates fade image transitions
            if (mode == Mode.FADING_IN)
                FadeIn(gameTime);
            else if (mode == Mode.FADING_OUT)
                FadeOut(gameTime);

            // The base update runs after this screen has picked its mode, and possibly after
            // Transition has replaced all screens.
            base.Update(gameTime, otherProgramHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Checks for cancel/back input
        /// </summary>
        protected virtual void CheckForAction()
        {
            //Fades out faster if B if player presses back or buy
            if (WasCancelRequested(playerIndex, out pIndex))
            {
                // Cancel can interrupt a fade-in; FadeOut clamps the timer, so fading out starts
                // from wherever the fade-in had got to.
                mode = Mode.FADING_OUT;
            }
            else if(Guide.IsTrialMode)
            {
                // Start means buy only in trial mode; in the full game Start here does nothing.
                if (WasPurchaseRequested())
                {
                    mode = Mode.FADING_OUT;
                    // The flag makes Transition open the store instead of going to the
                    // destination.
                    purchasing = true;
                }
            }
        }

        /// <summary>
        /// Checks if user pressed Start to buy the game
        /// </summary>
        protected bool WasPurchaseRequested()
        {
            // The index that pressed Start is not needed; this local hides the pIndex field so the
            // field is not overwritten.
            PlayerIndex pIndex;
            return input.ButtonJustPressed(Buttons.Start, playerIndex, out pIndex);
        }

        /// <summary>
        /// Fades in the screen
        /// </summary>
        /// <param name="gameTime"></param>
        protected void FadeIn(GameTime gameTime)
        {
            //increase fade gradually
            timer += gameTime.ElapsedGameTime.TotalSeconds;

            //stop timer when fade-in is complete
            if (timer > FADE_IN_TIME)
            {
                // The timer is clamped so that FadeOut, which counts down from this value, takes
                // exactly FADE_OUT_TIME to reach black.
                timer = FADE_IN_TIME;
                // Fade is a 0 to 1 brightness; for example 0.25 s into a 0.5 s fade gives 0.5.
                fade = 1.0f;
                // ACTIVE stops the fade steps; the screen waits here for input or for the trial
                // check in Update.
                mode = Mode.ACTIVE;
            }
            else
                fade = (float)(timer / FADE_IN_TIME);
        }

        /// <summary>
        /// Fades out the screen
        /// </summary>
        /// <param name="gameTime"></param>
        protected void FadeOut(GameTime gameTime)
        {
            //set the timer to the max value of the fade-in time
            if (timer > FADE_IN_TIME)
                timer = FADE_IN_TIME;

            //decrease fade gradually
            timer -= gameTime.ElapsedGameTime.TotalSeconds;

            //transition to destination when fade-out is completed
            if (timer < 0.0)
            {
                // This runs on the first frame the timer goes below 0; on a purchase Transition
                // sets FADING_IN, so the screen fades back in from the timer's small negative
                // value.
                Transition();
            }
            else
                fade = (float)(timer / FADE_IN_TIME);
        }

        /// <summary>
        /// Transitions to the next screen
        /// </summary>
        protected virtual void Transition()
        {
            //if purchasing, reset and call guide
            if (purchasing)
            {
                // After the store opens, the screen fades back in and stays on as the loading
                // screen; it does not go on to the destination.
                mode = Mode.FADING_IN;
                purchasing = false;
                // The store is always opened for controller one, not the player who pressed Start.
                Guide.ShowMarketplace(PlayerIndex.One);
            }
            //if exiting, quit game
            else if (destination == Destination.EXITING)
                Globals.alphaMorph.Exit();
            //if transitioning to main menu, show main menu
            else if (destination == Destination.MAIN_MENU)
            {
                // The stack is cleared first so that this loading screen and any earlier screens
                // are gone before the menu is added.
                MenuSystemManager.RemoveAllScreens();
                // The background goes on first so that it sits under the main menu.
                MenuSystemManager.AddScreen(new BackgroundScreen(""), null);
                MenuSystemManager.AddScreen(new MainMenuScreen(), null);
            }
        }

        /// <summary>
        /// Draws the screen
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // The same fade value goes into all three channels, so the picture goes from black to
            // full color.
            Color iconColor = new Color(new Vector3(fade));

            spriteBatch.Begin();
            // The texture is stretched to the whole viewport, ignoring the title safe area.
            spriteBatch.Draw(texture, new Rectangle(0, 0,
                            Globals.alphaMorph.GraphicsDevice.Viewport.Width,
                            Globals.alphaMorph.GraphicsDevice.Viewport.Height),
                            iconColor);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
