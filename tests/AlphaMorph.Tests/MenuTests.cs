/*
 * Drives the whole game through a GameDriver with simulated gamepad input and checks where each
 * menu leads and what it changes. Each test starts a fresh driver, walks the menus with taps and
 * frame waits, and then checks the driver's screen stack, the game state, static Globals settings,
 * MediaPlayer and the live ships. Private fields of screens and of MonoGame's sound pool are read
 * by reflection, so renaming those fields breaks these tests. Waits matter: Until polls for
 * something that appears on a later frame, while a plain Tap is followed at once by an assertion
 * only where the result is expected right away.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlphaMorph.Ships;
using AudioEngine = GameLibrary.Audio.AudioEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using GameState = AlphaMorph.GameStateManager.GameState;

namespace AlphaMorph.Tests
{
    public class MenuTests
    {
        static object Field(object owner, string name)
        {
            // Only private instance fields declared on the object's runtime type are found, not
            // those of a base class; a wrong name makes GetField return null and the GetValue call
            // then throws NullReferenceException.
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>Presses A and returns the volumes of the sound effects playing on the frame it is handled
        /// (MonoGame keeps them in its internal instance pool), then releases A.</summary>
        static float[] SelectAndListen(GameDriver driver)
        {
            driver.One.Press(Buttons.A);
            driver.Frames(1);
            // The pool type is internal to the MonoGame assembly, so it is looked up by name from
            // the assembly that holds SoundEffect.
            var pool = typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool");
            var playing = (List<SoundEffectInstance>)pool.GetField("_playingInstances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Only instances still in the Playing state count, so a sound that has already stopped
            // in the pool is left out of the result.
            float[] volumes = playing.Where(i => i.State == SoundState.Playing).Select(i => i.Volume).ToArray();
            driver.One.Release(Buttons.A);
            // Releasing A and running several frames means the next call's press starts from a
            // released button.
            driver.Frames(5);
            return volumes;
        }

        static void Taps(GameDriver driver, params Buttons[] buttons)
        {
            foreach (Buttons button in buttons)
                driver.Tap(button);
        }

        /// <summary>Turns the main menu's ring, which ignores a move until the last turn (30 updates) is over.</summary>
        static void Turn(GameDriver driver, Buttons direction, int entries)
        {
            // Entries is the number of ring positions to move; for example two steps right from
            // the starting entry reach Instructions in the test below.
            for (int i = 0; i < entries; i++)
            {
                driver.Tap(direction);
                driver.Frames(30);
            }
        }

        [Fact]
        public void StartLeavesTheSplashAndTitleForTheMainMenu()
        {
            using (var driver = new GameDriver())
            {
                // The splash may take some frames to appear, so the driver polls rather than
                // asserting at once.
                driver.Until(() => driver.Top == "SplashScreen");
                driver.Tap(Buttons.Start);
                driver.Until(() => driver.Top == "TitleScreen");
                // The title must still be on top after 30 idle frames, so it does not move on to
                // the menu by itself within that time.
                driver.Frames(30);
                Assert.Equal("TitleScreen", driver.Top);
                driver.Tap(Buttons.Start);
                driver.Until(() => driver.Top == "MainMenuScreen");
                // The whole stack is compared, so the main menu must sit directly above the
                // background with nothing else left over from the title.
                Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, System.Array.ConvertAll(driver.Screens, s => s.GetType().Name));
            }
        }

        [Fact]
        public void OptionsCycleDifficultyAndSetTheVolumesAndBReturnsToTheMainMenu()
        {
            using (var driver = new GameDriver())
            {
                driver.ToMainMenu();
                // One step right from the starting entry reaches Options.
                Turn(driver, Buttons.DPadRight, 1);
                driver.Tap(Buttons.A);
                Assert.Equal("OptionsMenuScreen", driver.Top);

                // Each A on the difficulty entry moves to the next setting; three presses from the
                // default give these three in this order.
                foreach (var difficulty in new[] { Globals.difficultySettings.UtterDespair, Globals.difficultySettings.GlimmerOfHope, Globals.difficultySettings.GrimDetermination })
                {
                    driver.Tap(Buttons.A);
                    Assert.Equal(difficulty, Globals.difficultySetting);
                }

                Taps(driver, Buttons.DPadDown, Buttons.DPadLeft);
                Assert.Equal(0.6f, Globals.musicVolume, 3);
                // The new level must reach MediaPlayer as well as Globals, and the song must keep
                // playing after the change.
                Assert.Equal(0.6f, MediaPlayer.Volume, 3);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // Down past the wrap to full and on to 0.4, which is still Medium.
                Taps(driver, Buttons.DPadLeft, Buttons.DPadLeft, Buttons.DPadLeft, Buttons.DPadLeft);
                Assert.Equal("Music Volume: Medium", ((AlphaMorph.MenuSystem.MenuEntryItem)Field(driver.Screens.Last(), "music")).Text);

                // Each new level plays "Transition" at that level: High at full volume, Low at a third.
                driver.Tap(Buttons.DPadDown);
                // Transition must be among the sounds playing on the frame the new level is
                // selected, at the volume of that level.
                Assert.Contains(1f, SelectAndListen(driver));
                Assert.Equal(AudioEngine.Volume.High, Globals.sfxVolume);
                // This selection switches effects off, so what plays is not checked, only that
                // Globals now holds Off.
                SelectAndListen(driver);
                Assert.Equal(AudioEngine.Volume.Off, Globals.sfxVolume);
                Assert.Contains(1f / 3f, SelectAndListen(driver));
                Assert.Equal(AudioEngine.Volume.Low, Globals.sfxVolume);

                driver.Tap(Buttons.B);
                Assert.Equal("MainMenuScreen", driver.Top);
            }
        }

        [Fact]
        public void GameSettingsAreAppliedToTheShipThatTheStoryScreenLaunches()
        {
            using (var driver = new GameDriver())
            {
                driver.ToMainMenu();
                // The first main menu entry opens the gameplay settings screen.
                driver.Tap(Buttons.A);
                Assert.Equal("GameplaySettingsScreen", driver.Top);
                // Each A on the game type entry flips between single player and co-op.
                driver.Tap(Buttons.A);
                Assert.Equal(Globals.GameType.CO_OP, Globals.gameType);
                driver.Tap(Buttons.A);
                Assert.Equal(Globals.GameType.SINGLE_PLAYER, Globals.gameType);

                // Difficulty, Y axis, viewpoint and tutorial messages, then Begin Game.
                Taps(driver, Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.A,
                     Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.A);
                // In single player, Begin Game leads to the story screen, not to the lobby.
                Assert.Equal("StoryScreen", driver.Top);
                driver.Tap(Buttons.Start);
                driver.Until(() => driver.State == GameState.GAME);

                var gamePlay = driver.Game.GameStateManager.GamePlayManager;
                // With single player chosen, exactly one ship must exist.
                Alpha alpha = Assert.Single(gamePlay.Alphas);
                Assert.True(alpha.IsCockpitView);
                Assert.True(alpha.InvertedYAxis);
                // The stage file is the one for the difficulty chosen, and with messages on the opening one shows.
                Assert.Equal((int)Globals.difficultySettings.UtterDespair, gamePlay.StageParameters.difficulty);
                // The tutorial queue must hold exactly one message after launch.
                Assert.Single((IList)Field(Field(driver.Game.GameStateManager, "tutorialSystem"), "tutorials"));
            }
        }

        [Fact]
        public void InstructionsPageThroughFourPagesAndBackLeaves()
        {
            using (var driver = new GameDriver())
            {
                driver.ToMainMenu();
                Turn(driver, Buttons.DPadRight, 2);
                driver.Tap(Buttons.A);
                object instructions = driver.Screens.Last();
                Assert.Equal("InstructionsScreen", instructions.GetType().Name);
                // Reads the screen's page index through the private field each time it is called,
                // so the loops below see changes from later frames.
                int Page() => (int)Field(instructions, "currentIndex");

                foreach (int page in new[] { 1, 2, 3 })
                {
                    driver.Tap(Buttons.A);
                    driver.Until(() => Page() == page);
                }
                // The page at index 2 is an InfoScreen, not a plain page.
                Assert.Equal("InfoScreen", ((IList)Field(instructions, "helpScreens"))[2].GetType().Name);
                driver.Tap(Buttons.A);
                // Index 3 is the last page, so a further A followed by 60 frames must leave the
                // index at 3.
                driver.Frames(60);
                Assert.Equal(3, Page());
                driver.Tap(Buttons.B);
                // B steps back a single page rather than leaving the screen.
                driver.Until(() => Page() == 2);

                // Back leaves the instructions entirely, returning to the main menu.
                driver.Tap(Buttons.Back);
                driver.Until(() => driver.Top == "MainMenuScreen");
            }
        }

        [Fact]
        public void CreditsScrollAndBOrBackLeaveToTheMainMenuSong()
        {
            using (var driver = new GameDriver())
            {
                driver.ToMainMenu();
                // Two steps left from the starting entry reach Credits.
                Turn(driver, Buttons.DPadLeft, 2);
                // The credits are opened twice, once left with B and once with Back, so both keys
                // must close the screen and restore the menu song.
                foreach (Buttons leave in new[] { Buttons.B, Buttons.Back })
                {
                    driver.Tap(Buttons.A);
                    object credits = driver.Screens.Last();
                    Assert.Equal("CreditsScreen", credits.GetType().Name);
                    Assert.Equal("shortsnippet2", MediaPlayer.Queue.ActiveSong.Name);

                    // These are the screen's own list objects, so as long as the screen keeps the
                    // same instances, later frames show through them without another reflection
                    // call.
                    var lines = (List<string>)Field(credits, "activeCredits");
                    var positions = (List<Vector2>)Field(credits, "activeCreditsPositions");
                    driver.Until(() => lines.Count == 3);
                    float y = positions[2].Y;
                    driver.Frames(10);
                    // Scrolling moves lines up the screen, so the third line's Y must decrease
                    // over 10 frames.
                    Assert.True(positions[2].Y < y, "the credits do not scroll");

                    driver.Tap(leave);
                    driver.Until(() => driver.Top == "MainMenuScreen");
                    Assert.Equal("losegame", MediaPlayer.Queue.ActiveSong.Name);
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                }
            }
        }

        [Fact]
        public void TrialOffersThePurchaseScreenAndExitGoesThroughIt()
        {
            // Guide is static, so trial mode is switched on before the driver and its game are
            // created.
            Guide.SetTrialModeForTests(true);
            using (var driver = new GameDriver())
            {
                bool exiting = false;
                // The flag records the game's Exiting event, the only evidence the test checks
                // that the game is closing.
                driver.Game.Exiting += (sender, e) => exiting = true;
                driver.ToMainMenu();

                // Single Player, Options, Instructions, then Purchase Game.
                Turn(driver, Buttons.DPadRight, 3);
                driver.Tap(Buttons.A);
                // The purchase screen replaces the whole stack rather than sitting above the main
                // menu.
                Assert.Equal(new[] { "PurchaseScreen" }, System.Array.ConvertAll(driver.Screens, s => s.GetType().Name));
                int shown = Guide.MarketplaceShowCount;
                driver.Tap(Buttons.Y);
                // Y opens the marketplace for pad one; the count is compared with its value before
                // the tap so earlier calls do not matter.
                driver.Until(() => Guide.MarketplaceShowCount == shown + 1);
                Assert.Equal(PlayerIndex.One, Guide.LastMarketplacePlayer);
                driver.Frames(60);
                // Without a purchase, the game stays in trial mode and on the purchase screen
                // after 60 frames.
                Assert.True(driver.Game.GameStateManager.IsTrialMode);
                Assert.Equal("PurchaseScreen", driver.Top);

                driver.Tap(Buttons.B);
                driver.Until(() => driver.Top == "MainMenuScreen");
                // One step left from the starting entry reaches the entry that in trial mode shows
                // the purchase screen again before the game exits.
                Turn(driver, Buttons.DPadLeft, 1);
                driver.Tap(Buttons.A);
                Assert.Equal("PurchaseScreen", driver.Top);
                driver.Tap(Buttons.B);
                driver.Until(() => exiting);
            }
        }

        [Fact]
        public void PauseMenuResumesShowsInstructionsAppliesOptionsAndReturnsToTheMainMenu()
        {
            using (var driver = new GameDriver())
            {
                // Needs a running single-player game with exactly one ship, whose settings are
                // checked live below.
                driver.ToSinglePlayerGame();
                Alpha alpha = Assert.Single(driver.Game.GameStateManager.GamePlayManager.Alphas);

                driver.Tap(Buttons.Start);
                // Start pauses into MENU_OVER_GAME with the pause screen on top; A on its first
                // entry resumes and empties the screen stack.
                Assert.Equal(GameState.MENU_OVER_GAME, driver.State);
                Assert.Equal("PauseScreen", driver.Top);
                driver.Tap(Buttons.A);
                Assert.Equal(GameState.GAME, driver.State);
                Assert.Empty(driver.Screens);

                // Start reopens the pause menu, and one step down reaches Instructions.
                Taps(driver, Buttons.Start, Buttons.DPadDown, Buttons.A);
                Assert.Equal("InstructionsScreen", driver.Top);
                driver.Tap(Buttons.Back);
                driver.Until(() => driver.Top == "PauseScreen");

                Taps(driver, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.Equal("OptionsMenuScreen", driver.Top);
                // Options changed from the pause menu apply at once to the ship already in play,
                // not only to later games.
                driver.Tap(Buttons.A);
                Assert.True(alpha.IsCockpitView);
                Taps(driver, Buttons.DPadDown, Buttons.A);
                Assert.True(alpha.InvertedYAxis);
                driver.Tap(Buttons.B);
                Assert.Equal("PauseScreen", driver.Top);

                // The quit entry leaves the game, setting the state to MENU with the main menu on
                // top.
                Taps(driver, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.MENU, driver.State);
                Assert.Equal("MainMenuScreen", driver.Top);
            }
        }

        [Fact]
        public void LobbyJoinsReadiesAndLaunchesWithTheJoinedPlayers()
        {
            // Two simulated pads let pad two join the lobby alongside pad one.
            using (var driver = new GameDriver(pads: 2))
            {
                driver.ToMainMenu();
                // A opens gameplay settings and the second A switches to co-op; five steps down
                // reach Begin Game, which in co-op leads to the lobby.
                Taps(driver, Buttons.A, Buttons.A, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown,
                     Buttons.DPadDown, Buttons.A);
                Assert.Equal("LobbyScreen", driver.Top);

                // Start from pad two joins the second player, which also sets the game type to
                // co-op.
                driver.Tap(Buttons.Start, driver.Two);
                Assert.True(Globals.playerActive[1]);
                Assert.Equal(Globals.GameType.CO_OP, Globals.gameType);
                // X and Y from pad two set its entries in the per-player axis arrays.
                driver.Tap(Buttons.X, driver.Two);
                driver.Tap(Buttons.Y, driver.Two);
                Assert.True(Globals.xAxes[1] && Globals.yAxes[1]);

                // Both ready, then B steps pad two back, so Start from pad one does not launch yet.
                driver.Tap(Buttons.A);
                driver.Tap(Buttons.A, driver.Two);
                driver.Tap(Buttons.B, driver.Two);
                driver.Tap(Buttons.Start);
                Assert.Equal("LobbyScreen", driver.Top);

                driver.Tap(Buttons.A, driver.Two);
                // With both pads ready again, Start from pad two launches the game.
                driver.Tap(Buttons.Start, driver.Two);
                driver.Until(() => driver.State == GameState.GAME);
                var alphas = driver.Game.GameStateManager.GamePlayManager.Alphas;
                Assert.Equal(2, alphas.Count);
                Alpha two = alphas.Single(a => a.PlayerIndex == PlayerIndex.Two);
                // Pad two's lobby choices must carry over to the ship for player two.
                Assert.True(two.IsCockpitView && two.InvertedYAxis);
            }
        }
    }
}
