using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlphaMorph.MenuSystem;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Class used for displaying studio logos on the start up of the game.
    /// </summary>
    public class SplashScreen : Screen
    {
        private const float FADE_IN_TIME = 1.5f;//The time taken to fade in each logo (seconds).
        private const float FADE_OUT_TIME = 1.5f;//The time taken to fade out each logo (seconds).
        private const float DISPLAY_TIME = 1f;//The time to display each logo on the screen (sceonds).
        private const float LOGO_SIZE = 1.2f;
        
        private List<Texture2D> logos;//a list of logo's.

        private float logoAlpha;
        private float fadeInTimer;
        private float fadeOutTimer;
        private float displayTimer;
        private bool allowSkipAhead;
        private bool skipAheadRequested;
        private int currentLogo;

        private Mode mode;//the current mode the logos are playing in.

        /// <summary>
        /// Constructor-Class used for displaying studio logos on the start up of the game.
        /// </summary>
        /// <param name="allowSkipAhead">To allow the logo screen to be skipped.</param>
        public SplashScreen(bool allowSkipAhead)
        {
            this.allowSkipAhead = allowSkipAhead;
        }
        /// <summary>
        /// Used for initializing objects.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            mode = Mode.FADING_OUT;
            logoAlpha = 0f;
            currentLogo = -1;
            // Starting in FADING_OUT with the timer at zero and currentLogo -1 makes the first
            // Update move to logo 0 through Reset.
            fadeInTimer = 0f;
            fadeOutTimer = 0f;
            displayTimer = 0f;
            skipAheadRequested = false;
            logos = new List<Texture2D>();
        }

        /// <summary>
        /// Used for loading all objects.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            
            logos.Add(content.Load<Texture2D>( "Textures/Menu/Logos/hdlogo"));
            
        }

        /// <summary>
        /// Used for updaing, animation, tracking purposes etc.
        /// </summary>
        /// <param name="gameTime">The current gametime.</param>
        /// <param name="otherProgramHasFocus">If there is another program running with more focus.</param>
        /// <param name="coveredByOtherScreen">If there is another screen coverding the current screen.</param>
        public override void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
        {
            // Skipping is checked before the timers, so a Start press ends the splash on the next
            // Update.
            if (allowSkipAhead && skipAheadRequested)
            {
                LoadNextMenuScreen();
                return;
            }
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            switch (mode)
            {
                case Mode.FADING_OUT:
                    if (fadeOutTimer <= 0f)
                    {
                            // After the last logo fades out the title screen follows.
                            if (currentLogo == logos.Count - 1)
                            {
                                LoadNextMenuScreen();
                                return;
                            }
                            currentLogo++;
                            Reset();
                            // Returns without advancing the timers, so the new logo starts fading
                            // in on the next update.
                            return;
                        }
                    else
                    {
                        // Equivalent to subtracting elapsed.
                        fadeOutTimer -= (FADE_OUT_TIME * elapsed) / FADE_OUT_TIME;
                        logoAlpha -= elapsed / FADE_OUT_TIME;
                    }
                    break;

                case Mode.FADING_IN:
                    if (fadeInTimer <= 0f)
                    {
                        mode = Mode.DISPLAYING;
                        logoAlpha = 1f;
                    }
                    else
                    {
                        fadeInTimer -= (FADE_IN_TIME * elapsed) / FADE_IN_TIME;
                        logoAlpha += elapsed / FADE_IN_TIME;
                    }
                    break;

                case Mode.DISPLAYING:
                    if (displayTimer <= 0f)
                    {
                        mode = Mode.FADING_OUT;
                        logoAlpha = 1f;
                    }
                    else
                    {
                        displayTimer -= (DISPLAY_TIME * elapsed) / DISPLAY_TIME;
                    }
                    break;
            }
        }//end method, Update.

        /// <summary>
        /// Used for handling and capturing input.
        /// </summary>
        public override void HandleInput()
        {
            base.HandleInput();
            skipAheadRequested = WasSkipAheadRequested();
        }//end method, HandleInput.

        /// <summary>
        /// Used for drawing everything to the screen.
        /// </summary>
        /// <param name="gameTime">The current gametime.</param>
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            int height = Globals.alphaMorph.GraphicsDevice.Viewport.Height;
            int width = Globals.alphaMorph.GraphicsDevice.Viewport.Width;
            // Scales the logo to 1.2 times the viewport height, e.g. 720 px tall on a 600 px logo
            // gives 1.44.
            float logoScale = ((float)height /(float)logos[currentLogo].Height) * LOGO_SIZE;
            Vector2 centerLocation = new Vector2(width / 2, height / 2);
            
            spriteBatch.Draw(logos[currentLogo], centerLocation, null, new Color(new Vector3(logoAlpha)), 0, new Vector2(logos[currentLogo].Width / 2, logos[currentLogo].Height / 2), logoScale, SpriteEffects.None, 0);

            spriteBatch.End();

        }//end method, Draw.

        /// <summary>
        /// Used for changing the screens.
        /// </summary>
        private void LoadNextMenuScreen()
        {
            // This screen is removed before the title screen is added.
            MenuSystemManager.RemoveScreen(this);
            MenuSystemManager.AddScreen(new TitleScreen(true), null);
        }//end method, LoadNextMenuScreen.

        /// <summary>
        /// Used for skip ahead in the screens.
        /// </summary>
        /// <returns>returns true if the skip ahead is pressed.</returns>
        private bool WasSkipAheadRequested()
        {
            return (input.ButtonJustPressed(Buttons.Start));
        }//end method, WasSkipAheadRequested.

        /// <summary>
        /// Used for resetting after a screen has been displayed.
        /// </summary>
        private void Reset()
        {
            mode = Mode.FADING_IN;
            fadeInTimer = FADE_IN_TIME;
            fadeOutTimer = FADE_OUT_TIME;
            displayTimer = DISPLAY_TIME;
            logoAlpha = 0f;
        }//end method, Reset.

        private enum Mode
        {
            FADING_IN,
            FADING_OUT,
            DISPLAYING,
        }//end enum, Mode.

    }//end class, SplashScreen.
}//end namespace, MenuSystem.
