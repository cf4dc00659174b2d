/*
 * Acts as the game's top-level mode switch. It adds itself to the game's components, registers
 * itself as the IGameStateManager service, and owns the menu, gameplay and tutorial managers.
 * Update and Draw are routed to those managers according to a GameState value. The handlers hooked
 * to IEventManager in RegisterEvents change that value and also add or clear menu screens and
 * start music. The first Update that runs while the Guide is hidden raises the program-launch
 * event, which opens the splash screen.
 */
#region Using Directives

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph.MenuSystem;
using AlphaMorph.Gameplay;
using AlphaMorph.Event;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using GameLibrary.Audio;
using GameLibrary.Camera;

#endregion

namespace AlphaMorph
{
    public class GameStateManager : Microsoft.Xna.Framework.DrawableGameComponent,
        IGameStateManager
    {
        #region Fields

        MenuSystemManager menuSystemManager;
        GamePlayManager gamePlayManager;

        IEventManager eventManager;
        IAudioEngine audio;
        Camera camera;

        TutorialSystem tutorialSystem;

        GameState gameState;

        bool isTrialMode;
        bool programLaunched;
        bool startPressed;

        #endregion

        #region Enums

        /// <summary>
        /// Each mode picks what Update and Draw drive. MENU updates and draws the menus, and GAME
        /// does the same for gameplay and tutorials. MENU_OVER_GAME updates only the menus but
        /// draws gameplay beneath them, so play is frozen behind a pause or purchase screen.
        /// LOADING keeps gameplay and tutorials updating while only the menu layer, holding the
        /// loading screen, is drawn.
        /// </summary>
        public enum GameState
        {
            MENU = 0,
            GAME,
            MENU_OVER_GAME,
            LOADING
        };

        
        #endregion

        #region Properties
        public GameState State
        {
            get
            {
                return gameState;
            }
            set
            {
                gameState = value;
            }
        }

        public bool IsTrialMode
        {
            get { return isTrialMode; }
            set { isTrialMode = value; }
        }

        public GamePlayManager GamePlayManager
        {
            get { return gamePlayManager; }
            set { gamePlayManager = value; }
        }

        #endregion

        #region Constructor, Initialization

        /// <summary>
        /// Being in Game.Components makes the framework call Initialize, LoadContent, Update and
        /// Draw on this object. The gameplay manager is only constructed here and is prepared
        /// later, in OnGameLaunched.
        /// </summary>
        public GameStateManager(Game game)
            : base(game)
        {
            game.Components.Add(this);
            game.Services.AddService(typeof(IGameStateManager), this);
            
            menuSystemManager = new MenuSystemManager(game);
            gamePlayManager = new GamePlayManager();
            tutorialSystem = new TutorialSystem();          
        }

        public override void Initialize()
        {
            // Both services must be registered before this component initializes; if the event
            // service is missing, the cast yields null and RegisterEvents throws a
            // NullReferenceException.
            eventManager = (IEventManager)Game.Services.GetService(typeof(IEventManager));
            audio = (IAudioEngine)Game.Services.GetService(typeof(IAudioEngine));

            // Kept false until OnProgramLaunch runs, so the first Update raises the launch event.
            programLaunched = false;

            menuSystemManager.Initialize();
            tutorialSystem.Initialize();
            RegisterEvents();

            base.Initialize();
        }

        private void RegisterEvents()
        {
            eventManager.ProgramLaunched += OnProgramLaunch;
            eventManager.GamePaused += OnGamePause;
            eventManager.GameLaunched += OnGameLaunched;
            eventManager.GameWon += OnGameWon;
            eventManager.GameLost += OnGameLost;
            eventManager.GameQuit += OnGameQuit;
            eventManager.ProgramQuit += OnProgramQuit;
            eventManager.GameUnpaused += OnGameUnpause;

            eventManager.TrialExpired += OnTrialExpired;
            eventManager.TutorialTriggered += OnTutorialTriggered;
            eventManager.TutorialClosed += OnTutorialClosed;

            eventManager.LoadingStarted += OnLoadingStarted;
            eventManager.LoadingFinished += OnLoadingFinished;

            eventManager.GameTied += OnGameTied;
        }

        /// <summary>
        /// Called on program launch to set the x and y axis flags of all four player slots, indices
        /// 0 to 3, to false.
        /// </summary>
        private void InitializeInvertedValues()
        {
            for (int i = 0; i < 4; ++i)
            {
                Globals.xAxes[i] = false;
                Globals.yAxes[i] = false;
            }
        }

        /// <summary>
        /// Called on launch and when a game is quit, clearing the active flag of all four player
        /// slots.
        /// </summary>
        private void InitializeConrollerFlags()
        {
            for (int i = 0; i < 4; i++)
            {
                Globals.playerActive[i] = false;
            }
        }        

        #endregion

        #region Content Management

        protected override void LoadContent()
        {
            menuSystemManager.LoadContent();
            tutorialSystem.LoadContent();
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            menuSystemManager.UnloadContent();
            gamePlayManager.UnloadContent();

            base.UnloadContent();
        }

        #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime)
        {
            // While the Guide overlay is visible, no child manager is updated and the launch event
            // is not raised; only base.Update runs.
            if (Guide.IsVisible)
            {

            }
            else
            {
                if (startPressed)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (GamePad.GetState((PlayerIndex)i).IsConnected)
                        {
                            break;
                        }
                    }                    
                }

                if (!programLaunched)
                {
                    eventManager.ProgramLaunched(this, new EventArgs());
                }

                // MENU and MENU_OVER_GAME fall to default and update only the menus.
                switch (gameState)
                {
                    case GameState.GAME:
                    case GameState.LOADING:
                        gamePlayManager.Update(gameTime);
                        tutorialSystem.Update(gameTime);
                        break;
                    default:
                        menuSystemManager.Update(gameTime);
                        break;
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // MENU_OVER_GAME falls to default, which draws gameplay first and the menus after it,
            // so menu screens appear over the frozen game.
            switch (gameState)
            {
                case GameState.MENU:
                case GameState.LOADING:
                    menuSystemManager.Draw(gameTime);
                    break;
                case GameState.GAME:
                    gamePlayManager.Draw(gameTime);
                    tutorialSystem.Draw(gameTime);
                    break;
                default:
                    gamePlayManager.Draw(gameTime);
                    menuSystemManager.Draw(gameTime);
                    break;
            }
           
            base.Draw(gameTime);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Event handler that switches to the pause screen
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">Event arguments</param>
        public void OnGamePause(object sender, PlayerIndexEventArg e)
        {
            // MENU_OVER_GAME stops gameplay updates while Draw still shows the game. Screens are
            // cleared first so the pause or morph screen is the only one; a Pause value outside
            // the two cases adds no screen.
            gameState = GameState.MENU_OVER_GAME;
            menuSystemManager.RemoveAllScreens();
            switch (e.Pause)
            {
                case PlayerIndexEventArg.PauseType.STANDARD:
                    menuSystemManager.AddScreen(new PauseScreen(), e.PlayerIndex);
                    break;
                case PlayerIndexEventArg.PauseType.MORPH:
                    menuSystemManager.AddScreen(new MorphScreen(e.Player), e.PlayerIndex);
                    break;
            }
        }

        /// <summary>
        /// Event handler that switches to the game screen from the pause screen.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">Event arguments</param>
        public void OnGameUnpause(object sender, EventArgs e)
        {
            gameState = GameState.GAME;            
            menuSystemManager.RemoveAllScreens();
        }

        /// <summary>
        /// Event handler that switches to the main menu from the game screen.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">Event arguments</param>
        public void OnGameQuit(object sender, EventArgs e)
        {            
            // Restarts the main menu song and resets the player flags. Screens are added without
            // clearing first, the background before the main menu.
            audio.StopSong();
            audio.PlaySong("MainMenu");
            InitializeConrollerFlags();

            gameState = GameState.MENU;
            menuSystemManager.AddScreen(new BackgroundScreen(""), null);
            menuSystemManager.AddScreen(new MainMenuScreen(), null);
        }

        private void OnProgramLaunch(object sender, EventArgs e)
        {
            // Songs are registered under the keys MainMenu, WinGame and Misc, which the other
            // handlers pass to PlaySong; repeat is enabled before any song plays. Setting
            // programLaunched stops Update from raising the launch event again.
            InitializeInvertedValues();
            InitializeConrollerFlags();

            audio.RepeatSong(true);
            audio.SetMusicVolume(Globals.musicVolume);
            audio.AddSong("MainMenu", "Audio/Music/losegame");
            audio.AddSong("WinGame", "Audio/Music/wingame");
            audio.AddSong("Misc", "Audio/Music/shortsnippet2");

            audio.PlaySong("MainMenu");

            gameState = GameState.MENU;
            programLaunched = true;
            menuSystemManager.AddScreen(new SplashScreen(true), null);
        }

        private void OnProgramQuit(object sender, PlayerIndexEventArgs e)
        {
            menuSystemManager.RemoveAllScreens();
            // In trial mode, quitting shows the purchase screen with the EXITING destination
            // instead of closing; otherwise the game exits through Globals.alphaMorph.
            if (isTrialMode)
            {
                menuSystemManager.AddScreen(new PurchaseScreen(PurchaseScreen.Destination.EXITING, e.PlayerIndex), e.PlayerIndex);
            }
            else
            {
                Globals.alphaMorph.Exit();   
            }
        }

        private void OnGameLaunched(object sender, EventArgs e)
        {
            // Gameplay is prepared in the order Initialize, LoadContent, then LoadStage with stage
            // 0. Any game type other than SINGLE_PLAYER clears Globals.tutorialsEnabled, and
            // nothing in this class sets it again.
            menuSystemManager.RemoveAllScreens();

            Globals.alphaMorph.GameStateManager.State = GameState.GAME;

            if (Globals.gameType != Globals.GameType.SINGLE_PLAYER)
            {
                Globals.tutorialsEnabled = false;
            }

            gamePlayManager.Initialize();
            gamePlayManager.LoadContent();
            gamePlayManager.LoadStage(0, false, true);
        }

        private void OnGameWon(object sender, EventArgs e)
        {
            // A win or a loss restarts the main menu song, switches to MENU and adds the result
            // screen without clearing the existing screens.
            audio.StopSong();
            audio.PlaySong("MainMenu");

            gameState = GameState.MENU;
            menuSystemManager.AddScreen(new WinScreen(false), null);
        }

        private void OnGameLost(object sender, EventArgs e)
        {
            audio.StopSong();
            audio.PlaySong("MainMenu");

            gameState = GameState.MENU;
            menuSystemManager.AddScreen(new LoseScreen(false), null);
        }

        private void OnGameTied(object sender, EventArgs e)
        {
            // A tie skips the music change and the result screen and goes straight to a new main
            // menu.
            gameState = GameState.MENU;
            menuSystemManager.AddScreen(new MainMenuScreen(), null);
        }

        private void OnTrialExpired(object sender, PlayerIndexEventArgs e)
        {
            // As with a pause, gameplay stays drawn but frozen under a purchase screen built for
            // every index in e.PlayerIndices.
            gameState = GameState.MENU_OVER_GAME;
            menuSystemManager.RemoveAllScreens();
            menuSystemManager.AddScreen(new PurchaseScreen(e.PlayerIndices), e.PlayerIndex);
        }

        private void OnTutorialTriggered(object sender, TutorialEventArgs e)
        {
            // A tutorial is queued only when exactly one Alpha is in play and tutorials are
            // enabled; with two Alphas the request is dropped.
            if (GamePlayManager.GetAlphas().Count != 1)
            {
                return;
            }
            if (!Globals.tutorialsEnabled)
            {
                return;
            }
            else
            {
                tutorialSystem.AddNewTutorial(e);
            }      
        }

        private void OnTutorialClosed(object sender, EventArgs e)
        {
            // Closing a tutorial leaves the same state as unpausing: no menu screens and GAME
            // mode.
            gameState = GameState.GAME;
            menuSystemManager.RemoveAllScreens();
        }

        private void OnLoadingStarted(object sender, EventArgs e)
        {
            // LOADING keeps gameplay updating while Draw shows only the loading screen.
            gameState = GameState.LOADING;
            menuSystemManager.RemoveAllScreens();
            menuSystemManager.AddScreen(new LoadingScreen(LoadingScreen.Destination.EXITING, null), null);            
        }

        private void OnLoadingFinished(object sender, EventArgs e)
        {
            menuSystemManager.RemoveAllScreens();
            gameState = GameState.GAME;
        }
        #endregion
    }
}
