using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlphaMorph.Properties;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Shows the win image, fading it in and out, before returning to the main menu.
    /// </summary>
    public class WinScreen : Screen
    {
        #region Enums

        private enum Mode
        {
            /// <summary>
            /// The screen is fading in.
            /// </summary>
            FADING_IN,
            /// <summary>
            /// The screen is transitioning out.
            /// </summary>
            FADING_OUT,
            DISPLAYING,
        }

        #endregion

        #region Constants

        private const float FADE_IN_TIME = 1.5f;
        private const float FADE_OUT_TIME = 1.5f;
        private const float DISPLAY_TIME = 1.0f;
        private const float LOGO_SIZE = 0.75f;
        #endregion

        #region Fields

        private List<Texture2D> logos;
        private float logoAlpha;
        private float fadeInTimer;
        private float fadeOutTimer;
        private float displayTimer;
        private bool allowSkipAhead;
        private bool skipAheadRequested;
        private int currentLogo;
        private Mode mode;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs the WinScreen object.
        /// </summary>
        /// <param name="allowSkipAhead">Whether the player may skip the screen</param>
        public WinScreen(bool allowSkipAhead)
        {
            this.allowSkipAhead = allowSkipAhead;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Start off in the fade-out mode so the first image is picked up
            mode = Mode.FADING_OUT;
            logoAlpha = 0f;
            currentLogo = -1;
            fadeInTimer = 0f;
            fadeOutTimer = 0f;
            displayTimer = 0f;
            skipAheadRequested = false;

            // Prepare to load all the logos
            logos = new List<Texture2D>();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The texture name ends with a language suffix taken from the resources, so each
            // language loads its own image.
            logos.Add(
                    content.Load<Texture2D>(
                        @"Textures/Menu/Logos/gowin" //instead of having a general constant for textures, i made it as part of the resource file for localization
                        + Resources.PathTutorialLanguage));
        }

        #endregion

        #region Update & Input Handling

        public override void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
        {
            // Skipping is only checked at the start of Update, so any mode can be cut short.
            if (allowSkipAhead && skipAheadRequested)
            {
                LoadNextMenuScreen();
                return;
            }
            float t = (float)gameTime.ElapsedGameTime.TotalSeconds;

            switch (mode)
            {
                case Mode.FADING_OUT:
                    // After the last logo fades out, the screen hands over to the main menu.
                    // Otherwise it moves to the next logo.
                    if (fadeOutTimer <= 0f)
                    {
                        if (currentLogo == logos.Count - 1)
                            LoadNextMenuScreen();
                        else
                        {
                            currentLogo++;
                            Reset();
                        }
                    }
                    else
                    {
                        // This simplifies to subtracting t, so each phase lasts its constant in
                        // seconds. For example, a 1.5 s fade at 60 fps takes about 90 frames.
                        fadeOutTimer -= FADE_OUT_TIME * t / FADE_OUT_TIME;
                        // Alpha may overshoot a little below zero on the last frame, because it is
                        // not clamped.
                        logoAlpha -= t / FADE_OUT_TIME;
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
                        fadeInTimer -= FADE_IN_TIME * t / FADE_IN_TIME;
                        logoAlpha += t / FADE_IN_TIME;
                    }
                    break;

                default:
                    // DISPLAYING is handled by the default branch.
                    if (displayTimer <= 0f)
                    {
                        mode = Mode.FADING_OUT; //logo fades out
                        logoAlpha = 1f;
                    }
                    else
                        displayTimer -= DISPLAY_TIME * t / DISPLAY_TIME;
                    break;
            }
        }

        public override void HandleInput()
        {
            base.HandleInput();
            skipAheadRequested = WasSkipAheadRequested();
        }
        #endregion

        #region Drawing

        /// <summary>
        /// Renders the screen.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Before the first Update, currentLogo is -1, so nothing is drawn.
            if (this.currentLogo > -1)
            {
                spriteBatch.Begin();
                Color color = new Color(new Vector3(logoAlpha));
                Viewport viewport = Globals.alphaMorph.GraphicsDevice.Viewport;

                int screenHeight = viewport.Height;
                int screenWidth = Globals.alphaMorph.GraphicsDevice.Viewport.Width;

                // The logo is scaled to LOGO_SIZE of the screen height. For example, a screen
                // 720 px high gives a size of 540, and a logo 270 px high a scale of 2.
                int size = (int)(screenHeight * LOGO_SIZE);
                float scale = (float)size / (float)logos[currentLogo].Height;

                Vector2 origin = new Vector2(screenWidth / 2, screenHeight / 2);

                // render the logo
                spriteBatch.Draw(logos[currentLogo], origin, null, new Color(new Vector3(logoAlpha)), 0f, new Vector2(logos[currentLogo].Width / 2, logos[currentLogo].Height / 2), scale, SpriteEffects.None, 0);
                spriteBatch.End();
            }
        }

        #endregion

        void LoadNextMenuScreen()
        {
            // The win screen removes itself first, and then adds the background before the main
            // menu so the menu sits on top.
            this.MenuSystemManager.RemoveScreen(this);
            this.MenuSystemManager.AddScreen(new BackgroundScreen(""), null);
            this.MenuSystemManager.AddScreen(new MainMenuScreen(), null);
        }

        /// <summary>
        /// Checks whether the player asked to skip the screen.
        /// </summary>
        bool WasSkipAheadRequested()
        {
            PlayerIndex playerIndex = default(PlayerIndex);
            return input.ButtonJustPressed(Buttons.Start, null,
                out playerIndex);
        }

        /// <summary>
        /// Resets the timer and sets the mode to fade-in.
        /// </summary>
        void Reset()
        {
            // Refills all three timers, so every logo goes through the full fade-in, display and
            // fade-out cycle.
            mode = Mode.FADING_IN;
            fadeInTimer = FADE_IN_TIME;
            fadeOutTimer = FADE_OUT_TIME;
            displayTimer = DISPLAY_TIME;
            logoAlpha = 0f;
        }
    }
}
