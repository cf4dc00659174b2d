using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System;
using System.Linq;
using GameLibrary.Input;
using GameLibrary.Audio;
using GameLibrary.Lightning;
using AlphaMorph.Event;
using AlphaMorph.Ships;
using AlphaMorph.SpaceEnvironment;
using AlphaMorph.WeaponSystem;
using AlphaMorph.MenuSystem;
using AlphaMorph.Stage;
using ExtensionMethods;
using System.Diagnostics;

namespace AlphaMorph.Gameplay
{
    /*
        GamePlayManager contains all members, logic and methods 
        necessary for the execution of AlphaMorph gameplay. The
        main responsibilities are:

            - define the players
            - manage player renderttargets and viewports
            - determine "stage state"
            - identify dynamic game entity collisions
            - process those collisions
            - manage gameplay state
            - determine when dynamic game entities need to be removed
            - update and draw all dynamic game entities
     */
    public class GamePlayManager
    {
        /// <summary>
        /// Stage files are grouped by difficulty in blocks of STAGE_COUNT, and TUTORIAL_COUNT sizes
        /// both the stage file table and the tutorial flags; 15 slots fit stage indexes 0 to 4 for
        /// difficulty values 0 to 2.
        /// </summary>
        const int STAGE_COUNT = 5;
        const int TUTORIAL_COUNT = 15;
        const int CRITICAL_ENERGY_AMOUNT = 250;

        #region Fields

        private IInputHandler input;
        private IEventManager eventManager;
        private IAudioEngine audio;

        private RenderTarget2D[] radarRenderTarget;

        /// <summary>
        /// Filled by SetUpFileNames with the paths for Level0 through Level14; LoadStage picks one
        /// entry from the stage and the difficulty.
        /// </summary>
        String[] fileNames = new String[TUTORIAL_COUNT];

        private String message = "Total Dynamic Game Entites: ";
        /// <summary>
        /// HandleAlphaOnCraftCollision multiplies the shield-blocked share of ramming damage by
        /// this when the rammed ship is stunned. A value below 1 shrinks what the shield blocks, so
        /// ramming a stunned ship costs the alpha more energy; the worked numbers are at that
        /// handler.
        /// </summary>
        private float stunDamageMultiplier = 0.66f;

        private BloomPostprocess.BloomComponent[] bloom;

        /// <summary>
        /// Static, so the static helpers and every instance of this class work on one shared list.
        /// Initialize replaces the list, which drops whatever entities it held.
        /// </summary>
        private static List<DynamicGameEntity> dynamicGameEntities;
        private static List<DynamicGameEntity> entitiesToRemove;

        /// <summary>
        /// One flag per tutorial lesson, cleared in Initialize and set through SetTutorialFlag;
        /// HandleAlphaOnEnergyPacket reads index 3 to stop its tutorial from repeating.
        /// </summary>
        private static Boolean[] tutorialFlags;

        /// <summary>
        /// Recomputed before each frame's entity updates. While it is true, UpdatePortals holds the
        /// gateway timer still but keeps the wormhole timer moving.
        /// </summary>
        private static Boolean bossPresent = false;

        //triggered collision events, containing the necessary event data to respond
        private List<CollisionEventArgs> collidedObjects;

        /// <summary>
        /// Rebuilt from the entity list at the start of each PLAYING frame. It can hold tombstoned
        /// alphas, because CleanUp never removes alphas.
        /// </summary>
        private List<Alpha> alphas;
        private List<Ship> ships;
        private List<Debris> debris;
        private List<Asteroid> asteroids;
        private List<Missile> missiles;
        private List<LaserBlast> lasers;

        //current count of each dynamic game entity type, used for performance analysis
        private int shipsDrawn = 0;
        private int debrisDrawn = 0;
        private int asteroidsDrawn = 0;
        private int missilesDrawn = 0;
        private int lasersDrawn = 0;
        private int dgesDrawn = 0;
        private int localPlayerCount = 0;
        /// <summary>
        /// Zero-based stage index. The upgrade tests multiply it by the per-stage upgrade quota to
        /// get the upgrade baseline each player must hold on this stage.
        /// </summary>
        private int currentStage;

        //the local players
        private List<Player> players;

        private SpriteFont debugFont;

        //settings for all of the stage data
        private Setting setting;
        private EnemyShipManager enemyShipManager;
        private StageParameters stageParameters;
        private MissileSystemSettings missileLauncherSettings;
        private ThrusterSystemSettings thrusterSettings;

        /// <summary>
        /// Indexed by position in players, not by controller. Initialize sizes these arrays,
        /// SetupPlayerStartingLocations fills them, and ResetGamePlayData reads them again on every
        /// stage load.
        /// </summary>
        private Vector3[] playerStartingPositions;
        private Vector3[] playerStartingVelocities;
        private Quaternion[] playerStartingOrientations;


        private AlphaSettings alphaSettings;

        /// <summary>
        /// Seconds a portal has been open. UpdatePortals adds elapsed time times deltaTimer, and
        /// CheckForEndOfStage compares the result with the open portal's time limit. A negative
        /// value sends the stage back to IDLE.
        /// </summary>
        private float endOfStageTimer = 0;

        /// <summary>
        /// Direction of endOfStageTimer: +1 while a portal opens, -1 while it closes.
        /// </summary>
        private float deltaTimer;

        private GameState gameState = GameState.PLAYING;
        /// <summary>
        /// The private setter lets other classes read the portal state while only this class
        /// changes it.
        /// </summary>
        public static StageState stageState { get; private set; }

        private Portal wormhole;
        private Portal gateway;
        /// <summary>
        /// The portal the alphas fly toward during a transition. It must be set before
        /// SetShipVelocitiesForLevelTransition reads its position.
        /// </summary>
        private Portal targetPortal;

        Vector3 transitionDestination;

        /// <summary>
        /// Counts down from the stage's transitionTime during a transition. At zero or below,
        /// ContinueEndOfStageTransition chooses the next stage, the previous stage or the end of
        /// the game.
        /// </summary>
        float transitionTimer = 0;

        private TransitionDirection transitionDirection;

        /// <summary>
        /// These hold a LoadStage request made with a load screen until Update sees the LOADING
        /// state and performs the load with the stored values.
        /// </summary>
        private int temporaryStage;
        private Boolean temporaryPreviouslyLoaded;

        //define a camera to be situated above area for drawing a radar
        private Matrix radarView;
        private Matrix radarProjection;
        private Vector3 radarCamOffset;

        /// <summary>
        /// Static, so the Lightning property can hand the provider to code that has no reference to
        /// this instance. The constructor creates it and LoadContent loads its content.
        /// </summary>
        static private LightningProvider lightningProvider;

        #region Models

        private Model asteroidModel;
        private Model debrisModel;
        private Model centroidModel;

        private Model gruntModel;
        private Model rusherModel;
        private Model blasterModel;
        private Model carrierModel;
        private Model juggernautModel;

        //lasers are custom sizes to fit within player fov
        private Model laserModel1;
        private Model laserModel2;
        private Model laserModel3;
        private Model laserModel4;
        private Model enemyLaser;
        private Model missileModel;
        private Model shieldModel;
        private Model repulsarModel;
        private Model energyPacket;
        private Model hudModelAlpha;
        private Model hudModelShip;
        private Model hudModelCentroid;
        private Model hudModelPointer;
        private Model hudModelStunned;
        private Model planetoidModel;


        #endregion

        /// <summary>
        /// Set in Initialize, so it is null before Initialize has run.
        /// </summary>
        public static SpriteFont Font { get { return GamePlayManager.font; } }

        private static SpriteFont font;
        private Vector2 textPosition;
        int totalDGE;

        private Boolean oldCritical;

        #endregion

        #region Properties

        public List<Alpha> Alphas
        {
            get { return alphas; }
        }

        public List<Ship> Ships
        {
            get { return ships; }
        }

        /// <summary>
        /// The setter swaps the static array that every instance shares. SetTutorialFlag indexes
        /// this array, so a replacement needs an entry for every lesson number in use.
        /// </summary>
        public Boolean[] TutorialFlags
        {
            get { return GamePlayManager.tutorialFlags; }
            set { GamePlayManager.tutorialFlags = value; }
        }

        public StageParameters StageParameters
        {
            get { return stageParameters; }
        }

        public List<Player> Players { get { return players; } }

        public static LightningProvider Lightning
        {
            get { return lightningProvider; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates only the lightning provider. Update and Draw also need the lists and players
        /// made by Initialize and the portals and stage settings made by LoadStage, so both must
        /// run first.
        /// </summary>
        public GamePlayManager()
        {
            lightningProvider = new LightningProvider(Globals.alphaMorph);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates radar and bloom resources for each controller slot, fetches the audio, input and
        /// event services, reads the alpha settings and builds one Player per active controller.
        /// The entity lists and tutorial flags are replaced, so calling it again discards the
        /// current session's entities. Ships, viewports and HUDs are not made here; the first
        /// LoadStage call with previouslyLoaded false builds them for the players created here.
        /// </summary>
        public void Initialize()
        {
            // Four slots indexed by controller (PlayerIndex), not by position in players, so a
            // lone player on controller Three draws into slot 2. Each target is 256 by 256 with
            // mipmaps and a 24-bit depth buffer, and keeps its contents.
            radarRenderTarget = new RenderTarget2D[4];

            for (int i = 0; i < 4; i++)
            {
                radarRenderTarget[i] = new RenderTarget2D(Globals.alphaMorph.GraphicsDevice, 256, 256, true, Globals.alphaMorph.GraphicsDevice.DisplayMode.Format, DepthFormat.Depth24, 0, RenderTargetUsage.PreserveContents);
            }


            radarCamOffset = new Vector3(0, 2000, 0);

            gameState = GameState.PLAYING;
            stageState = StageState.IDLE;

            endOfStageTimer = 0;

            transitionDestination = Vector3.Zero;

            // GetService returns null for a type that was never registered, so all three services
            // must be registered with the game before this runs.
            this.audio = (IAudioEngine)Globals.alphaMorph.Services.GetService(typeof(IAudioEngine));

            this.input = (IInputHandler)Globals.alphaMorph.Services.GetService(typeof(IInputHandler));

            this.eventManager = (IEventManager)Globals.alphaMorph.Services.GetService(typeof(IEventManager));

            // SetupPlayerShips and SetupPlayerCameras need these settings later, during the first
            // LoadStage.
            LoadAlphaSettings();

            dynamicGameEntities = new List<DynamicGameEntity>();
            entitiesToRemove = new List<DynamicGameEntity>();

            tutorialFlags = new Boolean[TUTORIAL_COUNT];

            for (int i = 0; i < TUTORIAL_COUNT; i++)
            {
                tutorialFlags[i] = false;
            }

            alphas = new List<Alpha>();
            ships = new List<Ship>();
            debris = new List<Debris>();
            asteroids = new List<Asteroid>();
            missiles = new List<Missile>();
            lasers = new List<LaserBlast>();

            players = new List<Player>();
            collidedObjects = new List<CollisionEventArgs>();

            localPlayerCount = 0;

            // Player's second argument counts the active controllers in order. With controllers
            // One and Three active, the players are built with (0, 1) and (2, 2). With no active
            // controller the list stays empty.
            for (int i = 0; i < 4; i++)
            {
                if (Globals.playerActive[i] == true)
                {
                    localPlayerCount++;
                    players.Add(new Player(i, localPlayerCount));    //creates the player in the players list          
                }
            }

            // One bloom component per controller slot, indexed like the radar targets. Each is
            // loaded with the player count, not with its slot number.
            bloom = new BloomPostprocess.BloomComponent[4];

            bloom.Initialize();

            for (int i = 0; i < 4; i++)
            {
                bloom[i] = new BloomPostprocess.BloomComponent(Globals.alphaMorph);
                bloom[i].Load(players.Count);
                bloom[i].Settings = BloomPostprocess.BloomSettings.PresetSettings[3];
            }
            
            // Sized to the current player count, so starting data exists only for the players
            // created above.
            playerStartingOrientations = new Quaternion[players.Count];
            playerStartingPositions = new Vector3[players.Count];
            playerStartingVelocities = new Vector3[players.Count];

            SetUpFileNames();

            // This static font is shared through the Font property and draws the end-of-level text
            // in RenderGameToPlayerTarget.
            font = AlphaMorphGame.game.Content.Load<SpriteFont>("Fonts/energydiskfont");

            textPosition = new Vector2(100, 100);
        }

        /// <summary>
        /// Index n maps to xml/Stages/Level{n}.xml, for n from 0 to TUTORIAL_COUNT - 1.
        /// </summary>
        private void SetUpFileNames()
        {
            for (int i = 0; i < TUTORIAL_COUNT; i++)
            {
                fileNames[i] = "xml/Stages/Level" + i + ".xml";
            }
        }

        /// <summary>
        /// Splits the current device viewport among the players: one player gets all of it, two get
        /// the top and bottom halves, three or four get quadrants. Integer halving drops an odd
        /// pixel, so on a 1280 by 721 screen two players each get 1280 by 360 and the last row goes
        /// unused. Globals.OriginalViewport records the full width and height.
        /// </summary>
        private void SetupPlayerViewports()
        {
            Viewport originalViewport = new Viewport();

            originalViewport = new Viewport();

            originalViewport.Width = Globals.alphaMorph.GraphicsDevice.Viewport.Width;
            originalViewport.Height = Globals.alphaMorph.GraphicsDevice.Viewport.Height;

            Globals.OriginalViewport = originalViewport;

            if (players.Count == 1)
            {
                //If only one player, assign full viewport to the single player
                Viewport fullViewport = new Viewport();
                fullViewport.MinDepth = 0.0f;
                fullViewport.MaxDepth = 1.0f;

                fullViewport = Globals.alphaMorph.GraphicsDevice.Viewport;
                players[0].PlayerViewport = fullViewport;
            }
            
            // Both halves span the full width; player 0 starts at Y 0 and player 1 starts at half
            // the height.
            if (players.Count == 2)
            {
                //If two players, assign half viewport to each player
                Viewport firstViewport = new Viewport();
                firstViewport.Height = originalViewport.Height / 2;
                firstViewport.Width = originalViewport.Width;
                firstViewport.MinDepth = 0.0F;
                firstViewport.MaxDepth = 1.0F;

                players[0].PlayerViewport = firstViewport;

                Viewport secondViewport = new Viewport();
                secondViewport.Height = originalViewport.Height / 2;
                secondViewport.Width = originalViewport.Width;
                secondViewport.Y = originalViewport.Height / 2;
                secondViewport.MinDepth = 0.0F;
                secondViewport.MaxDepth = 1.0F;

                players[1].PlayerViewport = secondViewport;
            }
            
            // Quadrants follow reading order: players 0 and 1 on top, players 2 and 3 below. At
            // 1280 by 720 each quadrant is 640 by 360. With three players the bottom-right
            // quadrant stays unassigned.
            if (players.Count > 2)
            {
                //if three or four players, assign viewports appropriately
                Viewport topLeftViewport = new Viewport();
                topLeftViewport.Height = originalViewport.Height / 2;
                topLeftViewport.Width = originalViewport.Width / 2;
                topLeftViewport.MinDepth = 0.0F;
                topLeftViewport.MaxDepth = 1.0F;

                players[0].PlayerViewport = topLeftViewport;

                Viewport bottomLeftViewport = new Viewport();
                bottomLeftViewport.Height = originalViewport.Height / 2;
                bottomLeftViewport.Width = originalViewport.Width / 2;
                bottomLeftViewport.Y = originalViewport.Height / 2;
                bottomLeftViewport.MinDepth = 0.0F;
                bottomLeftViewport.MaxDepth = 1.0F;

                players[2].PlayerViewport = bottomLeftViewport;

                Viewport topRightViewport = new Viewport();
                topRightViewport.Height = originalViewport.Height / 2;
                topRightViewport.Width = originalViewport.Width / 2;
                topRightViewport.X = originalViewport.Width / 2;
                topRightViewport.MinDepth = 0.0F;
                topRightViewport.MaxDepth = 1.0F;

                players[1].PlayerViewport = topRightViewport;

                if (players.Count == 4)
                {
                    Viewport bottomRightViewport = new Viewport();
                    bottomRightViewport.Height = originalViewport.Height / 2;
                    bottomRightViewport.Width = originalViewport.Width / 2;
                    bottomRightViewport.Y = originalViewport.Height / 2;
                    bottomRightViewport.X = originalViewport.Width / 2;
                    bottomRightViewport.MinDepth = 0.0F;
                    bottomRightViewport.MaxDepth = 1.0F;

                    players[3].PlayerViewport = bottomRightViewport;
                }
            }
        }

        /// <summary>
        /// Builds both a detailed HUD and a cockpit HUD for each player and makes the one matching
        /// the ship's IsCockpitView active. Viewports and ships must already exist. Both HUDs stay
        /// stored on the player.
        /// </summary>
        private void SetupPlayerHuds()
        {
            foreach (Player player in players)
            {                
                player.DetailedHud = new Hud.PlayerHud(player.PlayerViewport, player.PlayerName, player.PlayerIndex.ToString(), players.Count, player.PlayerPosition, player);
                player.CockpitHud = new Hud.CockpitHud(player.PlayerViewport, player.PlayerName, player.PlayerIndex.ToString(), players.Count, player.PlayerPosition, player);

                player.Hud = (player.PlayerShip.IsCockpitView) ? player.CockpitHud : player.DetailedHud;
            }
        }

        /// <summary>
        /// Places the players on a circle of radius playerSpawnDistance around the origin, in the
        /// horizontal plane, each turned about the Up axis. Only the first players.Count entries
        /// are written. With four players the spots are +Z, -Z, -X and +X: turning Forward (0, 0,
        /// -1) a quarter turn about Up gives (-1, 0, 0), and the negative quarter turn gives (1, 0,
        /// 0).
        /// </summary>
        private void SetupPlayerStartingLocations()
        {
            //always set index zero
            playerStartingPositions[0] = new Vector3(0, 0, stageParameters.playerSpawnDistance);
            playerStartingVelocities[0] = Vector3.Zero;
            playerStartingOrientations[0] = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi);

            switch(players.Count)
            {
                case 1:
                    //earliest single player case, do not need more work in this case
                break;

                case 2:
                    playerStartingPositions[1] = new Vector3(0, 0, -stageParameters.playerSpawnDistance);
                    playerStartingVelocities[1] = Vector3.Zero;
                    playerStartingOrientations[1] = Quaternion.Identity;
                break;

                // Players 1 and 2 sit along Forward turned by the given positive and negative
                // angles, each with its own facing. Player 0 keeps its +Z spot.
                case 3:
                    playerStartingPositions[1] = Vector3.Transform(Vector3.Forward, Quaternion.CreateFromAxisAngle(Vector3.Up, 2.0954423f)) * stageParameters.playerSpawnDistance;
                    playerStartingVelocities[1] = Vector3.Zero;
                    playerStartingOrientations[1] = Quaternion.CreateFromAxisAngle(Vector3.Up, -1.0461504f);

                    playerStartingPositions[2] = Vector3.Transform(Vector3.Forward, Quaternion.CreateFromAxisAngle(Vector3.Up, -2.0954423f)) * stageParameters.playerSpawnDistance;
                    playerStartingVelocities[2] = Vector3.Zero;
                    playerStartingOrientations[2] = Quaternion.CreateFromAxisAngle(Vector3.Up, 1.0461504f);
                break;

                case 4:
                    playerStartingPositions[1] = new Vector3(0, 0, -stageParameters.playerSpawnDistance);
                    playerStartingVelocities[1] = Vector3.Zero;
                    playerStartingOrientations[1] = Quaternion.Identity;

                    playerStartingPositions[2] = Vector3.Transform(Vector3.Forward, Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2)) * stageParameters.playerSpawnDistance;
                    playerStartingVelocities[2] = Vector3.Zero;
                    playerStartingOrientations[2] = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);

                    playerStartingPositions[3] = Vector3.Transform(Vector3.Forward, Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2)) * stageParameters.playerSpawnDistance;
                    playerStartingVelocities[3] = Vector3.Zero;
                    playerStartingOrientations[3] = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                break;
            }
        }

        /// <summary>
        /// Recomputes the starting locations, then creates one Alpha per player at its start,
        /// applies that controller's view and Y-axis settings and adds the ship to the entity list.
        /// AddDynamicGameEntity never refuses an Alpha, neither for overlap nor for the 80-entity
        /// cap, so every ship is added and anything it overlaps is flagged for removal.
        /// </summary>
        private void SetupPlayerShips()
        {
            SetupPlayerStartingLocations();
            
            for (int index = 0; index < players.Count; index++)
            {
                players[index].PlayerShip = new Alpha(playerStartingPositions[index], playerStartingVelocities[index], 
                    playerStartingOrientations[index], alphaSettings, 40f, players[index]);

                // Globals.xAxes and Globals.yAxes are indexed by controller, while index is the
                // list position; the two differ when a lower-numbered controller is inactive.
                int playerIndex = (int)players[index].PlayerShip.PlayerIndex;
                players[index].PlayerShip.IsCockpitView = Globals.xAxes[playerIndex];
                players[index].PlayerShip.InvertedYAxis = Globals.yAxes[playerIndex];

                players[index].PlayerShip.Yaw = playerStartingOrientations[index];

                AddDynamicGameEntity(players[index].PlayerShip);
            }
        }

        /// <summary>
        /// Opens the file read-only and closes it in the finally block. The whole file becomes one
        /// AlphaSettings object, used later for ship creation and camera offsets.
        /// </summary>
        private void LoadAlphaSettings()
        {
            FileStream stream = null;

            try
            {
                stream = File.Open("xml/Alpha/AlphaSettings.xml", FileMode.Open, FileAccess.Read);

                XmlSerializer serializer = new XmlSerializer(typeof(AlphaSettings));

                alphaSettings = (AlphaSettings)serializer.Deserialize(stream);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Each camera gets the alpha settings' offset and the local player count. UpdateCamera is
        /// then called on the ship, so each player's ship must already exist.
        /// </summary>
        private void SetupPlayerCameras()
        {
            foreach (Player player in players)
            {
                player.Camera = new GameLibrary.Camera.Camera(Globals.alphaMorph.GraphicsDevice, alphaSettings.CameraOffset,
                    localPlayerCount);
                player.PlayerShip.UpdateCamera();
            }
        }

        private void RegisterEvents()
        {
        }

        #endregion

        #region Content Loading



        /// <summary>
        /// Loads the debug font, registers songs and sound effects with the audio service and loads
        /// the lightning content. The audio service must have been fetched by Initialize first.
        /// </summary>
        public void LoadContent()
        {
            debugFont = Globals.alphaMorph.Content.Load<SpriteFont>("Fonts/debugFont");

            LoadBackGroundMusic();

            LoadSoundEffects();

            //load lightnings
            lightningProvider.LoadContent();
        }

        /// <summary>
        /// Loads the shared models that RenderGameToPlayerTarget draws by reference. LoadStage
        /// calls this only on a first load, and the models stay loaded across later stages.
        /// </summary>
        public void LoadDynamicGameEntityModels()
        {
            asteroidModel = AlphaMorphGame.game.Content.Load<Model>("Models/SpaceEnvironment/rock");
            debrisModel = AlphaMorphGame.game.Content.Load<Model>("Models/SpaceEnvironment/Space_Debris_01/space_debris_01");
            gruntModel = AlphaMorphGame.game.Content.Load<Model>("Models/EnemyShips/Grunt/grunt_v2");
            rusherModel = AlphaMorphGame.game.Content.Load<Model>("Models/EnemyShips/Rusher/rusher_v2");
            blasterModel = AlphaMorphGame.game.Content.Load<Model>("Models/EnemyShips/Blaster/blaster_fbx");
            carrierModel = AlphaMorphGame.game.Content.Load<Model>("Models/EnemyShips/Spacecraft_Carrier/spacecraft_carrier");
            juggernautModel = AlphaMorphGame.game.Content.Load<Model>("Models/EnemyShips/Juggernaut/juggernaut_fbx");

            laserModel1 = AlphaMorphGame.game.Content.Load<Model>("Models/Weapons/laser_cylinder1");
            laserModel2 = AlphaMorphGame.game.Content.Load<Model>("Models/Weapons/laser_cylinder2");
            laserModel3 = AlphaMorphGame.game.Content.Load<Model>("Models/Weapons/laser_cylinder3");
            laserModel4 = AlphaMorphGame.game.Content.Load<Model>("Models/Weapons/laser_cylinder4");
            enemyLaser = AlphaMorphGame.game.Content.Load<Model>("Models/Weapons/enemy_laser");
            missileModel = AlphaMorphGame.game.Content.Load<Model>("Models/Weapons/missile");

            shieldModel = AlphaMorphGame.game.Content.Load<Model>("Models/AlphaShip/Shield/shield");
            // The repulsar uses the shield asset. Scene and radar draw it at the entity's own
            // scale.
            repulsarModel = AlphaMorphGame.game.Content.Load<Model>("Models/AlphaShip/Shield/shield");

            energyPacket = AlphaMorphGame.game.Content.Load<Model>("Models/SpaceEnvironment/energypacket");

            SetModelRadii();
        }
        
        /// <summary>
        /// DrawRadarImage marks energy packets with the circle icon and ships with the square icon,
        /// or with the separate square icon when the ship is stunned.
        /// </summary>
        public void LoadHudModels()
        {
            hudModelAlpha = AlphaMorphGame.game.Content.Load<Model>("Models/Hud/icon-triangle");
            hudModelCentroid = AlphaMorphGame.game.Content.Load<Model>("Models/Hud/icon-circle");
            hudModelShip = AlphaMorphGame.game.Content.Load<Model>("Models/Hud/icon-square");
            hudModelStunned = AlphaMorphGame.game.Content.Load<Model>("Models/Hud/icon-square-bl");
        }

        /// <summary>
        /// Writes model sizes into the stage parameters and into static Ship fields, reading only
        /// the bounding sphere of each model's first mesh. LoadStage runs this on every load,
        /// because each load reads a fresh StageParameters from its file. The models must be loaded
        /// first.
        /// </summary>
        private void SetModelRadii()
        {
            stageParameters.asteroidRadius = asteroidModel.Meshes[0].BoundingSphere.Radius;
            stageParameters.debris1Radius = debrisModel.Meshes[0].BoundingSphere.Radius;
            stageParameters.gruntRadius = gruntModel.Meshes[0].BoundingSphere.Radius;
            stageParameters.rusherRadius = rusherModel.Meshes[0].BoundingSphere.Radius;
            stageParameters.blasterRadius = blasterModel.Meshes[0].BoundingSphere.Radius;
            stageParameters.spacecraftCarrier = carrierModel.Meshes[0].BoundingSphere.Radius;
            stageParameters.juggernautRadius = juggernautModel.Meshes[0].BoundingSphere.Radius;
            stageParameters.laserRadius = laserModel1.Meshes[0].BoundingSphere.Radius;
            // The laser, missile and shield radii are also copied to static Ship fields, so ships
            // can read them without the stage parameters.
            Ship.LaserModelRadius = stageParameters.laserRadius;
            stageParameters.missileRadius = missileModel.Meshes[0].BoundingSphere.Radius;
            Ship.MissileModelRadius = stageParameters.missileRadius;
            stageParameters.shieldRadius = shieldModel.Meshes[0].BoundingSphere.Radius;
            Ship.ShieldModelRadius = stageParameters.shieldRadius;
            stageParameters.energyPacketRadius = energyPacket.Meshes[0].BoundingSphere.Radius;
        }

        /// <summary>
        /// Five songs under the keys Stage0 to Stage4, one for each stage index.
        /// </summary>
        public void LoadBackGroundMusic()
        {
            audio.AddSong("Stage0", "Audio/Music/bg-mus");
            audio.AddSong("Stage1", "Audio/Music/bg-mus2");
            audio.AddSong("Stage2", "Audio/Music/bg-mus3");
            audio.AddSong("Stage3", "Audio/Music/bg-mus4");
            audio.AddSong("Stage4", "Audio/Music/bg-mus5");

        }

        /// <summary>
        /// The keys registered here are the names later passed to PlaySfx, for example Explosion
        /// and LaserImpact in the collision handlers.
        /// </summary>
        public void LoadSoundEffects()
        {
            audio.AddSfx("BlasterFiringLaser", "Audio/SoundEffects/sfx_blaster_firing_laser");
            audio.AddSfx("BlasterFiringMissile", "Audio/SoundEffects/sfx_blaster_firing_missile");

            audio.AddSfx("GruntFiring", "Audio/SoundEffects/sfx_grunt_firing");

            audio.AddSfx("AlphaDowngrades", "Audio/SoundEffects/sfx_downgrade");
            audio.AddSfx("AlphaUpgrades", "Audio/SoundEffects/sfx_upgrade");
            audio.AddSfx("AlphaLaserFireOne", "Audio/SoundEffects/sfx_laser_firing");
            audio.AddSfx("AlphaLaserFireTwo", "Audio/SoundEffects/sfx_laser_firing2");
            audio.AddSfx("AlphaMissileFire", "Audio/SoundEffects/sfx_missile_launch");
            audio.AddSfx("AlphaRepulsarFire", "Audio/SoundEffects/sfx_repulsar_activate");
            audio.AddSfx("AlphaThrusterFire", "Audio/SoundEffects/sfx_thruster_activate");
            audio.AddSfx("ToggleMissileMode", "Audio/SoundEffects/sfx_toggle_missile_mode");

            audio.AddSfx("Explosion", "Audio/SoundEffects/sfx_explosion");
            audio.AddSfx("AbsorbEnergy", "Audio/SoundEffects/sfx_get_energy");

            audio.AddSfx("TransitionForward", "Audio/SoundEffects/sfx_goto_next_level");
            audio.AddSfx("TransitionBackward", "Audio/SoundEffects/sfx_goto_previous_level");

            audio.AddSfx("SlamWormholeShut", "Audio/SoundEffects/sfx_wormhole_slam_shut");

            audio.AddSfx("LaserImpact", "Audio/SoundEffects/sfx_laser_impact");
            audio.AddSfx("UpgradeReady", "Audio/SoundEffects/sfx_system_ready_for_upgrade");
        }

        public void UnloadContent()
        {
            
        }

        #endregion

        #region Update

        /// <summary>
        /// Runs one frame. While a load is pending it only performs the deferred LoadStage.
        /// Otherwise it clears rumble and checks the pause buttons. In PLAYING it updates players,
        /// enemy spawning, entities, setting and portals, then finds and resolves collisions,
        /// removes flagged entities and checks battle or portal progress. In TRANSITIONING it only
        /// moves the alphas toward the target portal.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // LoadStage with showLoadScreen true only records the request; the real load happens
            // here, with showLoadScreen false, once the state manager reads LOADING. The return
            // skips the rest of the frame.
            if(Globals.alphaMorph.GameStateManager.State == GameStateManager.GameState.LOADING)
            {
                LoadStage(temporaryStage, temporaryPreviouslyLoaded, false);
                return;
            }

            totalDGE = dynamicGameEntities.Count;

            PlayerIndex pausingPlayer;

            // Rumble is cleared at the start of each frame, and collision handlers later in the
            // same frame set it again, so a jolt lasts until the next Update unless the collision
            // repeats.
            foreach (Player player in players)
            {
                GamePad.SetVibration(player.PlayerIndex, 0.0f, 0.0f);
            }

            // Start raises a standard pause that carries the controller which pressed it.
            if (GameExitRequested(out pausingPlayer))
            {                
                eventManager.GamePaused(this, new PlayerIndexEventArg(pausingPlayer, PlayerIndexEventArg.PauseType.STANDARD, null));
            }

            Player pausingPlayer2;

            // MorphMenuRequested returns false whenever more than one player is playing, so the
            // morph menu opens only in a single-player session. Both pause events can fire in the
            // same frame.
            if (MorphMenuRequested(out pausingPlayer, out pausingPlayer2))
            {
                eventManager.GamePaused(this, new PlayerIndexEventArg(pausingPlayer, PlayerIndexEventArg.PauseType.MORPH, pausingPlayer2));
            }


            if (gameState == GameState.PLAYING)
            {
                // Refreshed first, so this frame's updates and handlers see the current set of
                // alphas.
                alphas = GetAlphas();

                UpdatePlayers(gameTime);

                if (Globals.gameType == Globals.GameType.SINGLE_PLAYER || Globals.gameType == Globals.GameType.CO_OP)
                {
                    // Reports the upgrades gained since this stage began, summed over players.
                    // With totals of 7 and 5 and stage-start values of 4 and 4, this is 3 + 2 = 5.
                    // The enemy manager exists only in single-player and co-op, which matches this
                    // check.
                    enemyShipManager.UpgradesThisStage = players.Sum(player => player.PlayerShip.TotalUpgrades - player.PlayerShip.UpgradesAtStartOfStage);
                    enemyShipManager.Update(gameTime);
                    UpdateShipCounts();
                }

                // Entities move before collision testing, so overlaps are judged at this frame's
                // positions.
                UpdateDynamicGameEntities(gameTime);

                setting.Update(gameTime);
                wormhole.Update(gameTime);
                gateway.Update(gameTime);

                // Detection collects every overlapping pair before any handler runs. An entity
                // tombstoned by an earlier pair is then skipped in later pairs by
                // ProcessCollision's tombstone check.
                CheckForCollisions(gameTime);

                if(collidedObjects.Count > 0)
                {
                    TriggerCollisionEvents(gameTime);
                }
                
                // Running CleanUp after the handlers drops this frame's tombstoned non-alpha
                // entities before the next update and before drawing.
                CleanUp();

                // Battle mode has no portals. A stage ends when any player is stripped to base
                // stats, and surviving players each score a win. Three wins end the game;
                // otherwise the next stage loads behind a load screen, and after the last stage
                // the game is tied.
                if (Globals.gameType == Globals.GameType.BATTLE_MODE)
                {
                    if (CheckForStageVictory())
                    {
                        AddVictories();

                        if (CheckForOverallVictory())
                        {
                            eventManager.GameWon(this, EventArgs.Empty);
                        }
                        else
                        {
                            //if not on last stage, continue to next
                            if (currentStage < (STAGE_COUNT - 1))
                            {
                                LoadStage(currentStage + 1, true, true);
                            }
                            else   //double tie game
                            {
                                eventManager.GameTied(this, EventArgs.Empty);
                            }
                        }
                    }
                }
                else
                {
                    // Portal state follows the upgrade tests first; then the timer moves, and last
                    // a timer past its limit starts the transition.
                    CheckForPortalChanges(gameTime);

                    if (stageState != StageState.IDLE)
                    {
                        UpdatePortals(gameTime);
                    }

                    CheckForEndOfStage();
                }

                
                ReduceAlphaEnergyDueToDistranceFromCore(gameTime);
            }
            else if(gameState == GameState.TRANSITIONING)
            {
                // During a transition only the flight continues. UpdatePortals acts only in
                // PLAYING, so the portal timer keeps its value here.
                UpdatePortals(gameTime);
                ContinueEndOfStageTransition(gameTime);
            }
        }

        [Conditional("DEBUG")]
        private void CheckDebugInput()
        {
            PlayerIndex playerIndex;

            if (input.ButtonJustPressed(Buttons.X, null, out playerIndex))
            {
                if (input.ButtonJustPressed(Buttons.Y, null, out playerIndex))
                {
                    Globals.drawBoundingSpheres = !Globals.drawBoundingSpheres;
                }
            }                       
        }

        /// <summary>
        /// Every player with energy left or at least one upgrade gains a stage win, so more than
        /// one player can score in the same stage.
        /// </summary>
        private void AddVictories()
        {
            foreach (Player player in players)
            {
                if (player.PlayerShip.Energy > 0 || player.PlayerShip.TotalUpgrades > 0)
                {
                    player.BattleVictories++;
                }
            }
        }

        /// <summary>
        /// True as soon as any player has three or more stage wins. The caller treats a tie only
        /// after the last stage.
        /// </summary>
        private bool CheckForOverallVictory()
        {
            foreach (Player player in players)
            {
                if (player.BattleVictories >= 3)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts the rushers, blasters and grunts in the entity list and hands the counts to the
        /// enemy manager on every PLAYING frame in single-player and co-op.
        /// </summary>
        private void UpdateShipCounts()
        {
            int rusherCount = 0, blasterCount = 0, gruntCount = 0;

            foreach (DynamicGameEntity dge in dynamicGameEntities)
            {
                if (dge is Rusher)
                {
                    rusherCount++;
                }

                if (dge is Blaster)
                {
                    blasterCount++;
                }

                if (dge is Grunt)
                {
                    gruntCount++;
                }
            }

            enemyShipManager.BlasterCount = blasterCount;
            enemyShipManager.RusherCount = rusherCount;
            enemyShipManager.GruntCount = gruntCount;
        }

        #region Test Methods

        private void ReduceAlphaEnergyDueToDistranceFromCore(GameTime gameTime)
        {
        }


        private float UpdateDistance(int i)
        {  
            return alphas[i].Position.Length();            
        }

        #endregion

        private void BucketSort()
        {
            alphas.Clear();
            ships.Clear();
            debris.Clear();
            asteroids.Clear();
            lasers.Clear();
            missiles.Clear();

            foreach (DynamicGameEntity dynamicGameEntity in dynamicGameEntities)
            {
                if (dynamicGameEntity is Alpha) alphas.Add((Alpha)dynamicGameEntity);
                else if (dynamicGameEntity is Ship) ships.Add((Ship)dynamicGameEntity);
                else if (dynamicGameEntity is Debris) debris.Add((Debris)dynamicGameEntity);
                else if (dynamicGameEntity is Asteroid) asteroids.Add((Asteroid)dynamicGameEntity);
                else if (dynamicGameEntity is Missile) missiles.Add((Missile)dynamicGameEntity);
                else if (dynamicGameEntity is LaserBlast) lasers.Add((LaserBlast)dynamicGameEntity);
            }
        }

        private void UpdatePlayers(GameTime gameTime)
        {
            foreach (Player player in players)
            {
                player.Update(gameTime);
            }
        }

        /// <summary>
        /// Checks for a boss before any entity moves, then updates the entities in list order. Each
        /// entity is offered to every player's ship as a possible target; an entity that is not
        /// ISelectable is passed as null.
        /// </summary>
        private void UpdateDynamicGameEntities(GameTime gameTime)
        {
            //track whether a boss is in play
            bossPresent = dynamicGameEntities.Exists(dge => dge is IBoss);           

            // The index loop rereads Count on each pass, so entities appended during an update are
            // also updated in this frame; a foreach would throw on that change.
            for (int i = 0; i < dynamicGameEntities.Count; i++)
            { 
                dynamicGameEntities[i].Update(gameTime);
                
                foreach(Player player in players)
                {
                    player.PlayerShip.UpdateCurrentTarget(dynamicGameEntities[i] as ISelectable);   
                }
            }
        }

        /// <summary>
        /// Drops tombstoned entities except alphas, which stay listed. Entities that
        /// RemoveDynamicGameEntity only marked IsShattered stay in the list until they are
        /// tombstoned.
        /// </summary>
        private void CleanUp()
        {
            dynamicGameEntities.RemoveAll(dge => dge.Tombstoned == true && !(dge is Alpha));
        }

        #endregion

        #region Methods for Stage Change

        /// <summary>
        /// Moves the portal timer forward or back and sends its values to each player's HUD. The
        /// gateway timer moves only when no boss is present; the wormhole timer moves regardless.
        /// With a gatewayTime of 10 and no boss, the gateway stays open for just over 10 seconds
        /// before the transition starts. If it starts closing at 4 seconds, it needs about 4 more
        /// to fall below zero and return to IDLE.
        /// </summary>
        private void UpdatePortals(GameTime gameTime)
        {
            if(gameState == GameState.PLAYING && ((!bossPresent && stageState != StageState.IDLE) || 
                (stageState == StageState.WORMHOLE_OPENING || stageState == StageState.WORMHOLE_CLOSING)))
            {
                endOfStageTimer += (float)gameTime.ElapsedGameTime.TotalSeconds * deltaTimer;

                foreach(Player player in players)
                {
                    player.SetTimerValues(stageParameters.wormholeTime, stageParameters.gatewayTime, endOfStageTimer);
                    // The HUD fraction is the timer divided by the active portal's limit: 3
                    // seconds into a 12-second wormhole shows 0.25.
                    if(stageState == StageState.WORMHOLE_CLOSING || stageState == StageState.WORMHOLE_OPENING)
                    {
                        player.SetTimerPercentage(endOfStageTimer / stageParameters.wormholeTime);
                    }
                    else
                    {
                        player.SetTimerPercentage(endOfStageTimer / stageParameters.gatewayTime);
                    }
                }

                // Opening only adds positive time, so only a closing portal can push the timer
                // below zero; that ends the portal and hides the HUD timers.
                if (endOfStageTimer < 0)
                {
                    ReturnToIdle();
                }
            }
        }

        /// <summary>
        /// Adjusts the portal state from the upgrade tests. An open portal that neither test
        /// supports starts closing. If an advance is supported, the gateway opens or reopens, but
        /// an open wormhole must first count down to IDLE before the gateway can open. If a retreat
        /// is supported instead, the wormhole opens or reopens, and a gateway that is opening or
        /// closing is shut at once, with the wormhole opened in the same frame.
        /// </summary>
        private void CheckForPortalChanges(GameTime gameTime)
        {
            if (stageState != StageState.IDLE && !UpgradesWarrantAdvance() && !UpgradesWarrantRetreat())
            {     
                if(stageState == StageState.GATEWAY_CLOSING || stageState == StageState.GATEWAY_OPENING)
                {
                    StartClosingGateway();
                }
                else if(stageState == StageState.WORMHOLE_CLOSING || stageState == StageState.WORMHOLE_OPENING)
                {
                    StartClosingWormhole();
                }
            }

            if (stageState != StageState.GATEWAY_OPENING && UpgradesWarrantAdvance())
            {
                //we ain't open, so open
                if (stageState == StageState.IDLE)
                {
                    OpenGateway();

                    // The tutorial shows the one-based number of the next stage, so on stage 0 it
                    // shows 2. It is skipped only on the last stage, index 4, where currentStage +
                    // 2 exceeds STAGE_COUNT.
                    if (currentStage + 2 <= STAGE_COUNT)
                    {
                        eventManager.TutorialTriggered(this, new TutorialEventArgs(TutorialSystem.TutorialMessage.NEXT_LEVEL_PORTAL_OPEN_1, (currentStage + 2).ToString()));
                    }
                }
                //if we were closing gateway, reopen it
                else if (stageState == StageState.GATEWAY_CLOSING)
                {
                    ReOpenGateway();
                }
                        
                //our upgrades demand an advance, so close the wormhole
                else if(stageState == StageState.WORMHOLE_OPENING || stageState == StageState.WORMHOLE_CLOSING)
                {
                    StartClosingWormhole();
                }              
            }

            //if the wormhole is not opening and a retreat is warranted, open it
            else if (stageState != StageState.WORMHOLE_OPENING && UpgradesWarrantRetreat())
            {
                //we ain't wormholed, so open
                if (stageState == StageState.IDLE)
                {
                    OpenWormhole();

                    // Shown only above the first stage. It names the previous stage's one-based
                    // number, which equals currentStage.
                    if (currentStage > 0)
                    {
                        eventManager.TutorialTriggered(this, new TutorialEventArgs(TutorialSystem.TutorialMessage.PREVIOUS_LEVEL_WORMHOLE_OPEN_1, (currentStage).ToString()));
                    }
                }
                //if we were closing wormhole, reopen it
                else if (stageState == StageState.WORMHOLE_CLOSING)
                {
                    ReOpenWormhole();
                }

                //our upgrades demand a retreat, so slam the gateway shut and open the wormhole
                else if(stageState == StageState.GATEWAY_CLOSING || stageState == StageState.GATEWAY_OPENING)
                {
                    // Slamming returns to IDLE and zeroes the timer, so OpenWormhole starts its
                    // count from zero with a red HUD timer.
                    SlamGatewayClosed();

                    OpenWormhole();
                }
            }
        }

        /// <summary>
        /// A timer beyond the open portal's limit starts the flight. Both tests use strict
        /// greater-than, so a timer exactly at the limit waits one more frame.
        /// </summary>
        private void CheckForEndOfStage()
        {
            if (stageState == StageState.WORMHOLE_OPENING && endOfStageTimer > stageParameters.wormholeTime)
            {
                RetreatToPreviousStage();
            }
            else if (stageState == StageState.GATEWAY_OPENING && endOfStageTimer > stageParameters.gatewayTime)
            {
                AdvanceToNextStage();
            }
        }

        /// <summary>
        /// True when any player's ship has energy 0, missile level 0, and level 1 for shield,
        /// thruster and laser.
        /// </summary>
        private bool CheckForStageVictory()
        {
            foreach (Player player in players)
            {
                if (player.PlayerShip.Energy == 0 && player.PlayerShip.MissileLevel == 0 && player.PlayerShip.ShieldLevel == 1
                    && player.PlayerShip.ThrusterLevel == 1 && player.PlayerShip.LaserLevel == 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sums each player's upgrades above this stage's baseline, capped at 4 per player, and
        /// compares the sum with the quota for all players together. With a quota of 2 on stage 1
        /// and players holding 5 and 3 upgrades: min(5 - 2, 4) + min(3 - 2, 4) = 3 + 1 = 4, which
        /// is at least 2 × 2, so the gateway is supported. The cap limits how far one player can
        /// carry another, and a player below the baseline subtracts from the total.
        /// </summary>
        private bool UpgradesWarrantAdvance()
        {
            int totalUpgrade = 0;

            foreach (Player player in players)
            {
                totalUpgrade += Math.Min(player.PlayerShip.TotalUpgrades - (stageParameters.numUpgradesPerPlayerToAdvance * currentStage), 4);
            }

            if (totalUpgrade >= players.Count * stageParameters.numUpgradesPerPlayerToAdvance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when any player is below this stage's baseline of quota × currentStage upgrades, or
        /// exactly at it with no energy left. On stage 0 the baseline is 0, so a player with no
        /// upgrades and no energy triggers the retreat.
        /// </summary>
        private bool UpgradesWarrantRetreat()
        {
            foreach (Player player in players)
            {
                if (player.PlayerShip.TotalUpgrades < (stageParameters.numUpgradesPerPlayerToAdvance * currentStage))
                {
                    return true;
                }
                else if (player.PlayerShip.TotalUpgrades == (stageParameters.numUpgradesPerPlayerToAdvance * currentStage) && player.PlayerShip.Energy <= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves each player's ship along its transition velocity, turns it gradually toward that
        /// velocity and updates its follow camera. When transitionTimer runs out, the adjacent
        /// stage loads behind a load screen, or the game ends at either end of the stage range. In
        /// trial mode, reaching the gateway of any stage but the last raises TrialExpired instead
        /// of loading.
        /// </summary>
        private void ContinueEndOfStageTransition(GameTime gameTime)
        {
            transitionTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            foreach(Player player in players)
            {
                // Position is advanced here by hand, because entity updates do not run while
                // TRANSITIONING.
                player.PlayerShip.Position += player.PlayerShip.Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

                Matrix desiredRotation;
                // The look-at is built at the origin, so it holds only a rotation that maps world
                // space to view space. Transposing that orthonormal rotation gives its inverse, a
                // world orientation aligned with the velocity line.
                desiredRotation = Matrix.CreateLookAt(Vector3.Zero, -player.PlayerShip.Velocity, Vector3.Up);
                desiredRotation = Matrix.Transpose(desiredRotation);

                Quaternion q = Quaternion.CreateFromRotationMatrix(desiredRotation);

                // Moving 10% of the remaining angle each frame eases the turn; the rate depends on
                // the frame rate, not on elapsed time.
                player.PlayerShip.Orientation = Quaternion.Slerp(player.PlayerShip.Orientation, q, 0.1f);

                player.PlayerShip.UpdateCameraToFollow(gameTime);
            }            

            if (this.transitionTimer <= 0)
            {
                if (transitionDirection == TransitionDirection.BACK)
                {
                    // A retreat from stage 0 has no earlier stage to go to, so the game is lost.
                    if (currentStage == 0)
                    {
                        LoseGame();
                    }
                    else
                    {
                        LoadStage(currentStage - 1, true, true);
                    }
                }
                else
                {
                    // Advancing from the last stage index, STAGE_COUNT - 1, wins the game.
                    if (currentStage >= STAGE_COUNT - 1)
                    {
                        WinGame();
                    }
                    else
                    {
                        if (Globals.alphaMorph.GameStateManager.IsTrialMode)
                        {
                            List<PlayerIndex> idx = new List<PlayerIndex>();

                            foreach (Player player in players)
                            {
                                idx.Add(player.PlayerIndex);
                            }

                            eventManager.TrialExpired(this, new PlayerIndexEventArgs(idx));
                        }
                        else
                        {
                            LoadStage(currentStage + 1, true, true);
                        }
                    }
                }
            }
        }

        #endregion
            
        #region Draw

        /// <summary>
        /// Renders a radar for every player, then each player's scene into that player's render
        /// target, then draws all player targets to the back buffer at their viewport rectangles.
        /// The drawn counters restart each frame and add up across all players.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            asteroidsDrawn = 0;
            lasersDrawn = 0;
            missilesDrawn = 0;
            shipsDrawn = 0;
            debrisDrawn = 0;
            dgesDrawn = 0;

            //draw radar context
            foreach (Player player in players)
            {
                DrawRadarImage(player);
            }
            
            //reset state and viewport
            RestoreGraphicsCardSettings();

            foreach (Player player in players)
            {
                //set the current target to the player's screen
                Globals.alphaMorph.GraphicsDevice.SetRenderTarget(player.RenderTarget);
   
                //render the game stance to this player's target
                RenderGameToPlayerTarget(gameTime, player);
            }

            // Binding null returns drawing to the back buffer. Each render target was sized to its
            // viewport in SetupPlayerRenderTargets, so it is copied 1:1 into its screen rectangle.
            Globals.alphaMorph.GraphicsDevice.SetRenderTarget(null);

            Globals.alphaMorph.SpriteBatch.Begin();
            foreach (Player player in players)
            {
                Globals.alphaMorph.SpriteBatch.Draw(player.RenderTarget, new Rectangle(player.PlayerViewport.X, player.PlayerViewport.Y, player.PlayerViewport.Width, player.PlayerViewport.Height), Color.White);
            }
            Globals.alphaMorph.SpriteBatch.End();
        }

        /// <summary>
        /// Draws one player's scene. Carriers, juggernauts and the planetoid are drawn without
        /// frustum culling. Other entities are culled against the camera frustum, and culled ships
        /// other than this player's own are reported to the player's ship as unseen enemies. Scene
        /// entities go through this controller's bloom component; then the setting, the bloomed
        /// image, the target lock, the alphas, the HUD and the end-of-level text are drawn in that
        /// order.
        /// </summary>
        private void RenderGameToPlayerTarget(GameTime gameTime, Player player)
        {
            // Saved first and restored at the end, because SetRenderTarget in XNA resets the
            // device viewport to the size of the target.
            Viewport viewport = Globals.alphaMorph.GraphicsDevice.Viewport;

            //Construct a bounding frustum for perspective proj cull
            BoundingFrustum boundingFrustum = new BoundingFrustum(player.Camera.View * player.Camera.Projection);
            List<DynamicGameEntity> alphasToDraw = new List<DynamicGameEntity>();

            //re-enable depth as it must be turned off by player prompt screens
            Globals.alphaMorph.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            // Bloom components are indexed by controller slot, like the radar targets.
            bloom[(int)player.PlayerIndex].BeginDraw();

            Globals.alphaMorph.GraphicsDevice.Clear(Color.Transparent);


            foreach(DynamicGameEntity dge in dynamicGameEntities)
            {
                if(dge is Carrier || dge is Juggernaut || dge is Planetoid)
                {
                    if(dge is Carrier)
                    {
                        dge.Draw(gameTime, player.Camera, ref carrierModel, true);                        
                    }
                    else if(dge is Juggernaut)
                    {
                        dge.Draw(gameTime, player.Camera, ref juggernautModel, true);
                    }
                    else if(dge is Planetoid)
                    {
                        dge.Draw(gameTime, player.Camera, ref planetoidModel, true);
                    }
                }
                else if(boundingFrustum.Intersects(dge.BoundingSphere))
                {
                    // Counts every entity that passes the frustum test, including alphas whose
                    // drawing is deferred.
                    dgesDrawn++;


                    if (dge is Alpha)
                    {
                        //store for later rendering so the bloom effect is not applied to the alphas
                        alphasToDraw.Add(dge);
                    }
                    else if (dge is Missile)
                    {
                        missilesDrawn++;

                        dge.Draw(gameTime, player.Camera, ref missileModel, true);
                    }
                    else if(dge is LaserBlast)
                    {
                        // Rank selects the laser mesh: -1 uses the enemy laser, 1 and 2 use
                        // laserModel1, 3 and 4 use laserModel2, 5 uses laserModel3 and 6 uses
                        // laserModel4. Any other rank draws nothing but still adds to lasersDrawn.
                        switch (dge.Rank)
                        {
                            case -1:
                                dge.Draw(gameTime, player.Camera, ref enemyLaser, false);
                                break;
                            case 1:
                                dge.Draw(gameTime, player.Camera, ref laserModel1, false);
                                break;
                            case 2:
                                dge.Draw(gameTime, player.Camera, ref laserModel1, false);
                                break;
                            case 3:
                                dge.Draw(gameTime, player.Camera, ref laserModel2, false);
                                break;
                            case 4:
                                dge.Draw(gameTime, player.Camera, ref laserModel2, false);
                                break;
                            case 5:
                                dge.Draw(gameTime, player.Camera, ref laserModel3, false);
                                break;
                            case 6:
                                dge.Draw(gameTime, player.Camera, ref laserModel4, false);
                                break;
                        }

                        lasersDrawn++;
                    }
                    else if (dge is Asteroid)
                    {
                        asteroidsDrawn++;
                        dge.Draw(gameTime, player.Camera, ref asteroidModel, true);
                    }
                    else if (dge is Debris)
                    {
                        debrisDrawn++;
                        dge.Draw(gameTime, player.Camera, ref debrisModel, true);
                    }
                    else if (dge is Grunt)
                    {
                        shipsDrawn++;
                        dge.Draw(gameTime, player.Camera, ref gruntModel, true);
                    }
                    else if (dge is Blaster)
                    {
                        shipsDrawn++;
                        dge.Draw(gameTime, player.Camera, ref blasterModel, true);
                    }
                    else if (dge is Rusher)
                    {
                        shipsDrawn++;
                        dge.Draw(gameTime, player.Camera, ref rusherModel, true);
                    }
                    else if (dge is EnergyPacket)
                    {
                        dge.Draw(gameTime, player.Camera, ref energyPacket, true);
                    }
                    else if (dge is Repulsar)
                    {
                        dge.Draw(gameTime, player.Camera, ref repulsarModel, true);
                    }                            

                    // Space dust is drawn only for the viewing player's own ship, and only when
                    // that ship passed the frustum test.
                    if(dge is Alpha && dge == player.PlayerShip)
                    {
                        ((Alpha)dge).SpaceDust.Draw(gameTime, player.Camera);
                    }

                    RestoreGraphicsCardSettings();
                }

                else if (dge is Ship && dge != player.PlayerShip)
                {
                    // Reached only for ships outside the frustum, so the player's ship learns of
                    // enemies out of view. Carriers and juggernauts never get here, because they
                    // take the unculled branch.
                    player.PlayerShip.AddUnseenEnemy((Ship)dge);
                }
            }

            // The portals are drawn into the bloom pass after all the entities.
            wormhole.Draw(gameTime, player.Camera);
            gateway.Draw(gameTime, player.Camera);
            bloom[(int)player.PlayerIndex].Draw(gameTime);

            Globals.alphaMorph.GraphicsDevice.Clear(Color.Black);
            
            Globals.alphaMorph.GraphicsDevice.SetRenderTarget(player.RenderTarget);

            // After bloom, the player's target is bound again and the setting is drawn first. The
            // bloomed scene, whose background was cleared to transparent, is then laid over it.
            setting.Draw(gameTime, player.Camera, player.PlayerShip.Position);
                        
            Globals.alphaMorph.SpriteBatch.Begin();
            Globals.alphaMorph.SpriteBatch.Draw(bloom[(int)player.PlayerIndex].FinalRenderTarget, Globals.alphaMorph.GraphicsDevice.Viewport.Bounds, Color.White);
            Globals.alphaMorph.SpriteBatch.End();

            player.Hud.DrawTargetLock(gameTime, ref asteroidModel);

            //the alphas are drawn after the bloom pass, thus the bloom effect will not be applied
            foreach(DynamicGameEntity dge in alphasToDraw)
            {
                dge.Draw(gameTime, player.Camera, ref asteroidModel, true);
            }


            if (player.DisplayHud == true)
            {
                player.Hud.Draw(gameTime);
            }

#region End Of Level Stats

        // The stats show only while flying forward into the gateway, never during a retreat.
        if(gameState == GameState.TRANSITIONING && transitionDirection == TransitionDirection.FORWARD)
        {
            List<String> messageLines = new List<String>();

            String endOfStage = "LEVEL COMPLETE";
            messageLines.Add(endOfStage);
            messageLines.Add(String.Format("ENERGY EXPENDED: {0}", player.PlayerShip.TotalEnergyExpended));
            messageLines.Add(String.Format("ENERGY COLLECTED: {0}", player.PlayerShip.TotalEnergyCollected));
            messageLines.Add(String.Format("LASER KILLS: {0}", player.PlayerShip.LaserKills));
            messageLines.Add(String.Format("MISSILE KILLS: {0}", player.PlayerShip.MissileKills));
            messageLines.Add(String.Format("RAMMING KILLS: {0}", player.PlayerShip.RamKills));

            Vector2 textSize = font.MeasureString(endOfStage);

            Vector2 screenCenter = new Vector2(viewport.TitleSafeArea.Center.X, viewport.TitleSafeArea.Height / 3);
            float lineHeight = textSize.Y;

            Globals.alphaMorph.SpriteBatch.Begin();

            for(int i = 0; i < messageLines.Count; i++)
            {
                Vector2 lineDimensions = font.MeasureString(messageLines[i]);
                Vector2 linePosition = new Vector2(screenCenter.X - lineDimensions.X / 2, screenCenter.Y + (lineHeight * i));

                Globals.alphaMorph.SpriteBatch.DrawString(font, messageLines[i], linePosition, Color.GhostWhite);
            }

            Globals.alphaMorph.SpriteBatch.End();
        }

            #endregion

            Globals.alphaMorph.GraphicsDevice.Viewport = viewport;
        }

        #endregion

        #region 3D World Helpers for 2D Radar Drawing 

        private void DrawPointerToCentroid(Vector3 position, Matrix view, Matrix projection, ref Model model, Matrix orientation)
        {
            Globals.alphaMorph.RevertState();

            foreach (ModelMesh modelMesh in model.Meshes)
            {
                foreach (BasicEffect bEffect in modelMesh.Effects)
                {
                    bEffect.EnableDefaultLighting();
                    bEffect.World = Matrix.CreateScale(new Vector3(5)) * orientation * Matrix.CreateTranslation(position);
                    bEffect.View = view;
                    bEffect.Projection = projection;
                }

                modelMesh.Draw();
            }            
        }       

        /// <summary>
        /// Renders one player's top-down radar into that controller's 256 by 256 target. The camera
        /// sits 2000 units from the ship along radarCamOffset, turned by the ship's camera
        /// rotation, and looks back at the ship; its up vector is Backward turned the same way, so
        /// the radar turns with the player's view. Non-alpha ships, energy packets and repulsars
        /// appear as icons; asteroids, debris and projectiles are not shown. The finished target
        /// goes to the player, and drawing returns to the back buffer with the player's viewport.
        /// </summary>
        private void DrawRadarImage(Player player)
        {
            //reset the Game directly to the radar stencil and clear the backbuffer
            Globals.alphaMorph.GraphicsDevice.SetRenderTarget(radarRenderTarget[(int)player.PlayerIndex]);
            Globals.alphaMorph.GraphicsDevice.Clear(Color.Transparent);

            //look from above the alpha, with alpha orientation
            Vector3 cameraPosition = player.PlayerShip.Position + Vector3.Transform(radarCamOffset, player.PlayerShip.CameraRotation);
            Vector3 up = Vector3.Transform(Vector3.Backward, player.PlayerShip.CameraRotation);

            radarView = Matrix.CreateLookAt(
                                cameraPosition,
                                player.PlayerShip.Position, up);

            //just some arbitrary aspect ratio
            radarProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1f, 1, 10000);

            //clear and draw the background of the radar
            Globals.alphaMorph.SpriteBatch.Begin();
            // The background sprite fills the target before the 3D icons, so the icons appear over
            // it.
            Globals.alphaMorph.SpriteBatch.Draw(AlphaMorph.Hud.Radar.RadarBackground, radarRenderTarget[(int)player.PlayerIndex].Bounds, Color.White);
            Globals.alphaMorph.SpriteBatch.End();

            //draw the alpha model
            player.PlayerShip.DrawModel(radarView, radarProjection);
            
            dynamicGameEntities.ForEach(delegate(DynamicGameEntity dge)
            {
                // Alphas also pass the Ship test, so they are excluded here. The player's own
                // alpha was drawn above as a model, and other players' alphas are not marked.
                if (dge is Ship && !(dge is Alpha))
                {
                    if (((Ship)dge).Stunned)
                    {
                        DrawObjectOnRadar(radarView, radarProjection, ref hudModelStunned, dge.Position);
                    }
                    else
                    {
                        DrawObjectOnRadar(radarView, radarProjection, ref hudModelShip, dge.Position);
                    }
                }

                if (dge is EnergyPacket)
                {
                    DrawObjectOnRadar(radarView, radarProjection, ref hudModelCentroid, dge.Position);
                }

                if (dge is Repulsar)
                {
                    // Repulsars use the entity's own scale instead of the fixed icon scale, so the
                    // radar shows their current size.
                    DrawObjectOnRadar(radarView, radarProjection, ref repulsarModel, dge.Position, dge.Scale);
                }
            });

            player.SetRadarImage(radarRenderTarget[(int)player.PlayerIndex]);
            Globals.alphaMorph.GraphicsDevice.SetRenderTarget(null);
            Globals.alphaMorph.GraphicsDevice.Viewport = player.PlayerViewport;
        }

        #endregion

        #region Drawing Helpers

        private void DrawDGEInfo()
        {
            AlphaMorphGame.game.SpriteBatch.Begin();

            AlphaMorphGame.game.SpriteBatch.DrawString(font, message + totalDGE.ToString(), textPosition, Color.White);
            textPosition.Y += 20;
            AlphaMorphGame.game.SpriteBatch.DrawString(font, "DGE's  Drawn: " + dgesDrawn.ToString(), textPosition, Color.White);
            textPosition.Y += 20;
            AlphaMorphGame.game.SpriteBatch.DrawString(font, "Ships: " + ships.Count.ToString() + "  Drawn: " + shipsDrawn.ToString(), textPosition, Color.White);
            textPosition.Y += 20;
            AlphaMorphGame.game.SpriteBatch.DrawString(font, "Asteroids: " + asteroids.Count.ToString() + "  Drawn: " + asteroidsDrawn.ToString(), textPosition, Color.White);
            textPosition.Y += 20;
            AlphaMorphGame.game.SpriteBatch.DrawString(font, "Debris: " + debris.Count.ToString() + "  Drawn: " + debrisDrawn.ToString(), textPosition, Color.White);
            textPosition.Y += 20;
            AlphaMorphGame.game.SpriteBatch.DrawString(font, "Missiles: " + missiles.Count.ToString() + "  Drawn: " + missilesDrawn.ToString(), textPosition, Color.White);
            textPosition.Y += 20;
            AlphaMorphGame.game.SpriteBatch.DrawString(font, "Lasers: " + lasers.Count.ToString() + "  Drawn: " + lasersDrawn.ToString(), textPosition, Color.White);
            textPosition.Y = 100;

            AlphaMorphGame.game.SpriteBatch.End();
        }

        private void RestoreGraphicsCardSettings()
        {
        }

        private void DrawCraftInfo()
        {
            SpriteBatch spriteBatch = Globals.alphaMorph.SpriteBatch;

            for(int i = 0; i < players.Count; i++)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);

                spriteBatch.DrawString(debugFont, "Total Upgrades " + players[i].PlayerShip.TotalUpgrades.ToString(),
                    new Vector2(0, (i * 40) + 80), Color.White);

                spriteBatch.DrawString(debugFont, "Required This Stage " + players[i].PlayerShip.UpgradesRequiredThisStage.ToString(),
                    new Vector2(0, (i * 40) + 95), Color.White);

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Draws an icon at a world position, scaled 50 times and without rotation, so every icon
        /// has the same world size whatever the entity's size.
        /// </summary>
        private void DrawObjectOnRadar(Matrix view, Matrix projection, ref Model model, Vector3 position)
        {
            Globals.alphaMorph.RevertState();

            Matrix m = Matrix.CreateScale(new Vector3(50, 50, 50)) * Matrix.CreateTranslation(position);

            foreach (ModelMesh modelMesh in model.Meshes)
            {
                foreach (BasicEffect bEffect in modelMesh.Effects)
                {
                    bEffect.World = m;
                    bEffect.View = view;
                    bEffect.Projection = projection;

                }

                modelMesh.Draw();
            }
        }

        /// <summary>
        /// Like the fixed-size overload, but the caller supplies the scale; DrawRadarImage uses it
        /// for repulsars with the entity's scale.
        /// </summary>
        private void DrawObjectOnRadar(Matrix view, Matrix projection, ref Model model, Vector3 position, Vector3 scale)
        {
            Globals.alphaMorph.RevertState();


            foreach (ModelMesh modelMesh in model.Meshes)
            {
                foreach (BasicEffect bEffect in modelMesh.Effects)
                {
                    bEffect.World = Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);
                    bEffect.View = view;
                    bEffect.Projection = projection;

                }

                modelMesh.Draw();
            }
        }

        private void DrawCentroidOnRadar(Matrix view, Matrix projection, Quaternion rotation, ref Model model)
        {
            Globals.alphaMorph.RevertState();

            foreach (ModelMesh modelMesh in model.Meshes)
            {
                foreach (BasicEffect bEffect in modelMesh.Effects)
                {
                    bEffect.EnableDefaultLighting();
                    bEffect.World = Matrix.CreateScale(new Vector3(50, 50, 50)) * Matrix.CreateFromQuaternion(rotation);
                    bEffect.View = view;
                    bEffect.Projection = projection;

                }

                modelMesh.Draw();
            }
        }



        #endregion

        #region  Collision Detection and Response

        /// <summary>
        /// Sends one overlapping pair to its handler, chosen by the runtime types of both entities.
        /// Pair order depends on list position, so most type combinations are routed from either
        /// side to the same handler with the arguments reordered. Alphas are tested before ships,
        /// because the radar code shows that an Alpha also passes the Ship test, and carriers and
        /// juggernauts are tested before other ships. Combinations not listed, such as ship against
        /// ship, do nothing.
        /// </summary>
        private void ProcessCollision(CollisionEventArgs collision)
        {
            DynamicGameEntity into = collision.IntoObject;
            DynamicGameEntity from = collision.FromObject;

            // A tombstoned entity was removed by an earlier pair or an earlier frame, so it takes
            // no further part.
            if(into.Tombstoned || from.Tombstoned)
            {
                return;
            }
            
            if(from is Alpha)
            {
                if (into is Alpha) HandleAlphaOnAlphaCollision((Alpha)into, (Alpha)from);
                
                else if (into is Ship) 
                {
                    if (into is Carrier) HandleAlphaOnCarrierCollision((Alpha)from, (Carrier)into);
                    else if (into is Juggernaut) HandleAlphaOnJuggernautCollision((Alpha)from, (Juggernaut)into);
                    else HandleAlphaOnCraftCollision((Alpha)from, (Ship)into);
                }  

                else if (into is Missile) HandleMissileOnAlphaCollision((Missile)into, (Alpha)from);
                else if (into is LaserBlast) HandleLaserOnAlphaCollision((LaserBlast)into, (Alpha)from);
                else if (into is Repulsar) HandleRepulsarOnAlpha((Repulsar)into, (Alpha)from);
                else if (into is EnergyPacket) HandleAlphaOnEnergyPacket((Alpha)from, (EnergyPacket)into);
                else if (into is Debris) HandleAlphaOnDebrisCollision((Alpha)from, (Debris)into);
                else if (into is Asteroid) HandleAsteroidOnAlpha((Alpha)from, (Asteroid)into);
                else if (into is Planetoid) HandleAlphaOnPlanetoid((Alpha)from, (Planetoid)into);
            }
            else if (from is Ship)
            {
                if (into is Alpha)
                {
                    if (from is Carrier) HandleAlphaOnCarrierCollision((Alpha)into, (Carrier)from);
                    else if (from is Juggernaut) HandleAlphaOnJuggernautCollision((Alpha)into, (Juggernaut)from);
                    else HandleAlphaOnCraftCollision((Alpha)into, (Ship)from);
                }
                else if (into is Ship)
                {
                    //do nothing
                }
                else if (into is Missile) HandleMissileOnCraftCollision((Missile)into, (Ship)from);
                else if (into is LaserBlast) HandleLaserOnShipCollision((Ship)from, (LaserBlast)into);
                else if (into is Repulsar) HandleRepulsarOnCraftCollision((Repulsar)into, (Ship)from);
                else if (into is EnergyPacket) { /*nothing*/ }
                else if (into is Debris) { /*nothing*/ }
                else if (into is Asteroid) { /*nothing*/ }
            }
            else if (from is Missile)
            {
                if (into is Alpha) HandleMissileOnAlphaCollision((Missile)from, (Alpha)into);
                else if (into is Ship) HandleMissileOnCraftCollision((Missile)from, (Ship)into);
                else if (into is Missile) HandleMissileOnMissileCollision((Missile)from, (Missile)into);
                else if (into is LaserBlast) HandleLaserOnMissileCollision((LaserBlast)into, (Missile)from);
                else if (into is Repulsar) { /*nothing*/ }
                else if (into is EnergyPacket) { /*nothing*/ }
                else if (into is Debris) HandleMissileOnDebrisCollision((Missile)from, (Debris)into);
                else if (into is Asteroid) HandleMissileOnAsteroidCollision((Missile)from, (Asteroid)into);
            }
            else if (from is LaserBlast)
            {
                if (into is Alpha) HandleLaserOnAlphaCollision((LaserBlast)from, (Alpha)into);
                else if (into is Ship) HandleLaserOnShipCollision((Ship)into, (LaserBlast)from);
                else if (into is Missile) HandleLaserOnMissileCollision((LaserBlast)from, (Missile)into);
                else if (into is LaserBlast) { /*nothing*/ }
                else if (into is Repulsar) { /*nothing*/ }
                else if (into is EnergyPacket) { /*nothing*/ }
                else if (into is Debris) HandleLaserOnDebrisCollision((LaserBlast)from, (Debris)into);
                else if (into is Asteroid) HandleLaserOnAsteroidCollision((LaserBlast)from, (Asteroid)into);
            }
            else if (from is Repulsar)
            {
                if (into is Alpha) HandleRepulsarOnAlpha((Repulsar)from, (Alpha)into);
                else if (into is Ship) HandleRepulsarOnCraftCollision((Repulsar)from, (Ship)into);
                else if (into is Missile) { /*nothing*/ }
                else if (into is LaserBlast) { /*nothing*/ }
                else if (into is Repulsar) { /*nothing*/ }
                else if (into is EnergyPacket) HandleRepulsarOnEnergyPacket((Repulsar)from, (EnergyPacket)into);
                else if (into is Debris) HandleRepulsarOnDebrisCollision((Repulsar)from, (Debris)into);
                else if (into is Asteroid) HandleRepulsarOnAsteroidCollision((Repulsar)from, (Asteroid)into);
            }
            else if (from is EnergyPacket)
            {
                if (into is Alpha) HandleAlphaOnEnergyPacket((Alpha)into, (EnergyPacket)from);
                else if (into is Ship) {/*nothing*/  }
                else if (into is Missile) {/*nothing*/  }
                else if (into is LaserBlast) {/*nothing*/  }
                else if (into is Repulsar) {/*nothing*/  }
                else if (into is EnergyPacket) HandleEnergyOnEnergyCollision((EnergyPacket)into, (EnergyPacket)from);
                else if (into is Debris) {/*nothing*/  }
                else if (into is Asteroid) {/*nothing*/  }
            }
            else if (from is Debris)
            {
                if (into is Alpha) HandleAlphaOnDebrisCollision((Alpha)into, (Debris)from);
                else if (into is Ship) {/*nothing*/  }
                else if (into is Missile) HandleMissileOnDebrisCollision((Missile)into, (Debris)from);
                else if (into is LaserBlast) HandleLaserOnDebrisCollision((LaserBlast)into, (Debris)from);
                else if (into is Repulsar) {/*nothing*/  }
                else if (into is EnergyPacket) {/*nothing*/  }
                else if (into is Debris) {/*nothing*/  }
                else if (into is Asteroid) HandleAsteroidOnDebris((Asteroid)into, (Debris)from);
            }
            else if (from is Asteroid)
            {
                if (into is Alpha) HandleAsteroidOnAlpha((Alpha)into, (Asteroid)from);
                else if (into is Ship) HandleAsteroidOnCraft((Ship)into, (Asteroid)from);
                else if (into is Missile) HandleMissileOnAsteroidCollision((Missile)into, (Asteroid)from);
                else if (into is LaserBlast) HandleLaserOnAsteroidCollision((LaserBlast)into, (Asteroid)from);
                else if (into is Repulsar) HandleRepulsarOnAsteroidCollision((Repulsar)into, (Asteroid)from);
                else if (into is EnergyPacket) {/*nothing*/  }
                else if (into is Debris) HandleAsteroidOnDebris((Asteroid)from, (Debris)into);
                else if (into is Asteroid) HandleAsteroidOnAsteroid((Asteroid)from, (Asteroid)into);
            }            
        }

        /// <summary>
        /// A repulsar touching a packet lets its parent alpha collect it, with the same tutorial,
        /// sound, energy gain and cap as direct contact.
        /// </summary>
        private void HandleRepulsarOnEnergyPacket(Repulsar repulsar, EnergyPacket energyPacket)
        {            
            HandleAlphaOnEnergyPacket(repulsar.Parent, energyPacket);
        }
              
        private void OnEnergyReleased(object sender, EnergyArgs e)
        {
            if (AddDynamicGameEntity(new EnergyPacket(e.Position, e.Power, stageParameters.energyPacketRadius)))
            {
                audio.PlaySfx("AlphaLaserFireTwo", Globals.sfxVolume);
            }
            
            eventManager.TutorialTriggered(this, new TutorialEventArgs(TutorialSystem.TutorialMessage.ENERGY_RELEASED_0));
        }

        /// <summary>
        /// Spawns a packet worth 1.5 times the given power at the position, so 20 becomes 30.
        /// Packets are exempt from the 80-entity cap but not from the overlap test. If the new
        /// packet overlaps any entity it is refused, no sound or tutorial plays and that energy is
        /// lost.
        /// </summary>
        private void ReleaseEnergy(Vector3 position, float power)
        {
            power += power * 0.5f;
            
            //ensure we have room to add this packet before releasing sfx
            if (AddDynamicGameEntity(new EnergyPacket(position, power, stageParameters.energyPacketRadius)))
            {
                audio.PlaySfx("AlphaLaserFireTwo", Globals.sfxVolume);
                eventManager.TutorialTriggered(this, new TutorialEventArgs(TutorialSystem.TutorialMessage.ENERGY_RELEASED_0));
            }
        }

        private Boolean GameExitRequested(out PlayerIndex pausingPlayer)
        {
            return input.ButtonJustPressed(Buttons.Start, null, out pausingPlayer);
        }

        /// <summary>
        /// Back opens the morph menu only in a single-player session. With more players it returns
        /// false at once and sets pausingPlayer to One only to satisfy the out parameter. thePlayer
        /// stays null if no player uses the controller that pressed Back.
        /// </summary>
        private Boolean MorphMenuRequested(out PlayerIndex pausingPlayer, out Player thePlayer)
        {
            thePlayer = null;

            if (players.Count > 1)
            {
                pausingPlayer = PlayerIndex.One;
                return false;
            }

            if (input.ButtonJustPressed(Buttons.Back, null, out pausingPlayer))
            {
                foreach (Player player in players)
                {
                    if (player.PlayerIndex == pausingPlayer)
                    {
                        thePlayer = player;
                        break;
                    }
                }

                return true;
            }

            return false;
        }

        #endregion

        #region Game State Related Methods

        /// <summary>
        /// lessonNumber must be from 0 to TUTORIAL_COUNT - 1. The flag is stored in the static
        /// array that every instance shares.
        /// </summary>
        public void SetTutorialFlag(int lessonNumber)
        {
            GamePlayManager.tutorialFlags[lessonNumber] = true;
        }

        /// <summary>
        /// With showLoadScreen true this only records the request, raises LoadingStarted and
        /// returns; Update calls it again with false once the state reads LOADING. The real load
        /// keeps the alphas, reads the stage file for this stage and difficulty, adds the
        /// planetoid, and rebuilds the setting, the enemy manager and both portals.
        /// previouslyLoaded false marks a first load: models are loaded and players get locations,
        /// viewports, render targets, ships, HUDs and cameras. Every load then resets stage data
        /// and ships and sets PLAYING and IDLE.
        /// </summary>
        public void LoadStage(int stage, Boolean previouslyLoaded, Boolean showLoadScreen)
        {
            if(showLoadScreen)
            {
                temporaryStage = stage;
                temporaryPreviouslyLoaded = previouslyLoaded;
                eventManager.LoadingStarted(this, EventArgs.Empty);
                return;
            }

            currentStage = stage;

            ClearAllButAlphasFromDGEList();

            // Stage 2 at difficulty 1 reads index 2 + 5 × 1 = 7, which is xml/Stages/Level7.xml.
            String levelName = fileNames[stage + STAGE_COUNT * (int)Globals.difficultySetting];
            
            ReadInStageData(levelName);

            // The planetoid's model comes from the stage's centroid path, so it can differ between
            // stages. Added through AddDynamicGameEntity, it flags every entity it overlaps for
            // removal.
            Planetoid planetoid = new Planetoid(stageParameters.centroidRadius);
            planetoidModel = Globals.alphaMorph.Content.Load<Model>(stageParameters.centroidTexturePath);

            planetoid.SetSphere(planetoidModel);
            AddDynamicGameEntity(planetoid);

            if (previouslyLoaded == false)
            {
                LoadDynamicGameEntityModels();
                LoadHudModels();
            }

            SetModelRadii();

            Globals.alphaMorph.AudioEngine.PlaySong(stageParameters.musicName, Globals.musicVolume);

            setting = new Setting(stageParameters);

            // Battle mode gets no enemy manager; Update touches it only in single-player and
            // co-op.
            if (Globals.gameType == Globals.GameType.SINGLE_PLAYER || Globals.gameType == Globals.GameType.CO_OP)
            {
                enemyShipManager = new EnemyShipManager(this, stageParameters, false);
            }

            // The wormhole sits below the origin and the gateway above it, at the stage's
            // distances. The transition flight heads for these positions.
            wormhole = new Portal(Vector3.Down * stageParameters.wormholeDistance , stageParameters.wormholeRadius, stageParameters.wormholeParticleCount,
                stageParameters.wormholeSwirlRate, stageParameters.wormholeReleaseTime, stageParameters.wormholeYDecrementRate);

            gateway = new Portal(Vector3.Up * stageParameters.gatewayDistance, stageParameters.gatewayRadius, stageParameters.gatewayParticleCount, 
                stageParameters.gatewaySwirlRate, stageParameters.gatewayReleaseTime, stageParameters.gatewayYDecrementRate);

            // Order matters here: viewports come before render targets and HUDs, and ships come
            // before HUDs and cameras. SetupPlayerShips recomputes the starting locations itself.
            if (previouslyLoaded == false)
            {                
                SetupPlayerStartingLocations();
                SetupPlayerViewports();
                SetupPlayerRenderTargets();
                SetupPlayerShips();
                SetupPlayerHuds();
                SetupPlayerCameras();
            }

            // Runs on every load, including a return to a stage already visited, so that stage
            // starts over.
            SetupPlayerStageData();
            ResetGamePlayData(stage);

            eventManager.LoadingFinished(this, EventArgs.Empty);
            eventManager.TutorialTriggered(this, new TutorialEventArgs(TutorialSystem.TutorialMessage.GAME_ON_0));
        }

        /// <summary>
        /// Each render target matches its viewport's size, so the scene renders at on-screen
        /// resolution and Draw copies it without scaling.
        /// </summary>
        private void SetupPlayerRenderTargets()
        {
            for (int index = 0; index < players.Count; index++)
            {
                players[index].RenderTarget = new RenderTarget2D(Globals.alphaMorph.GraphicsDevice,
                    players[index].PlayerViewport.Width, players[index].PlayerViewport.Height);
            }
        }

        private void SetupPlayerStageData()
        {
            foreach (Player player in players)
            {
                player.UpgradesRequiredPerStage = stageParameters.numUpgradesPerPlayerToAdvance;
                player.PlayerShip.UpgradesRequiredThisStage = stageParameters.numUpgradesPerPlayerToAdvance;
                player.PlayerShip.ResetTickers();
            }
        }

        /// <summary>
        /// Keeps only the alphas, tombstoned ones included; every other entity is dropped outright,
        /// not flagged.
        /// </summary>
        private void ClearAllButAlphasFromDGEList()
        {
            dynamicGameEntities.RemoveAll(dge => !(dge is Alpha));
            CleanUp();
        }

        /// <summary>
        /// Sends each ship back to its start for this stage. It records the ship's upgrade total as
        /// the baseline behind UpgradesThisStage in Update, and sets energy to the maximum in
        /// battle mode or to the stage's initial value otherwise. It applies the battle starting
        /// levels and resets the HUD, position, velocity and facing. Setting PLAYING and IDLE ends
        /// any transition.
        /// </summary>
        private void ResetGamePlayData(int stage)
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].PlayerShip.UpgradesAtStartOfStage = players[i].PlayerShip.TotalUpgrades;

                GamePad.SetVibration(players[i].PlayerIndex, 0.0f, 0.0f);

                if (Globals.gameType == Globals.GameType.BATTLE_MODE)
                {
                    players[i].PlayerShip.Energy = players[i].PlayerShip.ShipSettings.MaxEnergy;
                }
                else
                {
                    players[i].PlayerShip.Energy = stageParameters.initialAlphaEnergy;
                }

                if (Globals.gameType == Globals.GameType.BATTLE_MODE)
                {
                    players[i].PlayerShip.LaserLevel = stageParameters.battleModeStartingLaserLevel;
                    players[i].PlayerShip.ShieldLevel = stageParameters.battleModeStartingShieldLevel;
                    players[i].PlayerShip.ThrusterLevel = stageParameters.battleModeStartingThrusterLevel;
                    players[i].PlayerShip.MissileLevel = stageParameters.battleModeStartingMissileLevel;
                }

                players[i].PlayerShip.Stage = stage;

                players[i].Hud.Reset();

                players[i].PlayerShip.Position = playerStartingPositions[i];

                players[i].PlayerShip.Velocity = Vector3.Zero;

                players[i].PlayerShip.Yaw = playerStartingOrientations[i];
            }

            transitionDestination = Vector3.Zero;

            gameState = GameState.PLAYING;
            stageState = StageState.IDLE;
        }

        /// <summary>
        /// Starts the forward flight. TRANSITIONING makes Update skip gameplay and run
        /// ContinueEndOfStageTransition instead. targetPortal is set before the velocities are
        /// computed, and the timer restarts at transitionTime.
        /// </summary>
        private void AdvanceToNextStage()
        {
            audio.PlaySfx("TransitionForward", Globals.sfxVolume);            
            
            gameState = GameState.TRANSITIONING;
            transitionDirection = TransitionDirection.FORWARD;

            transitionDestination = Vector3.Up * stageParameters.gatewayDistance;

            targetPortal = gateway;

            SetShipVelocitiesForLevelTransition();
            SetPlayerHudTimerColorValues(Color.Green, true);

            transitionTimer = stageParameters.transitionTime;
        }

        /// <summary>
        /// The backward counterpart: the same steps, with the wormhole as target and a red HUD
        /// timer.
        /// </summary>
        private void RetreatToPreviousStage()
        {
            audio.PlaySfx("TransitionBackward", Globals.sfxVolume);

            gameState = GameState.TRANSITIONING;
            transitionDirection = TransitionDirection.BACK;

            transitionDestination = Vector3.Down * stageParameters.wormholeDistance;

            targetPortal = wormhole;

            SetShipVelocitiesForLevelTransition();
            SetPlayerHudTimerColorValues(Color.Red, false);
            transitionTimer = stageParameters.transitionTime;
        }

        /// <summary>
        /// Gives each alpha the constant velocity that reaches the target portal's position in
        /// exactly transitionTime seconds. From (0, 0, 100) toward a gateway at (0, 500, 0) over 5
        /// seconds, the velocity is (0, 100, -20).
        /// </summary>
        private void SetShipVelocitiesForLevelTransition()
        {
            List<Alpha> alphas = GetAlphas();

            foreach (Alpha alpha in alphas)
            {
                Vector3 direction = targetPortal.Position - alpha.Position;

                direction /= stageParameters.transitionTime;

                alpha.Velocity = direction;
            }
        }

        private void SetPlayerHudTimerColorValues(Color color, Boolean advancing)
        {
            foreach(Player player in players)
            {
                player.SetHudIncident(color, advancing);
                player.SetHudTimerState(true);
            }
        }

        private void DeactivateHudTimers()
        {
            foreach (Player player in players)
            {
                player.SetHudTimerState(false);
            }
        }

        /// <summary>
        /// Starts a fresh wormhole count from zero, counting up.
        /// </summary>
        private void OpenWormhole()
        {
            stageState = StageState.WORMHOLE_OPENING;

            deltaTimer = 1.0f;
            endOfStageTimer = 0;

            SetPlayerHudTimerColorValues(Color.Red, false);
        }

        /// <summary>
        /// Resumes counting up from the current timer value, so time gained before closing began is
        /// kept.
        /// </summary>
        private void ReOpenWormhole()
        {
            stageState = StageState.WORMHOLE_OPENING;

            deltaTimer = 1.0f;
        }

        /// <summary>
        /// Counts the timer down; UpdatePortals returns to IDLE once it falls below zero.
        /// </summary>
        private void StartClosingWormhole()
        {
            stageState = StageState.WORMHOLE_CLOSING;
            
            deltaTimer = -1.0f;
        }

        /// <summary>
        /// Starts a fresh gateway count from zero, counting up, with a green HUD timer.
        /// </summary>
        private void OpenGateway()
        {
            stageState = StageState.GATEWAY_OPENING;

            deltaTimer = 1.0f;
            endOfStageTimer = 0;

            SetPlayerHudTimerColorValues(Color.Green, true);
        }

        /// <summary>
        /// Resumes counting up from the current value, keeping the time already gained.
        /// </summary>
        private void ReOpenGateway()
        {
            stageState = StageState.GATEWAY_OPENING;

            deltaTimer = 1.0f;
        }

        /// <summary>
        /// Counts the gateway timer down toward the return to IDLE.
        /// </summary>
        private void StartClosingGateway()
        {
            stageState = StageState.GATEWAY_CLOSING;
            
            deltaTimer = -1.0f;
        }

        /// <summary>
        /// Ends the gateway at once, with a sound, instead of counting it down.
        /// </summary>
        private void SlamGatewayClosed()
        {
            audio.PlaySfx("SlamWormholeShut", Globals.sfxVolume);
            ReturnToIdle();
        }

        /// <summary>
        /// Zeroes the timer and hides the HUD timer on every player.
        /// </summary>
        private void ReturnToIdle()
        {
            stageState = StageState.IDLE;
            endOfStageTimer = 0;

            DeactivateHudTimers();
        }

        private void ChangeToIdle()
        {
            DeactivateHudTimers();

            stageState = StageState.IDLE;
            endOfStageTimer = 0;
        }

        #endregion

        #region Setup Methods

        //sets all necessary stage defined parameters for this stage
        private void ReadInStageData(String levelName)
        {
            // The new StageParameters is replaced by the object that ReadInLevelSettings
            // deserializes from the file.
            stageParameters = new StageParameters();
            missileLauncherSettings = new MissileSystemSettings();

            //set out defined dynamic game entities for this level
            ReadInLevelSettings(levelName);
        }

        /// <summary>
        /// Deserializes a whole StageParameters from the path. Fields missing from the file keep
        /// their class defaults, and SetModelRadii fills in the radii afterwards.
        /// </summary>
        private void ReadInLevelSettings(string pathName)
        {
            FileStream stream = null;
            

            try
            {
                stream = File.Open(pathName, FileMode.Open, FileAccess.Read);

                XmlSerializer serializer = new XmlSerializer(typeof(StageParameters));

                stageParameters = (StageParameters)serializer.Deserialize(stream);
            }
            finally
            {
                stream.Close();
            }
        }

        private void ReadInMissleSettings(string pathName)
        {
            FileStream stream = null;

            try
            {
                stream = File.Open(pathName, FileMode.Open);

                XmlSerializer serializer = new XmlSerializer(typeof(MissileSystemSettings));

                missileLauncherSettings = (MissileSystemSettings)serializer.Deserialize(stream);
            }
            finally
            {
                stream.Close();
            }

            try
            {
                stream = File.Open("xml/Weapons/MissleSettings.xml", FileMode.Open);

                XmlSerializer serializer = new XmlSerializer(typeof(MissileSettings));

                missileLauncherSettings.missileSettings = (MissileSettings)serializer.Deserialize(stream);
            }
            finally
            {
                stream.Close();
            }
        }

        private void ReadInThrusterSettings(string pathName)
        {
            FileStream stream = null;

            try
            {
                stream = File.Open(pathName, FileMode.Open);

                XmlSerializer serializer = new XmlSerializer(typeof(ThrusterSystemSettings));

                thrusterSettings = (ThrusterSystemSettings)serializer.Deserialize(stream);
            }
            finally
            {
                stream.Close();
            }
        }

        #endregion

        #region End Game Methods

        private void LoseGame()
        {
            eventManager.GameLost(this, EventArgs.Empty);
        }

        private void WinGame()
        {
            eventManager.GameWon(this, EventArgs.Empty);
        }

        #endregion
        
        #region Options Methods

        /// <summary>
        /// Sets IsCockpitView on the ship of the player using this controller; if no player uses
        /// it, nothing changes.
        /// </summary>
        public void UpdatePlayerInvertedX(Boolean inverted, PlayerIndex playerIndex)
        {
            foreach (Player player in players)
            {
                if (player.PlayerIndex == playerIndex)
                {
                    player.PlayerShip.IsCockpitView = inverted;
                }
            }
        }

        /// <summary>
        /// Flips IsCockpitView for the player using this controller.
        /// </summary>
        public void TogglePlayerInvertedX(PlayerIndex playerIndex)
        {
            foreach (Player player in players)
            {
                if (player.PlayerIndex == playerIndex)
                {
                    player.PlayerShip.IsCockpitView = !player.PlayerShip.IsCockpitView;
                }
            }
        }

        /// <summary>
        /// Returns false when no player uses the controller, the same result as a player with the
        /// setting off.
        /// </summary>
        public Boolean ReturnPlayerInvertedX(PlayerIndex playerIndex)
        {
            foreach (Player player in players)
            {
                if (player.PlayerIndex == playerIndex)
                {
                    return player.PlayerShip.IsCockpitView;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets InvertedYAxis on the ship of the player using this controller; if no player uses
        /// it, nothing changes.
        /// </summary>
        public void UpdatePlayerInvertedY(Boolean inverted, PlayerIndex playerIndex)
        {
            foreach (Player player in players)
            {
                if (player.PlayerIndex == playerIndex)
                {
                    player.PlayerShip.InvertedYAxis = inverted;
                }
            }
        }

        /// <summary>
        /// Flips InvertedYAxis for the player using this controller.
        /// </summary>
        public void TogglePlayerInvertedY(PlayerIndex playerIndex)
        {
            foreach (Player player in players)
            {
                if (player.PlayerIndex == playerIndex)
                {
                    player.PlayerShip.InvertedYAxis = !player.PlayerShip.InvertedYAxis;
                }
            }
        }

        /// <summary>
        /// Returns false when no player uses the controller, the same result as a player with the
        /// setting off.
        /// </summary>
        public Boolean ReturnPlayerInvertedY(PlayerIndex playerIndex)
        {
            foreach (Player player in players)
            {
                if (player.PlayerIndex == playerIndex)
                {
                    return player.PlayerShip.InvertedYAxis;
                }
            }

            return false;
        }

        #endregion

        #region Ship and Juggernaut Methods/ Centroid Claculations/ DynameicGameEntityManagement Methods

        #region Dynamic Game Entity Management Methods
        /// <summary>
        /// Adds an entity unless it overlaps one already listed. For a new carrier, juggernaut,
        /// alpha or planetoid, each overlapped entity is flagged for removal instead and the
        /// addition goes ahead; any other new entity is refused on overlap. With 80 or more
        /// entities listed, only lasers, missiles, energy packets, repulsars and alphas are still
        /// added. Returns whether the entity was added. For example, with 80 listed, a
        /// non-overlapping asteroid is refused and a non-overlapping laser is added.
        /// </summary>
        public static Boolean AddDynamicGameEntity(DynamicGameEntity newEntity)
        {
            Boolean collides = false;

            foreach (DynamicGameEntity dge in dynamicGameEntities)
            {
                if (dge.IsCollidedWith(newEntity))
                {
                    // Flagged entities stay in the list until CleanUp, so they still count toward
                    // the 80-entity limit for the rest of this frame.
                    if (newEntity is Carrier || newEntity is Juggernaut || newEntity is Alpha || newEntity is Planetoid)
                    {
                        RemoveDynamicGameEntity(dge);
                    }
                    else
                    {
                        collides = true;
                    }

                }
            }

            if (!collides)
            {
                if (dynamicGameEntities.Count < 80 || newEntity is LaserBlast || newEntity is Missile ||
                    newEntity is EnergyPacket || newEntity is Repulsar || newEntity is Alpha)
                {
                    dynamicGameEntities.Add(newEntity);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns off a ship's shield, then marks a shatterable entity as shattered or tombstones
        /// anything else. CleanUp removes only tombstoned entities, so a shattered one stays listed
        /// until it is tombstoned.
        /// </summary>
        public static void RemoveDynamicGameEntity(DynamicGameEntity entityToRemove)
        {
            IShatterable shatterableEntity = entityToRemove as IShatterable;
            Ship maybeAShip = entityToRemove as Ship;

            if (maybeAShip != null)
            {
                maybeAShip.SetShieldActiveStatus(false);
            }

            if (shatterableEntity != null)
            {
                shatterableEntity.IsShattered = true;
            }
            else
            {
                entityToRemove.Tombstoned = true;
            }
        }
        #endregion

        #region Multiple Functioning Territory
        /// <summary>
        /// Returns a new list of all alphas in entity order, tombstoned ones included.
        /// </summary>
        public static List<Alpha> GetAlphas()
        {
            List<DynamicGameEntity> alphas = dynamicGameEntities.FindAll(dge => dge as Alpha != null);

            return alphas.Cast<Alpha>().ToList();
        }

        /// <summary>
        /// Includes alphas as well, since they pass the Ship test.
        /// </summary>
        public static List<Ship> GetShips()
        {
            List<DynamicGameEntity> ships = dynamicGameEntities.FindAll(dge => dge as Ship != null);

            return ships.Cast<Ship>().ToList();
        }

        /// <summary>
        /// Returns the nearest alpha closer than 10000 units to the position, or null if none is.
        /// On a tie the earlier entity in the list is kept.
        /// </summary>
        public static DynamicGameEntity GetClosestAlpha(Vector3 position)
        {
            float distance = 10000;
            DynamicGameEntity foundAlpha = null;

            foreach (DynamicGameEntity dge in dynamicGameEntities)
            {
                if (dge is Alpha)
                {
                    float distanceOfSelection = (position - dge.Position).Length();

                    if (distanceOfSelection < distance)
                    {
                        distance = (position - dge.Position).Length();
                        foundAlpha = dge;
                    }
                }
            }

            return foundAlpha;
        }

        /// <summary>
        /// Tests a ray against the bounding sphere of every entity whose tag differs from the given
        /// one, and returns the entity with the nearest hit under 100000 units, or null.
        /// </summary>
        public static DynamicGameEntity FirstObjectHitByRay(String tag, Ray ray)
        {
            DynamicGameEntity foundObject = null;
            float distance = 100000;  //much farther than possible

            foreach (DynamicGameEntity dge in dynamicGameEntities)
            {
                if (dge.Tag != tag)
                {
                    float? range = dge.BoundingSphere.Intersects(ray);

                    if (range != null)
                    {
                        if (range < distance)
                        {
                            distance = (float)range;
                            foundObject = dge;
                        }
                    }
                }
            }
            return foundObject;
        }

        /// <summary>
        /// Returns the nearest asteroid with a radius of at least minimumRadius that lies closer
        /// than 10000 units, or null.
        /// </summary>
        public static DynamicGameEntity FindClosestAsteroidOfSize(Vector3 position, float minimumRadius)
        {
            float distance = 10000;
            DynamicGameEntity foundAsteroid = null;

            foreach (DynamicGameEntity dge in dynamicGameEntities)
            {
                if (dge is Asteroid)
                {
                    if (dge.Radius >= minimumRadius)
                    {
                        float distanceOfSelection = (dge.Position - position).Length();

                        if (distanceOfSelection < distance)
                        {
                            distance = (dge.Position - position).Length();
                            foundAsteroid = dge;
                        }
                    }
                }
            }

            return foundAsteroid;
        }

        /// <summary>
        /// locations needs at least six points, read in the order +X, -X, +Y, -Y, +Z, -Z. For each
        /// point, the nearest alpha or asteroid that lies beyond it along that axis and within
        /// range is chosen. The result holds six entries in that order, null where nothing
        /// qualified, and one entity can fill several slots.
        /// </summary>
        public static List<DynamicGameEntity> GetJuggernautTargets(List<Vector3> locations, float range)
        {
            List<DynamicGameEntity> retList = new List<DynamicGameEntity>();
            
            float distanceXPlus = 100000;
            float distanceXMinus = 100000;
            float distanceYPlus = 100000;
            float distanceYMinus = 100000;
            float distanceZPlus = 100000;
            float distanceZMinus = 100000;
            
           
            DynamicGameEntity foundAssetXPlus = null;
            DynamicGameEntity foundAsteroidXMinus = null;
            DynamicGameEntity foundAsteroidYPlus = null;
            DynamicGameEntity foundAsteroidYMinus = null;
            DynamicGameEntity foundAsteroidZPlus = null;
            DynamicGameEntity foundAsteroidZMinus = null;

            float distanceToCheck;            

            foreach (DynamicGameEntity dge in dynamicGameEntities)
            {
                if (dge is Alpha || dge is Asteroid)
                {
                    if (dge.Position.X > locations[0].X)
                    {
                        distanceToCheck = (dge.Position - locations[0]).Length();

                        if (distanceToCheck < range && distanceToCheck < distanceXPlus)
                        {
                            distanceXPlus = distanceToCheck;
                            foundAssetXPlus = dge;
                        }
                    }

                    if (dge.Position.X < locations[1].X)
                    {
                        distanceToCheck = (dge.Position - locations[1]).Length();

                        if (distanceToCheck < range && distanceToCheck < distanceXMinus)
                        {
                            distanceXMinus = distanceToCheck;
                            foundAsteroidXMinus = dge;
                        }

                    }

                    if (dge.Position.Y > locations[2].Y)
                    {
                        distanceToCheck = (dge.Position - locations[2]).Length();

                        if (distanceToCheck < range && distanceToCheck < distanceYPlus)
                        {
                            distanceYPlus = distanceToCheck;
                            foundAsteroidYPlus = dge;
                        }
                    }

                    if (dge.Position.Y < locations[3].Y)
                    {
                        distanceToCheck = (dge.Position - locations[3]).Length();

                        if (distanceToCheck < range && distanceToCheck < distanceYMinus)
                        {
                            distanceYMinus = distanceToCheck;
                            foundAsteroidYMinus = dge;
                        }
                    }

                    if (dge.Position.Z > locations[4].Z)
                    {
                        distanceToCheck = (dge.Position - locations[4]).Length();

                        if (distanceToCheck < range && distanceToCheck < distanceZPlus)
                        {
                            distanceZPlus = distanceToCheck;
                            foundAsteroidZPlus = dge;
                        }
                    }

                    if (dge.Position.Z < locations[5].Z)
                    {
                        distanceToCheck = (dge.Position - locations[5]).Length();

                        if (distanceToCheck < range && distanceToCheck < distanceZMinus)
                        {
                            distanceZMinus = distanceToCheck;
                            foundAsteroidZMinus = dge;
                        }
                    }
                }
            }

            retList.Add(foundAssetXPlus);
            retList.Add(foundAsteroidXMinus);
            retList.Add(foundAsteroidYPlus);
            retList.Add(foundAsteroidYMinus);
            retList.Add(foundAsteroidZPlus);
            retList.Add(foundAsteroidZMinus);

            return retList;
        }
        #endregion

        #endregion

        #region Collision Detection and Response
        //Traverse all active GameEntitys and detect collisions and throw events
        private void CheckForCollisions(GameTime gameTime)
        {
            // Cleared each frame, so only this frame's overlaps are handled.
            collidedObjects.Clear();

            // Tests each unordered pair once, n(n - 1) / 2 tests in all: 80 entities give 3160.
            // The entity earlier in the list becomes the first argument of CollisionEventArgs.
            for (int index = 0; index < (dynamicGameEntities.Count - 1); index++)
            {
                for (int i = index + 1; i < dynamicGameEntities.Count; i++)
                {                        
                    if (dynamicGameEntities[index].IsCollidedWith(dynamicGameEntities[i]))
                    {
                        collidedObjects.Add(new CollisionEventArgs(dynamicGameEntities[index], dynamicGameEntities[i]));
                    }
                }
            }   
        }

        /// <summary>
        /// Handles pairs in detection order. When a handler tombstones an entity, ProcessCollision
        /// skips that entity in later pairs.
        /// </summary>
        private void TriggerCollisionEvents(GameTime gameTime)
        {
            for(int index = 0; index < collidedObjects.Count; index++)
            {
                ProcessCollision(collidedObjects[index]);
            }
        }        

        #region Specific Response Methods

        /// <summary>
        /// A repulsar destroys debris outright and releases its energy as a packet; the repulsar
        /// itself is unaffected.
        /// </summary>
        private void HandleRepulsarOnDebrisCollision(Repulsar repulsar, Debris debris)
        {
            audio.PlaySfx("Explosion", Globals.sfxVolume);
            RemoveDynamicGameEntity(debris);
            ReleaseEnergy(debris.Position, debris.EnergyReleased);
        }

        /// <summary>
        /// The planetoid cannot be passed: the alpha is moved back and takes no damage.
        /// </summary>
        private void HandleAlphaOnPlanetoid(Alpha alpha, Planetoid planetoid)
        {
            alpha.MoveBack();
        }

        private void HandleRepulsarOnAsteroidCollision(Repulsar repulsar, Asteroid asteroid)
        {

        }

        /// <summary>
        /// The stun strength comes from the repulsar's energy, and the parent alpha is passed as
        /// the source.
        /// </summary>
        private void HandleRepulsarOnCraftCollision(Repulsar repulsar, Ship ship)
        {
            ship.StunShip(repulsar.Energy, repulsar.Parent);
        }

        /// <summary>
        /// Alphas stun each other only in battle mode; in other modes repulsars have no effect on
        /// alphas.
        /// </summary>
        private void HandleRepulsarOnAlpha(Repulsar repulsar, Alpha alpha)
        {
            if (Globals.gameType == Globals.GameType.BATTLE_MODE)
            {
                alpha.StunShip(repulsar.Energy, repulsar.Parent);
            }
        }

        /// <summary>
        /// Both ships raise shields, rumble at half strength and are moved back; neither loses
        /// energy.
        /// </summary>
        private void HandleAlphaOnAlphaCollision(Alpha alpha, Alpha otherAlpha)
        {
            alpha.SetShieldActiveStatus(true);
            otherAlpha.SetShieldActiveStatus(true);

            GamePad.SetVibration(alpha.PlayerIndex, 0.5f, 0.5f);
            GamePad.SetVibration(otherAlpha.PlayerIndex, 0.5f, 0.5f);

            alpha.MoveBack();
            otherAlpha.MoveBack();
        }

        private void HandleAlphaOnDebrisCollision(Alpha alpha, Debris debris)
        {
            // Damage is the debris energy minus the shield-blocked share rounded up. Debris energy
            // 30 with 25% blocked gives ceil(7.5) = 8 blocked, so the alpha loses 22. The debris
            // is destroyed either way and releases its energy.
            alpha.Energy -= (int)(debris.Energy - Math.Ceiling(debris.Energy * alpha.ShieldSystemSettings.percentageDamageBlocked));
            RemoveDynamicGameEntity(debris);
            ReleaseEnergy(debris.Position, debris.EnergyReleased);
            audio.PlaySfx("Explosion", Globals.sfxVolume);

            GamePad.SetVibration(alpha.PlayerIndex, 0.2f, 0.2f);
            alpha.SetShieldActiveStatus(true);
        }

        private void HandleAlphaOnCraftCollision(Alpha alpha, Ship ship)
        {
            // The blocked share is scaled by stunDamageMultiplier when the ship is stunned. With
            // damage 30 and 50% blocked, an unstunned ship has ceil(15) = 15 blocked and costs 15;
            // a stunned one has ceil(30 × 0.66 × 0.5) = ceil(9.9) = 10 blocked and costs 20. The
            // ship is destroyed and counted as a ramming kill, and no energy is released.
            alpha.Energy -= (int)(ship.CollisionDamage - Math.Ceiling(ship.CollisionDamage * ((ship.Stunned) ? stunDamageMultiplier : 1f) * alpha.ShieldSystemSettings.percentageDamageBlocked));
            RemoveDynamicGameEntity(ship);
            alpha.AdjustKillCount(Alpha.KillStyle.RAMMING);

            audio.PlaySfx("Explosion", Globals.sfxVolume);

            GamePad.SetVibration(alpha.PlayerIndex, 0.3f, 0.3f);
            alpha.SetShieldActiveStatus(true);
        }
        
        private void HandleAlphaOnEnergyPacket(Alpha alpha, EnergyPacket energyPacket)
        {
            // The tutorial fires only while tutorials are enabled and lesson 3 has not been
            // flagged.
            if(Globals.tutorialsEnabled && !tutorialFlags[3])
            {
                eventManager.TutorialTriggered(this, new TutorialEventArgs(TutorialSystem.TutorialMessage.ENERGY_ABSORBED_0));
            }

            audio.PlaySfx("AbsorbEnergy", Globals.sfxVolume);

            alpha.Energy += energyPacket.Energy;
            alpha.AdjustEnergyExpended(energyPacket.Energy);

            // Energy is added first and clamped afterwards, so a packet worth 50 taken at 180 of
            // 200 leaves the alpha at 200.
            if (alpha.Energy > alpha.MaxEnergy)
            {
                alpha.Energy = alpha.MaxEnergy;
            }

            RemoveDynamicGameEntity(energyPacket);
        }

        /// <summary>
        /// Ramming does not destroy a carrier: the alpha takes shield-reduced collision damage and
        /// is moved back.
        /// </summary>
        private void HandleAlphaOnCarrierCollision(Alpha alpha, Carrier carrier)
        {
            alpha.Energy -= (int)(carrier.CollisionDamage - Math.Ceiling(carrier.CollisionDamage * alpha.ShieldSystemSettings.percentageDamageBlocked));
            alpha.SetShieldActiveStatus(true);

            GamePad.SetVibration(alpha.PlayerIndex, 0.5f, 0.5f);
            alpha.MoveBack();
        }

        /// <summary>
        /// Handled the same way as a carrier collision.
        /// </summary>
        private void HandleAlphaOnJuggernautCollision(Alpha alpha, Juggernaut juggernaut)
        {
            alpha.Energy -= (int)(juggernaut.CollisionDamage - Math.Ceiling(juggernaut.CollisionDamage * alpha.ShieldSystemSettings.percentageDamageBlocked));
            alpha.SetShieldActiveStatus(true);

            GamePad.SetVibration(alpha.PlayerIndex, 0.5f, 0.5f);
            alpha.MoveBack();
        }

        /// <summary>
        /// Each asteroid's own velocity is reflected about the line joining the two centers, which
        /// reverses its part along that line and keeps the rest. With asteroid1 at the origin
        /// moving at (1, 0, 0) and asteroid2 at rest at (10, 0, 0), asteroid1 leaves at (-1, 0, 0)
        /// and asteroid2 stays at rest; no motion passes from one to the other.
        /// </summary>
        private void HandleAsteroidOnAsteroid(Asteroid asteroid1, Asteroid asteroid2)
        {
            Vector3 asteroid2Dir = (asteroid2.Position - asteroid1.Position);
            asteroid2Dir.Normalize();

            Vector3 asteroid1Dir = (asteroid1.Position - asteroid2.Position);
            asteroid1Dir.Normalize();
            
            Vector3 vel2 = asteroid2.Velocity;
            Vector3 vel1 = asteroid1.Velocity;

            Vector3 cVel;
            Vector3.Reflect(ref vel2, ref asteroid1Dir, out cVel);

            Vector3 cVel2;
            Vector3.Reflect(ref vel1, ref asteroid2Dir, out cVel2);

            asteroid1.MoveBack();
            asteroid2.MoveBack();

            asteroid1.Velocity = cVel2;
            asteroid2.Velocity = cVel;            
        }

        /// <summary>
        /// Only the asteroid bounces, reflecting its velocity about the line between the centers;
        /// the debris keeps its motion and takes no damage.
        /// </summary>
        private void HandleAsteroidOnDebris(Asteroid asteroid, Debris debris)
        {
            Vector3 collisionVector = asteroid.Position - debris.Position;
            collisionVector.Normalize();
            asteroid.MoveBack();
            asteroid.Velocity = Vector3.Reflect(asteroid.Velocity, collisionVector);
        }

        /// <summary>
        /// The ship loses the asteroid's energy, and the asteroid is flagged for removal whether or
        /// not the ship survives. A destroyed ship releases energy, but no kill is credited.
        /// </summary>
        private void HandleAsteroidOnCraft(Ship ship, Asteroid asteroid)
        {
            ship.Energy -= asteroid.Energy;
            ship.MoveBack();
           
            if (ship.Energy <= 0)
            {
                RemoveDynamicGameEntity(ship);
                ReleaseEnergy(ship.Position, ship.EnergyReleased);
            }
            else
            {          
                ship.SetShieldActiveStatus(true);
            }

            RemoveDynamicGameEntity(asteroid);
        }

        /// <summary>
        /// An asteroid only pushes an alpha back with a light rumble; no energy changes and the
        /// asteroid survives.
        /// </summary>
        private void HandleAsteroidOnAlpha(Alpha alpha, Asteroid asteroid)
        {
            GamePad.SetVibration(alpha.PlayerIndex, 0.1f, 0.1f);
            alpha.SetShieldActiveStatus(true);
            alpha.MoveBack();
        }

        /// <summary>
        /// The missile is spent against the asteroid, which takes no damage.
        /// </summary>
        private void HandleMissileOnAsteroidCollision(Missile missile, Asteroid asteroid)
        {
            RemoveDynamicGameEntity(missile);
            audio.PlaySfx("Explosion", Globals.sfxVolume);
        }

        /// <summary>
        /// A missile with the alpha's tag passes through. Otherwise its power is cut by the
        /// shield-blocked share rounded up, as in the debris example.
        /// </summary>
        private void HandleMissileOnAlphaCollision(Missile missile, Alpha alpha)
        {
            if (missile.Tag == alpha.Tag)
            {
                return;
            }

            int adjustedPower = (int)(missile.Power - Math.Ceiling(missile.Power * alpha.ShieldSystemSettings.percentageDamageBlocked));

            alpha.Energy -= adjustedPower;

            GamePad.SetVibration(alpha.PlayerIndex, 0.7f, 0.7f);

            audio.PlaySfx("Explosion", Globals.sfxVolume);

            alpha.SetShieldActiveStatus(true);

            RemoveDynamicGameEntity(missile);
        }

        /// <summary>
        /// Ignores missiles that share the ship's tag and ships already at zero energy, so a ship
        /// destroyed by an earlier pair this frame does not release energy or earn a kill twice. A
        /// surviving ship raises its shield. A destroyed one releases energy and gives the
        /// missile's owner, when there is one, a missile kill.
        /// </summary>
        private void HandleMissileOnCraftCollision(Missile missile, Ship ship)
        {
            if (missile.Tag == ship.Tag || ship.Energy <= 0)
            {
                return;
            }

            ship.Energy -= missile.Power;

            audio.PlaySfx("Explosion", Globals.sfxVolume);

            RemoveDynamicGameEntity(missile);

            if (ship.Energy <= 0)
            {
                RemoveDynamicGameEntity(ship);
                ReleaseEnergy(ship.Position, ship.EnergyReleased);

                if (missile.Owner != null)
                {
                    missile.Owner.AdjustKillCount(Alpha.KillStyle.MISSILE);
                }
            }
            else
            {
                ship.SetShieldActiveStatus(true);
            }
        }

        /// <summary>
        /// Both are destroyed without a tag check, and the debris releases its energy.
        /// </summary>
        private void HandleMissileOnDebrisCollision(Missile missile, Debris debris)
        {
            RemoveDynamicGameEntity(missile);
            RemoveDynamicGameEntity(debris);
            audio.PlaySfx("Explosion", Globals.sfxVolume);
            ReleaseEnergy(debris.Position, debris.EnergyReleased);
        }

        /// <summary>
        /// Two missiles destroy each other whatever their owners.
        /// </summary>
        private void HandleMissileOnMissileCollision(Missile missile1, Missile missile2)
        {
            RemoveDynamicGameEntity(missile1);
            RemoveDynamicGameEntity(missile2);
            audio.PlaySfx("Explosion", Globals.sfxVolume);
        }

        /// <summary>
        /// An asteroid absorbs the laser without any other effect.
        /// </summary>
        private void HandleLaserOnAsteroidCollision(LaserBlast laser, Asteroid asteroid)
        {
            RemoveDynamicGameEntity(laser);
            audio.PlaySfx("LaserImpact", Globals.sfxVolume);
        }

        /// <summary>
        /// Follows the same rules as a missile hit, except that the laser's energy is the damage,
        /// the sound depends on whether the ship survives, and a kill counts as a laser kill.
        /// </summary>
        private void HandleLaserOnShipCollision(Ship ship, LaserBlast laser)
        {
            if (laser.Tag == ship.Tag || ship.Energy <= 0)
            {
                return;
            }

            ship.Energy -= laser.Energy;

            RemoveDynamicGameEntity(laser);

            if (ship.Energy <= 0)
            {
                RemoveDynamicGameEntity(ship);
                ReleaseEnergy(ship.Position, ship.EnergyReleased);
                audio.PlaySfx("Explosion", Globals.sfxVolume);

                if (laser.Owner != null)
                {
                    laser.Owner.AdjustKillCount(Alpha.KillStyle.LASER);
                }
            }
            else
            {

                audio.PlaySfx("LaserImpact", Globals.sfxVolume);
                ship.SetShieldActiveStatus(true);
            }
        }

        /// <summary>
        /// Debris takes the laser's energy as damage and can survive several hits. At zero or below
        /// it is destroyed and releases energy; the laser is spent either way.
        /// </summary>
        private void HandleLaserOnDebrisCollision(LaserBlast laser, Debris debris)
        {
            if (laser.Tag == debris.Tag)
            {
                return;
            }

            RemoveDynamicGameEntity(laser);
            debris.Energy -= laser.Energy;

            if (debris.Energy <= 0)
            {
                RemoveDynamicGameEntity(debris);
                ReleaseEnergy(debris.Position, debris.EnergyReleased);

                audio.PlaySfx("Explosion", Globals.sfxVolume);
            }
            else
            {
                audio.PlaySfx("LaserImpact", Globals.sfxVolume);
            }
        }

        /// <summary>
        /// A laser and a missile with different tags destroy each other; with the same tag they
        /// pass through.
        /// </summary>
        private void HandleLaserOnMissileCollision(LaserBlast laser, Missile missile)
        {
            if (laser.Tag == missile.Tag)
            {
                return;
            }

            RemoveDynamicGameEntity(laser);
            RemoveDynamicGameEntity(missile);

            audio.PlaySfx("Explosion", Globals.sfxVolume);
        }

        /// <summary>
        /// A laser with the alpha's own tag passes through. Otherwise its damage is shield-reduced
        /// in the same way as a missile's, and the laser is spent.
        /// </summary>
        private void HandleLaserOnAlphaCollision(LaserBlast laser, Alpha alpha)
        {
            if (laser.Tag == alpha.Tag)
            {
                return;
            }

            int adjustedPower = (int)(laser.Energy - Math.Ceiling(laser.Energy * alpha.ShieldSystemSettings.percentageDamageBlocked));

            alpha.Energy -= adjustedPower;

            //if alpha currently not in shield mode, set him to it
            alpha.SetShieldActiveStatus(true);

            GamePad.SetVibration(alpha.PlayerIndex, 0.3f, 0.3f);
            Globals.alphaMorph.AudioEngine.PlaySfx("LaserImpact", Globals.sfxVolume);

            RemoveDynamicGameEntity(laser);
        }

        private void HandleEnergyOnEnergyCollision(EnergyPacket packet1, EnergyPacket packet2)
        {
        }
        #endregion     
        #endregion
    }
}
