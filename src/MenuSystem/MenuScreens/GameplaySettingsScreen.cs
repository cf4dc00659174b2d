using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using AlphaMorph.Properties;
using AlphaMorph.Ships;

namespace AlphaMorph.MenuSystem.MenuScreens
{
    /// <summary>
    /// The game settings menu.  Displays controls for the game type, the viewpoint,
    /// Normal or Inverted Y axis and tutorial messages, and begins the game.
    /// </summary>
    class GameplaySettingsScreen : OptionsMenuScreen
    {
        const string GAME_TYPE = "Game Type: ";
        const string BEGIN_GAME = "Begin Game";
        /// <summary>
        /// The order must match the Globals.GameType values, because entries are picked by casting
        /// gameType to int.
        /// </summary>
        static string[] gameTypes = new string[]{"Single Player","Cooperative", "Battle"};
        private MenuEntryItem gameType;
        private MenuEntryItem beginGame;

        /// <summary>
        /// Creates a new instance of the GameplaySettingsScreen.
        /// </summary>
        public GameplaySettingsScreen()
            : base(Destination.MAIN_MENU)
        {
            menuTitle = "Game Settings";
            gameType = new MenuEntryItem(GAME_TYPE, new List<string>(gameTypes), false);
            gameType.Selected += new EventHandler<PlayerIndexEventArgs>(OnGameTypeSelected);
            gameType.Left += new EventHandler<PlayerIndexEventArgs>(OnGameTypeSelected);
            gameType.Right += new EventHandler<PlayerIndexEventArgs>(OnGameTypeSelected);
            gameType.Text = GAME_TYPE + gameTypes[(int)Globals.gameType];
            beginGame = new MenuEntryItem(BEGIN_GAME, false);
            beginGame.Selected += new EventHandler<PlayerIndexEventArgs>(OnGameBegin);
            // Only this entry is added here; the rest follow in the order Initialize adds them,
            // with Begin Game last.
            MenuEntries.Add(gameType);
            
        }

        /// <summary>
        /// Initializes the settings controls and hooks events for the
        /// update to the viewpoint, Y Axis, and tutorial messages.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            //Remove the music and soundeffects controls from the menu
            MenuEntries.Remove(music);
            MenuEntries.Remove(soundeffects);

            MenuEntries.Add(yaxis);
            MenuEntries.Add(viewPoint);
            MenuEntries.Add(messages);

            // The viewpoint entry toggles xAxes. Select, left and right all flip the same
            // two-state value.
            viewPoint.Selected += new EventHandler<PlayerIndexEventArgs>(OnXAxis);
            viewPoint.Left += new EventHandler<PlayerIndexEventArgs>(OnXAxis);
            viewPoint.Right += new EventHandler<PlayerIndexEventArgs>(OnXAxis);
            yaxis.Selected += new EventHandler<PlayerIndexEventArgs>(OnYAxis);
            yaxis.Left += new EventHandler<PlayerIndexEventArgs>(OnYAxis);
            yaxis.Right += new EventHandler<PlayerIndexEventArgs>(OnYAxis);
            messages.Selected += new EventHandler<PlayerIndexEventArgs>(messages_Selected);
            messages.Left += new EventHandler<PlayerIndexEventArgs>(messages_Selected);
            messages.Right += new EventHandler<PlayerIndexEventArgs>(messages_Selected);
            MenuEntries.Add(beginGame);
            SetMenuEntryText();
        }

        /// <summary>
        /// Used when a player selects or pivots menuEntries, turns the tutorial messages
        /// off and on in the single player game.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">PlayerIndex of the player that selected the menuEntry.</param>
        void messages_Selected(object sender, PlayerIndexEventArgs e)
        {
            // The tutorial toggle is ignored outside single player; switching to co-op also turns
            // tutorials off.
            if (Globals.gameType != Globals.GameType.SINGLE_PLAYER)
                return;
            Globals.tutorialsEnabled = !Globals.tutorialsEnabled;            
            SetMenuEntryText();
        }

        /// <summary>
        /// Used when a player selects or pivots menuEntries, turns the Y-Axis on a per-player
        /// basis between Normal and Inverted.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">PlayerIndex of the player that selected the menuEntry.</param>
        void OnYAxis(object sender, PlayerIndexEventArgs e)
        {           
            // Each player's setting is indexed by the PlayerIndex of whoever pressed. The text
            // only shows the controlling player's value.
            Globals.yAxes[(int)e.PlayerIndex] = !Globals.yAxes[(int)e.PlayerIndex];
            SetMenuEntryText();           
        }

        /// <summary>
        /// Used when a player selects or pivots menuEntries, turns the viewpoint on a per-player
        /// basis between Standard and Cockpit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">PlayerIndex of the player that selected the menuEntry.</param>
        void OnXAxis(object sender, PlayerIndexEventArgs e)
        {
            Globals.xAxes[(int)e.PlayerIndex] = !Globals.xAxes[(int)e.PlayerIndex];
            SetMenuEntryText();            
        }

        /// <summary>
        /// Updates the text of the menu entries.
        /// </summary>
        protected override void SetMenuEntryText()
        {
            base.SetMenuEntryText();            
            gameType.Text = GAME_TYPE + gameTypes[(int)Globals.gameType];
            messages.Text = MESSAGE + (Globals.tutorialsEnabled?OPTION_ON:OPTION_OFF);
            // controllingPlayer.Value throws InvalidOperationException if the screen has no
            // controlling player.
            viewPoint.Text = "Viewpoint: " + (Globals.xAxes[(int)controllingPlayer.Value]?"Cockpit":"Standard");
            yaxis.Text = Resources.YAxis + ": " +
                (Globals.yAxes[(int)controllingPlayer.Value] ? Resources.Inverted : Resources.Normal);
        }

        private void OnGameBegin(object sender, PlayerIndexEventArgs e)
        {
            if (Globals.gameType == Globals.GameType.SINGLE_PLAYER)
            {
                menuSystemManager.AddScreen(new StoryScreen(), e.PlayerIndex);
            }
            else
            {
                // The background is added with no controlling player, before the lobby, so the
                // lobby lies on top.
                this.MenuSystemManager.AddScreen(new BackgroundScreen("Textures/Menu/Lobby/background"),
                                                  null);
                this.MenuSystemManager.AddScreen(new LobbyScreen(), e.PlayerIndex);
                
            }            
            // This screen is removed only after the next screen has been added.
            this.MenuSystemManager.RemoveScreen(this);
        }

        private void OnGameTypeSelected(object sender, PlayerIndexEventArgs e)
        {
            // Only single player and co-op swap; from Battle nothing changes, and Battle is never
            // chosen here.
            if (Globals.gameType == Globals.GameType.SINGLE_PLAYER)
            {
                Globals.gameType = Globals.GameType.CO_OP;
                Globals.tutorialsEnabled = false;
            }
            else if (Globals.gameType == Globals.GameType.CO_OP)
            {
                Globals.gameType = Globals.GameType.SINGLE_PLAYER;
            }
                
            SetMenuEntryText();
        }
    }
}
