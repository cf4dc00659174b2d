using System.Collections.Generic;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlphaMorph.MenuSystem.Screens.HelpScreens;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Screen object used to draw and update the instructions screen
    /// </summary>
    public class InstructionsScreen : Screen
    {
        /// <summary>
        /// Enumeration for the current destination of the program
        /// </summary>
        public enum Destination
        {
            NEXT_SCREEN,
            BACK,
            EXIT,
            PAUSE_MENU
        }

        /// <summary>
        /// Enumeration for the mode type of the current help screens
        /// </summary>
        protected enum Mode
        {
            FADING_IN,
            FADING_OUT,
            ACTIVE
        }

        /// <summary>
        /// Fade in time of the help screens
        /// </summary>
        protected const double FADE_IN_TIME = 0.5;
        /// <summary>
        /// fade out time of the help screens
        /// </summary>
        protected const double FADE_OUT_TIME = 0.5;
        /// <summary>
        /// Help screen strings for controller layout image and info image
        /// </summary>
        string[] imagePaths;
        /// <summary>
        /// images of the help screens
        /// </summary>
        Texture2D[] images;

        /// <summary>
        /// List of help screens
        /// </summary>
        List<HelpScreen> helpScreens;

        /// <summary>
        /// Current viewed help screen index for the program
        /// </summary>
        int currentIndex;
        /// <summary>
        /// Current mode for the help screens program
        /// </summary>
        protected Mode mode;
        /// <summary>
        /// Current destination for the help screens program
        /// </summary>
        Destination destination;
        /// <summary>
        /// current fade for the help screens screen
        /// </summary>
        protected float fade;
        /// <summary>
        /// current timer for the help screens screen
        /// </summary>
        protected double timer;

        /// <summary>
        /// Destination to return to when leaving the help screens
        /// </summary>
        Destination onQuit;

        /// <summary>
        /// Spriete font used to draw text in the help screens
        /// </summary>
        SpriteFont controlFont;
        /// <summary>
        /// Texture to store the controller image which can be pressed
        /// </summary>
        Texture2D controller;
        /// <summary>
        /// texture to store the dpad for the controller
        /// </summary>
        Texture2D dpad;
        /// <summary>
        /// Texture to store the legends of the controller
        /// </summary>
        Texture2D legends;

        /// <summary>
        /// Current amount of available help screens
        /// </summary>
        int NUMBER_OF_TUTORIAL_SCREENS = 3;


        /// <summary>
        /// Constructor for the help screen screen
        /// </summary>
        /// <param name="dest">destination to return to when exiting</param>
        public InstructionsScreen(Destination dest)
        {
            this.onQuit = dest;

            // Initialize must run before LoadContent, because LoadContent adds to the helpScreens
            // list created here.
            Initialize();
            LoadContent();
        }
     

        /// <summary>
        /// Initializes the help screens screen
        /// </summary>
        public override void Initialize()
        {
           helpScreens = new List<HelpScreen>();
            // The arrays are sized from the starting count of 3, before LoadContent replaces that
            // count.
            imagePaths = new string[NUMBER_OF_TUTORIAL_SCREENS];
            images = new Texture2D[NUMBER_OF_TUTORIAL_SCREENS];

            // Each visit starts on the first page, fading in from black.
            mode = Mode.FADING_IN;
            destination = Destination.NEXT_SCREEN;
            currentIndex = 0;

            fade = 0;
            timer = 0;
            
            base.Initialize();
        }

        /// <summary>
        /// Load the content for the help screens
        /// </summary>
        public override void LoadContent()
        {
            int index;
            for (index = 0; index < NUMBER_OF_TUTORIAL_SCREENS; index++)
            {
            }

            base.LoadContent();
           
            controlFont = menuSystemManager.MenuFont;

            // load the controller image
            controller = Globals.alphaMorph.Content.Load<Texture2D>("Textures/Menu/ControllerImage/" + AlphaMorph.Properties.Resources.PathController);

            // load the controller d-pad
            dpad = content.Load<Texture2D>("Textures//Menu//ControllerImage//d_pad_legend");
            
            // load the bottom legends of the controller
            legends = content.Load<Texture2D>("Textures//Menu//ControllerImage//legends");
            
            // load system images
            Texture2D[] systemImages = new Texture2D[] { 
                content.Load<Texture2D>("Hud elements//Cockpit//lazer_icon"), 
                content.Load<Texture2D>("Hud elements//Cockpit//missle_icon"),
                content.Load<Texture2D>("Hud elements//Cockpit//shield_icon"),
                content.Load<Texture2D>("Hud elements//Cockpit//engine_icon") 
            };

            int destY = GetButtonHeight();
            float aspect = destY / (AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Height * 1.0f);
            int destWidth = (int)(AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Width * aspect);
            Rectangle helpScreenRectangle = new Rectangle(AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Center.X - (destWidth / 2), AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Top, destWidth, destY);

            // The order of these additions sets the paging order; index 0 is the page where Back
            // leaves the screen.
            helpScreens.Add(new TextScreen(textFont, null, TextScreen.info, TextScreen.HEADER));
            helpScreens.Add(new ControllerLayoutScreen(controller, dpad, legends));
            helpScreens.Add(new InfoScreen(content, textFont, helpScreenRectangle));
            helpScreens.Add(new TextScreen(textFont, systemImages, TextScreen.systems, TextScreen.SYSTEM));

            // From here on the count matches the list (4). Paging bounds in CheckForAction and
            // DrawNavPanel depend on it.
            NUMBER_OF_TUTORIAL_SCREENS = helpScreens.Count;
        }
        
        /// <summary>
        /// Update the help screen elements passing the game time and whether
        /// the screen is covered baack or not
        /// </summary>
        /// <param name="gameTime">current game time of the program</param>
        /// <param name="otherProgramHasFocus">focus of the other program</param>
        /// <param name="coveredByOtherScreen">whether it is covered by the other screen or not</param>
        public override void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
        {
            // Input is read before the fade advances, so a press seen this frame starts fading out
            // in the same frame.
            CheckForAction();

            if (mode == Mode.FADING_IN)
            {
                FadeIn(gameTime);
            }
            else if (mode == Mode.FADING_OUT)
            {
                FadeOut(gameTime);
            }

            base.Update(gameTime, otherProgramHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Transtion for the current help screen
        /// </summary>
        protected virtual void Transition()
        {
            // This runs only when a fade-out finishes, so page changes and exits always follow a
            // full fade-out.
            switch (destination)
            {
                case Destination.NEXT_SCREEN:
                    fade = 0;
                    // CheckForAction only requests NEXT_SCREEN below the last page, so the index
                    // stays within helpScreens.
                    currentIndex++;
                    mode = Mode.FADING_IN;        
                    break;
                case Destination.BACK:
                    //if this type of screen listing doesn't have child tabs to go back to, exit the screen altogether
                    if (currentIndex == 0)
                    {
                        if (onQuit == Destination.PAUSE_MENU)
                        {
                            menuSystemManager.RemoveScreen(this);
                            // The pause menu is restored without a background screen, unlike the
                            // main-menu path.
                            menuSystemManager.AddScreen(new PauseScreen());
                        }
                        else
                        {
                            menuSystemManager.RemoveScreen(this);
                            menuSystemManager.AddScreen(new BackgroundScreen(""));
                            menuSystemManager.AddScreen(new MainMenuScreen());
                        }
                    }
                    else
                    {
                        fade = 0;
                        currentIndex--;
                        mode = Mode.FADING_IN;
                    }
                    break;
                case Destination.EXIT:
                    if (onQuit == Destination.PAUSE_MENU)
                    {
                        menuSystemManager.RemoveScreen(this);
                        menuSystemManager.AddScreen(new PauseScreen());
                    }
                    else
                    {
                        menuSystemManager.RemoveScreen(this);
                        menuSystemManager.AddScreen(new BackgroundScreen(""));
                        menuSystemManager.AddScreen(new MainMenuScreen());
                    }
                    break;
            }
        }

        /// <summary>
        /// Change the fade value to bring the object in seamlessly
        /// </summary>
        /// <param name="gameTime">current gametime of the program</param>
        protected void FadeIn(GameTime gameTime)
        {
            // The timer counts up from its current value, and fade is timer / 0.5. For example,
            // 0.25 s gives a fade of 0.5.
            timer += gameTime.ElapsedGameTime.TotalSeconds;
            if (timer > FADE_IN_TIME)
            {
                // Clamping to 0.5 s lets a later fade-out start from full brightness.
                timer = FADE_IN_TIME;
                fade = 1;
                mode = Mode.ACTIVE;
            }
            else
            {
                fade = (float)timer / (float)FADE_IN_TIME;
            }
        }

        /// <summary>
        /// Change the fade value to take the objec tout seamlessly
        /// </summary>
        /// <param name="gameTime">current gametime of the program</param>
        protected void FadeOut(GameTime gameTime)
        {
            // The timer is capped at the fade-out time, so a fade-out always starts at fade 1 and
            // lasts at most 0.5 s.
            if (timer > FADE_OUT_TIME)
            {
                timer = FADE_OUT_TIME;
            }

            timer -= gameTime.ElapsedGameTime.TotalSeconds;
            // The transition happens on the frame the timer drops below zero. On that frame fade
            // is not updated, and Transition sets it.
            if (timer < 0)
            {
                Transition();
            }
            else
            {
                fade = (float)timer / (float)FADE_OUT_TIME;
            }
        }

        /// <summary>
        /// Draw the components for the screen
        /// </summary>
        /// <param name="gameTime">current gametime of the program</param>
        public override void Draw(GameTime gameTime)
        {
            // The white tint scales brightness with fade; the second tint is red scaled by fade.
            Color fadeColor = new Color(new Vector3(fade));
            Color fadeColor2 = new Color(new Vector3(fade, 0, 0));

            Rectangle safeArea = AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 backPosition = new Vector2(safeArea.Center.X, 600);

            spriteBatch.Begin();

            int destY = DrawNavPanel();

            // calculate destination size of help texture
            destY -= AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Top - AlphaMorphGame.game.GraphicsDevice.Viewport.Bounds.Top;

            // The page keeps the safe area's proportions. For example, with a 1280×720 safe area
            // and destY 540, the aspect is 0.75 and the width is 960, centred.
            float aspect = destY / (AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Height * 1.0f);
            int destWidth = (int)(AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Width * aspect);
            Rectangle helpScreenRectangle = new Rectangle(AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Center.X - (destWidth / 2), AlphaMorphGame.game.GraphicsDevice.Viewport.TitleSafeArea.Top, destWidth, destY);
            // currentIndex is kept within 0 to count-1 by CheckForAction and Transition.
            helpScreens[currentIndex].Draw(spriteBatch, helpScreenRectangle);

            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Get the button height for drawing the help screen
        /// </summary>
        /// <returns>the button height of the program</returns>
        private int GetButtonHeight()
        {
            float maxButtonHeight = 0;
            int destY = 0;

            Rectangle safeArea = Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea;
            const float BOTTOM_OFFSET = 0.75f;
            // The nav labels sit above the safe-area bottom by 75% of the tallest of the three
            // glyphs.
            destY = safeArea.Bottom;

            // These are the same three glyph strings that DrawNavPanel draws with
            // controllerImageFont.
            string[] menuButtons = { "'", ")", "(" };
            foreach (string shortText in menuButtons)
            {
                float buttonHeight = controllerImageFont.MeasureString(shortText).Y;
                maxButtonHeight = buttonHeight > maxButtonHeight ? buttonHeight : maxButtonHeight;
            }

            maxButtonHeight = maxButtonHeight * BOTTOM_OFFSET;
            destY = (int)(destY - maxButtonHeight);
            return destY;
        }

        /// <summary>
        /// Draw the navigation panel for the screen
        /// </summary>
        /// <returns>the final Y value to use for textual drawing</returns>
        private int DrawNavPanel()
        {
            int yLabel = GetButtonHeight();
            // The text row is offset by the glyph's width divided by 1.5, placed below the label
            // row.
            int yText = (int)(yLabel + controllerImageFont.MeasureString("'").X / 1.5f);

            Color fadeColor = new Color(new Vector3(fade));
            Color fadeColor2 = new Color(new Vector3(fade, 0, 0));

            Rectangle safeArea = Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea;
            int vp_horizontal3 = safeArea.Width/3;
            int center = Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Center.X;

            // The Next hint is hidden on the last page and Back on the first, matching the input
            // checks.
            if (currentIndex < NUMBER_OF_TUTORIAL_SCREENS - 1)
            {
                spriteBatch.DrawString(controllerImageFont, "'", new Vector2(center + vp_horizontal3 - controllerImageFont.MeasureString("'").X, yLabel), fadeColor);
                spriteBatch.DrawString(controlFont, AlphaMorph.Properties.Resources.MenuChoiceNext, new Vector2(center + vp_horizontal3, yText), fadeColor2);
            }

            spriteBatch.DrawString(controllerImageFont, "(", new Vector2(center - controllerImageFont.MeasureString("(").X / 2, yLabel), fadeColor);
            spriteBatch.DrawString(controlFont, AlphaMorph.Properties.Resources.MenuChoiceExit, new Vector2(center + controllerImageFont.MeasureString("(").X / 2, yText), fadeColor2);

            if (currentIndex > 0)
            {
                spriteBatch.DrawString(controllerImageFont, ")", new Vector2(center - vp_horizontal3 - controllerImageFont.MeasureString(")").X, yLabel), fadeColor);
                spriteBatch.DrawString(controlFont, AlphaMorph.Properties.Resources.MenuChoiceBack, new Vector2(center - vp_horizontal3, yText), fadeColor2);
            }

            return yText;
        }


        /// <summary>
        /// Check whether the screen should go to the next screen, the back screen, etc. when the user inputs info
        /// </summary>
        protected virtual void CheckForAction()
        {
            // Only one action is taken per frame, in priority order Next, Back, Exit. On the last
            // page, A is ignored.
            if (currentIndex < NUMBER_OF_TUTORIAL_SCREENS - 1 && NextScreenRequested())
            {
                mode = Mode.FADING_OUT;
                destination = Destination.NEXT_SCREEN;
            }
            else if (BackRequested())
            {
                mode = Mode.FADING_OUT;
                destination = Destination.BACK;
            }
            else if (ExitRequested())
            {
                mode = Mode.FADING_OUT;
                destination = Destination.EXIT;
            }
        }

        /// <summary>
        /// checks if the button for advancing the help screen tutorials was pressed
        /// </summary>
        /// <returns>true if player pressed on a controller or keyboard to go to the next screen, false otherwise</returns>
        protected bool NextScreenRequested()
        {
            PlayerIndex playerIndex;
            // Passing null accepts the button from any player's controller.
            if (input.ButtonJustPressed(Buttons.A, null, out playerIndex))
                return true;

            return false;
        }

        /// <summary>
        /// checks if the button for the back to te previous screen in the help screen was pressed
        /// </summary>
        /// <returns>true if player pressed on a controller or keyboard to go back, false otherwise</returns>
        protected bool BackRequested()
        {
            PlayerIndex playerIndex;
            if (input.ButtonJustPressed(Buttons.B, null, out playerIndex))
                return true;

            return false;
        }

        /// <summary>
        /// checks if the button for the current help screens was pressed
        /// </summary>
        /// <returns>true if player pressed on a controller or keyboard to exit, false otherwise</returns>
        protected bool ExitRequested()
        {
            PlayerIndex playerIndex;
            if (input.ButtonJustPressed(Buttons.Back, null, out playerIndex))
                return true;
            
            return false;
        }
    }
}
