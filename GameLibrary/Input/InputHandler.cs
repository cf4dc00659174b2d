using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameLibrary.Input
{
    /// <summary>
    /// Polls the keyboard and the four gamepads once per frame and keeps this frame's and last
    /// frame's states. It adds itself to the game's components with an update order that runs it
    /// before every other component, and registers itself as the IInputHandler service.
    /// </summary>
    public class InputHandler : GameComponent, IInputHandler
    {
        #region Nested types

        /// <summary>Analog controls that are read as held buttons.</summary>
        public enum ControllerButtons
        {
            RightTrigger
        }

        #endregion

        #region Constants

        /// <summary>Four pads, one per PlayerIndex.</summary>
        private const int MAXIMUM_PADS = 4;

        /// <summary>How far a trigger must be pulled (0..1) to count as held.</summary>
        private const float TRIGGER_THRESHOLD = 0.5f;

        #endregion

        #region Variables

        private readonly GamePadState[] currentGamePadStates = new GamePadState[MAXIMUM_PADS];
        private readonly GamePadState[] lastGamePadStates = new GamePadState[MAXIMUM_PADS];
        private KeyboardState currentKeyboardState;
        private KeyboardState lastKeyboardState;

        #endregion

        #region Properties

        /// <summary>Current state of each pad, indexed by (int)PlayerIndex.</summary>
        public GamePadState[] GamePadStates
        {
            get { return currentGamePadStates; }
        }

        #endregion

        #region Constructor

        public InputHandler(Game game)
            : base(game)
        {
            for (int i = 0; i < MAXIMUM_PADS; i++)
            {
                currentGamePadStates[i] = GamePadState.Default;
                lastGamePadStates[i] = GamePadState.Default;
            }

            // Runs ahead of the game's own components (which keep the default order 0), so they
            // all read this frame's input.
            UpdateOrder = -1;

            game.Components.Add(this);
            game.Services.AddService(typeof(IInputHandler), this);
        }

        #endregion

        #region Update

        /// <summary>
        /// Moves the current states to last and reads new ones.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < MAXIMUM_PADS; i++)
            {
                lastGamePadStates[i] = currentGamePadStates[i];
                currentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }

            lastKeyboardState = currentKeyboardState;
            currentKeyboardState = Keyboard.GetState();

            base.Update(gameTime);
        }

        #endregion

        #region Queries

        /// <summary>True if any pad pressed the button this frame.</summary>
        public bool ButtonJustPressed(Buttons button)
        {
            PlayerIndex playerIndex;
            return ButtonJustPressed(button, null, out playerIndex);
        }

        /// <summary>
        /// True if the button was pressed this frame on the controlling player's pad, or on any
        /// pad when controllingPlayer is null; playerIndex receives the pad that pressed it
        /// (PlayerIndex.One when no pad did and no player was given).
        /// </summary>
        public bool ButtonJustPressed(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                return IsNewButtonPress(button, (int)playerIndex);
            }

            for (int i = 0; i < MAXIMUM_PADS; i++)
            {
                if (IsNewButtonPress(button, i))
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }

            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// True if the button is down this frame, with the same player rules as ButtonJustPressed.
        /// </summary>
        public bool ButtonHeldDown(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                return currentGamePadStates[(int)playerIndex].IsButtonDown(button);
            }

            for (int i = 0; i < MAXIMUM_PADS; i++)
            {
                if (currentGamePadStates[i].IsButtonDown(button))
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }

            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// True if the key went down this frame. The keyboard is reported as the controlling
        /// player, or as PlayerIndex.One when no player is given.
        /// </summary>
        public bool KeyJustPressed(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return currentKeyboardState.IsKeyDown(key) && lastKeyboardState.IsKeyUp(key);
        }

        /// <summary>
        /// True if the trigger on the given pad is pulled past TRIGGER_THRESHOLD.
        /// </summary>
        public bool ControllerButtonHeldDown(int pad, ControllerButtons button)
        {
            GamePadTriggers triggers = currentGamePadStates[pad].Triggers;

            switch (button)
            {
                case ControllerButtons.RightTrigger:
                    return triggers.Right > TRIGGER_THRESHOLD;
                default:
                    return false;
            }
        }

        private bool IsNewButtonPress(Buttons button, int pad)
        {
            return currentGamePadStates[pad].IsButtonDown(button) &&
                   lastGamePadStates[pad].IsButtonUp(button);
        }

        #endregion
    }
}
