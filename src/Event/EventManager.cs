using System;
using Microsoft.Xna.Framework;
using AlphaMorph.MenuSystem;
using static AlphaMorph.MenuSystem.TutorialSystem;

namespace AlphaMorph.Event
{
    /// <summary>
    /// Central hub for game signals. Each event is stored in a private delegate field and exposed
    /// through a property with a setter, so other code can subscribe with += and raise the event by
    /// invoking the property's value.
    /// </summary>
    public class EventManager : GameComponent, IEventManager
    {
        //event to signal that the game is paused
        event EventHandler<PlayerIndexEventArg> gamePaused;
        //event to signal that the game is unpaused
        event EventHandler<EventArgs> gameUnpaused;

        //event to signal when a trial has ended
        event EventHandler<PlayerIndexEventArgs> trialExpired;

        //event to signal a tutorial wants to be triggered
        event EventHandler<TutorialEventArgs> tutorialTriggered;
        //event to signal that a tutorial has been closed
        event EventHandler<EventArgs> tutorialClosed;

        //Event to signal that the program has been launched
        event EventHandler<EventArgs> programLaunched;
        //event to signal that the program has been quit
        event EventHandler<PlayerIndexEventArgs> programQuit;

        //event to signal that the game has been launched from the main menu
        event EventHandler<EventArgs> gameLaunched;
        //event to signal that the game has been quit
        event EventHandler<EventArgs> gameQuit;

        //Event to signal that the menu was navigated up
        event EventHandler<EventArgs> menuUp;
        //Event to signal that the menu was navigated down
        event EventHandler<EventArgs> menuDown;

        //event to signal a collision between two objects (ICollidable2D objects only)
        event EventHandler<CollisionEventArgs> collision;
        //event to signal an explosion
        event EventHandler<ExplosionEventArgs> explosion;

        //Event used for when a game is won
        event EventHandler<EventArgs> gameWon;
        //Event used for when a game is lost
        event EventHandler<EventArgs> gameLost;
        //Event used for when a game is tied
        event EventHandler<EventArgs> gameTied;

        //event to signal that energy has been released
        event EventHandler<EnergyArgs> releaseEnergy;

        //event to signal when a level might take awhile to load
        event EventHandler<EventArgs> loadingStarted;
        //event to signal when a level has finished loading
        event EventHandler<EventArgs> loadingFinished;

        #region accessors
        /// <summary>
        /// Subscribing with += through this property reads the delegate, combines it and writes it
        /// back. Invoking the value raises the event, and the value is null while nothing is
        /// subscribed.
        /// </summary>
        public EventHandler<PlayerIndexEventArg> GamePaused
        {
            get { return gamePaused; }
            set { gamePaused = value; }
        }

        public EventHandler<EventArgs> GameUnpaused
        {
            get { return gameUnpaused; }
            set { gameUnpaused = value; }
        }

        /// <summary>
        /// Uses PlayerIndexEventArgs, while GamePaused uses PlayerIndexEventArg. Subscribers must
        /// match the exact argument type of each signal.
        /// </summary>
        public EventHandler<PlayerIndexEventArgs> TrialExpired
        {
            get { return trialExpired; }
            set { trialExpired = value; }
        }

        public EventHandler<TutorialEventArgs> TutorialTriggered
        {
            get { return tutorialTriggered; }
            set { tutorialTriggered = value; }
        }

        public EventHandler<EventArgs> TutorialClosed
        {
            get { return tutorialClosed; }
            set { tutorialClosed = value; }
        }

        public EventHandler<EventArgs> ProgramLaunched
        {
            get { return programLaunched; }
            set { programLaunched = value; }
        }

        public EventHandler<PlayerIndexEventArgs> ProgramQuit
        {
            get { return programQuit; }
            set { programQuit = value; }
        }

        public EventHandler<EventArgs> MenuUp
        {
            get { return menuUp; }
            set { menuUp = value; }
        }

        public EventHandler<EventArgs> MenuDown
        {
            get { return menuDown; }
            set { menuDown = value; }
        }

        public EventHandler<EventArgs> GameQuit
        {
            get { return gameQuit; }
            set { gameQuit = value; }
        }

        public EventHandler<EventArgs> GameLaunched
        {
            get { return gameLaunched; }
            set { gameLaunched = value; }
        }

        /// <summary>
        /// Per the field comment, only collisions between ICollidable2D objects are signalled here.
        /// </summary>
        public EventHandler<CollisionEventArgs> Collision
        {
            get { return collision; }
            set { collision = value; }
        }

        public EventHandler<ExplosionEventArgs> Explosion
        {
            get { return explosion; }
            set { explosion = value; }
        }

        public EventHandler<EventArgs> GameWon
        {
            get { return gameWon; }
            set { gameWon = value; }
        }

        public EventHandler<EventArgs> GameLost
        {
            get { return gameLost; }
            set { gameLost = value; }
        }

        public EventHandler<EventArgs> GameTied
        {
            get { return gameTied; }
            set { gameTied = value; }
        }

        public EventHandler<EnergyArgs> ReleaseEnergy
        {
            get { return releaseEnergy; }
            set { releaseEnergy = value; }
        }

        /// <summary>
        /// Paired with LoadingFinished around a level load that may take a while.
        /// </summary>
        public EventHandler<EventArgs> LoadingStarted
        {
            get { return loadingStarted; }
            set { loadingStarted = value; }
        }

        public EventHandler<EventArgs> LoadingFinished
        {
            get { return loadingFinished;}
            set { loadingFinished = value; }
        }
        #endregion

        /// <summary>
        /// Building the manager is enough to activate it. It adds itself to the game's components
        /// and registers itself as the IEventManager service.
        /// </summary>
        public EventManager(Game game)
            :base(game)
        {
            //register the game component
            this.Game.Components.Add(this);
            //register the service
            this.Game.Services.AddService(typeof(IEventManager), this);
        }
    }
}
