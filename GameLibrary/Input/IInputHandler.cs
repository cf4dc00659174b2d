using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameLibrary.Input
{
    /// <summary>
    /// Service that reports the keyboard and the four gamepads. "Just pressed" means down this
    /// frame and up the frame before. A null controlling player means any of the four pads.
    /// </summary>
    public interface IInputHandler
    {
        /// <summary>Current state of each pad, indexed by (int)PlayerIndex.</summary>
        GamePadState[] GamePadStates { get; }

        /// <summary>True if any pad pressed the button this frame.</summary>
        bool ButtonJustPressed(Buttons button);

        /// <summary>
        /// True if the button was pressed this frame on the controlling player's pad, or on any
        /// pad when controllingPlayer is null; playerIndex receives the pad that pressed it.
        /// </summary>
        bool ButtonJustPressed(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex);

        /// <summary>
        /// True if the button is down this frame, with the same player rules as ButtonJustPressed.
        /// </summary>
        bool ButtonHeldDown(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex);

        /// <summary>
        /// True if the key was pressed this frame. The keyboard is reported as the controlling
        /// player, or as PlayerIndex.One when no player is given.
        /// </summary>
        bool KeyJustPressed(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex);

        /// <summary>True if the analog control on the given pad is held past its threshold.</summary>
        bool ControllerButtonHeldDown(int pad, InputHandler.ControllerButtons button);
    }
}
