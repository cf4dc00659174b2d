using System.Collections.Generic;
using AlphaMorph.MenuSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Another splash screen for logos
    /// </summary>
    public class LoseScreen
        : Screen
    {
        //These are the mode types for the logo.
        private enum Mode
        {
            /// <summary>
            /// Each logo cycles through FADING_IN, then DISPLAYING, then FADING_OUT. The next logo
            /// starts only after the fade-out.
            /// </summary>
            FADING_IN,
            FADING_OUT,
            DISPLAYING,
        };

        //Data members for the Screen
        private const float FADE_IN_TIME = 1.5f;
        private const float FADE_OUT_TIME = 1.5f;
        private const float DISPLAY_TIME = 1f;
        private const float LOGO_SIZE = 0.75f;
        List<Texture2D> logos;              //The list of logos to load in
        float logoAlpha;                    //The current alpha value
        float fadeInTimer;                  //The current time left to fade in
        float fadeOutTimer;                 //The current time left to fade out
        float displayTimer;                 //The current time left to display something
        bool allowSkipAhead;
        bool skipAheadRequested;
        int currentLogo;                    //The current logo number
        Mode mode;                          //The current mode of the screen

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="allowSkipAhead">Whether the screen may be skipped</param>
        public LoseScreen(bool allowSkipAhead)
        {
            this.allowSkipAhead = allowSkipAhead;
        }

        /// <summary>
        /// Overrided Initialize method
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Starting in FADING_OUT with an expired timer and currentLogo at -1 makes the first
            // Update move to logo 0 and call Reset. That starts its fade-in, and Draw shows
            // nothing until then.
            mode = Mode.FADING_OUT;
            logoAlpha = 0f;
            currentLogo = -1;
            fadeInTimer = 0f;
            fadeOutTimer = 0f;
            displayTimer = 0f;
            skipAheadRequested = false;
            logos = new List<Texture2D>();
        }

        /// <summary>
        /// Overrided LoadContent
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            logos.Add(content.Load<Texture2D>("Textures/Menu/Logos/goloss"
                + Properties.Resources.PathTutorialLanguage));
        }

        /// <summary>
        /// Updates the Screen
        /// </summary>
        /// <param name="gameTime">The game time</param>
        /// <param name="otherProgramHasFocus">Is another object using this screen?</param>
        /// <param name="coveredByOtherScreen">This object covered by another screen?</param>
        public override void Update(GameTime gameTime, bool otherProgramHasFocus,
                              bool coveredByOtherScreen)
        {
            // A skip is honoured only when the constructor allowed it. HandleInput sets the
            // request flag from a Start press on any player.
            if (allowSkipAhead && skipAheadRequested) LoadNextMenuScreen();
            else
            {
                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                switch (mode)
                {
                    case Mode.FADING_OUT:                
                        if (fadeOutTimer <= 0.0f)
                        {
                            // After the last logo's fade-out completes, the screen hands over to
                            // the main menu. Otherwise it advances and restarts the fade cycle.
                            // With one loaded logo, this happens once logo 0 has faded out.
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
                        else
                        {
                            // FADE_OUT_TIME cancels out, so the timer drops by exactly the elapsed
                            // seconds. The fade-out therefore lasts 1.5 s.
                            fadeOutTimer -= FADE_OUT_TIME * elapsedTime / FADE_OUT_TIME;
                            // Alpha falls by 1 over FADE_OUT_TIME. For example, at 60 fps each
                            // frame removes about 0.011.
                            logoAlpha -= elapsedTime / FADE_OUT_TIME;
                        }
                        break;
                    case Mode.FADING_IN:
                        if (fadeInTimer <= 0.0f)
                        {
                            mode = Mode.DISPLAYING;
                            // Alpha is clamped to full when the fade-in ends, because accumulated
                            // frame steps can overshoot or undershoot 1.
                            logoAlpha = 1.0f;
                        }
                        else
                        {
                            fadeInTimer -= FADE_IN_TIME * elapsedTime / FADE_IN_TIME;
                            logoAlpha += elapsedTime / FADE_IN_TIME;
                        }
                        break;
                    default:
                        if (displayTimer <= 0.0f)
                        {
                            mode = Mode.FADING_OUT;
                            // Alpha is set to full before fading out, so the fade-out always
                            // starts from 1.
                            logoAlpha = 1.0f;
                        }
                        else
                            displayTimer -= DISPLAY_TIME * elapsedTime / DISPLAY_TIME;
                        break;
                }
            }
        }

        /// <summary>
        /// Overrided InputHandler
        /// </summary>
        public override void HandleInput()
        {
            base.HandleInput();

            // The value is read every input pass and overwritten, so a skip only applies if Update
            // runs before the next HandleInput.
            skipAheadRequested = WasSkipAheadRequested();
        }

        /// <summary>
        /// Draws the screen
        /// </summary>
        /// <param name="gameTime">The game time</param>
        public override void Draw(GameTime gameTime)
        {
            // While currentLogo is -1 there is no texture to index, so drawing is skipped.
            if (currentLogo > -1)
            {
                //start drawing in sprite batch
                spriteBatch.Begin();

                int height = Globals.alphaMorph.GraphicsDevice.Viewport.Height;
                int width = Globals.alphaMorph.GraphicsDevice.Viewport.Width;
                // This becomes a scale applied to the texture, not a fraction of the screen. At a
                // height of 720, 540/720 gives 0.75, and the int truncation can make it slightly
                // below 0.75.
                int logoHeightActual = (int)(height * LOGO_SIZE);
                float logoSize = (float)logoHeightActual / (float)height;
                // With the origin at the texture centre, this position centres the logo on the
                // viewport.
                Vector2 position = new Vector2(width / 2, height / 2);
                spriteBatch.Draw(logos[currentLogo], 
                    position,
                    null,
                    new Color(new Vector3(logoAlpha)),
                    0f, new Vector2(logos[currentLogo].Width / 2, logos[currentLogo].Height / 2),
                    logoSize, SpriteEffects.None,
                    0f);

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Helper method loads up the next menu screen
        /// </summary>
        private void LoadNextMenuScreen()
        {
            // The screen removes itself before queuing the background and the main menu, and the
            // background is added first so it sits beneath the menu.
            this.MenuSystemManager.RemoveScreen(this);

            menuSystemManager.AddScreen(new BackgroundScreen(""));
            this.MenuSystemManager.AddScreen(new MainMenuScreen());
        }

        /// <summary>
        /// Just for skipping ahead
        /// </summary>
        /// <returns></returns>
        private bool WasSkipAheadRequested()
        {
            PlayerIndex currentPlayer;
            return input.ButtonJustPressed(Buttons.Start, 
                null, out currentPlayer);   
        }

        private void Reset()
        {
            mode = Mode.FADING_IN;
            // Every timer is refilled here because each logo runs the full fade-in, display and
            // fade-out cycle from zero alpha.
            fadeInTimer = FADE_IN_TIME;
            fadeOutTimer = FADE_OUT_TIME;
            displayTimer = DISPLAY_TIME;
            logoAlpha = 0f;
        }
    }
}
