/*
 * Builds a list menu with three entries: two start online play and one exits. Both session entries
 * call CreateOrFindSession and differ only in the NetworkSessionType they pass, along with the
 * index of the player who selected the entry. Cancelling opens a confirmation message for that
 * same player, and its acceptance is routed to ConfirmExitMessageBoxAccepted.
 */
using System;
using Microsoft.Xna.Framework;
using GameLibrary;
using Microsoft.Xna.Framework.Net;
using AlphaMorph.Properties;

namespace AlphaMorph.MenuSystem
{
    public class MultiplayerMenuScreen : MenuScreen
    {
        public MultiplayerMenuScreen() : base(Resources.MainMenu, MenuType.LIST)
        {
            MenuEntryItem hostTeamMenuEntry = new MenuEntryItem(Resources.PlayerMatch, true);
            MenuEntryItem findIndividualMenuEntry = new MenuEntryItem(Resources.SystemLink, true);
            MenuEntryItem exitMenuEntry = new MenuEntryItem(Resources.Exit, true);

            // wire up the event handlers
            hostTeamMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(LiveMenuEntrySelected);
            findIndividualMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(SystemLinkMenuEntrySelected);
            exitMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnExit);

            // add the entries to the menu
            MenuEntries.Add(hostTeamMenuEntry);
            MenuEntries.Add(findIndividualMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        /// <summary>
        /// The entry labelled as a player match asks for a PlayerMatch session on behalf of the
        /// player who selected it.
        /// </summary>
        void LiveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.PlayerMatch, e.PlayerIndex);
        }

        void SystemLinkMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.SystemLink, e.PlayerIndex);
        }

        /// <summary>
        /// The confirmation screen is added for the player who pressed cancel, so that player is
        /// the one it belongs to.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            MessageScreen confirmExitMessageScreen = new MessageScreen(Resources.ConfirmExitSample);

            confirmExitMessageScreen.Accepted += ConfirmExitMessageBoxAccepted;

            menuSystemManager.AddScreen(confirmExitMessageScreen, playerIndex);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
        }

        /// <summary>
        /// Receives the session type chosen by the menu entry and the index of the player who chose
        /// it.
        /// </summary>
        private void CreateOrFindSession(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
        }
    }
}
