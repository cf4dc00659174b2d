#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Helper class represents a single checkbox entry in a MenuScreen. It draws
    /// a checked or unchecked box. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    internal class MenuEntryCheckbox
    {
        #region Textures
        /// <summary>
        /// Shared by all checkboxes. They must be assigned before any Draw call.
        /// </summary>
        public static Texture2D Checked;
        public static Texture2D Unchecked;

        #endregion

        #region Variables
        bool isChecked;
        bool isEnabled;
        bool isSelected;

        static Color enabledColour = Color.Red;
        static Color disabledColour = Color.Gray;
        static Color selectedColour = Color.Yellow;
        #endregion

        #region Properties

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<EventArgs> Selected;

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

        Vector2 position;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new checkbox entry at the specified position.
        /// </summary>
        public MenuEntryCheckbox(Vector2 position)
        {
            this.position = position;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        public void OnSelectEntry()
        {
            // The box toggles only when a handler is attached. With no subscribers, selecting it
            // changes nothing.
            if (Selected != null)
            {
                isChecked = !isChecked;
                Selected(this, new EventArgs());
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Draw Check or Unchecked Box
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Color color = isEnabled ? enabledColour : disabledColour;

            // Selection overrides the enabled and disabled colour.
            if (isSelected)
                color = selectedColour;
            
            spriteBatch.Draw(isChecked ? Checked : Unchecked, position, color);
        }
        #endregion
    }
}
