using System;
using System.IO;
using System.Linq;
using AlphaMorph.MenuSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using VirtualControllers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlphaMorph.Tests
{
    /// <summary>
    /// Runs the real game frame by frame, played through virtual controllers.
    /// </summary>
    sealed class GameDriver : IDisposable
    {
        public readonly AlphaMorphGame Game;
        public readonly VirtualGamePad One, Two;

        public GameDriver(int pads = 1)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // Each test starts with the settings of a new process (Globals' initial values).
            Globals.difficultySetting = Globals.difficultySettings.GrimDetermination;
            Globals.playerCount = 1;
            Globals.gameType = Globals.GameType.SINGLE_PLAYER;
            Globals.xAxes = new bool[4];
            Globals.yAxes = new bool[4];
            Globals.playerActive = new bool[4];
            Globals.tutorialsEnabled = false;
            Globals.musicVolume = .9f;
            Globals.sfxVolume = GameLibrary.Audio.AudioEngine.Volume.Medium;
            Game = new AlphaMorphGame();
            // Each test frame is exactly one update, whatever the machine's speed.
            Game.MaxElapsedTime = Game.TargetElapsedTime;
            One = new VirtualGamePad();
            if (pads > 1)
                Two = new VirtualGamePad();
            Game.RunOneFrame();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>Presses and releases a button, then waits out the menus' 50 ms polling delay.</summary>
        public void Tap(Buttons button, VirtualGamePad pad = null)
        {
            pad = pad ?? One;
            pad.Press(button);
            Frames(1);
            pad.Release(button);
            Frames(5);
        }

        public Screen[] Screens
        {
            get { return ((MenuSystemManager)Game.Services.GetService(typeof(IMenuSystemManager))).GetScreens(); }
        }

        public string Top
        {
            get { return Screens.Length == 0 ? null : Screens.Last().GetType().Name; }
        }

        /// <summary>Runs frames until the condition holds, failing after the given number of frames.</summary>
        public void Until(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
                Game.RunOneFrame();
            Assert.True(condition(), "the game did not get there; top screen: " + Top);
        }

        /// <summary>Start on the splash screen (once the menus poll the pad) and on the title screen.</summary>
        public void ToMainMenu()
        {
            Until(() => Top == "SplashScreen");
            Frames(5);
            Tap(Buttons.Start);
            Until(() => Top == "TitleScreen");
            Tap(Buttons.Start);
            Until(() => Top == "MainMenuScreen");
        }

        public GameStateManager.GameState State
        {
            get { return Game.GameStateManager.State; }
        }

        /// <summary>Single Player, Begin Game, the story screen, then frames until stage 0 is playing.</summary>
        public void ToSinglePlayerGame()
        {
            ToMainMenu();
            Tap(Buttons.A);
            Until(() => Top == "GameplaySettingsScreen");
            for (int i = 0; i < 5; i++)
                Tap(Buttons.DPadDown);
            Tap(Buttons.A);
            Until(() => Top == "StoryScreen");
            Tap(Buttons.A);
            Until(() => State == GameStateManager.GameState.GAME);
        }

        public void Dispose()
        {
            Two?.Dispose();
            One.Dispose();
            Game.Dispose();
        }
    }
}
