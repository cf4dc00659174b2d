/*
 * Plays the single-player game end to end through a virtual controller, checking menus, flight,
 * weapons, morphing, enemies, the HUD, stage transitions, stuns and refunds against the live game
 * objects. Entities and Field reach private state by reflection: the static entity list, and any
 * private instance field on an object's class chain. Most tests call ToGame to reach stage 0 and
 * then ClearScenery, so that only the entities they add with GamePlayManager.AddDynamicGameEntity
 * are near the Alpha. Each test owns a GameDriver in a using block. The paid-game test turns trial
 * mode off and sets it back on in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlphaMorph.Gameplay;
using AlphaMorph.Hud;
using AlphaMorph.Ships;
using AlphaMorph.SpaceEnvironment;
using AlphaMorph.Stage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace AlphaMorph.Tests
{
    /// <summary>
    /// The single-player jobs, each played through the virtual controller in the real game.
    /// </summary>
    public class GameplayTests
    {
        /// <summary>
        /// Returns the list object held in the static field itself, so marking its members
        /// Tombstoned acts on the running game; callers re-read it after frames to see entities
        /// added since.
        /// </summary>
        internal static List<DynamicGameEntity> Entities()
        {
            // GetValue takes null because the field is static; if the field were renamed, GetField
            // would return null and this line would throw a NullReferenceException.
            return (List<DynamicGameEntity>)typeof(GamePlayManager).GetField("dynamicGameEntities", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Walks from the runtime type up through BaseType, because GetField with NonPublic |
        /// Instance does not return private fields declared on a base class; for example,
        /// Field(alpha, "currentTarget") finds the field whichever class in Alpha's chain declares
        /// it.
        /// </summary>
        internal static object Field(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return field.GetValue(owner);
            }
            // Reached once the chain ends at object without a match, so a misspelled or renamed
            // field fails loudly with the runtime type's name rather than yielding null.
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Main menu, Single Player, the game settings chosen on the settings screen (Y axis,
        /// viewpoint, messages), Begin Game and the story screen; returns once stage 0 is playing.
        /// </summary>
        static GamePlayManager ToGame(GameDriver driver, bool invertY = false, bool cockpit = false, bool messages = false)
        {
            // The settings screen's entries are stepped through in order with DPadDown, and A
            // toggles the entry under the cursor: two steps reach the Y axis, one more reaches the
            // viewpoint, one more the messages, and one more Begin Game.
            driver.ToMainMenu();
            driver.Tap(Buttons.A);
            // Waits for the settings screen to be on top before any D-pad input, so that the taps
            // land on it and not on the main menu.
            driver.Until(() => driver.Top == "GameplaySettingsScreen");
            driver.Tap(Buttons.DPadDown);
            driver.Tap(Buttons.DPadDown);
            if (invertY)
                driver.Tap(Buttons.A);
            driver.Tap(Buttons.DPadDown);
            if (cockpit)
                driver.Tap(Buttons.A);
            driver.Tap(Buttons.DPadDown);
            // Toggles only when the current global differs from the requested value, so the result
            // matches messages whatever state an earlier test left.
            if (messages != Globals.tutorialsEnabled)
                driver.Tap(Buttons.A);
            driver.Tap(Buttons.DPadDown);
            driver.Tap(Buttons.A);
            driver.Until(() => driver.Top == "StoryScreen");
            driver.Tap(Buttons.A);
            // Returns only once the game state is GAME and no screen is left on top, so the
            // caller's first frame is gameplay and not the loading or story screen.
            driver.Until(() => driver.State == GameStateManager.GameState.GAME && driver.Screens.Length == 0);
            return driver.Game.GameStateManager.GamePlayManager;
        }

        /// <summary>Takes the stage's asteroids and debris out, so that only what a test places is near.</summary>
        internal static void ClearScenery()
        {
            // Only a flag is set here and the list itself is not changed, so enumerating it
            // through Where while setting the flag is allowed.
            foreach (DynamicGameEntity entity in Entities().Where(e => e is Asteroid || e is Debris))
                entity.Tombstoned = true;
        }

        static EnemyShipManager Enemies(GamePlayManager gamePlay)
        {
            // The stage's enemy manager; its per-type ShipSettings feed AddGrunt and the enemy
            // test.
            return (EnemyShipManager)Field(gamePlay, "enemyShipManager");
        }

        /// <summary>Adds a grunt at the given offset from the Alpha, flying at it, as the stage's spawner does.</summary>
        internal static Grunt AddGrunt(GamePlayManager gamePlay, Vector3 offset)
        {
            // Grunt settings come from the stage's own manager, so a test grunt has the same speed
            // and tag as one the stage spawns.
            ShipSettings settings = Enemies(gamePlay).gruntSettings;
            Vector3 position = gamePlay.Alphas[0].Position + offset;
            // Velocity is the reversed offset at top speed: an offset of (0, 0, 500) gives the
            // direction (0, 0, -1) and so (0, 0, -MaxSpeed). A zero offset would make Normalize
            // yield NaN components, so callers always pass a non-zero one.
            var grunt = new Grunt(settings.Tag, position, -Vector3.Normalize(offset) * settings.ThrusterSystemSettings.MaxSpeed,
                Quaternion.Identity, settings, gamePlay.StageParameters.gruntRadius, new List<Vector3> { Vector3.Zero });
            // Asserting the add makes a rejected entity fail at the point of placement instead of
            // in a later check.
            Assert.True(GamePlayManager.AddDynamicGameEntity(grunt));
            return grunt;
        }

        /// <summary>The Alpha's nose (local Backward) in the world.</summary>
        static Vector3 Nose(Alpha alpha)
        {
            // Transforming the unit Backward vector by the orientation gives a unit world
            // direction, so Nose(alpha) * 500 is the point 500 units ahead.
            return Vector3.Transform(Vector3.Backward, alpha.Orientation);
        }

        [Fact]
        public void LaunchShowsTheLoadingScreenThenStageZero()
        {
            using (var driver = new GameDriver())
            {
                driver.ToMainMenu();
                driver.Tap(Buttons.A);
                driver.Until(() => driver.Top == "GameplaySettingsScreen");
                // Three steps land on the viewpoint entry, one further than ToGame's Y-axis
                // toggle; A flips it, which Globals.xAxes[0] and later the cockpit HUD confirm.
                for (int i = 0; i < 3; i++)
                    driver.Tap(Buttons.DPadDown);
                driver.Tap(Buttons.A);
                Assert.True(Globals.xAxes[0]);
                driver.Tap(Buttons.DPadDown);
                driver.Tap(Buttons.DPadDown);
                driver.Tap(Buttons.A);
                driver.Until(() => driver.Top == "StoryScreen");
                string shownWhileLoading = null;
                // Subscribed just before the story screen is left, so the handler records
                // whichever screen is on top at the moment loading begins.
                driver.Game.EventManager.LoadingStarted += (sender, e) => shownWhileLoading = driver.Top;
                driver.Tap(Buttons.A);
                driver.Until(() => driver.State == GameStateManager.GameState.GAME && driver.Screens.Length == 0);
                Assert.Equal("LoadingScreen", shownWhileLoading);

                var gamePlay = driver.Game.GameStateManager.GamePlayManager;
                var entities = Entities();
                Assert.Contains(entities, e => e is Asteroid);
                Assert.Contains(entities, e => e is Debris);
                Assert.Contains(entities, e => e.GetType().Name == "Planetoid");
                // Asteroids and debris spin, and asteroids away from the centre drift straight at it.
                var rocks = entities.Where(e => e is Asteroid || e is Debris).ToList();
                // Snapshots orientations in the same order as rocks, so that IndexOf pairs each
                // entity with its own earlier value after one frame.
                Quaternion[] turned = rocks.Select(e => e.Orientation).ToArray();
                driver.Frames(1);
                Assert.All(rocks, e => Assert.NotEqual(turned[rocks.IndexOf(e)], e.Orientation));
                // Only asteroids more than 300 units from the origin are checked. A dot product
                // above 0.999 between the velocity's direction and the direction to the origin
                // means less than about 2.6 degrees off a straight line at the centre.
                var far = rocks.OfType<Asteroid>().Where(a => a.Position.Length() > 300).ToList();
                Assert.NotEmpty(far);
                Assert.All(far, a => Assert.True(Vector3.Dot(Vector3.Normalize(a.Velocity), -Vector3.Normalize(a.Position)) > 0.999f, "an asteroid drifts off the centre"));
                Assert.Single(gamePlay.Alphas);
                // The skybox is a private field of the private setting object, hence the nested
                // lookup.
                Assert.NotNull(Field(Field(gamePlay, "setting"), "skybox"));
                var gateway = (Portal)Field(gamePlay, "gateway");
                var wormhole = (Portal)Field(gamePlay, "wormhole");
                // Exact equality: the gateway sits straight up at gatewayDistance and the wormhole
                // straight down at wormholeDistance from the origin.
                Assert.Equal(Vector3.Up * gamePlay.StageParameters.gatewayDistance, gateway.Position);
                Assert.Equal(Vector3.Down * gamePlay.StageParameters.wormholeDistance, wormhole.Position);
                // A particle index above zero shows that the gateway has already emitted particles
                // by the time play starts.
                Assert.True((int)Field(gateway, "currentParticleIndex") > 0);
                Player player = gamePlay.Players[0];
                // Cockpit view comes from the viewpoint toggle at the settings screen, and the HUD
                // type follows it.
                Assert.True(player.PlayerShip.IsCockpitView);
                Assert.Equal("CockpitHud", player.Hud.GetType().Name);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // AudioEngine's private song dictionary is keyed by the stage's musicName;
                // Assert.Same demands that the very Song object is playing, not an equal one.
                var songs = (Dictionary<string, Song>)Field(driver.Game.AudioEngine, "songs");
                Assert.Same(songs[gamePlay.StageParameters.musicName], MediaPlayer.Queue.ActiveSong);
            }
        }

        [Fact]
        public void TheLeftStickTurnsTheTriggerThrustsTheRightStickStrafesAndClicksToTheCockpit()
        {
            using (var driver = new GameDriver())
            {
                // invertY flips the Y-axis entry, which is why pushing the stick up below makes
                // the nose dive.
                var gamePlay = ToGame(driver, invertY: true);
                Alpha alpha = gamePlay.Alphas[0];
                Vector3 nose = Nose(alpha);

                // Pushed right, the left stick turns the nose right.
                driver.One.LeftStick = new Vector2(1, 0);
                // The nose is a unit vector, so a rise of 0.1 in X is a clear turn and not noise.
                driver.Until(() => Nose(alpha).X > nose.X + 0.1f, 30);
                driver.One.LeftStick = Vector2.Zero;

                // With the Y axis inverted, pushed up it dives.
                nose = Nose(alpha);
                driver.One.LeftStick = new Vector2(0, 1);
                driver.Until(() => Nose(alpha).Y < nose.Y - 0.1f, 30);
                driver.One.LeftStick = Vector2.Zero;

                driver.Frames(2);
                // Cruise speed and energy are sampled after two idle frames, and three frames of
                // full left trigger must add more than one unit of speed and cost some energy.
                float cruise = alpha.Velocity.Length(), energy = alpha.Energy;
                driver.One.LeftTrigger = 1;
                driver.Frames(3);
                driver.One.LeftTrigger = 0;
                Assert.True(alpha.Velocity.Length() > cruise + 1, "the trigger speeds the ship up from " + cruise + " to " + alpha.Velocity.Length());
                Assert.True(alpha.Energy < energy, "thrust costs energy");

                // The strafe direction comes from Yaw * Pitch only; the displacement projected
                // onto that local Left must exceed 5 units while the right stick is held.
                Vector3 left = Vector3.Transform(Vector3.Left, alpha.Yaw * alpha.Pitch), position = alpha.Position;
                driver.One.RightStick = new Vector2(1, 0);
                driver.Until(() => Vector3.Dot(alpha.Position - position, left) > 5, 30);
                driver.One.RightStick = Vector2.Zero;

                // ToGame left the viewpoint off, so the first click enters the cockpit and
                // switches to CockpitHud, and the second returns to PlayerHud.
                driver.Tap(Buttons.RightStick);
                Assert.True(alpha.IsCockpitView);
                Assert.Equal("CockpitHud", gamePlay.Players[0].Hud.GetType().Name);
                driver.Tap(Buttons.RightStick);
                Assert.False(alpha.IsCockpitView);
                Assert.Equal("PlayerHud", gamePlay.Players[0].Hud.GetType().Name);
            }
        }

        [Fact]
        public void LasersMissilesRepulsarAndBoostFireFromTheAlpha()
        {
            using (var driver = new GameDriver())
            {
                var gamePlay = ToGame(driver);
                Alpha alpha = gamePlay.Alphas[0];
                ClearScenery();
                // The grunt sits 500 ahead but 60 units off the nose line, so lasers that point at
                // it show they aim at the lock rather than straight ahead.
                Grunt ahead = AddGrunt(gamePlay, Nose(alpha) * 500 + new Vector3(60, 0, 0));
                // An energy packet on the way takes the shot, which shrinks into it and is gone.
                Assert.True(GamePlayManager.AddDynamicGameEntity(new EnergyPacket(Vector3.Lerp(alpha.Position, ahead.Position, 0.4f), 25, 40)));
                driver.Frames(2);
                // Two frames let the Alpha acquire the only ship near it as its target.
                Assert.Same(ahead, Field(alpha, "currentTarget"));

                driver.One.RightTrigger = 1;
                driver.Frames(1);
                driver.One.RightTrigger = 0;
                // Filtering by the Alpha's tag keeps any other ship's lasers out of the checks.
                var lasers = Entities().OfType<WeaponSystem.LaserBlast>().Where(l => l.Tag == alpha.Tag).ToList();
                Assert.NotEmpty(lasers);
                foreach (var laser in lasers)
                    Assert.True(Vector3.Dot(Vector3.Normalize(laser.Velocity), Vector3.Normalize(ahead.Position - laser.Position)) > 0.99f, "the laser flies at the locked target");
                float gruntEnergy = ahead.Energy;
                // Waits for every laser to be gone; the grunt's energy must then be unchanged,
                // since the packet in between took the shots.
                driver.Until(() => lasers.All(laser => laser.Tombstoned), 30);
                Assert.Equal(gruntEnergy, ahead.Energy);

                driver.Tap(Buttons.RightShoulder);
                var missiles = Entities().OfType<WeaponSystem.Missile>().ToList();
                // One missile per pod in the Alpha's missile settings; the lone grunt is the only
                // ship they can home on.
                Assert.Equal(alpha.MissileSystemSettings.pods.Count, missiles.Count);
                foreach (var missile in missiles)
                    Assert.IsAssignableFrom<Grunt>(Field(missile, "homingTarget"));

                var repulsar = FireRepulsar(driver);
                // A second grunt 90 units above the Alpha, inside the repulsar's reach.
                Grunt beside = AddGrunt(gamePlay, new Vector3(0, 90, 0));
                float radius = repulsar.BoundingSphere.Radius;
                // The repulsar's radius is sampled first, so one frame after the stun its growth
                // can be measured.
                driver.Until(() => beside.Stunned, 30);
                driver.Frames(1);
                Assert.True(repulsar.BoundingSphere.Radius > radius, "the ball of lightning grows");
                Assert.Same(alpha, Field(beside, "stunner"));
                // The stun tether pulls the grunt toward the Alpha's position at that frame; exact
                // equality holds because both are read in the same frame.
                Assert.Equal(alpha.Position, Field(Field(beside, "stunTether"), "destination"));

                float energy = alpha.Energy;
                driver.One.RightTrigger = 1;
                driver.Frames(2);
                Assert.True(alpha.Velocity.Length() > alpha.ThrusterSystemSettings.MaxSpeed, "the right trigger boosts");
                Assert.True(alpha.Energy < energy);
                // Energy is put one below AlphaSettings.BoostMaxSpeed, after which two more frames
                // of trigger must leave the speed at or under MaxSpeed.
                alpha.Energy = alpha.AlphaSettings.BoostMaxSpeed - 1;
                driver.Frames(2);
                driver.One.RightTrigger = 0;
                Assert.True(alpha.Velocity.Length() <= alpha.ThrusterSystemSettings.MaxSpeed, "no boost without the energy for it");
            }
        }

        /// <summary>X until a repulsar is out: its first shot waits out a cooldown of 3 s of game time from the start.</summary>
        static WeaponSystem.Repulsar FireRepulsar(GameDriver driver)
        {
            // Each Press takes two frames, so 100 presses wait up to 200 frames for the cooldown;
            // the loop stops as soon as a repulsar exists.
            for (int i = 0; i < 100 && !Entities().OfType<WeaponSystem.Repulsar>().Any(); i++)
                Press(driver, Buttons.X);
            // Single throws if none appeared within the presses or if more than one is out.
            return Entities().OfType<WeaponSystem.Repulsar>().Single();
        }

        /// <summary>The morph screen's cursor cell: row (system) and column (level).</summary>
        static Point Cursor(GameDriver driver)
        {
            // The morph screen is the top of the stack here; arrayPosition is read boxed, and its
            // public X and Y fields are pulled out by reflection.
            object position = Field(driver.Screens.Last(), "arrayPosition");
            // X is the row (system) and Y the column (level): a downward push moves from (0, 0) to
            // (1, 0), and a push right moves to (1, 1).
            return new Point((int)position.GetType().GetField("X").GetValue(position), (int)position.GetType().GetField("Y").GetValue(position));
        }

        /// <summary>Holds the left stick until the morph screen's cursor reaches the cell, then lets go.</summary>
        static void MoveCursor(GameDriver driver, Vector2 stick, Point cell)
        {
            driver.One.LeftStick = stick;
            driver.Until(() => Cursor(driver) == cell, 20);
            driver.One.LeftStick = Vector2.Zero;
            // Two neutral frames let the screen see the stick released before the next input, so
            // the cursor does not move on.
            driver.Frames(2);
        }

        [Fact]
        public void TheDPadAndTheMorphScreenMorphSystemsAndEmptyEnergyDowngradesThem()
        {
            using (var driver = new GameDriver())
            {
                var gamePlay = ToGame(driver);
                Alpha alpha = gamePlay.Alphas[0];
                ClearScenery();
                float energy = alpha.Energy;
                // Laser level goes from 1 to 2 and costs LaserPlatformSettings[1].upgradeCost:
                // with energy E and cost C, energy reads E − C right after the tap.
                driver.Tap(Buttons.DPadRight);
                Assert.Equal(2, alpha.LaserLevel);
                Assert.Equal(energy - alpha.AlphaSettings.LaserPlatformSettings[1].upgradeCost, alpha.Energy);
                Assert.Equal(MorphingModel.State.MORPHING, alpha.LaserModel.MorphState);
                // Meanwhile the laser is drawn through the morph effect, blending by the interval.
                var morph = (Microsoft.Xna.Framework.Graphics.Effect)Field(alpha.LaserModel, "morphingEffect");
                Assert.True(alpha.LaserModel.MorphInterval > 0);
                // The effect's Interval parameter must carry the model's current MorphInterval,
                // which is positive while a morph is under way.
                Assert.Equal(alpha.LaserModel.MorphInterval, morph.Parameters["Interval"].GetValueSingle());
                driver.Until(() => alpha.LaserModel.MorphState == MorphingModel.State.STATIC, 60);
                // Once the model is back to STATIC, its drawn level has caught up with the new
                // laser level.
                Assert.Equal(2, alpha.LaserModel.CurrentLevel);

                driver.Tap(Buttons.Back);
                Assert.Equal("MorphScreen", driver.Top);
                // The morph screen runs over the paused game, so the state is MENU_OVER_GAME
                // rather than MENU.
                Assert.Equal(GameStateManager.GameState.MENU_OVER_GAME, driver.State);
                MoveCursor(driver, new Vector2(0, -1), new Point(1, 0));
                // Row 1 is the shield and column 1 its second level; A there raises the shield to
                // 2, making two upgrades with the laser's.
                MoveCursor(driver, new Vector2(1, 0), new Point(1, 1));
                driver.Tap(Buttons.A);
                Assert.Equal(2, alpha.ShieldLevel);
                Assert.Equal(2, alpha.TotalUpgrades);
                // Both B and Start close the morph screen and return to GAME with no screen left.
                driver.Tap(Buttons.B);
                Assert.Equal(GameStateManager.GameState.GAME, driver.State);
                Assert.Empty(driver.Screens);
                driver.Tap(Buttons.Back);
                Assert.Equal("MorphScreen", driver.Top);
                driver.Tap(Buttons.Start);
                Assert.Equal(GameStateManager.GameState.GAME, driver.State);

                // The shield's morph has to end first; then, with energy at zero, holding the
                // right trigger drops one upgrade within a few frames.
                driver.Until(() => alpha.ShieldModel.MorphState == MorphingModel.State.STATIC, 60);
                alpha.Energy = 0;
                driver.One.RightTrigger = 1;
                driver.Until(() => alpha.TotalUpgrades == 1, 10);
                driver.One.RightTrigger = 0;
                // The shield, the last system raised, is the one that drops; the laser stays at
                // level 2, as TotalUpgrades of 1 implies.
                Assert.Equal(1, alpha.ShieldLevel);
                Assert.True(alpha.Energy > 0, "a downgrade refunds energy");
            }
        }

        [Fact]
        public void EnemiesSpawnAndActAndDestroyedShipsReleaseEnergyThatIsAbsorbed()
        {
            using (var driver = new GameDriver())
            {
                var gamePlay = ToGame(driver);
                Alpha alpha = gamePlay.Alphas[0];
                StageParameters stage = gamePlay.StageParameters;
                EnemyShipManager enemies = Enemies(gamePlay);
                ClearScenery();
                Vector3 nose = Nose(alpha);

                var rock = new Asteroid("Asteroid", alpha.Position + new Vector3(250, 0, -100), Quaternion.Identity, Vector3.Zero, 30, Vector3.Zero, 30, stage.asteroidRadius);
                Assert.True(GamePlayManager.AddDynamicGameEntity(rock));
                // The cover point lies 80 units beyond the rock on the side away from the Alpha,
                // so the rock is between them and the blaster.
                Vector3 cover = rock.Position + Vector3.Normalize(rock.Position - alpha.Position) * 80;
                var blaster = new Blaster(enemies.blasterSettings.Tag, cover, Vector3.Normalize(alpha.Position - cover) * enemies.blasterSettings.ThrusterSystemSettings.MaxSpeed,
                    Quaternion.Identity, enemies.blasterSettings, stage.blasterRadius);
                Assert.True(GamePlayManager.AddDynamicGameEntity(blaster));
                // The rusher starts 400 units ahead and flies back along the nose at top speed,
                // straight at the Alpha.
                var rusher = new Rusher(alpha.Position + nose * 400, -nose * enemies.rusherSettings.ThrusterSystemSettings.MaxSpeed, Quaternion.Identity, enemies.rusherSettings, stage.rusherRadius);
                Assert.True(GamePlayManager.AddDynamicGameEntity(rusher));
                // The carrier gets gamePlay and its own EnemyShipManager, whose launch points are
                // checked below.
                var carrier = new Carrier(enemies.carrierSettings.Tag, alpha.Position + new Vector3(0, 400, -300), Vector3.Zero,
                    Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.PiOver2), enemies.carrierSettings, stage.spacecraftCarrier, gamePlay);
                Assert.True(GamePlayManager.AddDynamicGameEntity(carrier));
                var juggernaut = new Juggernaut(enemies.juggernautSettings.Tag, alpha.Position + new Vector3(300, -400, -300), Vector3.Zero, Quaternion.Identity,
                    enemies.juggernautSettings, stage.juggernautRadius);
                Assert.True(GamePlayManager.AddDynamicGameEntity(juggernaut));

                Grunt spawned = null, launched = null;
                bool gruntAttacked = false, blasterFired = false;
                // A manager's first grunt comes 2 s (120 frames) after it starts; the carrier's manager
                // started just above.
                for (int frame = 0; frame < 300 && !(gruntAttacked && launched != null && blasterFired && rusher.IsShattered); frame++)
                {
                    driver.Frames(1);
                    foreach (Grunt grunt in Entities().OfType<Grunt>())
                    {
                        // A grunt within 50 units of grunt_spawnDistance from the Alpha is taken
                        // as one spawned by the stage's manager.
                        if (spawned == null && System.Math.Abs(Vector3.Distance(grunt.Position, alpha.Position) - stage.grunt_spawnDistance) < 50)
                            spawned = grunt;
                        // A grunt within 30 units of a carrier launch point is taken as one the
                        // carrier launched.
                        if (launched == null && carrier.EnemyShipManager.LaunchPoints.Any(point => Vector3.Distance(point, grunt.Position) < 30))
                            launched = grunt;
                    }
                    // Attacking needs both the ATTACKING status and a positive lastBulletTime on
                    // the grunt's laser system, i.e. it has actually fired.
                    gruntAttacked |= spawned != null && Field(spawned, "status").ToString() == "ATTACKING" && (double)Field(Field(spawned, "laserSystem"), "lastBulletTime") > 0;
                    // A missile counts only if it carries the blaster's tag and homes on the Alpha
                    // itself.
                    blasterFired |= Entities().OfType<WeaponSystem.Missile>().Any(missile => missile.Tag == blaster.Tag && Field(missile, "homingTarget") == alpha);
                }
                Assert.NotNull(spawned);
                Assert.True(gruntAttacked, "the grunt attacks the Alpha");
                Assert.NotNull(launched);
                Assert.Same(rock, Field(blaster, "coverObject"));
                Assert.True(blasterFired, "the blaster fires missiles at the Alpha");
                Assert.True(rusher.IsShattered, "the rusher rams the Alpha");
                // The rusher's ram counts as one ram kill for the Alpha.
                Assert.Equal(1, alpha.RamKills);
                // The juggernaut is 400 units below the Alpha, so the Alpha lies in its +Y
                // direction and the pod on that side is the one that must have fired.
                Assert.True((double)Field(Field(juggernaut, "laserSysPositiveY"), "lastBulletTime") > 0, "the juggernaut's pod facing the Alpha fires");
                Assert.All((List<Vector3>)Field(juggernaut, "podLocations"), pod => Assert.True(Vector3.Distance(pod, juggernaut.Position) < juggernaut.Radius, "a pod sits on the hull"));

                // Clears every ship, packet and projectile but the Alpha, asteroids and
                // planetoids, so that the packet below is the only one in the list.
                foreach (DynamicGameEntity entity in Entities().Where(e => e != alpha && !(e is Asteroid) && e.GetType().Name != "Planetoid"))
                    entity.Tombstoned = true;
                driver.Frames(1);
                Grunt target = AddGrunt(gamePlay, Nose(alpha) * 250);
                driver.Tap(Buttons.RightShoulder);
                driver.Until(() => target.IsShattered, 90);
                EnergyPacket released = Entities().OfType<EnergyPacket>().Single();
                // The packet carries 1.5 times the ship's EnergyReleased: a grunt releasing 20
                // leaves a 30-energy packet.
                Assert.Equal(target.EnergyReleased * 1.5f, released.Energy);
                float collected = (float)Field(alpha, "totalEnergyCollected");
                FireRepulsar(driver);
                driver.Until(() => released.Tombstoned, 90);
                // The packet is gone while still more than 10 units beyond touching distance of
                // the Alpha, so the repulsar collected it and not a collision.
                Assert.True(Vector3.Distance(released.Position, alpha.Position) > alpha.BoundingSphere.Radius + released.BoundingSphere.Radius + 10, "the repulsar reached the packet");
                // Collection adds exactly the packet's energy to totalEnergyCollected.
                Assert.Equal(collected + released.Energy, (float)Field(alpha, "totalEnergyCollected"));
                // The repulsar has to be gone before the next packet, or it could collect that one
                // remotely too.
                driver.Until(() => !Entities().OfType<WeaponSystem.Repulsar>().Any(), 90);

                var ahead = new EnergyPacket(alpha.Position + Nose(alpha) * 60, 25, stage.energyPacketRadius);
                Assert.True(GamePlayManager.AddDynamicGameEntity(ahead));
                driver.Until(() => ahead.Tombstoned, 90);
                // The contact pickup adds its 25 energy on top of the earlier total.
                Assert.Equal(collected + released.Energy + 25, (float)Field(alpha, "totalEnergyCollected"));

                // A blaster at rest sets off for cover at no more than its top speed.
                var resting = new Blaster(enemies.blasterSettings.Tag, rock.Position + new Vector3(0, 300, 0), Vector3.Zero, Quaternion.Identity,
                    enemies.blasterSettings, stage.blasterRadius);
                Assert.True(GamePlayManager.AddDynamicGameEntity(resting));
                driver.Until(() => resting.Velocity != Vector3.Zero, 10);
                // A 0.1% tolerance over top speed absorbs floating-point rounding in the velocity
                // length.
                Assert.True(resting.Velocity.Length() <= enemies.blasterSettings.ThrusterSystemSettings.MaxSpeed * 1.001f, "the blaster sets off at " + resting.Velocity.Length());
                resting.Tombstoned = true;

                // A spent carrier fades, so a packet behind it shows through.
                Matrix eye = Matrix.Invert(gamePlay.Players[0].Camera.View);
                var behind = new EnergyPacket(eye.Translation + eye.Forward * 1100, 25, 60);
                Assert.True(GamePlayManager.AddDynamicGameEntity(behind));
                var spent = new Carrier(enemies.carrierSettings.Tag, eye.Translation + eye.Forward * 700, Vector3.Zero, Quaternion.Identity,
                    enemies.carrierSettings, stage.spacecraftCarrier, gamePlay);
                Assert.True(GamePlayManager.AddDynamicGameEntity(spent));
                spent.Energy = 0;
                // With its energy at zero the carrier's private alpha field falls; below 0.7 it is
                // taken to be fading.
                driver.Until(() => (float)Field(spent, "alpha") < 0.7f, 90);
                Color seen = ScenePixel(gamePlay, behind.Position);
                behind.Tombstoned = true;
                driver.Frames(1);
                Color unseen = ScenePixel(gamePlay, behind.Position);
                // The blue at the packet's screen point must be more than 10 higher with the
                // packet present than one frame after it is removed.
                Assert.True(seen.B > unseen.B + 10, "the packet does not show through the fading carrier: blue " + seen.B + " with it, " + unseen.B + " without");
            }
        }

        /// <summary>The scene (drawn before the HUD and the Alphas) at a point's place on player one's screen.</summary>
        static Color ScenePixel(GamePlayManager gamePlay, Vector3 point)
        {
            Player player = gamePlay.Players[0];
            // Project returns coordinates that include the viewport's origin, which are then taken
            // off to index into player one's render target.
            Vector3 onScreen = player.PlayerViewport.Project(point, player.Camera.Projection, player.Camera.View, Matrix.Identity);
            // Player one's bloom component holds the finished scene, read before the HUD is drawn
            // over it.
            var scene = ((BloomPostprocess.BloomComponent[])Field(gamePlay, "bloom"))[0].FinalRenderTarget;
            var pixel = new Color[1];
            // Reads a single texel at the projected point into the one-element array.
            scene.GetData(0, new Rectangle((int)onScreen.X - player.PlayerViewport.X, (int)onScreen.Y - player.PlayerViewport.Y, 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        static string[] Messages(GameDriver driver)
        {
            // The tutorial system's private list; each entry's LessonText is read through
            // reflection because the entry type is not used directly.
            var entries = (System.Collections.IList)Field(Field(driver.Game.GameStateManager, "tutorialSystem"), "tutorials");
            return entries.Cast<object>().Select(entry => (string)entry.GetType().GetProperty("LessonText").GetValue(entry)).ToArray();
        }

        [Fact]
        public void TheHudShowsEnergyRadarAndTargetLockAndMessagesAreShown()
        {
            using (var driver = new GameDriver())
            {
                var gamePlay = ToGame(driver, messages: true);
                // With messages on, a stage start posts LEVEL BEGINNING.
                Assert.Contains("LEVEL BEGINNING", Messages(driver));
                Alpha alpha = gamePlay.Alphas[0];
                Player player = gamePlay.Players[0];
                ClearScenery();
                driver.Tap(Buttons.DPadRight);
                Assert.Contains("LASER SYSTEM UPGRADED", Messages(driver));
                EnergyDisk disk = player.Hud.EnergyDisk;
                // The disk's fill is exactly Energy / MaxEnergy; after the laser upgrade its rank
                // reads 2 and its morph colour Color.Red.
                Assert.Equal(alpha.Energy / alpha.MaxEnergy, disk.EnergyPercentFull);
                Assert.Equal(2, disk.LaserRank);
                Assert.Equal(Color.Red, disk.MorphSystem);

                Grunt grunt = AddGrunt(gamePlay, Nose(alpha) * 300);
                // Clicking the right stick switches the viewpoint from the default; the radar is
                // then checked against the HUD.
                driver.Tap(Buttons.RightStick);
                var radar = ((Microsoft.Xna.Framework.Graphics.RenderTarget2D[])Field(gamePlay, "radarRenderTarget"))[0];
                // The HUD's radar draws the same render target the gameplay manager fills for
                // player one.
                Assert.Same(radar, Field(player.Hud.Radar, "radarImage"));
                var pixels = new Color[radar.Width * radar.Height];
                radar.GetData(pixels);
                // Some radar pixel must be exactly (255, 64, 64) with one grunt ahead of the
                // Alpha.
                Assert.Contains(new Color(255, 64, 64), pixels);

                Assert.Same(grunt, Field(alpha, "currentTarget"));
                Assert.Equal(Color.White, Field(player.Hud, "reticleColour"));
                Vector3 onScreen = driver.Game.GraphicsDevice.Viewport.Project(grunt.Position, player.Camera.Projection, player.Camera.View, Matrix.Identity);
                // Projected through the full device viewport, the grunt's screen point must be
                // within one pixel of the reticle.
                Assert.True(Vector3.Distance(onScreen, (Vector3)Field(player.Hud, "reticleLocation")) < 1, "the reticle sits on the target");
            }
        }

        /// <summary>Presses a button for one frame and lets go for one: enough for the gameplay, and for the morph screen once open, which poll every update.</summary>
        static void Press(GameDriver driver, Buttons button)
        {
            // The release frame separates consecutive presses of the same button, so two calls
            // count as two presses.
            driver.One.Press(button);
            driver.Frames(1);
            driver.One.Release(button);
            driver.Frames(1);
        }

        /// <summary>
        /// On the morph screen (Back) raises thruster, shield, laser and missile a level each with the D-pad, then
        /// resumes (B); with an Alpha to refill, its energy is filled before each upgrade.
        /// </summary>
        static void UpgradeEverySystem(GameDriver driver, Alpha refill = null)
        {
            driver.Tap(Buttons.Back);
            Assert.Equal("MorphScreen", driver.Top);
            // Up, Left, Right and Down raise thruster, shield, laser and missile, one level each.
            foreach (Buttons button in new[] { Buttons.DPadUp, Buttons.DPadLeft, Buttons.DPadRight, Buttons.DPadDown })
            {
                // Refilling before each press keeps a lack of energy from blocking any of the four
                // upgrades.
                if (refill != null)
                    refill.Energy = refill.MaxEnergy;
                Press(driver, button);
            }
            Press(driver, Buttons.B);
            // B must close the morph screen; any other top screen is allowed, as a stage
            // transition may follow.
            Assert.NotEqual("MorphScreen", driver.Top);
        }

        static string Transition(GamePlayManager gamePlay)
        {
            // The private gameState value as its enum name, e.g. "TRANSITIONING".
            return Field(gamePlay, "gameState").ToString();
        }

        [Fact]
        public void AtTheUpgradeCapTheGatewayOpensCountsDownAndInTheTrialLeadsToThePurchaseScreen()
        {
            using (var driver = new GameDriver())
            {
                var gamePlay = ToGame(driver);
                Alpha alpha = gamePlay.Alphas[0];
                ClearScenery();
                UpgradeEverySystem(driver);
                // Four upgrades from the start reach the cap at stage 0, and one frame later the
                // gateway starts opening.
                Assert.Equal(4, alpha.TotalUpgrades);
                driver.Frames(1);
                Assert.Equal(StageState.GATEWAY_OPENING, GamePlayManager.stageState);
                Timer timer = gamePlay.Players[0].Hud.Timer;
                Assert.True(timer.Active && timer.Advancing);
                // The timer's CurrentDuration rises each frame while it is advancing.
                float counted = timer.CurrentDuration;
                driver.Frames(2);
                Assert.True(timer.CurrentDuration > counted, "the gateway counts down");

                // Shortening gatewayTime to 0.25 s beyond the elapsed time ends the countdown
                // within a few frames; transitionTime of 0.5 s keeps the flight short.
                gamePlay.StageParameters.gatewayTime = timer.CurrentDuration + 0.25f;
                gamePlay.StageParameters.transitionTime = 0.5f;
                driver.Until(() => Transition(gamePlay) == "TRANSITIONING", 30);
                var gateway = (Portal)Field(gamePlay, "gateway");
                float distance = Vector3.Distance(alpha.Position, gateway.Position);
                driver.Frames(2);
                // Two frames into the transition the Alpha must be closer to the gateway than when
                // it began.
                Assert.True(Vector3.Distance(alpha.Position, gateway.Position) < distance, "the ship flies to the gateway");
                // In trial mode passing the gateway leads to the purchase screen, shown over the
                // game.
                driver.Until(() => driver.Top == "PurchaseScreen", 90);
                Assert.True(Vector3.Distance(alpha.Position, gateway.Position) < 50, "the ship reached the gateway");
                Assert.Equal(GameStateManager.GameState.MENU_OVER_GAME, driver.State);
            }
        }

        [Fact]
        public void WithoutUpgradesOrEnergyTheWormholeOpensAndOnStageZeroTheGameIsLost()
        {
            using (var driver = new GameDriver())
            {
                var gamePlay = ToGame(driver);
                Alpha alpha = gamePlay.Alphas[0];
                ClearScenery();
                // With no upgrades and no energy the wormhole opens on the next frame; its
                // countdown is cut to 0.25 s.
                gamePlay.StageParameters.wormholeTime = 0.25f;
                gamePlay.StageParameters.transitionTime = 0.5f;
                alpha.Energy = 0;
                driver.Frames(1);
                Assert.Equal(StageState.WORMHOLE_OPENING, GamePlayManager.stageState);
                driver.Until(() => Transition(gamePlay) == "TRANSITIONING", 30);
                var wormhole = (Portal)Field(gamePlay, "wormhole");
                driver.Until(() => driver.Top == "LoseScreen", 90);
                Assert.True(Vector3.Distance(alpha.Position, wormhole.Position) < 50, "the ship reached the wormhole");
                // The lose screen leaves the game entirely, so the state is MENU and not
                // MENU_OVER_GAME.
                Assert.Equal(GameStateManager.GameState.MENU, driver.State);
            }
        }

        [Fact]
        public void PaidTheGatewaysLeadThroughEveryStageAndAfterTheLastTheGameIsWon()
        {
            // Trial mode off so the gateways lead on; the finally block turns it back on whether
            // the test passes or throws.
            Guide.SetTrialModeForTests(false);
            try
            {
                using (var driver = new GameDriver())
                {
                    var gamePlay = ToGame(driver);
                    Alpha alpha = gamePlay.Alphas[0];
                    // Five stages, 0 to 4; each one's StageParameters are shortened at the start
                    // of its pass.
                    for (int stage = 0; stage < 5; stage++)
                    {
                        Assert.Equal(stage, alpha.Stage);
                        gamePlay.StageParameters.gatewayTime = 0.1f;
                        gamePlay.StageParameters.transitionTime = 0.2f;
                        // A living boss holds the gateway's countdown; the test takes them out.
                        driver.Frames(1);
                        foreach (DynamicGameEntity boss in Entities().Where(e => e is Carrier || e is Juggernaut))
                            boss.Tombstoned = true;
                        // Each morph takes its time in flight; the next one of a system waits for it.
                        driver.Until(() => alpha.GetMorphProgress(out Color system) == 0, 90);
                        UpgradeEverySystem(driver, alpha);
                        // Upgrades add up across stages: after stage 2 the total is 12.
                        Assert.Equal(4 * (stage + 1), alpha.TotalUpgrades);
                        // After stages 0 to 3 the next stage must start in GAME; after the
                        // upgrades on stage 4 the gateway leads to the win screen.
                        if (stage < 4)
                            driver.Until(() => alpha.Stage == stage + 1 && driver.State == GameStateManager.GameState.GAME, 90);
                    }
                    driver.Until(() => driver.Top == "WinScreen", 90);
                }
            }
            finally
            {
                Guide.SetTrialModeForTests(true);
            }
        }

        [Fact]
        public void OnlyAnAlphaStunsAShipAndAStunOnlyLengthens()
        {
            using (var driver = new GameDriver())
            {
                var gamePlay = ToGame(driver);
                Alpha alpha = gamePlay.Alphas[0];
                ClearScenery();
                Grunt grunt = AddGrunt(gamePlay, new Vector3(0, 0, 500)), other = AddGrunt(gamePlay, new Vector3(0, 500, 0));
                // A stun from another grunt is ignored; only the Alpha's stun takes effect.
                grunt.StunShip(2, other);
                Assert.False(grunt.Stunned);
                grunt.StunShip(2, alpha);
                Assert.True(grunt.Stunned);
                // A shorter stun leaves the delay at 2 and a longer one raises it to 3, so the
                // delay only grows to the larger value.
                grunt.StunShip(1, alpha);
                Assert.Equal(2f, (float)Field(grunt, "stunDelay"));
                grunt.StunShip(3, alpha);
                Assert.Equal(3f, (float)Field(grunt, "stunDelay"));
                Vector3 position = grunt.Position;
                driver.Frames(2);
                // Two frames under stun leave the grunt where it was despite the velocity AddGrunt
                // gave it, while the delay counts down below 3.
                Assert.Equal(position, grunt.Position);
                Assert.True((float)Field(grunt, "stunDelay") < 3, "the stun wears off");
            }
        }

        [Fact]
        public void ADowngradeOnTheMorphScreenRefundsTheLowerLevelsPrice()
        {
            using (var driver = new GameDriver())
            {
                var gamePlay = ToGame(driver);
                Alpha alpha = gamePlay.Alphas[0];
                ClearScenery();
                // DPadUp raises the thruster to level 2; its morph must end before the morph
                // screen can change it again.
                driver.Tap(Buttons.DPadUp);
                Assert.Equal(2, alpha.ThrusterLevel);
                driver.Until(() => alpha.ThrusterModel.MorphState == MorphingModel.State.STATIC, 90);
                driver.Tap(Buttons.Back);
                // Row 0 is the thruster; with it at level 2, A on column 1 brings it down to level
                // 1 and TotalUpgrades back to 0.
                MoveCursor(driver, new Vector2(1, 0), new Point(0, 1));
                float energy = alpha.Energy;
                driver.Tap(Buttons.A);
                Assert.Equal(1, alpha.ThrusterLevel);
                Assert.Equal(0, alpha.TotalUpgrades);
                // Energy changes by exactly minus ThrusterPlatformSettings[1].downgradeCost,
                // measured from the value just before A.
                Assert.Equal(energy - alpha.AlphaSettings.ThrusterPlatformSettings[1].downgradeCost, alpha.Energy);
            }
        }
    }
}
