using AlphaMorph.Event;
using GameLibrary.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Base for menu screens that show their entries either as a vertical list or as a ring, with
    /// animated transitions between selections.
    /// </summary>
    public abstract class MenuScreen : Screen
    {
        #region Fields

        protected IEventManager eventManager;

        private IAudioEngine audio;

        //position in the list of all menu entries
        protected int selectedEntry;

        //menu title
        protected string menuTitle;

        //menu entries, use for spacing and space out the menu
        protected List<MenuEntryItem> menuEntries = new List<MenuEntryItem>();

        //MenuState used for interpolation
        protected enum MenuState { CHANGING, NOT_CHANGING };
        /// <summary>
        /// While CHANGING, entries are not updated or drawn as selected and further up, down, left
        /// or right moves are ignored until the animation ends.
        /// </summary>
        protected MenuState menuState;

        //Offset of the menu, used for dynamic menu position and drawing
        protected Vector2 menuPosition;

        //time the menu needs to move from one position to the next
        private float menuChangeTime;

        //direction the menu moves when a transition is needed
        private int menuMovementDirection;

        //the Y coordinate of the target location of the menu after a transition has been made
        private float targetMovementYLocation;

        /// <summary>
        /// Ring rotation in degrees, kept in the range 0 to 360 by CurrentRotation.
        /// </summary>
        private float currentRot;

        /// <summary>
        /// Total degrees the ring turns for one move: plus or minus 360 divided by the entry count,
        /// using integer division. With 5 entries that is 72; with 7 it is 51, so the ring drifts
        /// slightly out of line over repeated moves.
        /// </summary>
        private int targetRotatation;

        /// <summary>
        /// Number of Update calls a ring move takes, so its length depends on frame rate rather
        /// than on elapsed time.
        /// </summary>
        private int steps;

        private int stepsTaken;

        public enum MenuType { LIST, CIRCLE };
        private MenuType menuType;

        protected Viewport viewport;

        protected SpriteFont menuFont;

        #endregion

        #region Properties

        protected IList<MenuEntryItem> MenuEntries
        {
            get { return menuEntries; }
        }

        private float CurrentRotation
        {
            get { return currentRot; }
            // Wraps by a single 360 only, which is enough because each step adds at most 360
            // divided by steps degrees. A value of exactly 360 is kept as is.
            set
            {
                if (value > 360)
                    value -= 360;

                if (value < 0)
                    value += 360;

                currentRot = value;
            }
        }

        #endregion

        #region Initialization

        public MenuScreen(string menuTitle, MenuType menuType)
        {
            this.menuTitle = menuTitle;
            this.menuType = menuType;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void Initialize()
        {
            eventManager = (IEventManager)Globals.alphaMorph.Services.GetService(typeof(IEventManager));
            audio = (IAudioEngine)Globals.alphaMorph.Services.GetService(typeof(IAudioEngine));
            base.Initialize();

            audio.AddSfx("Transition", "Audio/SoundEffects/Transition");

            RegisterEvents();

            viewport = new Viewport();
            viewport.Width = MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport.Width;
            viewport.Height = MenuSystemManager.SpriteBatch.GraphicsDevice.Viewport.Height;

            menuState = MenuState.NOT_CHANGING;

            // A ring is centred on the title safe area, while a list starts at a fixed height of
            // 120 below the title.
            if (menuType == MenuType.CIRCLE)
            {
                menuPosition = new Vector2(viewport.TitleSafeArea.Center.X, viewport.TitleSafeArea.Center.Y);
            }
            else
                menuPosition = new Vector2(viewport.Width / 2, 120);

            menuMovementDirection = 0;

            menuChangeTime = 0.5f;

            steps = 30;

            stepsTaken = 0;
        }

        /// <summary>
        /// All events that the current Screen wants to listen to should be
        /// registered here    
        /// </summary>
        private void RegisterEvents()
        {
            eventManager.MenuUp += OnMenuUp;
            eventManager.MenuDown += OnMenuDown;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            menuFont = MenuSystemManager.MenuFont;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Entries get their per-frame update only when no transition is running; otherwise the
        /// frame advances the list or ring animation instead.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherProgramHasFocus, coveredByOtherScreen);

            //Update menu state 
            // - if the menu is not changing, update the currently selected item
            // - if it is change, run it through the state machine
            if (menuState == MenuState.NOT_CHANGING)
            {
                for (int i = 0; i < menuEntries.Count; i++)
                {
                    bool isSelected = IsActive && (i == selectedEntry);

                    menuEntries[i].Update(this, isSelected, gameTime);
                }
            }
            else
            {
                if(menuType == MenuType.CIRCLE)
                    UpdateMenuStateCircle(gameTime);
                else
                    UpdateMenuState(gameTime);
            }
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput()
        {
            // A ring is driven by left and right, a list by up and down. Both change the selection
            // at once and then animate towards it.
            if (menuType == MenuType.CIRCLE)
            {
                // Move to the previous menu entry?
                if (WasMenuLeftRequested(ControllingPlayer) && (menuState == MenuState.NOT_CHANGING))
                {
                    audio.PlaySfx("Transition", Globals.sfxVolume);
                    //change the menu selection
                    menuState = MenuState.CHANGING;
                    menuMovementDirection = 1;
                    UpdateMenuSelection(-menuMovementDirection);
                    // Divides by the entry count, so a ring menu with no entries throws here.
                    targetRotatation = (360 / MenuEntries.Count);
                    // As in a list, the turn is this frame's only action.
                    Poll = true;
                    return;
                }

                // Move to the next menu entry?
                if (WasMenuRightRequested(ControllingPlayer) && (menuState == MenuState.NOT_CHANGING))
                {
                    audio.PlaySfx("Transition", Globals.sfxVolume);
                    //change the menu selection
                    menuState = MenuState.CHANGING;
                    menuMovementDirection = -1;
                    UpdateMenuSelection(-menuMovementDirection);
                    targetRotatation = -(360 / MenuEntries.Count);
                    Poll = true;
                    return;
                }
            } 
            else
            {
                // Move to the previous menu entry?
                if (WasMenuUpRequested(ControllingPlayer) && (menuState == MenuState.NOT_CHANGING))
                {
                    audio.PlaySfx("Transition", Globals.sfxVolume);
                    //change the menu selection
                    menuState = MenuState.CHANGING;
                    menuMovementDirection = 1;
                    UpdateMenuSelection(-menuMovementDirection);
                    // The target is the current Y, so the list only animates until it moves back
                    // past where it started.
                    targetMovementYLocation = menuPosition.Y;
                    targetRotatation = (360 / MenuEntries.Count);
                    // Returning early keeps the same frame from also handling select, left, right
                    // or cancel.
                    Poll = true;
                    return;
                }

                // Move to the next menu entry?
                if (WasMenuDownRequested(ControllingPlayer) && (menuState == MenuState.NOT_CHANGING))
                {
                    audio.PlaySfx("Transition", Globals.sfxVolume);
                    //change the menu selection
                    menuState = MenuState.CHANGING;
                    menuMovementDirection = -1;
                    UpdateMenuSelection(-menuMovementDirection);
                    targetMovementYLocation = menuPosition.Y;
                    targetRotatation = -(360 / MenuEntries.Count);
                    Poll = true;
                    return;
                }
            }

            PlayerIndex playerIndex;

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            if (WasMenuItemSelected(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }

            // Uses the field controllingPlayer rather than the ControllingPlayer property used by
            // the other checks. Left and right take precedence over cancel in the same frame.
            if (WasMenuItemLeft(controllingPlayer, out playerIndex))
            {
                Poll = true;
                OnEntryLeft(selectedEntry, playerIndex);
            }
            else if (WasMenuItemRight(controllingPlayer, out playerIndex))
            {
                Poll = true;
                OnEntryRight(selectedEntry, playerIndex);

            }
            else if (WasCancelRequested(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Wraps both ways, so moving up from the first entry selects the last. Entries must be
        /// non-empty before a selection is made.
        /// </summary>
        private void UpdateMenuSelection(int direction)
        {
            selectedEntry += direction;
            if (selectedEntry < 0)
                selectedEntry = menuEntries.Count - 1;

            if (selectedEntry >= menuEntries.Count)
                selectedEntry = 0;
        }

        /// <summary>
        /// Run the transition state machine
        /// </summary>
        /// <param name="gameTime">DeltaTime</param>
        private void UpdateMenuState(GameTime gameTime)
        {
            // Interpolate the Y position towards its target.
            menuPosition.Y += menuMovementDirection * menuEntries[0].GetHeight(this) * ((float)gameTime.ElapsedGameTime.TotalSeconds / menuChangeTime);


            // Positive once Y has reached or crossed the target on the side given by the
            // direction, whatever the step size was.
            if (menuMovementDirection * (targetMovementYLocation - menuPosition.Y) <= 0)
            {
                //MENU FINISHED CHANGING
                menuState = MenuState.NOT_CHANGING;
                menuPosition.Y = targetMovementYLocation;
            }
        }

        private void UpdateMenuStateCircle(GameTime gameTime)
        {
            // Each step turns by targetRotatation divided by steps; with 4 entries and 30 steps
            // that is 3 degrees a frame, for 90 degrees in all.
            CurrentRotation += ((float)-targetRotatation/(float)steps);
            stepsTaken++;
            
            if (stepsTaken == steps)
            {
                menuState = MenuState.NOT_CHANGING;
                stepsTaken = 0;
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            Vector2 position = menuPosition;
            // TransitionPosition squared eases the slide. With 0.5 the offset is 0.25, moving
            // entries 64 pixels left while coming on or 128 right while going off.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenStates.TRANSITION_ON)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // Draw each menu entry in turn.
            spriteBatch.Begin();

            int i;
            for (i = 0; i < menuEntries.Count; i++)
            {
                position = DrawMenuEntry(gameTime, position, i);
            }

            Vector2 titlePosition = new Vector2(viewport.Width / 2, 80);
            Vector2 titleOrigin = menuFont.MeasureString(menuTitle) / 2;
            Color titleColor = new Color(255, 0, 0, (int)TransitionAlpha);
            float titleScale = 1.25f;

            titlePosition.Y -= transitionOffset * 100;

            spriteBatch.DrawString(menuFont, menuTitle, titlePosition, titleColor, 0,
                                   titleOrigin, titleScale, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        /// <summary>
        /// Draws one list entry and returns the position for the next entry. Override this to
        /// change the layout of a list.
        /// </summary>
        protected virtual Vector2 DrawMenuEntry(GameTime gameTime, Vector2 position, int i)
        {
            // Draw each menu entry in turn.
            MenuEntryItem menuEntry = menuEntries[i];

            // No entry is shown as selected during an animation, so the highlight appears only on
            // the new entry once it settles.
            bool isSelected = IsActive && (i == selectedEntry) && (menuState != MenuState.CHANGING);

            menuEntry.Draw(this, position, isSelected, gameTime, true);

            // Move down for the next entry the size of this entry.
            position.Y += menuEntry.GetHeight(this);

            return position;
        }

        public override void DrawCircle(GameTime gameTime)
        {
            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            Vector2 position = menuPosition;
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenStates.TRANSITION_ON)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // Draw each menu entry in turn.
            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntryItem menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry) && (menuState != MenuState.CHANGING);

                int offset = 90;
                float distanceFromCenter = 225;

                // Entry i sits at i times the angle step, shifted 90 degrees so entry 0 is at the
                // top, minus the current rotation, on a circle of radius 225 around the safe area
                // centre. This ignores the transition offset worked out above.
                position = new Vector2(viewport.TitleSafeArea.Center.X + (float)(Math.Cos((((360/MenuEntries.Count)) * i - offset - CurrentRotation) * (System.Math.PI / 180)) * distanceFromCenter), 
                                        viewport.TitleSafeArea.Center.Y + (float)(Math.Sin((((360/MenuEntries.Count))  * i - offset - CurrentRotation) * (System.Math.PI / 180)) * distanceFromCenter));

                menuEntry.DrawCircle(this, new Vector2(position.X, position.Y), isSelected, gameTime);
            }

            spriteBatch.End();
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Handler for when a menu item has been selected
        /// </summary>
        /// <param name="entryIndex">Entry index of selected menu item</param>
        /// <param name="playerIndex">The player who selected the item</param>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // Uses the field selectedEntry, not entryIndex, so overrides that call base act on the
            // current selection.
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);

        }

        /// <summary>
        /// Handler for when a menu item has been selected on the right
        /// </summary>
        /// <param name="selectedEntry">Entry index of selected menu item</param>
        /// <param name="playerIndex">The player who selected the item</param>
        private void OnEntryRight(int selectedEntry, PlayerIndex playerIndex)
        {
            menuEntries[selectedEntry].OnEntryRightSelected(playerIndex);
        }

        /// <summary>
        /// Handler for when a menu item has been selected on the left
        /// </summary>
        /// <param name="selectedEntry">Entry index of selected menu item</param>
        /// <param name="playerIndex">The player who selected the item</param>
        private void OnEntryLeft(int selectedEntry, PlayerIndex playerIndex)
        {
            menuEntries[selectedEntry].OnEntryLeftSelected(playerIndex);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Event handler for when the user selects the ExitScreen entry.
        /// </summary>
        protected void OnExit(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// Only plays the sound; the selection change is handled in HandleInput.
        /// </summary>
        private void OnMenuUp(object sender, EventArgs e)
        {
            audio.PlaySfx("Transition", Globals.sfxVolume);
        }

        private void OnMenuDown(object sender, EventArgs e)
        {
            audio.PlaySfx("Transition", Globals.sfxVolume);
        }

        private void OnMenuRight(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[selectedEntry].OnEntryRightSelected(playerIndex);
            audio.PlaySfx("Transition", Globals.sfxVolume);
        }

        private void OnMenuLeft(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[selectedEntry].OnEntryLeftSelected(playerIndex);
            audio.PlaySfx("Transition", Globals.sfxVolume);
        }

        /// <summary>
        /// Each check writes playerIndex, so the value returned is the one from the check that
        /// first succeeds.
        /// </summary>
        protected bool WasMenuItemSelected(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return input.KeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Space, controllingPlayer, out playerIndex) ||
                   input.KeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Enter, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Microsoft.Xna.Framework.Input.Buttons.A, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Microsoft.Xna.Framework.Input.Buttons.Start, controllingPlayer, out playerIndex);
        }

        private bool WasMenuItemRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return input.ButtonJustPressed(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.RightThumbstickRight, controllingPlayer, out playerIndex);
        }

        private bool WasMenuItemLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return input.ButtonJustPressed(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Helper for checking if a menu up has been requested.
        /// </summary>
        protected bool WasMenuUpRequested(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return input.KeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Up, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }
        
        protected bool WasMenuDownRequested(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            
            return input.KeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Down, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        protected bool WasMenuRightRequested(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return input.KeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Right, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.RightThumbstickRight, controllingPlayer, out playerIndex);
        }

        protected bool WasMenuLeftRequested(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return input.KeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Left, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   input.ButtonJustPressed(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);

        }
        #endregion
    }
}
