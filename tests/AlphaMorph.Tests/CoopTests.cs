/*
 * Exercises two-player co-op end to end through a GameDriver, with pads one and two pressing
 * buttons through the real menus and lobby rather than setting game state directly. ToCoopGame is
 * the shared entry that each test calls first. Private game state is read by reflection in
 * Tutorials, and the GameplayTests helpers supply field access, scenery clearing and enemy
 * spawning. One test checks the split screen, per-pad steering, missile targeting and Back
 * handling. The other checks how the stage state reacts to each player's morph levels and energy.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using AlphaMorph.Gameplay;
using AlphaMorph.Ships;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AlphaMorph.Tests
{
    public class CoopTests
    {
        /// <summary>
        /// Main menu, Single Player, Game Settings: Messages on, Game Type to Co-op, Begin Game; in the lobby
        /// pad two joins with Start, both ready with A, pad one launches with Start.
        /// </summary>
        static void ToCoopGame(GameDriver driver)
        {
            driver.ToMainMenu();
            driver.Tap(Buttons.A);
            driver.Until(() => driver.Top == "GameplaySettingsScreen");
            driver.Tap(Buttons.DPadUp);
            driver.Tap(Buttons.DPadUp);
            driver.Tap(Buttons.A);
            driver.Tap(Buttons.DPadDown);
            driver.Tap(Buttons.DPadDown);
            driver.Tap(Buttons.A);
            // The setting is checked right after it is chosen, so a changed menu layout fails here
            // rather than later in the lobby wait.
            Assert.Equal(Globals.GameType.CO_OP, Globals.gameType);
            driver.Tap(Buttons.DPadUp);
            driver.Tap(Buttons.A);
            driver.Until(() => driver.Top == "LobbyScreen");
            driver.Tap(Buttons.Start, driver.Two);
            driver.Tap(Buttons.A, driver.One);
            driver.Tap(Buttons.A, driver.Two);
            driver.Tap(Buttons.Start, driver.One);
            driver.Until(() => driver.State == GameStateManager.GameState.GAME);
        }

        static IList Tutorials(GameDriver driver)
        {
            // Reads two private fields by name. GetField returns null for a missing name, so
            // renaming either field makes this throw NullReferenceException.
            object tutorialSystem = typeof(GameStateManager).GetField("tutorialSystem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(driver.Game.GameStateManager);
            return (IList)tutorialSystem.GetType().GetField("tutorials", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tutorialSystem);
        }

        static void Steer(GameDriver driver, VirtualControllers.VirtualGamePad pad)
        {
            // Holds the stick fully right for ten frames, then centres it for one frame so no turn
            // input is left when the caller measures the nose.
            pad.LeftStick = new Vector2(1, 0);
            driver.Frames(10);
            pad.LeftStick = Vector2.Zero;
            driver.Frames(1);
        }

        static Vector3 Nose(Alpha alpha)
        {
            // The local +Z axis, rotated by the ship's orientation, is what these tests treat as
            // the nose direction.
            return Vector3.Transform(Vector3.Backward, alpha.Orientation);
        }

        [Fact]
        public void TwoPadsFromTheLobbyPlayOnASplitScreenEachWithTheirOwnAlpha()
        {
            using (var driver = new GameDriver(2))
            {
                ToCoopGame(driver);
                // The stage's opening message is not shown, though messages were turned on in the settings.
                Assert.Empty(Tutorials(driver));
                var players = driver.Game.GameStateManager.GamePlayManager.Players;
                Assert.Equal(2, players.Count);
                Assert.Equal(2, driver.Game.GameStateManager.GamePlayManager.Alphas.Count);
                Alpha one = players[0].PlayerShip, two = players[1].PlayerShip;
                Assert.Equal(new[] { PlayerIndex.One, PlayerIndex.Two }, new[] { one.PlayerIndex, two.PlayerIndex });

                // Top and bottom halves of the 1280x720 screen, each with its own HUD, render target and a camera of that shape.
                var halves = new[] { new Rectangle(0, 0, 1280, 360), new Rectangle(0, 360, 1280, 360) };
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal(halves[i], players[i].PlayerViewport.Bounds);
                    Assert.Equal(halves[i], players[i].Hud.Viewport.Bounds);
                    Assert.Equal(new Point(1280, 360), new Point(players[i].RenderTarget.Width, players[i].RenderTarget.Height));
                    Matrix projection = players[i].Camera.Projection;
                    // For a perspective projection M11 is M22 divided by the aspect ratio, so this
                    // ratio is the aspect: 1280/360 ≈ 3.556, compared to three decimal places.
                    Assert.Equal(1280f / 360f, projection.M22 / projection.M11, 3);
                    Assert.Equal(new Vector2(0.5f), GameplayTests.Field(players[i].Hud.PlayerPanel, "scale"));
                }
                Assert.NotSame(players[0].Camera, players[1].Camera);

                // Each pad turns only its own ship's nose (the bank from turning eases out on its own).
                Vector3 oneAt = Nose(one), twoAt = Nose(two);
                Steer(driver, driver.One);
                // A move above 0.05 counts as a real turn. The other ship must stay within 0.001,
                // so slight drift would still fail the test.
                Assert.True(Vector3.Distance(oneAt, Nose(one)) > 0.05f);
                Assert.True(Vector3.Distance(twoAt, Nose(two)) < 0.001f);
                oneAt = Nose(one);
                Steer(driver, driver.Two);
                Assert.True(Vector3.Distance(twoAt, Nose(two)) > 0.05f);
                Assert.True(Vector3.Distance(oneAt, Nose(one)) < 0.001f);

                // Player one's missiles home on an enemy ship, never on player two's Alpha nearer to them.
                GameplayTests.ClearScenery();
                // Places player two's Alpha 150 units above player one, as a candidate target for
                // the homing check below.
                two.Position = one.Position + new Vector3(0, 150, 0);
                GameplayTests.AddGrunt(driver.Game.GameStateManager.GamePlayManager, Nose(one) * 600);
                driver.Tap(Buttons.RightShoulder, driver.One);
                var missiles = GameplayTests.Entities().OfType<WeaponSystem.Missile>().ToList();
                Assert.NotEmpty(missiles);
                foreach (var missile in missiles)
                    Assert.IsAssignableFrom<Grunt>(GameplayTests.Field(missile, "homingTarget"));

                // Back opens no morph screen.
                driver.Tap(Buttons.Back, driver.One);
                driver.Tap(Buttons.Back, driver.Two);
                Assert.Equal(GameStateManager.GameState.GAME, driver.State);
                // A null Top means no screen is stacked over the game.
                Assert.Null(driver.Top);
            }
        }

        static void ToCap(Alpha alpha)
        {
            alpha.Energy = 1000;
            // Uses the non-short-circuit & so all four morphs are attempted even if an earlier one
            // fails; the assert then requires every one to succeed.
            Assert.True(alpha.AttemptThrusterMorph(1) & alpha.AttemptShieldMorph(1) & alpha.AttemptLaserMorph(1) & alpha.AttemptMissileMorph(1));
        }

        [Fact]
        public void TheGatewayNeedsBothPlayersAtTheCapAndOnePlayerBelowOpensTheWormhole()
        {
            using (var driver = new GameDriver(2))
            {
                ToCoopGame(driver);
                var players = driver.Game.GameStateManager.GamePlayManager.Players;
                ToCap(players[0].PlayerShip);
                driver.Frames(2);
                // With only one player at the cap, the stage stays idle.
                Assert.Equal(StageState.IDLE, GamePlayManager.stageState);

                // Player two on stage 0's baseline with no energy left.
                players[1].PlayerShip.Energy = 0;
                driver.Frames(1);
                // One player with zero energy is enough to switch to WORMHOLE_OPENING within a
                // single frame.
                Assert.Equal(StageState.WORMHOLE_OPENING, GamePlayManager.stageState);

                ToCap(players[1].PlayerShip);
                // Capping player two afterwards must still lead the stage on to GATEWAY_OPENING.
                driver.Until(() => GamePlayManager.stageState == StageState.GATEWAY_OPENING, 30);
            }
        }
    }
}
