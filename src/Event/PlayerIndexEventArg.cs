using AlphaMorph.Gameplay;
using Microsoft.Xna.Framework;
using System;

namespace AlphaMorph.Event
{
    /// <summary>
    /// Event data carrying which pad raised a pause, whether it is a standard or morph pause, and
    /// which Player it applies to.
    /// </summary>
    public class PlayerIndexEventArg : EventArgs
    {
        /// <summary>
        /// The PlayerIndex associated with the key this event belongs to.
        /// </summary>
        private PlayerIndex playerIndex;

        /// <summary>
        /// The PlayerIndex associate with the key this event belongs to.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        /// <summary>
        /// The kind of pause requested
        /// </summary>
        public PauseType Pause { get; private set; }

        /// <summary>
        /// The player that sent the event.
        /// </summary>
        public Player Player { get; private set; }

        public PlayerIndexEventArg(PlayerIndex pIndex, PauseType pause, Player player)
        {
            playerIndex = pIndex;
            Pause = pause;
            Player = player;
        }

        public enum PauseType
        {
            STANDARD,
            MORPH,
        }
    }
}
