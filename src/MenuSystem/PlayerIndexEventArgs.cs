/*
 * Event data naming who raised a menu event: either one PlayerIndex with a direction, or a list of
 * players. The one-argument constructor uses direction 1. The single-player constructors leave
 * PlayerIndices null, and the list constructor leaves PlayerIndex at its default and Direction at
 * 0.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Custom EventArgs which includes the Xbox 360 gamer who triggered the event.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;
        List<PlayerIndex> playerIndices;
        int direction;

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        public int Direction
        {
            get { return direction; }
        }

        public List<PlayerIndex> PlayerIndices
        {
            get { return playerIndices; }
        }

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
            :this(playerIndex, 1)
        {
        }

        public PlayerIndexEventArgs(PlayerIndex playerIndex, int direction)
        {
            this.playerIndex = playerIndex;
            this.direction = direction;
        }

        /// <summary>
        /// Keeps the caller's list itself, not a copy, so later changes to that list show through
        /// PlayerIndices.
        /// </summary>
        public PlayerIndexEventArgs(List<PlayerIndex> players)
        {
            playerIndices = players;
        }
    }
}
