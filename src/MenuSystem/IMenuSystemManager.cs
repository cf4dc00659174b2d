using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Manages the stack of menu screens and the resources they share.
    /// </summary>
    public interface IMenuSystemManager
    {
        /// <summary>
        /// The SpriteBatch shared by all the screens.
        /// </summary>
        SpriteBatch SpriteBatch { get; }

        /// <summary>
        /// The font shared by all the screens.
        /// </summary>
        SpriteFont MenuFont { get; }

        /// <summary>
        /// The ContentManager used to load screen content.
        /// </summary>
        ContentManager Content { get; }

        /// <summary>
        /// Draws a translucent black sprite over the screen.
        /// </summary>
        /// <param name="alpha"></param>
        void FadeBackBufferToBlack(int alpha);

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        /// <param name="screen"></param>
        /// <param name="controllingPlayer"></param>
        void AddScreen(Screen screen, PlayerIndex? controllingPlayer = null);

        /// <summary>
        /// Removes a screen from the screen manager.
        /// </summary>
        /// <param name="screen"></param>
        void RemoveScreen(Screen screen);

        /// <summary>
        /// Removes every screen from the screen manager.
        /// </summary>
        void RemoveAllScreens();
    }

    /// <summary>
    /// Describes the transition states of a screen
    /// </summary>
    public enum ScreenStates
    {
        /// <summary>
        /// Values number from 0 in the order listed, so code that casts or compares them as
        /// integers depends on this order. Adding a state in the middle shifts every later value.
        /// AddScreen accepts a null controlling player, as the lobby background shows.
        /// </summary>
        TRANSITION_ON,
        ACTIVE,
        TRANSITION_OFF,
        HIDDEN
    }
}
