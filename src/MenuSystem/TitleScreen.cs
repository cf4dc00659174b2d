#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph.Properties;
using System.Collections.Generic;
#endregion

namespace AlphaMorph.MenuSystem
{
    #region Title Screen
    public class TitleScreen : Screen
    {
        #region Fields
        // duration of the fade in/out effect.
        private const float FADE_IN_TIME = 1.0f;
        private const float FADE_OUT_TIME = 1.0f;
        private const float DISPLAY_TIME = 4.0f;
        private const float LOGO_SIZE = .75f; // (height of logo / height of viewport)

        private enum Mode
        {
            FADING_IN,  // fading in at the start of the screen
            FADING_OUT, // fading out after the delay
            DISPLAYING, // after the logo is displayed but before the user input is recognized
        }

        private List<Texture2D> logos;
        private float logoAlpha;        // transparency value used to fade in and out of the logo
        private float fadeInTimer;      // countdown impacting on the FADING_IN
        private float fadeOutTimer;     // timer impacting on the FADING_OUT
        private float displayTimer;     // timer impacting on the DISPLAYING
        private bool allowSkipAhead;
        private bool startPressed;

        private Mode mode;
        private int currentLogo;
        #endregion

        #region Constructor
        public TitleScreen(bool allowSkipAhead)
        {
            this.allowSkipAhead = allowSkipAhead;
        }
        #endregion

        #region Initialize and Load Content
        public override void Initialize()
        {
            base.Initialize();
          
            // Starting in FADING_OUT with the timer at zero makes the first Update advance
            // currentLogo from -1 to 0 and call Reset, which begins the fade-in.
            mode = Mode.FADING_OUT;
            logoAlpha = 0.0f;
            // -1 means no logo chosen yet; Draw skips the logo until the first Update moves this
            // to 0.
            currentLogo = -1;
            fadeInTimer = 0.0f;
            fadeOutTimer = 0.0f;
            displayTimer = 0.0f;
            startPressed = false;
            logos = new List<Texture2D>();
        }

        /// <summary>
        /// Load content for the title screen.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // Load the first logo
            logos.Add(content.Load<Texture2D>("Textures/Menu/Logos/logo"));
        }
        
        #endregion

        #region Update and Handle Input
        /// <summary>
        /// Update the screen based on the input provided.
        /// </summary>
        public override void Update(GameTime gameTime,
            bool otherProgramHasFocus, bool coveredByOtherScreen)
        {
            // Skipping is checked before any timing, so pressing Start leaves the screen at once,
            // even mid-fade.
            if (allowSkipAhead && startPressed)
            {
                LoadNextMenuScreen();
                return;
            }

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (mode == Mode.FADING_OUT && fadeOutTimer <= 0.0f)
            {
                // With one logo loaded, this is true only once the index has reached 0; before
                // that the index is advanced instead.
                if (currentLogo == logos.Count - 1)
                {
                    LoadNextMenuScreen();
                }
                else
                {
                    currentLogo++;

                    Reset();
                }
            }

            // Only FADING_IN is handled; once in DISPLAYING the mode is not changed again, so the
            // prompt stays until Start is pressed.
            switch (mode)
            {
                // Fade the text in.
                case Mode.FADING_IN:
                    {
                        if (fadeInTimer <= 0.0f)
                        {
                            mode = Mode.DISPLAYING;

                            logoAlpha = 1.0f;
                        }

                        else
                        {
                            // FADE_IN_TIME cancels out here, so the timer simply drops by the
                            // elapsed seconds; with 1 second and 60 frames each frame takes about
                            // 0.0167.
                            fadeInTimer -= FADE_IN_TIME * elapsedTime / FADE_IN_TIME;
                            // Alpha climbs by the fraction of fade time elapsed, reaching about 1
                            // as the timer reaches 0, and is then pinned to exactly 1.
                            logoAlpha += elapsedTime / FADE_IN_TIME;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handle user input.
        /// </summary>
        public override void HandleInput()
        {
            base.HandleInput();

            startPressed = WasStartPressed();
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {

            if (currentLogo > -1)
            {
                spriteBatch.Begin();

                // The alpha scales all three RGB channels, so the logo fades from black rather
                // than through transparency.
                Color logoColor = new Color(new Vector3(logoAlpha));

                Viewport viewport = Globals.alphaMorph.GraphicsDevice.Viewport;
                int height = viewport.Height;
                int width = viewport.Width;

                int logoHeight = (int)(height * LOGO_SIZE);

                // Calculate scale
                float scale = (float)logoHeight / logos[currentLogo].Height;

                // Vector2 centered horizontally, in the upper quarter of the screen
                Vector2 logoPosition = new Vector2(width / 2, height / 4);

                // Draw logos
                spriteBatch.Draw(logos[currentLogo], logoPosition, null, new Color(new Vector3(logoAlpha)), 0, new Vector2(logos[currentLogo].Width / 2, logos[currentLogo].Height / 2), scale, SpriteEffects.None, 0);

                spriteBatch.End();
            }

            if (mode == Mode.DISPLAYING) // Display "Press Start" after fade in
            {
                spriteBatch.Begin();

                // Align text horizontally in center and vertically near bottom
                Vector2 titlePosition = new Vector2(
                    Globals.alphaMorph.GraphicsDevice.Viewport.Width/2,
                    (float)Globals.alphaMorph.GraphicsDevice.Viewport.Height * LOGO_SIZE);

                titlePosition.X -= this.MenuSystemManager.MenuFont.MeasureString(
                    Resources.PressStart).X / 2.0f;
                
                // "Flash" by drawing every second
                if (gameTime.TotalGameTime.Milliseconds % 1000 > 500)
                    spriteBatch.DrawString(
                        this.MenuSystemManager.MenuFont,
                        Resources.PressStart,
                        titlePosition, Color.White);

                spriteBatch.End();
            }
        }
        #endregion

        #region Load Menu Screen and WasStartPressed
        private void LoadNextMenuScreen()
        {
            // This screen is removed before the next screens are added, so the background is
            // placed ahead of the main menu.
            this.MenuSystemManager.RemoveScreen(this);
            menuSystemManager.AddScreen(new BackgroundScreen(""), null);
            menuSystemManager.AddScreen(new MainMenuScreen(), null);
        }

        private bool WasStartPressed()
        {
            PlayerIndex playerIndex;
            return input.ButtonJustPressed(Buttons.Start, null, out playerIndex);
        }
        #endregion

        #region Reset
        private void Reset()
        {
            mode = Mode.FADING_IN;

            fadeInTimer = FADE_IN_TIME;
            fadeOutTimer = FADE_OUT_TIME;
            displayTimer = DISPLAY_TIME;

            logoAlpha = 0.0f;
        }
        #endregion
    }
    #endregion
}
