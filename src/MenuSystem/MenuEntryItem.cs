using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using AlphaMorph;

namespace AlphaMorph.MenuSystem
{
    #region MenuEntryItem

    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    public class MenuEntryItem
    {

        #region Fields

        /// <summary>
        /// Colour of the item when selected
        /// </summary>
        static Color selectedColour = Color.OrangeRed;

        /// <summary>
        /// Colour of the item when unselected
        /// </summary>
        static Color unselectedColour = Color.LightBlue;

        /// <summary>
        /// The text rendered for this entry.
        /// </summary>
        private string text;

        /// <summary>
        /// The text list for this menu item
        /// </summary>
        List<string> textList;

        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        float selectionFade;

        /// <summary>
        /// Where is our current index?
        /// </summary>
        ListLocation listLocation;

        /// <summary>
        /// This menu item's position in the textList.
        /// </summary>
        int listIndex;

        /// <summary>
        /// Are we a dynamic menu item? (One that has the ability to move
        /// left and right.)
        /// </summary>
        bool dynamic;

        /// <summary>
        /// Whether this entry should pulse.
        /// </summary>
        bool shouldIPulse;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the menu's "Select" button has been pressed on this item.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Raised when the menu's "Right" button has been pressed on this item.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Right;

        /// <summary>
        /// Raised when the menu's "Left" button has been pressed on this item.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Left;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Returns the list value at the current index, or null for a plain entry or an empty list,
        /// so callers can treat a null result as "this entry has no choices".
        /// </summary>
        public string Value
        {
            get
            {
                // The count check only matters if the shared list is emptied after construction,
                // since the list-taking constructor leaves the entry non-dynamic when the list
                // starts empty.
                if (!dynamic || textList.Count == 0)
                    return null;
                return textList[listIndex];
            }
        }

        /// <summary>
        /// Lets the owning screen tell whether the current choice is the first, a middle or the
        /// last one. A one-item list reports BEGINNING because index zero is tested first.
        /// </summary>
        public ListLocation ListPosition
        {
            get { return listLocation; }
        }


        #endregion


        #region Initialization

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntryItem(string text, bool pulse)
        {
            shouldIPulse = pulse;
            this.text = text;
            dynamic = false;
        }

        /// <summary>
        /// The list is kept by reference rather than copied, so later changes to it by the caller
        /// show up in Value. When the list is empty the entry behaves like the plain-text
        /// constructor and textList stays null.
        /// </summary>
        public MenuEntryItem(string text, List<string> textList, bool pulse)
        {
            shouldIPulse = pulse;
            this.text = text;

            // A null list throws here, because Count is read before any check.
            if (textList.Count > 0)
            {
                this.textList = textList;
                listLocation = ListLocation.BEGINNING;
                listIndex = 0;
                dynamic = true;
            }
            else
                dynamic = false;
            Initialize();
        }

        public enum ListLocation
        {
            BEGINNING,
            MIDDLE,
            END
        }



        void Initialize()
        {
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        virtual public void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // With a speed factor of 4, a full fade from 0 to 1 takes a quarter of a second. For
            // example, at 60 frames per second each step adds about 0.067, so it takes about 15
            // frames.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        virtual public void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime, bool center)
        {
            // The selected and unselected colours are static, so every entry shares them.
            Color colour = (isSelected) ? selectedColour : unselectedColour;

            double time = gameTime.TotalGameTime.TotalSeconds;

            float pulsate = (float)Math.Sin(time * 4);

            // Modify the alpha to fade text out during transitions.
            colour = new Color(
                colour.R, colour.G, colour.B, screen.TransitionAlpha);

            // Make the selected entry larger.
            float scale;
            // Any scale worked out from the pulse is overwritten straight away, so the selected
            // entry is always drawn at 1.4 times its size.
            if ( isSelected)
            {
                // ease the scaling a little by the circular transform
                scale = (1 - pulsate) * 0.4f;
                scale = 1.4f;
            }
            else
                scale = 1.0f;

            // Draw text, animating slightly too
            Vector2 origin = new Vector2(0, GetHeight(screen) / 2);
            // When centring, half of the scaled text width is subtracted, so the text stays
            // centred after it is enlarged. For example, 100 px of text at scale 1.4 is shifted
            // left by 70 px.
            screen.MenuSystemManager.SpriteBatch.DrawString(
                            screen.MenuSystemManager.MenuFont, text,
                            new Vector2(position.X - (center ? GetWidth(screen).X / 2*scale : 0), position.Y),
                            colour, 0, origin,
                            new Vector2(scale, scale), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws the menu entry centred on the given position at an enlarged size. This can be overridden to customize the appearance.
        /// </summary>
        virtual public void DrawCircle(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            Color colour = (isSelected) ? selectedColour : unselectedColour;

            double time = gameTime.TotalGameTime.TotalSeconds;

            float pulsate = (float)Math.Sin(time * 4);

            // Modify the alpha to fade text out during transitions.
            colour = new Color(
                colour.R, colour.G, colour.B, screen.TransitionAlpha);

            // Make the selected entry larger.
            float scale;
            if (isSelected)
            {
                // ease the scaling a little by the circular transform
                scale = (1 - pulsate) * 0.4f;
                scale = 1.4f;
            }
            else
                scale = 1.0f;
            // This applies on top of the Draw scale. A selected entry ends up at 1.4 × 1.4 = 1.96,
            // and an unselected one at 1.4.
            scale *= 1.4f;
            // Draw text, animating slightly too
            Vector2 origin = new Vector2(0, GetHeight(screen) / 2);
            Vector2 textSize = GetWidth(screen);
            // The left edge is placed half of the scaled width to the left of position, so the
            // text is centred horizontally on it.
            Vector2 textPosition = new Vector2(position.X-GetWidth(screen).X / 2 * scale, position.Y);
            screen.MenuSystemManager.SpriteBatch.DrawString(
                            screen.MenuSystemManager.MenuFont, text,
                            textPosition,
                            colour, 0, origin,
                            new Vector2(scale, scale), SpriteEffects.None, 0);
        }

        #endregion

        #region Event Invoking

        /// <summary>
        /// Method for raising the OnSelectEntryEvent event. Virtual
        /// so subclasses can override this for more interesting menu
        /// entry types like LevelSelectMenuEntry.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        /// <summary>
        /// Method for raising the EntryRightSelected event. Virtual
        /// so subclasses can override this for more interesting menu
        /// entry types like LevelSelectMenuEntry.
        /// </summary>
        protected internal virtual void OnEntryRightSelected(PlayerIndex playerIndex)
        {
            // A list entry steps its choice before its handlers run.
            if (dynamic)
                RaiseValue();
            if (Right != null)
                Right(this, new PlayerIndexEventArgs(playerIndex));
        }

        /// <summary>
        /// Method for raising the EntryLeftSelected event. Virtual
        /// so subclasses can override this for more interesting menu
        /// entry types like LevelSelectMenuEntry.
        /// </summary>
        protected internal virtual void OnEntryLeftSelected(PlayerIndex playerIndex)
        {
            // Unlike Selected and Right, this passes -1 as a second argument, which marks the left
            // direction for the handlers.
            if (dynamic)
                LowerValue();
            if (Left != null)
                Left(this, new PlayerIndexEventArgs(playerIndex, -1));
        }

        #endregion

        #region Measuremenet Helpers

        /// <summary>
        /// Returns the display size of the menu entry text. 
        /// </summary>
        /// <returns>The measured size of the text in the menu font.</returns>
        virtual public Vector2 GetWidth(MenuScreen screen)
        {
            return screen.MenuSystemManager.MenuFont.MeasureString(text);
        }

        /// <summary>
        /// Returns the display height of the menu entry. 
        /// </summary>
        /// <returns>The height of the display font.</returns>
        virtual public int GetHeight(MenuScreen screen)
        {
            return screen.MenuSystemManager.MenuFont.LineSpacing;
        }

        #endregion

        #region List Movement Helpers

        /// <summary>
        /// Raise the value of the current dynamic item
        /// </summary>
        void RaiseValue()
        {
            // Stops at the last index and does not wrap around. At the end this does nothing.
            if (listIndex < (textList.Count - 1))
            {
                listIndex++;
                SetListLocation();
            }
        }

        /// <summary>
        /// Lower the value of the current dynamic item
        /// </summary>
        void LowerValue()
        {
            // Stops at index zero and does not wrap around.
            if (listIndex > 0)
            {
                listIndex--;
                SetListLocation();
            }
        }

        /// <summary>
        /// Must run after every index change so that ListPosition stays in step with listIndex.
        /// </summary>
        void SetListLocation()
        {
            if (listIndex == 0)
                listLocation = ListLocation.BEGINNING;
            else if (listIndex == (textList.Count - 1))
                listLocation = ListLocation.END;
            else
                listLocation = ListLocation.MIDDLE;
        }

        #endregion
    }

    #endregion
}
