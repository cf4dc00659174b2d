using System;
using AlphaMorph.MenuSystem;

namespace AlphaMorph.Event
{
    /// <summary>
    /// Defines the data and events that define the game in progress.
    /// </summary>
    public interface IEventManager
    {        
        //Paused event, event args contain PlayerIndex of the pauser
        EventHandler<PlayerIndexEventArg> GamePaused { get; set; }

        //Unpaused event
        EventHandler<EventArgs> GameUnpaused { get; set; }

        //Event arg signaling the final trial screen, PlayerIndex is who saw it
        EventHandler<PlayerIndexEventArgs> TrialExpired { get; set; }

        //Event args signal the appropriate tutorial window
        EventHandler<TutorialEventArgs> TutorialTriggered { get; set; }

        //Event args signal closing of an open tutorial window
        EventHandler<EventArgs> TutorialClosed { get; set; }

        //Event args signal program has launched
        EventHandler<EventArgs> ProgramLaunched { get; set; }

        //Event args signal game has quit, PlayerIndex is who saw it last
        EventHandler<PlayerIndexEventArgs> ProgramQuit { get; set; }

        //Event args are sent for each up move in the menu.
        EventHandler<EventArgs> MenuUp { get; set; }

        //Event args are sent for each down move in the menu
        EventHandler<EventArgs> MenuDown { get; set; }

        //Event args signal start of game
        EventHandler<EventArgs> GameLaunched { get; set; }

        //Event args indicate the game has been quit
        EventHandler<EventArgs> GameQuit { get; set; }

        //Event args indicate a bump has occurred (type and magnitude
        //of the bump is given)
        EventHandler<CollisionEventArgs> Collision { get; set; }

        //Event args indicate an explosion has occurred (type and magnitude
        //of the explosion is given)
        EventHandler<ExplosionEventArgs> Explosion { get; set; }

        //Event args indicated the game has been won
        EventHandler<EventArgs> GameWon { get; set; }

        //Event args indicate the game has been lost
        EventHandler<EventArgs> GameLost { get; set; }

        //Event args indicate the game has been tied
        EventHandler<EventArgs> GameTied { get; set; }

        //Event args indicate loading of the game has started
        EventHandler<EventArgs> LoadingStarted { get; set; }

        //Event args indicate loading of the game has finished
        EventHandler<EventArgs> LoadingFinished { get; set; }
    }
}
