using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Description for the menu screen
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// A 0 to 1 brightness for the button hints; 255 works the same as 1, since Color clamps
        /// each channel.
        /// </summary>
        protected float fade;

        /// <summary>
        /// The font for the main menu
        /// </summary>
        SpriteFont controlFont;

        /// <summary>
        /// Initializes a new instance of the MainMenuScreen class.
        /// </summary>
        public MainMenuScreen() : base(Properties.Resources.MainMenu, MenuType.CIRCLE)
        {
        }

        /// <summary>
        /// Initializes the screen and all inherited screens
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            fade = 255;

            // The font must be in place before Draw measures the caption strings with it.
            controlFont = menuSystemManager.MenuFont;
            // The entries are built in Initialize, so the purchase entry shows or not by the trial
            // state at that time.
            SetupMenuEntries();
        }

        /// <summary>
        /// Sets up the menu entries, adding the menu entries with appropriate callback functions.
        /// </summary>
        private void SetupMenuEntries()
        {
            // Create the menu entries:

            MenuEntryItem menuEntry;

            //Play Single Player Entry
            menuEntry = new MenuEntryItem(Properties.Resources.SinglePlayer, true);
            // Only this handler and the purchase handler pass on the selecting player's index to
            // the new screen.
            menuEntry.Selected += OnSinglePlayerMenuEntrySelected;
            MenuEntries.Add(menuEntry);

            //Give the user options
            menuEntry = new MenuEntryItem(Properties.Resources.Options, true);
            menuEntry.Selected += OnOptionsMenuentrySelected;
            MenuEntries.Add(menuEntry);

            //Give the user instructions
            menuEntry = new MenuEntryItem(Properties.Resources.Instructions, true);
            menuEntry.Selected += OnInstructionsMenuEntrySelected;
            MenuEntries.Add(menuEntry);

            //If trial mode, give the user the option to purchase the game
            if (gameStateManager.IsTrialMode)
            {
                // The purchase entry sits between Instructions and Credits, so the later entries
                // move down one place in trial mode.
                menuEntry = new MenuEntryItem(Properties.Resources.PurchaseGame, true);
                menuEntry.Selected += OnPurchaseMenuEntrySelected;
                MenuEntries.Add(menuEntry);
            }

            //Add credits entry
            menuEntry = new MenuEntryItem(Properties.Resources.Credits, true);
            menuEntry.Selected += OnCreditsMenuEntrySelected;
            MenuEntries.Add(menuEntry);

            //Give entry to exit
            menuEntry = new MenuEntryItem(Properties.Resources.Exit, true);
            // The exit goes through the event manager and does not call Exit on the game itself.
            menuEntry.Selected += OnExit;
            MenuEntries.Add(menuEntry);
        }

        /// <summary>
        /// Collects, packages up, and then later retrieves info on menu entry 
        /// local position updates.
        /// </summary>
        public override void HandleInput()
        {
            //Handle menu input
            base.HandleInput();
        }

        /// <summary>
        /// Draw the intro screen.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // The circle menu is drawn first; the hint text and icons below are drawn on top of it
            // in their own batch.
            DrawCircle(gameTime);

            //The color of the fading menu entry
            Color controllerColor = new Color(new Vector3(fade));
            // Only the red channel follows fade, so the caption text is always red.
            Color textColor = new Color(new Vector3(fade, 0.0f, 0.0f));

            float buttonWidth = 310;

            //Find the area on screen designed for text
            Rectangle safeArea = Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea;
            // Both hint rows rest on the bottom of the title safe area; the X value is not used.
            Vector2 leftControlVector = new Vector2(buttonWidth, safeArea.Bottom);

            //Get some font information
            int horizontalSpacing = 100;
            int leftSpacingOffset = 0;
            float tallestController = 0;
            // These three strings are glyphs in the button-picture font; the tallest one sets how
            // far the captions sit above the icons.
            foreach (string s in new string[] { " ", "!", "'" })
            {
                float height = controllerImageFont.MeasureString(s).Y;
                tallestController = height > tallestController ? height : tallestController;
            }

            //Get some dimension information
            int left = MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Left;

            // Half the caption width, so the icons and "or" are centered under the left caption.
            float captionWidth = controlFont.MeasureString(Properties.Resources.MenuChoiceChangeSelection).X / 2;
            // The icon widths are scaled by 0.5 and 0.4, the same scales used to draw them below.
            float offset = (captionWidth - (controllerImageFont.MeasureString(" ").X * 0.5f + controllerImageFont.MeasureString("!").X * 0.4f + controlFont.MeasureString("or").X + 20) / 2);

            spriteBatch.Begin();

            //Draw A for select
            spriteBatch.DrawString(controllerImageFont, " ", new Vector2(left + offset - 10, leftControlVector.Y - controllerImageFont.MeasureString(" ").Y * 0.5f), controllerColor, 0, Vector2.One, new Vector2(0.5f, 0.5f), SpriteEffects.None, 0);

            //Draw Start for selcect
            spriteBatch.DrawString(controllerImageFont, "!", new Vector2(left + offset + horizontalSpacing + 10, leftControlVector.Y - controllerImageFont.MeasureString("!").Y * 0.4f), controllerColor, 0, Vector2.One, new Vector2(0.4f, 0.4f), SpriteEffects.None, 0);

            //Draw Or
            spriteBatch.DrawString(controlFont, "or", new Vector2(left + offset + 67, leftControlVector.Y - controllerImageFont.MeasureString(" ").Y*0.5f + controlFont.MeasureString("or").Y * 0.5f), Color.Lerp(Color.DarkGray, Color.Black, 0.5f));

            //Show the change seleciton command
            spriteBatch.DrawString(controlFont, Properties.Resources.MenuChoiceChangeSelection, new Vector2(left,
                leftControlVector.Y - controlFont.MeasureString(Properties.Resources.MenuChoiceChangeSelection).Y - leftSpacingOffset - tallestController * 0.5f), textColor);

            //Find position and draw Select command
            float right = menuSystemManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Right;

            // Here the full caption width is used, since this caption is right-aligned to the safe
            // area.
            captionWidth = controlFont.MeasureString(Properties.Resources.MenuChoiceSelect).X;
            // The icon is centered under the caption: half the caption plus half the icon at 0.75
            // scale, measured back from the right edge.
            offset = captionWidth / 2 + controllerImageFont.MeasureString("'").X * 0.75f / 2;

            spriteBatch.DrawString(controlFont, Properties.Resources.MenuChoiceSelect, new Vector2(right - captionWidth,
                leftControlVector.Y - controlFont.MeasureString(Properties.Resources.MenuChoiceSelect).Y - leftSpacingOffset - tallestController * 0.5f), textColor);
            // The icon is drawn at the 0.75 scale its position is worked out with.
            spriteBatch.DrawString(controllerImageFont, "'", new Vector2(right - offset, leftControlVector.Y - controllerImageFont.MeasureString("'").Y * 0.75f), controllerColor, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #region Handler for menu selections

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void OnSinglePlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The selecting player's index goes with the screen, so that player controls the next
            // menu.
            MenuSystemManager.AddScreen(new MenuScreens.GameplaySettingsScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the multiplayer menu entry is selected.
        /// </summary>
        void OnMultiPlayerMenuentrySelected(object sender, PlayerIndexEventArgs e)
        {
        }
        /// <summary>
        /// Event handler for when the options menu entry is selected.
        /// </summary>
        void OnOptionsMenuentrySelected(object sender, PlayerIndexEventArgs e)
        {
            // A null player index lets any controller use the options screen.
            MenuSystemManager.AddScreen(new OptionsMenuScreen(OptionsMenuScreen.Destination.MAIN_MENU), null);
        }

        void OnInstructionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MenuSystemManager.AddScreen(new InstructionsScreen(InstructionsScreen.Destination.BACK), null);
        }

        void OnPurchaseMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The menu stack is cleared before the purchase screen is added, so the main menu is
            // gone until that screen sends the player back.
            menuSystemManager.RemoveAllScreens();
            menuSystemManager.AddScreen(new PurchaseScreen(
                                    PurchaseScreen.Destination.MAIN_MENU,
                                    e.PlayerIndex),
                                    e.PlayerIndex);
        }

        void OnCreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The credits screen goes on top of the main menu, which stays in the stack.
            menuSystemManager.AddScreen(new CreditsScreen(), null);
        }

        /// <summary>
        /// Event handler for when the Exit menu entry is selected.
        /// </summary>
        public void OnExit(object sender, PlayerIndexEventArgs e)
        {
            //Invoke the program quit event
            eventManager.ProgramQuit(this, e);
        }

        /// <summary>
        /// Cancelling the main menu does nothing.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            //Do nothing here
        }
        #endregion

    }
}
