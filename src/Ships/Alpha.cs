/*
 * Runs a player's ship. Each update reads the pad for flight, weapons and morph requests, spends
 * energy, moves the ship and eases a chase or cockpit camera after it. Four systems (laser,
 * missile, shield, thruster) each hold a level; the level indexes a per-level settings table in
 * AlphaSettings and drives both that system's settings and a MorphingModel, while the body and
 * cockpit models are only drawn. Energy is the shared budget for thrust, boost, firing and
 * morphing, and pushing it below zero clamps it and attempts a downgrade of the highest system.
 * Initialize must run before LoadContent, which builds the models that Update, Draw and the level
 * setters use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Input;
using GameLibrary.Camera;
using AlphaMorph.Hud;
using Microsoft.Xna.Framework.Input;
using AlphaMorph.WeaponSystem;

namespace AlphaMorph.Ships
{
    /// <summary>
    /// Player ship. The overrides below supply input, thrust, targeting and drawing, while members
    /// such as laserSystem, thrust, stunned, yawRotation and thrustRequested are not declared in
    /// this class.
    /// </summary>
    public class Alpha : Ship
    {
        private const int MAX_DROP_ENERGY = 500;

        private const int MIN_DROP_ENERGY = 5;

        /// <summary>
        /// Owner that supplies the HUDs swapped by cockpit view and read by Draw, so it must be set
        /// before either is used.
        /// </summary>
        public Gameplay.Player Parent { get; private set; }

        private Event.IEventManager eventManager;

        private IInputHandler input;

        private Camera camera;

        public AlphaSettings alphaSettings;
        
        /// <summary>
        /// Targeting volume that ResetTarget rebuilds after each update. UpdateCurrentTarget
        /// ignores anything disjoint from it. It is a frustum of the identity matrix until the
        /// first ResetTarget.
        /// </summary>
        private BoundingFrustum collisionChamber = new BoundingFrustum(Matrix.Identity);

        private Quaternion cameraRotation;

        private Quaternion cameraYaw;

        private Quaternion cameraPitch;

        private Quaternion cameraRoll;

        private Vector3 cameraTargetOffset;

        private PlayerIndex playerIndex;

        /// <summary>
        /// Only receives the out argument of the input calls, and nothing here reads it.
        /// </summary>
        private PlayerIndex pIndex;

        private Vector3 cameraOffset;

        /// <summary>
        /// Point one unit from the ship along its local Backward axis, the axis CalculateThrust
        /// pushes along. Update recomputes it, and ResetTarget uses it as the look-at point.
        /// </summary>
        private Vector3 facingForward = Vector3.Zero;

        /// <summary>
        /// Entities collected through AddUnseenEnemy; DrawUnseenEnemies draws a marker for each and
        /// then empties the list.
        /// </summary>
        private List<Gameplay.DynamicGameEntity> unseenEnemies = new List<Gameplay.DynamicGameEntity>();

        // Different control options available for the player.
        public enum ControllerType
        {
            DUAL_ANALOG_CONTROLLER = 0,
            MOUSE_AND_KEYBOARD
        }

        /// <summary>
        /// Initialize sets this to dual analog. Keyboard mode changes only fire and booster input,
        /// and it makes thrust and strafe requests return 0.
        /// </summary>
        private ControllerType controllerType;

        private MorphingModel laserModel;

        private string laserModelPath;

        private int laserLevelCount;

        private Vector3 laserOffset;

        private MorphingModel missileModel;

        private string missileModelPath;

        private int missileLevelCount;

        private Vector3 missileOffset;

        private MorphingModel shieldModel;

        private string shieldModelPath;

        private int shieldLevelCount;

        private Vector3 shieldOffset;

        private MorphingModel thrusterModel;

        private string thrusterModelPath;

        private int thrusterLevelCount;

        private Vector3 thrusterOffset;

        private MorphingModel bodyModel;

        private string bodyModelPath;

        private int bodyLevelCount;

        private Vector3 bodyOffset;

        private MorphingModel cockpitModel;

        private string cockpitModelPath;

        private int cockpitLevelCount;

        private Vector3 cockpitOffset;

        private string activeShieldModelPath;

        /// <summary>
        /// Current level of each system. Each level indexes that system's per-level settings table
        /// and has to stay below the matching level count.
        /// </summary>
        private int laserLevel;

        private int missileLevel;

        private int shieldLevel;

        private int thrusterLevel;

        private int bodyLevel;

        private int cockpitLevel;

        private int score;

        /// <summary>
        /// Per-stage step of the upgrade cap: outside battle mode, totalUpgrades may not exceed
        /// this value times (Stage + 1).
        /// </summary>
        private int upgradesRequiredThisStage;

        private int upgradesAtStageStart;

        private MotionEffectGenerator spaceDustGenerator;

        private bool orbitalCam;

        private bool invertedXAxis;

        private bool invertedYAxis;

        /// <summary>
        /// Net upgrades made outside battle mode. Each accepted morph adds its request, +1 or -1.
        /// </summary>
        private int totalUpgrades;

        private int stage;

        private float energyLost;

        private float energyToRelease;

        /// <summary>
        /// Per-system flags for DisplayUpgradeMessage. They are passed by ref so that the message
        /// fires once each time energy rises above the cost.
        /// </summary>
        private bool shownLaser;

        private bool shownMissile;

        private bool shownShield;

        private bool shownThruster;

        private LaserSight laserSight;

        private ISelectable currentTarget = null;

        internal ISelectable CurrentTarget
        {
            get { return currentTarget; }
        }

        /// <summary>
        /// Distance to currentTarget when it was chosen; each new candidate is compared against it.
        /// </summary>
        private float currentClosestDistance = 0f;

        private bool isCockpitView;

        /// <summary>
        /// Sphere model loaded in LoadContent and drawn as the marker toward each unseen enemy.
        /// </summary>
        private Model pointer;

        public AlphaSettings AlphaSettings
        {
            get { return alphaSettings; }
            set { alphaSettings = value; }
        }

        /// <summary>
        /// Base code that reads ShipSettings gets the AlphaSettings instance.
        /// </summary>
        public override ShipSettings ShipSettings
        {
            get { return alphaSettings; }
        }

        public Quaternion CameraRotation
        {
            get { return cameraRotation; }
        }

        public MotionEffectGenerator SpaceDust
        {
            get { return spaceDustGenerator; }
        }

        public ControllerType ControlType
        {
            get { return controllerType; }
            set { controllerType = value; }
        }

        public bool IsCockpitView
        {
            get { return isCockpitView; }
            set
            {
                // Setting this also swaps the HUD, so Parent must already be set.
                isCockpitView = value;
                ToggleCockpitView(isCockpitView);
            }
        }

        public bool InvertedYAxis
        {
            get { return invertedYAxis; }
            set { invertedYAxis = value; }
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
            set {
                playerIndex = value;
                // In battle mode each player's tag is offset by its player index so that the
                // players' tags differ. Outside battle mode every Alpha uses the settings tag.
                if (Globals.gameType == Globals.GameType.BATTLE_MODE)
                    tag = alphaSettings.Tag + (int)playerIndex;
                else
                    tag = alphaSettings.Tag;
            }
           
        }

        public int Stage
        {
            get { return stage; }
            set { stage = value; }
        }

        public Camera Camera
        {
            get { return camera; }
            set { camera = value; }
        }

        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        public override float Energy
        {
            get { return base.Energy; }
            set
            {
                // Clamps energy to the range from 0 to MaxEnergy; the upper clamp is skipped while
                // alphaSettings is null. Going below zero sets energy to 0 and calls
                // AttemptDowngrade(null). Because energy is then 0, that downgrade can only go
                // through when the level's downgrade cost is at most 0.
                energy = value;
                if (alphaSettings != null && energy > alphaSettings.MaxEnergy)
                {
                    energy = alphaSettings.MaxEnergy;
                }
                if (energy < 0)
                {
                    energy = 0f;
                    AttemptDowngrade(null);
                } 
            }
        }

        public float EnergyLost
        {
            get { return energyLost; }
            set { energyLost = value; }
        }

        /// <summary>
        /// The system settings properties read the entry for the current level, so each level field
        /// must stay inside its table.
        /// </summary>
        public override ThrusterSystemSettings ThrusterSystemSettings
        {
            get { return alphaSettings.ThrusterPlatformSettings[thrusterLevel]; }
        }

        public override MissileSystemSettings MissileSystemSettings
        {
            get { return alphaSettings.MissilePlatformSettings[missileLevel]; }
        }

        public override ShieldSystemSettings ShieldSystemSettings
        {
            get { return alphaSettings.ShieldPlatformSettings[shieldLevel]; }
        }

        public override LaserSystemSettings LaserSystemSettings
        {
            get { return alphaSettings.LaserPlatformSettings[laserLevel]; }
        }

        public int LaserUpgradeCost
        {
            // Upgrade costs read the current level's entry, which matches what the morph methods
            // charge.
            get { return alphaSettings.LaserPlatformSettings[laserLevel].upgradeCost; }
        }

        /// <summary>
        /// Downgrade costs read the entry one below the current level, so the level must be at
        /// least 1; at level 0 the index would be -1.
        /// </summary>
        public int LaserDowngradeCost
        {
            get { return alphaSettings.LaserPlatformSettings[laserLevel - 1].downgradeCost; }
        }

        public int MissileUpgradeCost
        {
            get { return alphaSettings.MissilePlatformSettings[missileLevel].upgradeCost; }
        }

        public int MissileDowngradeCost
        {
            get { return alphaSettings.MissilePlatformSettings[missileLevel - 1].downgradeCost; }
        }

        public int ShieldDowngradeCost
        {
            get { return alphaSettings.ShieldPlatformSettings[shieldLevel - 1].downgradeCost; }
        }

        /// <summary>
        /// Setting a level moves the model to that level and reloads the system's settings. The
        /// models exist only after LoadContent, so these setters can't be used before it. No range
        /// check is made here.
        /// </summary>
        public int LaserLevel
        {
            get { return laserLevel; }
            set
            {
                laserLevel = value;
                laserModel.CurrentLevel = laserLevel;
                laserSystem.Settings = this.LaserSystemSettings;
            }
        }

        public int MissileLevel
        {
            get { return missileLevel; }
            set
            {
                missileLevel = value;
                missileModel.CurrentLevel = missileLevel;
                missileSystem.Settings = this.MissileSystemSettings;
            }
        }

        public int ShieldLevel
        {
            get { return shieldLevel; }
            set
            {
                shieldLevel = value;
                shieldModel.CurrentLevel = shieldLevel;
                shieldSystem.Settings = this.ShieldSystemSettings;
            }
        }

        public int ThrusterLevel
        {
            get { return thrusterLevel; }
            set
            {
                thrusterLevel = value;
                thrusterModel.CurrentLevel = thrusterLevel;
                thrusterSystem.Settings = this.ThrusterSystemSettings;
            }
        }

        public int ShieldUpgradeCost
        {
            get { return alphaSettings.ShieldPlatformSettings[shieldLevel].upgradeCost; }
        }

        public int ThrusterUpgradeCost
        {
            get { return alphaSettings.ThrusterPlatformSettings[thrusterLevel].upgradeCost; }
        }

        public int ThrusterDowngradeCost
        {
            get { return alphaSettings.ThrusterPlatformSettings[thrusterLevel - 1].downgradeCost; }
        }

        public int UpgradesAtStartOfStage
        {
            get { return upgradesAtStageStart; }
            set { upgradesAtStageStart = value; }
        }

        public int UpgradesRequiredThisStage
        {
            get { return upgradesRequiredThisStage; }
            set { upgradesRequiredThisStage = value; }
        }

        public int TotalUpgrades
        {
            get { return totalUpgrades; }
        }

        public float ThrusterMaxSpeed
        {
            get { return alphaSettings.ThrusterPlatformSettings[thrusterLevel].MaxSpeed; }
        }

        public MorphingModel LaserModel
        {
            get { return laserModel; }
        }

        public MorphingModel MissileModel
        {
            get { return missileModel; }
        }

        public MorphingModel ShieldModel
        {
            get { return shieldModel; }
        }

        public MorphingModel ThrusterModel
        {
            get { return thrusterModel; }
        }

        /// <summary>
        /// playerIndex still holds its default (index 0) at this point. In battle mode the tag is
        /// therefore built from index 0 until the PlayerIndex setter runs.
        /// </summary>
        public Alpha(Vector3 position, Vector3 velocity, 
                       Quaternion orientation, AlphaSettings alphaSettings, float modelRadius, Gameplay.Player parent)
            : base(alphaSettings.Tag, position, velocity, orientation, alphaSettings, modelRadius)
        {
            Parent = parent;
            InitializeServices();
            this.alphaSettings = alphaSettings;
            if (Globals.gameType == Globals.GameType.BATTLE_MODE)
                tag = alphaSettings.Tag + (int)playerIndex;
            else
                tag = alphaSettings.Tag;
        }

        /// <summary>
        /// Fetches the input and event services from the game's service container. A service that
        /// isn't registered leaves its field null.
        /// </summary>
        private void InitializeServices()
        {
            input = (IInputHandler) Globals.alphaMorph.Services.GetService(typeof (IInputHandler));
            eventManager = (Event.IEventManager) Globals.alphaMorph.Services.GetService(typeof (Event.IEventManager));
        }

        public override void Initialize()
        {
            // The cast throws if the ship's settings are not an AlphaSettings. base.Initialize
            // runs after the cast.
            alphaSettings = (AlphaSettings) shipSettings;
            base.Initialize();           
            laserOffset = alphaSettings.LaserOffset;
            missileOffset = alphaSettings.MissileOffset;
            shieldOffset = alphaSettings.ShieldOffset;
            thrusterOffset = alphaSettings.ThrusterOffset;
            bodyOffset = alphaSettings.BodyOffset;
            cockpitOffset = alphaSettings.CockpitOffset;

            //Models
            laserModelPath = alphaSettings.LaserModelPath;
            shieldModelPath = alphaSettings.ShieldModelPath;
            missileModelPath = alphaSettings.MissileModelPath;
            thrusterModelPath = alphaSettings.ThrusterModelPath;
            bodyModelPath = alphaSettings.BodyModelPath;
            cockpitModelPath = alphaSettings.CockpitModelPath;

            // Levels are set before the system settings below, because those properties index the
            // tables by level.
            laserLevel = alphaSettings.LasersStartingLevel;
            missileLevel = alphaSettings.MissileStartingLevel;
            thrusterLevel = alphaSettings.ThrusterStartingLevel;
            shieldLevel = alphaSettings.ShieldStartingLevel;
            bodyLevel = alphaSettings.BodyStartingLevel;
            cockpitLevel = alphaSettings.CockpitStartingLevel;

            laserLevelCount = alphaSettings.LaserLevelCount;
            missileLevelCount = alphaSettings.MissileLevelCount;
            thrusterLevelCount = alphaSettings.ThrusterLevelCount;
            shieldLevelCount = alphaSettings.ShieldLevelCount;
            bodyLevelCount = alphaSettings.BodyLevelCount;
            cockpitLevelCount = alphaSettings.CockpitLevelCount;

            laserSystem.Settings = LaserSystemSettings;
            missileSystem.Settings = MissileSystemSettings;
            shieldSystem.Settings = ShieldSystemSettings;
            thrusterSystem.Settings = ThrusterSystemSettings;
            activeShieldModelPath = alphaSettings.ActivatedShieldModelPath;

            // Gives the shield system a back reference to this ship.
            shieldSystem.MyAlpha = this;

            orbitalCam = false;

            score = 0;
            upgradesRequiredThisStage = 0;
            cameraYaw = Quaternion.Identity;
            cameraRoll = Quaternion.Identity;
            cameraPitch = Quaternion.Identity;
            controllerType = ControllerType.DUAL_ANALOG_CONTROLLER;
            spaceDustGenerator = new MotionEffectGenerator(this);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Each MorphingModel takes the level count and path copied in Initialize, so
            // Initialize must run first. Each model starts at the level set there.
            laserModel = new MorphingModel(laserLevelCount, laserModelPath);
            laserModel.CurrentLevel = laserLevel;
            missileModel = new MorphingModel(missileLevelCount, missileModelPath);
            missileModel.CurrentLevel = missileLevel;
            shieldModel = new MorphingModel(shieldLevelCount, shieldModelPath);
            shieldModel.CurrentLevel = shieldLevel;
            thrusterModel = new MorphingModel(thrusterLevelCount, thrusterModelPath);
            thrusterModel.CurrentLevel = thrusterLevel;
            bodyModel = new MorphingModel(bodyLevelCount, bodyModelPath);
            bodyModel.CurrentLevel = bodyLevel;
            cockpitModel = new MorphingModel(cockpitLevelCount, cockpitModelPath);
            cockpitModel.CurrentLevel = cockpitLevel;
            laserSight = new LaserSight(position, orientation, -1000f);
            // Marker model used by DrawUnseenEnemies.
            pointer = Globals.alphaMorph.Content.Load<Model>("Models\\Hud\\sphere");
        }

        public override void Update(GameTime gameTime)
        {
            // While stunned, the ship skips input, movement and the camera for this update; only
            // the stun effect runs.
            if(stunned)
            {
                ProcessStunEffect(gameTime);
                return;
            }
            bool boosting = false;
            // Boost is only checked while energy is at least BoostMaxSpeed. Otherwise boosting
            // stays false for the whole update, which also reaches ClampVelocity and the thruster
            // and dust effects.
            if (Energy >= alphaSettings.BoostMaxSpeed)
            {
                boosting = CheckForBoostMode();
            }
            DeductEnergyForBoost(boosting, gameTime);
            // The order matters. Deltas are cleared and morphs advanced first, then morph and
            // weapon input is handled, thrust and strafe are computed, and orientation and
            // velocity are updated and clamped before base.Update runs.
            ResetDeltas();
            UpdateMorphingModels(gameTime);
            ProcessInputs();
            ProcessFlightControls(gameTime);
            ProcessWeaponsControls(gameTime);
            CalculateThrust(gameTime);
            CalculateStrafe(gameTime);
            UpdateYawAndPitch(gameTime);
            UpdateOrientation(gameTime);
            UpdateVelocity();
            ClampVelocity(boosting);
            ApplyStrafe();
            base.Update(gameTime);
            // The point ahead lies along local Backward, so Forward is negated.
            facingForward = position + Vector3.Transform(Vector3.Forward, orientation) * -1f;
            // The camera is placed after base.Update, so it uses this update's position.
            UpdateCamera();
            thrusterSystem.Update(gameTime, thrust.Length(), orientation, position, boosting);
            spaceDustGenerator.Update(gameTime, boosting);

            // The target is cleared here. Whatever candidates reach UpdateCurrentTarget before the
            // next update therefore decide the target that update sees.
            ResetTarget();
            PlayerIndex pInd;
            // Clicking the right stick toggles cockpit view and its HUD.
            if(input.ButtonJustPressed(Buttons.RightStick, playerIndex, out pInd))
            {
                ToggleCockpitView();
            }
            
        }

        /// <summary>
        /// Flips the view and takes the matching HUD from Parent: the cockpit HUD in cockpit view,
        /// the detailed HUD otherwise.
        /// </summary>
        private void ToggleCockpitView()
        {
            isCockpitView = !isCockpitView;
            Parent.Hud = isCockpitView ? Parent.CockpitHud : Parent.DetailedHud;
        }

        private void ToggleCockpitView(bool isCockpit)
        {
            isCockpitView = isCockpit;
            Parent.Hud = isCockpitView ? Parent.CockpitHud : Parent.DetailedHud;
        }

        #region CheckForControlUpdateRequests

        /// <summary>
        /// Shows the upgrade-available tutorial once each time energy climbs above a system's cost.
        /// The flag resets whenever energy falls below the cost. For example, with a cost of 100,
        /// energy of 120 shows the message, 90 clears the flag and 110 shows it again; energy of
        /// exactly 100 does neither. Nothing happens while the gateway is opening or when the
        /// system is maxed.
        /// </summary>
        private void DisplayUpgradeMessage(ref bool shownSystem, int SystemUpgradeCost, string system, string direction, bool isMax)
        {
            if(Gameplay.GamePlayManager.stageState == Gameplay.StageState.GATEWAY_OPENING || isMax)
                return;

            if (energy < SystemUpgradeCost)
            {
                shownSystem = false;
            }
            if (energy > SystemUpgradeCost && !shownSystem)
            {
                eventManager.TutorialTriggered(this, new Event.TutorialEventArgs(MenuSystem.TutorialSystem.TutorialMessage.SYSTEM_UPGRADE_AVAILABLE_2, new object[] { system, direction }));
                shownSystem = true;
            }
        }

        /// <summary>
        /// While boosting, drains the thruster level's boost cost once per call; the amount is not
        /// scaled by elapsed time. The drain goes through the Energy setter, so it is clamped at 0.
        /// </summary>
        private void DeductEnergyForBoost(bool boosting, GameTime gameTime)
        {
            if (boosting)
            {
                Energy -=
                    alphaSettings.ThrusterPlatformSettings[this.ThrusterLevel].BoostEneryDrain;
            }
        }

        private bool CheckForBoostMode()
        {
            return input.ControllerButtonHeldDown((int)playerIndex, InputHandler.ControllerButtons.RightTrigger);
        }

        /// <summary>
        /// The collision sphere is two thirds of the model radius; for example, a radius of 30
        /// gives 20.
        /// </summary>
        protected override void UpdateBoundingSphere()
        {
            boundingSphere.Center = position;
            boundingSphere.Radius = radius / 1.5f;
        }

        /// <summary>
        /// Advances only the four system models; the body and cockpit models are not updated here.
        /// </summary>
        public void UpdateMorphingModels(GameTime gameTime)
        {
            laserModel.Update(gameTime);
            missileModel.Update(gameTime);
            shieldModel.Update(gameTime);
            thrusterModel.Update(gameTime);
        }

        /// <summary>
        /// Starts at most one morph per update, and none while any system's morph interval is still
        /// running. The priority is shield, laser, missile, then thruster. Every request is read on
        /// each call, even when an earlier one is accepted.
        /// </summary>
        private void ProcessInputs()
        {
            if(IsMorphInProgress())
                return;
            bool morphAccepted = false;

            int shieldMorphRequest = ShieldMorphRequested();
            if (shieldMorphRequest != 0)
                if (AttemptShieldMorph(shieldMorphRequest))
                {
                    // isFinalLevel is tested after the morph, so reaching the top level shows the
                    // maxed message instead of the upgraded one.
                    DisplayMorphMethod(shieldMorphRequest, "SHIELD", shieldLevel >= alphaSettings.ShieldLevelCount -1);
                    morphAccepted = true;
                }

            int laserMorphRequest = LaserMorphRequested();
            if (!morphAccepted && laserMorphRequest != 0)
                if (AttemptLaserMorph(laserMorphRequest))
                {
                    DisplayMorphMethod(laserMorphRequest, "LASER", laserLevel >= alphaSettings.LaserLevelCount - 1);
                    morphAccepted = true;
                }

            int missileMorphRequest = MissileMorphRequested();
            if (!morphAccepted && missileMorphRequest != 0)
                if (AttemptMissileMorph(missileMorphRequest))
                {
                    DisplayMorphMethod(missileMorphRequest, "MISSILE", missileLevel >= alphaSettings.MissileLevelCount-1);
                    morphAccepted = true;
                }

            int thrusterMorphRequest = ThrusterMorphRequested();
            if (!morphAccepted && thrusterMorphRequest != 0)
                if (AttemptThrusterMorph(thrusterMorphRequest))
                {
                    DisplayMorphMethod(thrusterMorphRequest, "THRUSTER", thrusterLevel >= alphaSettings.ThrusterLevelCount-1);
                        morphAccepted = true;
                }

        }

        /// <summary>
        /// The maxed message takes precedence. Otherwise the sign of the request picks the upgraded
        /// or downgraded message, and 0 shows nothing.
        /// </summary>
        private void DisplayMorphMethod(int morphRequest, string systemName, bool isFinalLevel)
        {
            if (isFinalLevel)
            {
                eventManager.TutorialTriggered(this, new Event.TutorialEventArgs(MenuSystem.TutorialSystem.TutorialMessage.SYSTEM_MAXED_1, new object[] { systemName }));
                return;
            }
            if (morphRequest > 0)
            {
                eventManager.TutorialTriggered(this, new Event.TutorialEventArgs(MenuSystem.TutorialSystem.TutorialMessage.SYSTEM_UPGRADED_1, new object[] { systemName }));
                return;
            }
            if (morphRequest  < 0)
            {
                eventManager.TutorialTriggered(this, new Event.TutorialEventArgs(MenuSystem.TutorialSystem.TutorialMessage.SYSTEM_DOWNGRADED_1, new object[] { systemName }));
            }
        }

        /// <summary>
        /// Moves the thruster by morphRequest levels if three conditions hold: the new level stays
        /// at or above the starting level and below the level count, the model is not morphing,
        /// and, outside battle mode, the upgrade cap allows it. For example,
        /// UpgradesRequiredThisStage 3 and Stage 1 give a cap of 6; at 6 total upgrades an upgrade
        /// fails, but a downgrade (6 - 1 = 5) passes. Returns true only when the model accepts the
        /// morph.
        /// </summary>
        public bool AttemptThrusterMorph(int morphRequest)
        {
            if (thrusterLevel + morphRequest >= alphaSettings.ThrusterStartingLevel
                && thrusterLevel + morphRequest < alphaSettings.ThrusterLevelCount
                && thrusterModel.MorphState != MorphingModel.State.MORPHING)
            {
                if (Globals.gameType == Globals.GameType.BATTLE_MODE 
                    || totalUpgrades + morphRequest <= (UpgradesRequiredThisStage * (Stage + 1)))
                {
                    int currentLevel = 0;
                    // An upgrade pays the current level's upgrade cost; a downgrade pays the
                    // downgrade cost stored one level lower.
                    int cost = morphRequest > 0 ? ThrusterSystemSettings.upgradeCost : alphaSettings.ThrusterPlatformSettings[thrusterLevel - 1].downgradeCost;
                    // When energy is short, AttemptDowngrade is given this system. It returns
                    // false for any non-null argument, so the method ends by returning false.
                    if (energy >= cost)
                    {
                        // For the thruster, a downgrade uses the lower level's downgrade time, the
                        // same entry its cost comes from.
                        float duration = morphRequest > 0
                            ? alphaSettings.ThrusterPlatformSettings[thrusterLevel].upgradeTime
                            : alphaSettings.ThrusterPlatformSettings[thrusterLevel-1].downgradeTime;
                        // Morph returns the new level, or -1 if it refuses. The sound plays either
                        // way, but energy, level and settings change only on success.
                        currentLevel = thrusterModel.Morph(duration, morphRequest);
                        PlayAppropriateMorphSFX(morphRequest);
                        if (currentLevel != -1)
                        {

                            // Energy goes through the property so that it is clamped, and the
                            // spend is also logged as expended.
                            Energy -= cost;
                            thrusterLevel = currentLevel;
                            thrusterSystem.Settings = ThrusterSystemSettings;
                            if (Globals.gameType != Globals.GameType.BATTLE_MODE)
                                totalUpgrades += morphRequest;
                            AdjustEnergyExpended(cost * -1);
                            return true;
                        }
                    }
                    else if (AttemptDowngrade(ShipSystem.THRUSTER))
                        return AttemptThrusterMorph(1);
                }
            }
            return false;
        }

        /// <summary>
        /// Same checks and flow as AttemptThrusterMorph. Here a downgrade's cost comes from the
        /// level below, but its duration from the current level.
        /// </summary>
        public bool AttemptShieldMorph(int morphRequest)
        {
            if (shieldLevel + morphRequest >= alphaSettings.ShieldStartingLevel
                && shieldLevel + morphRequest < alphaSettings.ShieldLevelCount
                && shieldModel.MorphState != MorphingModel.State.MORPHING)
            {
                if (Globals.gameType == Globals.GameType.BATTLE_MODE
                    || totalUpgrades + morphRequest <= (UpgradesRequiredThisStage * (Stage + 1)))
                {
                    int currentLevel = 0;
                    int cost = morphRequest > 0 ? alphaSettings.ShieldPlatformSettings[shieldLevel].upgradeCost : alphaSettings.ShieldPlatformSettings[shieldLevel-1].downgradeCost;
                    if (energy >= cost)
                    {
                        // A downgrade takes its time from the current level's entry, unlike its
                        // cost.
                        float duration = morphRequest > 0
                            ? alphaSettings.ShieldPlatformSettings[shieldLevel].upgradeTime
                            : alphaSettings.ShieldPlatformSettings[shieldLevel].downgradeTime;
                        currentLevel = shieldModel.Morph(duration, morphRequest);
                        PlayAppropriateMorphSFX(morphRequest);
                        if (currentLevel != -1)
                        {
                            Energy -= cost;
                            shieldLevel = currentLevel;
                            shieldSystem.Settings = ShieldSystemSettings;
                            if (Globals.gameType != Globals.GameType.BATTLE_MODE)
                                totalUpgrades += morphRequest;
                            AdjustEnergyExpended(cost * -1);
                            return true;
                        }
                    }
                    else if (AttemptDowngrade(ShipSystem.SHIELD))
                        return AttemptShieldMorph(1);
                }
                
            }
            return false;
        }

        /// <summary>
        /// Same checks and flow as AttemptThrusterMorph. A downgrade's cost comes from the level
        /// below, and its duration from the current level.
        /// </summary>
        public bool AttemptMissileMorph(int morphRequest)
        {
            if (missileLevel + morphRequest >= alphaSettings.MissileStartingLevel
                && missileLevel + morphRequest < alphaSettings.MissileLevelCount
                && missileModel.MorphState != MorphingModel.State.MORPHING)
            {
                if (Globals.gameType == Globals.GameType.BATTLE_MODE
                    || totalUpgrades + morphRequest <= (UpgradesRequiredThisStage * (Stage + 1)))
                {
                    int currentLevel = 0;
                    int cost = morphRequest > 0 ? alphaSettings.MissilePlatformSettings[missileLevel].upgradeCost : alphaSettings.MissilePlatformSettings[missileLevel - 1].downgradeCost;
                    if (energy >= cost)
                    {
                        float duration = morphRequest > 0
                            ? alphaSettings.MissilePlatformSettings[missileLevel].upgradeTime
                            : alphaSettings.MissilePlatformSettings[missileLevel].downgradeTime;
                        currentLevel = missileModel.Morph(duration, morphRequest);
                        PlayAppropriateMorphSFX(morphRequest);
                        if (currentLevel != -1)
                        {
                            Energy -= cost;
                            missileLevel = currentLevel;
                            missileSystem.Settings = this.MissileSystemSettings;
                            if (Globals.gameType != Globals.GameType.BATTLE_MODE)
                                totalUpgrades += morphRequest;
                            AdjustEnergyExpended(cost * -1);
                            return true;
                        }                        
                    }
                    else if (AttemptDowngrade(ShipSystem.MISSILE))
                        return AttemptMissileMorph(1);
                }                
            }
            return false;
        }

        /// <summary>
        /// Same checks and flow as AttemptThrusterMorph. A downgrade's cost comes from the level
        /// below, and its duration from the current level.
        /// </summary>
        public bool AttemptLaserMorph(int morphRequest)
        {
            int currentLevel = 0;
            if (laserLevel + morphRequest >= alphaSettings.LasersStartingLevel
                && laserLevel + morphRequest < alphaSettings.LaserLevelCount
                && laserModel.MorphState != MorphingModel.State.MORPHING)
            {
                if (Globals.gameType == Globals.GameType.BATTLE_MODE
                    || totalUpgrades + morphRequest <= (UpgradesRequiredThisStage * (Stage + 1)))
                {
                    int cost = morphRequest > 0 ? alphaSettings.LaserPlatformSettings[laserLevel].upgradeCost : alphaSettings.LaserPlatformSettings[laserLevel - 1].downgradeCost;
                    if (energy >= cost)
                    {
                        float duration = morphRequest > 0
                            ? alphaSettings.LaserPlatformSettings[laserLevel].upgradeTime
                            : alphaSettings.LaserPlatformSettings[laserLevel].downgradeTime;
                        currentLevel = laserModel.Morph(duration, morphRequest);
                        PlayAppropriateMorphSFX(morphRequest);
                        if (currentLevel != -1)
                        {
                            Energy -= cost;
                            laserLevel = currentLevel;
                            laserSystem.Settings = this.LaserSystemSettings;
                            if (Globals.gameType != Globals.GameType.BATTLE_MODE)
                                totalUpgrades += morphRequest;
                            AdjustEnergyExpended(cost * -1);
                            return true;
                        }
                    }
                    else if (AttemptDowngrade(ShipSystem.LASER))
                        return AttemptLaserMorph(1);
                }
                
            }

            return false;
        }

        /// <summary>
        /// True while any of the four system models reports a positive morph interval.
        /// </summary>
        private bool IsMorphInProgress()
        {
            Color col;
            return GetMorphProgress(out col) > 0f;
        }

        /// <summary>
        /// Reports the first running morph in the order laser, missile, shield, thruster, with one
        /// color per system: red, green, blue, yellow. Returns white and 0 when no morph is
        /// running.
        /// </summary>
        public float GetMorphProgress(out Color system)
        { 
            if(laserModel.MorphInterval >0f)
            {
                system = Color.Red;
                return laserModel.MorphInterval;
            }
            if(missileModel.MorphInterval > 0f)
            {
                system = Color.Green;
                return missileModel.MorphInterval;
            }
            if(shieldModel.MorphInterval > 0f)
            {
                system = Color.Blue;
                return shieldModel.MorphInterval;
            }
            if (thrusterModel.MorphInterval > 0f)
            {
                system = Color.Yellow;
                return thrusterModel.MorphInterval;
            }
            system = Color.White;
            return 0f;
        }

        private void PlayAppropriateMorphSFX(int morphRequest)
        {
            if(morphRequest > 0 )
                Globals.alphaMorph.AudioEngine.PlaySfx(alphaSettings.UpgradeSound, Globals.sfxVolume);
            else
                Globals.alphaMorph.AudioEngine.PlaySfx(alphaSettings.DowngradeSound, Globals.sfxVolume);
        }

        #endregion

        #region CalculateAlphaMechanics
        /// <summary>
        /// When the base calculation yields no thrust, the ship still cruises at the thruster
        /// level's MinSpeed along its local Backward axis, at no energy cost. Otherwise the drain
        /// scales with the requested amount: for example, MaxThrusterEnergyDrain 2 and
        /// thrustRequested 0.5 cost 1 energy per update, which is logged as expended.
        /// </summary>
        protected override void CalculateThrust(GameTime gameTime)
        {
            base.CalculateThrust(gameTime);
            if(thrust == Vector3.Zero)
            {
                thrust = Vector3.Transform(Vector3.Backward, orientation);
                thrust *= ThrusterSystemSettings.MinSpeed;
                return;
            }
            Energy -= ThrusterSystemSettings.MaxThrusterEnergyDrain * thrustRequested;
            AdjustEnergyExpended(ThrusterSystemSettings.MaxThrusterEnergyDrain*thrustRequested * -1f);
        }

        /// <summary>
        /// Camera yaw and pitch move a tenth of the way toward yawRotation and pitchRotation on
        /// each call, so the view lags and then catches up. cameraRoll stays identity, because
        /// nothing here changes it after Initialize.
        /// </summary>
        public void UpdateCamera()
        {
            cameraYaw = Quaternion.Lerp(cameraYaw, yawRotation, 0.1f);
            cameraPitch = Quaternion.Lerp(cameraPitch, pitchRotation, 0.1f);
            cameraRotation = cameraYaw * cameraPitch * cameraRoll;
            // Cockpit view shrinks both offsets to 1%, which pulls the camera almost onto the
            // ship. For example, an offset of (0, 50, 200) becomes (0, 0.5, 2).
            if(isCockpitView)
            {
                float cockpitScaler = 0.01f;
                camera.Target = position + Vector3.Transform(alphaSettings.CameraTargetOffset*cockpitScaler, cameraRotation);
                camera.Up = Vector3.Transform(Vector3.Up, cameraRotation);
                cameraOffset = Vector3.Transform(camera.Offset*cockpitScaler, cameraRotation);
                camera.Position = position + cameraOffset;
            }
            else
            {
                camera.Target = position + Vector3.Transform(alphaSettings.CameraTargetOffset, cameraRotation);
                camera.Up = Vector3.Transform(Vector3.Up, cameraRotation);
                cameraOffset = Vector3.Transform(camera.Offset, cameraRotation);
                camera.Position = position + cameraOffset;
            }
        }

        /// <summary>
        /// Unlike UpdateCamera, this snaps to the ship's own orientation with no easing, aims at
        /// the ship's center and updates the camera itself.
        /// </summary>
        public void UpdateCameraToFollow(GameTime gameTime)
        {
            camera.Target = position;
            camera.Up = Vector3.Transform(Vector3.Up, orientation);
            cameraOffset = Vector3.Transform(camera.Offset, orientation);
            camera.Position = position + cameraOffset;
            camera.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, Camera passedCamera, ref Model model, bool useLighting)
        {
            // Restores default depth testing before the 3D parts are drawn.
            Globals.alphaMorph.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            thrusterSystem.Draw(passedCamera);
            // The hull is skipped only when cockpit view is on and the passed camera sits where
            // this ship's camera is. The pilot's own view therefore hides it, while other cameras
            // still draw it.
            if(!isCockpitView || passedCamera.Position != camera.Position)
            {
                // Each part's world matrix turns the model half a turn about Up, scales it, and
                // places it at the ship's position plus the part's offset rotated into the ship's
                // frame. The four system offsets are also scaled; the body and cockpit offsets are
                // not.
                Vector3 offsetToWorld = Vector3.Transform(laserOffset, orientation);
                offsetToWorld = Vector3.Transform(offsetToWorld, Matrix.CreateScale(scale));
                Matrix laserWorldMatrix = Matrix.CreateFromQuaternion(orientation * Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi)) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position + offsetToWorld);

                Vector3 offsetToWorldM = Vector3.Transform(missileOffset, orientation);
                offsetToWorldM = Vector3.Transform(offsetToWorldM, Matrix.CreateScale(scale));
                Matrix missileWorldMatrix = Matrix.CreateFromQuaternion(orientation * Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi)) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position + offsetToWorldM);

                Vector3 offsetToWorldS = Vector3.Transform(shieldOffset, orientation);
                offsetToWorldS = Vector3.Transform(offsetToWorldS, Matrix.CreateScale(scale));
                Matrix shieldWorldMatrix = Matrix.CreateFromQuaternion(orientation * Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi)) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position + offsetToWorldS);

                Vector3 offsetToWorldT = Vector3.Transform(thrusterOffset, orientation);
                offsetToWorldT = Vector3.Transform(offsetToWorldT, Matrix.CreateScale(scale));
                Matrix thrusterWorldMatrix = Matrix.CreateFromQuaternion(orientation * Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi)) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position + offsetToWorldT);

                Vector3 offsetToWorldB = Vector3.Transform(bodyOffset, orientation);
                Matrix bodyWorldMatrix = Matrix.CreateFromQuaternion(orientation * Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi)) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position + offsetToWorldB);

                Vector3 offsetToWorldC = Vector3.Transform(cockpitOffset, orientation);
                Matrix cockpitWorldMatrix = Matrix.CreateFromQuaternion(orientation * Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi)) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position + offsetToWorldC);

                // Parts are tinted from white toward the HUD energy disk's morph color, by the
                // disk's morph progress.
                var diskColor = Parent.Hud.EnergyDisk.MorphSystem;
                var lerpAmount = Parent.Hud.EnergyDisk.MorphProgress;
                var lerpColor = Color.Lerp(Color.White, diskColor, lerpAmount);

                Timer timer = Parent.Hud.Timer;
                if (timer.Active)
                {
                    if (Gameplay.GamePlayManager.stageState == Gameplay.StageState.GATEWAY_OPENING 
                        || Gameplay.GamePlayManager.stageState == Gameplay.StageState.WORMHOLE_OPENING)
                    {
                        // During a gateway or wormhole opening with the timer active, the tint
                        // follows the timer instead. For example, CurrentDuration 2 of a Gateway
                        // time of 4 gives 0.5: halfway from gray to white when advancing, or
                        // halfway toward black when not.
                        lerpAmount = timer.CurrentDuration / (timer.Advancing ? timer.Gateway : timer.Wormhole);
                        lerpColor = timer.Advancing ? Color.Lerp(Color.Gray, Color.White, lerpAmount) : Color.Lerp(Color.Gray, Color.Black, lerpAmount); 
                    }
                }
                laserModel.Draw(passedCamera, laserWorldMatrix, lerpColor);
                missileModel.Draw(passedCamera, missileWorldMatrix, lerpColor);
                thrusterModel.Draw(passedCamera, thrusterWorldMatrix, lerpColor);
                shieldModel.Draw(passedCamera, shieldWorldMatrix, lerpColor);
                bodyModel.Draw(passedCamera, bodyWorldMatrix, lerpColor);
                cockpitModel.Draw(passedCamera, cockpitWorldMatrix, lerpColor);
            }
            // The shield and the stun lightning are drawn even in cockpit view.
            shieldSystem.Draw(gameTime, passedCamera); 

            if(stunned)
            {
                stunTether.DrawLightning(gameTime, Matrix.Identity, passedCamera.View,
                                        passedCamera.Projection);
                Globals.alphaMorph.RevertState();
            }

            
            
        }

        /// <summary>
        /// Places the sphere marker on the line toward each unseen enemy, 1.3 ship radii from the
        /// ship's center. The lerp fraction is 1.3r divided by the distance; for example, radius 10
        /// and an enemy 100 away give 0.13, so the marker is 13 units out. The list is cleared
        /// afterwards, so enemies must be re-added before each draw.
        /// </summary>
        private void DrawUnseenEnemies(Camera passedCamera)
        {
            Vector3 vector;
            float distance, lengthScaled;

            foreach (Gameplay.DynamicGameEntity dge in unseenEnemies)
            {
                distance = Vector3.Distance(position, dge.Position);
                lengthScaled = (this.radius * 1.3f) / distance;
                vector = Vector3.Lerp(position, dge.Position, lengthScaled);

                var transforms = Matrix.CreateScale(1f) * Matrix.CreateTranslation(vector);
                foreach (ModelMesh m in pointer.Meshes)
                {
                    foreach (BasicEffect e in m.Effects)
                    {
                        e.SpecularColor = Color.LightBlue.ToVector3();
                        e.World = transforms;
                        e.View = passedCamera.View;
                        e.Projection = passedCamera.Projection;
                    }
                    m.Draw();
                }
            }
            unseenEnemies.Clear();
        }

        private void DrawModel(GameLibrary.Camera.Camera camera)
        {
            
        }

        public void DrawModel(Matrix view, Matrix projection)
        {
            
        }

        private bool PlayerDroppingEnergy()
        {
            return false;
        }
        #endregion

        #region InputChecks

        /// <summary>
        /// By default the stick's Y value is negated; invertedYAxis passes the raw value.
        /// Thumbstick values run from -1 to 1.
        /// </summary>
        protected override float PitchRequested(GameTime gameTime)
        {
            if(invertedYAxis)
            {
                GamePadThumbSticks gps = input.GamePadStates[(int) playerIndex].ThumbSticks;
                return gps.Left.Y;
            }
            else
            {
                return input.GamePadStates[(int) playerIndex].ThumbSticks.Left.Y*-1;
            }
        }

        /// <summary>
        /// invertedXAxis negates the stick's X value; otherwise it is passed through.
        /// </summary>
        protected override float YawRequested(GameTime gameTime)
        {
            if(invertedXAxis)
            {
                GamePadThumbSticks gps = input.GamePadStates[(int)playerIndex].ThumbSticks;
                return gps.Left.X*-1;
            }
            else
            {
                return input.GamePadStates[(int)playerIndex].ThumbSticks.Left.X;
            }
        }

        /// <summary>
        /// The left trigger gives a thrust amount from 0 to 1; other control types produce no
        /// thrust.
        /// </summary>
        protected override float ThrustRequested(GameTime gameTime)
        {
            if(controllerType == ControllerType.DUAL_ANALOG_CONTROLLER)
            {
                return input.GamePadStates[(int)playerIndex].Triggers.Left;
            }
            return 0;
        }

        protected override bool BrakeRequested()
        {
            return false;
        }

        /// <summary>
        /// The right stick's X value, from -1 to 1, is the strafe amount on a pad.
        /// </summary>
        protected override float StrafeRequested(GameTime gameTime)
        {
            if(controllerType == ControllerType.DUAL_ANALOG_CONTROLLER)
            {
                return input.GamePadStates[(int) playerIndex].ThumbSticks.Right.X;
            }
            return 0;
        }

        /// <summary>
        /// On a pad, any right trigger pressure or a held B fires. In keyboard mode the weapon
        /// fires only on the frame Enter goes down.
        /// </summary>
        protected override bool FireMainWeaponRequested()
        {
            if(controllerType == ControllerType.DUAL_ANALOG_CONTROLLER)
            {
                return input.GamePadStates[(int) playerIndex].Triggers.Right > 0 ||
                       input.ButtonHeldDown(Buttons.B, playerIndex, out pIndex);
            }
            else
            {
                return input.KeyJustPressed(Keys.Enter, playerIndex, out pIndex);
            }
        }

        /// <summary>
        /// Reads pad buttons only, whatever the controller type.
        /// </summary>
        protected override bool FireSecondaryWeaponRequested()
        {
            return input.ButtonJustPressed(Buttons.RightShoulder, playerIndex,out pIndex) ||
                   input.ButtonJustPressed(Buttons.A, playerIndex,out pIndex);
        }

        protected override bool FireTertiaryWeaponRequested()
        {
            return input.ButtonJustPressed(Buttons.LeftShoulder, playerIndex, out pIndex) ||
                   input.ButtonJustPressed(Buttons.X, playerIndex, out pIndex);
        }

        /// <summary>
        /// On a pad, Y fires the booster on the frame it goes down; in keyboard mode, Right Alt
        /// does.
        /// </summary>
        protected override bool BoosterActivationRequested()
        {
            if(controllerType == ControllerType.DUAL_ANALOG_CONTROLLER)
            {
                return input.ButtonJustPressed(Buttons.Y, playerIndex, out pIndex);
            }
            else
            {
                return input.KeyJustPressed(Keys.RightAlt, playerIndex, out pIndex);
            }
        }

        /// <summary>
        /// Points the local Backward axis, the axis thrust moves the ship along, from the ship to
        /// the target. It then rebuilds Left and Up from q's Up so that the three axes are
        /// perpendicular, and converts the matrix back to a quaternion.
        /// </summary>
        private Quaternion GetLaunchQuaternion(Quaternion q, Vector3 targetPosition)
        {
            Matrix worldMatrix = Matrix.CreateFromQuaternion(q);
            worldMatrix.Backward = Vector3.Normalize(targetPosition - this.position);
            worldMatrix.Left = Vector3.Normalize(Vector3.Cross(worldMatrix.Up, worldMatrix.Forward));
            worldMatrix.Up = Vector3.Cross(worldMatrix.Forward, worldMatrix.Left);
            return Quaternion.CreateFromRotationMatrix(worldMatrix);
        }

        /// <summary>
        /// Aims at currentTarget when there is one; otherwise it fires along the ship's
        /// orientation.
        /// </summary>
        protected override void FireLasers(GameTime gameTime)
        {
            Quaternion orientationToFire = orientation;
            if(currentTarget != null)
            {
                orientationToFire = GetLaunchQuaternion(orientation, currentTarget.Position);
            }
            // With too little energy, a downgrade of the highest system is tried first, and the
            // shot is attempted only if that downgrade starts. The fire cost is then charged even
            // if energy is still short; in that case the Energy setter clamps to 0 and tries
            // another downgrade.
            if(energy < LaserSystemSettings.fireCost)
            {
                if (AttemptDowngrade(null))
                {
                    // Energy is charged only when the laser system reports that it fired.
                    if (laserSystem.AttemptToFire(tag, gameTime, position, velocity, orientationToFire, laserLevel))
                    {
                        Energy -= LaserSystemSettings.fireCost;
                        AdjustEnergyExpended(LaserSystemSettings.fireCost * -1);
                    }
                }
            }
            else if (laserSystem.AttemptToFire(tag, gameTime, position, velocity, orientationToFire, laserLevel))
            {
                Energy -= LaserSystemSettings.fireCost;
                AdjustEnergyExpended(LaserSystemSettings.fireCost * -1);
            }
        }

        /// <summary>
        /// Same energy rule as FireLasers, but missiles always fire along the ship's orientation
        /// and get no level argument.
        /// </summary>
        protected override void FireMissiles(GameTime gameTime)
        {
           if(energy < MissileSystemSettings.fireCost)
            {
                if (AttemptDowngrade(null))
                {
                    if (missileSystem.AttemptToFire(tag, gameTime, position, velocity, orientation))
                    { 
                        Energy -= MissileSystemSettings.fireCost;
                        AdjustEnergyExpended(MissileSystemSettings.fireCost * -1);
                    }
                }
           }
            else if (missileSystem.AttemptToFire(tag, gameTime, position, velocity, orientation))
            {
                Energy -= MissileSystemSettings.fireCost;
                AdjustEnergyExpended(MissileSystemSettings.fireCost * -1);
            }
        }

        /// <summary>
        /// Same energy rule as FireLasers, paid from the shield level's fire cost.
        /// </summary>
        protected override void FireRepulsar(GameTime gameTime)
        {
            if(energy < ShieldSystemSettings.fireCost)
            {
                if (AttemptDowngrade(null))
                {
                    if (shieldSystem.AttemptToFire(tag, gameTime, position, velocity, orientation))
                    {
                        Energy -= ShieldSystemSettings.fireCost;
                        AdjustEnergyExpended(ShieldSystemSettings.fireCost * -1);
                    }
                }
            }
            else if (shieldSystem.AttemptToFire(tag, gameTime, position, velocity, orientation))
            {
                Energy -= ShieldSystemSettings.fireCost;
                AdjustEnergyExpended(ShieldSystemSettings.fireCost * -1);
            }
        }

        protected override void FireBoosterRocket(GameTime gameTime)
        {
         
        }

        /// <summary>
        /// D-pad directions map to systems: right for laser, down for missile, left for shield and
        /// up for thruster.
        /// </summary>
        private int LaserMorphRequested()
        {
            return MorphRequestCheck(Buttons.DPadRight, Keys.D1);
        }

        private int MissileMorphRequested()
        {
            return MorphRequestCheck(Buttons.DPadDown, Keys.D2);
        }

        private int ShieldMorphRequested()
        {
            return MorphRequestCheck(Buttons.DPadLeft, Keys.D3);
        }

        private int ThrusterMorphRequested()
        {
            return MorphRequestCheck(Buttons.DPadUp, Keys.D4);
        }

        /// <summary>
        /// Returns 1 on the frame the pad button goes down and 0 otherwise. The keyboard key is not
        /// read, so input only ever requests upgrades.
        /// </summary>
        private int MorphRequestCheck(Buttons controllerButton, Keys keyboardKey)
        {
            int morphLevel = 0;

                if (input.ButtonJustPressed(controllerButton, playerIndex, out pIndex))
                {
                    morphLevel++;
                }
            return morphLevel;
        }

        /// <summary>
        /// Only a null argument leads to a downgrade: it picks the highest downgradable system and
        /// morphs it down one level. Any named system makes it return false.
        /// </summary>
        private bool AttemptDowngrade(ShipSystem? systemNotToDowngrade)
        {
            if (systemNotToDowngrade == null)
            {
                ShipSystem? highestShowLevelThatIsNot = GetHighestUpgradeLevelThatIsNot(systemNotToDowngrade);
                if (highestShowLevelThatIsNot != null)
                    return DowngradeSystem((ShipSystem)highestShowLevelThatIsNot);
            }
            return false;
        }

        /// <summary>
        /// Finds the downgradable system with the highest raw level. A later system replaces the
        /// pick only if its level is strictly higher, so ties go to the earlier one. With null the
        /// order is missile, thruster, shield, laser; for example, missile 2 and laser 2 pick
        /// missile. Returns null when every system is at its starting level.
        /// </summary>
        private ShipSystem? GetHighestUpgradeLevelThatIsNot(ShipSystem? systemNotToCheck)
        {
            ShipSystem? level = null;
            int upgradeLevel = -1;

            // With a system named, that system is skipped and the order is laser, missile,
            // thruster, shield.
            if (systemNotToCheck != null)
            {
                if (systemNotToCheck != ShipSystem.LASER)
                    if (laserLevel > upgradeLevel)
                        if (LaserSystemIsDowngradable())
                        {
                            level = ShipSystem.LASER;
                            upgradeLevel = laserLevel;
                        }
                if (systemNotToCheck != ShipSystem.MISSILE)
                    if (missileLevel > upgradeLevel)
                        if (MissileSystemIsDowngradable())
                        {
                            level = ShipSystem.MISSILE;
                            upgradeLevel = missileLevel;
                        }
                if (systemNotToCheck != ShipSystem.THRUSTER)
                    if (thrusterLevel > upgradeLevel)
                        if (ThrusterSystemIsDowngradable())
                        {
                            level = ShipSystem.THRUSTER;
                            upgradeLevel = thrusterLevel;
                        }
                if (systemNotToCheck != ShipSystem.SHIELD)
                    if (shieldLevel > upgradeLevel)
                        if (ShieldSystemIsDowngradable())
                        {
                            level = ShipSystem.SHIELD;
                            upgradeLevel = shieldLevel;
                        }
            }
            else
            {
                if (missileLevel > upgradeLevel)
                    if (MissileSystemIsDowngradable())
                    {
                        level = ShipSystem.MISSILE;
                        upgradeLevel = missileLevel;
                    }
                if (thrusterLevel > upgradeLevel)
                    if (ThrusterSystemIsDowngradable())
                    {
                        level = ShipSystem.THRUSTER;
                        upgradeLevel = thrusterLevel;
                    }
                if (shieldLevel > upgradeLevel)
                    if (ShieldSystemIsDowngradable())
                    {
                        level = ShipSystem.SHIELD;
                        upgradeLevel = shieldLevel;
                    }
                if (laserLevel > upgradeLevel)
                    if (LaserSystemIsDowngradable())
                    {
                        level = ShipSystem.LASER;
                        upgradeLevel = laserLevel;
                    }
            }

            return level;
        }

        /// <summary>
        /// Morphs the chosen system down one level. If that starts, it shows the downgraded message
        /// with the enum name, such as LASER.
        /// </summary>
        private bool DowngradeSystem(ShipSystem shipSystem)
        {
            bool isDowngrading = false;
            switch (shipSystem)
            {
                case ShipSystem.LASER:
                    isDowngrading = AttemptLaserMorph(-1);
                    break;
                case ShipSystem.MISSILE:
                    isDowngrading = AttemptMissileMorph(-1);
                    break;
                case ShipSystem.SHIELD:
                    isDowngrading = AttemptShieldMorph(-1);
                    break;
                case ShipSystem.THRUSTER:
                    isDowngrading = AttemptThrusterMorph(-1);
                    break;
                default:
                    return false;
            }
            if (isDowngrading)
            {
                eventManager.TutorialTriggered(this,
                    new Event.TutorialEventArgs(MenuSystem.TutorialSystem.TutorialMessage.SYSTEM_DOWNGRADED_1, new object[] { shipSystem.ToString() }));
            }
            return isDowngrading;
        }

        /// <summary>
        /// A system can drop only while it is above its starting level.
        /// </summary>
        private bool LaserSystemIsDowngradable()
        {
            return laserLevel > alphaSettings.LasersStartingLevel;
        }

        private bool MissileSystemIsDowngradable()
        {
            return missileLevel > alphaSettings.MissileStartingLevel;
        }

        private bool ShieldSystemIsDowngradable()
        {
            return shieldLevel > alphaSettings.ShieldStartingLevel;
        }

        private bool ThrusterSystemIsDowngradable()
        {
            return thrusterLevel > alphaSettings.ThrusterStartingLevel;
        }

        #endregion

        public override void SetScale()
        {
            base.SetScale();
        }


        // Pilot Statistics

        private float totalEnergyExpended = 0f;

        private float totalEnergyCollected = 0f;

        /// <summary>
        /// Rounds with Math.Round's default round-half-to-even rule; for example, 2.5 gives 2 and
        /// 3.5 gives 4.
        /// </summary>
        internal int TotalEnergyExpended
        {
            get { return (int)System.Math.Round(totalEnergyExpended); }
        }

        internal float TotalEnergyCollected
        {
            get { return totalEnergyCollected; }
        }

        /// <summary>
        /// The sign picks the bucket: non-negative adjustments add to collected, negative ones to
        /// expended, and both are stored as positive totals. Spending calls pass their cost
        /// negated.
        /// </summary>
        internal void AdjustEnergyExpended(float adjustment)
        {
            if (adjustment >= 0)
                totalEnergyCollected += System.Math.Abs(adjustment);
            else
                totalEnergyExpended += System.Math.Abs(adjustment);
        }

        // Kill Tracker

        public enum KillStyle
        {
            LASER = 0,
            MISSILE = 1,
            RAMMING = 2
        }

        /// <summary>
        /// These names appear in the downgrade tutorial text through ToString.
        /// </summary>
        public enum ShipSystem
        {
            LASER = 0,
            MISSILE = 1,
            THRUSTER = 2,
            SHIELD = 3
        }

        public int LaserKills { get; private set; }

        public int MissileKills { get; private set; }

        public int RamKills { get; private set; }

        /// <summary>
        /// Values other than the three listed are ignored.
        /// </summary>
        public void AdjustKillCount(KillStyle method)
        {
            switch (method)
            {
                case KillStyle.LASER:
                    LaserKills++;
                    break;
                case KillStyle.MISSILE:
                    MissileKills++;
                    break;
                case KillStyle.RAMMING:
                    RamKills++;
                    break;
            }
        }

        /// <summary>
        /// Clears the energy statistics and kill counts; score, stage and upgrade totals are left
        /// alone.
        /// </summary>
        internal void ResetTickers()
        {
            totalEnergyCollected = 0f;
            totalEnergyExpended = 0f;
            LaserKills = 0;
            MissileKills = 0;
            RamKills = 0;
        }

        /// <summary>
        /// Entries stay until DrawUnseenEnemies clears the list, so each one must be added again
        /// for every draw.
        /// </summary>
        internal void AddUnseenEnemy(Gameplay.DynamicGameEntity dge)
        {
            unseenEnemies.Add(dge);
        }

        /// <summary>
        /// Clears the target and rebuilds the targeting frustum. The frustum combines a view from
        /// the ship toward facingForward, with the ship's up, and the camera's targeting
        /// projection.
        /// </summary>
        public void ResetTarget()
        {
            currentTarget = null;
            Matrix chamberOrientation = Matrix.CreateLookAt(position, facingForward, Vector3.Transform(Vector3.Up, orientation));
            collisionChamber = new BoundingFrustum(chamberOrientation * Camera.TargetingProjectionMatrix);
        }

        /// <summary>
        /// Keeps the nearest candidate that is not this ship, is not shattered and lies at least
        /// partly inside the frustum. A tie keeps the earlier candidate; for example, a current
        /// target at 120 and a candidate at 80 switches to the candidate.
        /// </summary>
        internal void UpdateCurrentTarget(ISelectable prospectiveTarget)
        {
            if (prospectiveTarget == null || prospectiveTarget == this || prospectiveTarget.IsShattered)
                return;
          
                if (collisionChamber.Contains(prospectiveTarget.BoundingSphere) == ContainmentType.Disjoint)
                    return;
                if (currentTarget == null)
                {
                    currentTarget = prospectiveTarget;
                    currentClosestDistance = Vector3.Distance(position, prospectiveTarget.Position);
                }
                else
                {
                    float currentDistance = Vector3.Distance(position, prospectiveTarget.Position);
                    if (currentDistance < currentClosestDistance)
                    {
                        currentTarget = prospectiveTarget;
                        currentClosestDistance = currentDistance;
                    }
                }
        }
    }


}
