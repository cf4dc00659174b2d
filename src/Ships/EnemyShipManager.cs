/*
 * Spawns enemy ships over time for one stage. The constructor reads grunt, blaster, rusher,
 * carrier and juggernaut settings from XML files chosen by stage difficulty, and it staggers the
 * first spawn times. Each Update advances a seconds ticker for each small ship type once enough
 * upgrades have been achieved this stage. While at least one player ship exists, a type spawns
 * when its ticker reaches 60 divided by its per-minute production rate and its live count is under
 * the stage limit. Small ships appear either around a random player or along a ring of launch
 * points. The carrier and juggernaut are each created once unless their flags are reset through
 * the setters.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph.Gameplay;
using AlphaMorph.Stage;

namespace AlphaMorph.Ships
{
    public class EnemyShipManager
    {
        #region DATA_MEMBERS

        /// <summary>
        /// Production rates are per minute, so the spawn interval in seconds is ONE_MINUTE / rate;
        /// a rate of 12 gives 5 seconds.
        /// </summary>
        private const float ONE_MINUTE = 60.0f;

        private GamePlayManager gamePlayerManager;

        /// <summary>
        /// Compared with each type's numUpgradesToUnlock in UpdateClocks; a type's ticker does not
        /// advance until this count reaches that threshold.
        /// </summary>
        int upgradesCurrentStage;

        private StageParameters parameters;

        public ShipSettings gruntSettings;
        /// <summary>
        /// Tickers hold seconds since the type last spawned and only a spawn resets them. While a
        /// type sits at its limit, its ticker keeps growing, so the next spawn comes on the first
        /// update after the count drops below the limit.
        /// </summary>
        public float gruntTicker;

        public ShipSettings blasterSettings;
        public float blasterTicker;

        public ShipSettings rusherSettings;
        public float rusherTicker;

        public ShipSettings juggernautSettings;
        public float juggernautTicket;

        public ShipSettings carrierSettings;
        public float carrierTicker;

        /// <summary>
        /// Number of small ships this manager has spawned; it is incremented on each spawn and
        /// never decremented here.
        /// </summary>
        private int shipCount;

        //PROCEDURAL ENEMY ADDING
        Random random;

        //LAUNCH POINTS
        private List<Vector3> launchPoints;
        /// <summary>
        /// Fixed at construction. When true, small ships spawn through launchPoints and the carrier
        /// is never created.
        /// </summary>
        private bool usingLaunchPoints;
        /// <summary>
        /// Index into launchPoints of the next spawn position, shared by rushers, blasters and
        /// grunts.
        /// </summary>
        private int currentLaunchPoint;

        /// <summary>
        /// Live counts checked against the stage limits. This class never changes them itself; they
        /// are set from outside, either directly or through the setters below.
        /// </summary>
        public int rusherCount;
        public int blasterCount;
        public int gruntCount;
        private bool carrierCreated;
        private bool juggernautCreated;


        /// <summary>
        /// Carrier used for launch-point grunt directions and for copying count changes. It is
        /// either the one created here or one assigned through the Carrier setter.
        /// </summary>
        private Carrier carrier;
        private Juggernaut juggernaut;

		#endregion

		#region PROPERTIES

		/// <summary>
		/// Setting the count also copies it into the carrier's own EnemyShipManager while that
		/// carrier exists and is not tombstoned, so that manager's UpdateClocks uses the same
		/// unlock count.
		/// </summary>
		public int UpgradesThisStage
		{
			get { return upgradesCurrentStage; }
			set
			{
				upgradesCurrentStage = value;
				if (carrier != null && !carrier.Tombstoned)
					carrier.EnemyShipManager.upgradesCurrentStage = value;
			}
		}

		/// <summary>
		/// Returns the live list, so points added through it are the ones the launch-point spawners
		/// cycle through.
		/// </summary>
		public List<Vector3> LaunchPoints
		{
			get { return launchPoints; }
		}
		#endregion

		#region PUBLIC ACCESSORS

		/// <summary>
		/// Write-only. Like UpgradesThisStage, each of these count setters copies the value into
		/// the carrier's manager while that carrier is alive.
		/// </summary>
		public int RusherCount
        {
            set 
            { 
                rusherCount = value;
                if (carrier != null && !carrier.Tombstoned)
                    carrier.EnemyShipManager.rusherCount = value;
            }
        }

        public int BlasterCount
        {
            set 
            { 
                blasterCount = value;
                if (carrier != null && !carrier.Tombstoned)
                    carrier.EnemyShipManager.blasterCount = value;
            }
        }

        public int GruntCount
        {
            set 
            { 
                gruntCount = value;
                if (carrier != null && !carrier.Tombstoned)
                    carrier.EnemyShipManager.gruntCount = value;
            }
        }

        /// <summary>
        /// Setting this to false lets AddCarrierIfNeeded create another carrier on the next update.
        /// </summary>
        public bool CarrierCreated
        {
            set { carrierCreated = value; }
        }

        public Carrier Carrier
        {
            set { carrier = value; }
        }

        /// <summary>
        /// Setting this to false lets AddJuggernautIfNeeded create another juggernaut on the next
        /// update.
        /// </summary>
        public bool JuggernautCreated
        {
            set { juggernautCreated = value; }
        }

		#endregion

		#region PUBLIC METHODS

		/// <summary>
		/// The settings files are read during construction, and any failure to open or deserialize
		/// one propagates out of the constructor.
		/// </summary>
		public EnemyShipManager(GamePlayManager gamePlayManager, StageParameters stage, bool useLaunchPoints)
        {
            usingLaunchPoints = useLaunchPoints;
            this.gamePlayerManager = gamePlayManager;
            parameters = stage;
            random = new Random();

            //init and load content for ships
            Initialize();
            LoadContent();

            // Each ticker starts a few seconds short of its interval, so once unlocked the first
            // grunt, rusher and blaster come after 2, 3 and 4 seconds. With a grunt rate of 6 per
            // minute, the interval is 10 s and the ticker starts at 8.
            gruntTicker = (ONE_MINUTE / parameters.grunt_productionRate) - 2.0f;
            rusherTicker = (ONE_MINUTE / parameters.rusher_productionRate) - 3.0f;
            blasterTicker = (ONE_MINUTE / parameters.blaster_productionRate) - 4.0f;

        }

		#endregion

		#region PRIVATE METHODS

		/// <summary>
		/// Resets the spawn bookkeeping and loads all five settings files; the stream returned by
		/// the grunt loader is discarded.
		/// </summary>
		private void Initialize()
        {
            shipCount = 0;
            launchPoints = new List<Vector3>();
            carrierCreated = false;
            juggernautCreated = false;
            LoadGruntSettings();
            LoadBlasterSettings();
            LoadRusherSettings();
            LoadCarrierSettings();
            LoadJuggernautSettings();

        }

        /// <summary>
        /// Builds the path from the difficulty value; if it prints as 2, the file is
        /// xml/Enemies/GruntSettingsDiff2.xml, relative to the working directory. The file is
        /// deserialized as ShipSettings. The returned stream has already been closed by the finally
        /// block. The four loaders below follow the same pattern with their own file prefix.
        /// </summary>
        private FileStream LoadGruntSettings()
        {
            string supportedEXT = ".xml";
            string filename = "xml/Enemies/GruntSettingsDiff" + parameters.difficulty.ToString() + supportedEXT;
            FileStream gruntReadFileStream = null;
            try
            {
                gruntReadFileStream = File.Open(filename, FileMode.Open, FileAccess.Read);
                XmlSerializer gruntReadSerializer = new XmlSerializer(typeof(ShipSettings));
                gruntSettings = (ShipSettings)gruntReadSerializer.Deserialize(gruntReadFileStream);
            }
            finally
            {
                // If File.Open throws, the stream is still null here and there is nothing to
                // close. The same holds in the other four loaders.
                gruntReadFileStream?.Close();
            }
            return gruntReadFileStream;
        }

        private void LoadBlasterSettings()
        {
            string filename = "";
            string supportedEXT = ".xml";
            FileStream blasterReadFileStream = null;
            filename = "xml/Enemies/BlasterSettingsDiff" + parameters.difficulty.ToString() + supportedEXT;

            try
            {
                blasterReadFileStream = File.Open(filename, FileMode.Open, FileAccess.Read);
                XmlSerializer blasterReadSerializer = new XmlSerializer(typeof(ShipSettings));
                blasterSettings = (ShipSettings)blasterReadSerializer.Deserialize(blasterReadFileStream);
            }
            finally
            {
                blasterReadFileStream?.Close();
            }
        }

        private void LoadRusherSettings()
        {
            string filename = "";
            string supportedEXT = ".xml";
            FileStream rusherReadFileStream = null;
            filename = "xml/Enemies/RusherSettingsDiff" + parameters.difficulty.ToString() + supportedEXT;

            try
            {
                rusherReadFileStream = File.Open(filename, FileMode.Open, FileAccess.Read);
                XmlSerializer rusherReadSerializer = new XmlSerializer(typeof(ShipSettings));
                rusherSettings = (ShipSettings)rusherReadSerializer.Deserialize(rusherReadFileStream);
            }
            finally
            {
                rusherReadFileStream?.Close();
            }
        }

        private void LoadCarrierSettings()
        {
            string filename = "";
            string supportedEXT = ".xml";
            FileStream carrierReadFileStream = null;
            filename = "xml/Enemies/CarrierSettingsDiff" + parameters.difficulty.ToString() + supportedEXT;
            try
            {
                carrierReadFileStream = File.Open(filename, FileMode.Open, FileAccess.Read);
                XmlSerializer carrierReadSerializer = new XmlSerializer(typeof(ShipSettings));
                carrierSettings = (ShipSettings)carrierReadSerializer.Deserialize(carrierReadFileStream);
            }
            finally
            {
                carrierReadFileStream?.Close();
            }
        }

        private void LoadJuggernautSettings()
        {
            string filename = "";
            string supportedEXT = ".xml";
            FileStream juggernautReadFileStream = null;
            filename = "xml/Enemies/JuggernautSettingsDiff" + parameters.difficulty.ToString() + supportedEXT;
            try
            {
                juggernautReadFileStream = File.Open(filename, FileMode.Open, FileAccess.Read);
                XmlSerializer juggernautReadSerializer = new XmlSerializer(typeof(ShipSettings));
                juggernautSettings = (ShipSettings)juggernautReadSerializer.Deserialize(juggernautReadFileStream);
            }
            finally
            {
                juggernautReadFileStream?.Close();
            }
        }

        private void LoadContent()
        { }

        /// <summary>
        /// Tickers advance before spawning, so a ticker that crosses its interval this frame spawns
        /// in the same frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            UpdateClocks(gameTime);
            AddShips();
        }

        /// <summary>
        /// Nothing spawns while the player list is empty, which also keeps the player-relative
        /// spawners from picking an index in an empty list. Tickers still advance meanwhile.
        /// </summary>
        private void AddShips()
        {
            if (gamePlayerManager.Alphas.Count > 0)
            {
                AddGruntsIfNeeded();
                AddBlastersIfNeeded();
                AddRushersIfNeeded();
                AddCarrierIfNeeded();
                AddJuggernautIfNeeded();
                
            }
        }

        /// <summary>
        /// Spawns at most one rusher per call, and only when the type is activated, below its limit
        /// and its ticker has reached the interval. The blaster and grunt versions below apply the
        /// same three tests.
        /// </summary>
        private void AddRushersIfNeeded()
        {
            if (parameters.rusher_activated &&
           rusherCount < parameters.rusherLimit &&
           rusherTicker >= ONE_MINUTE / parameters.rusher_productionRate)
            {
                if (usingLaunchPoints)
                {
                    AddRusherAroundLaunchPoints();
                }
                else
                {
                    AddRusherAroundPlayers();
                }
            }
        }
        private void AddBlastersIfNeeded()
        {
            if (parameters.blaster_activated &&
           blasterCount < parameters.blasterLimit &&
           blasterTicker >= ONE_MINUTE / parameters.blaster_productionRate)
            {
                if (usingLaunchPoints)
                {
                    AddBlasterAroundLaunchPoints();
                }
                else
                {
                    AddBlasterAroundPlayers();
                }
            }
        }
        private void AddGruntsIfNeeded()
        {
            if (parameters.grunt_activated &&
           gruntCount < parameters.gruntLimit &&
           gruntTicker >= ONE_MINUTE / parameters.grunt_productionRate)
            {
                if (usingLaunchPoints)
                {
                    AddGruntAroundLaunchPoints();
                }
                else
                {
                    AddGruntAroundPlayers();
                }
            }
        }

        /// <summary>
        /// Only in player-relative mode. Places the single carrier 800 units up the Y axis, pitched
        /// a quarter turn about the right axis, and sets Pitch and Orientation to that same
        /// rotation after construction. The flag is set first so later updates skip this.
        /// </summary>
        private void AddCarrierIfNeeded()
        {
            if (!usingLaunchPoints && parameters.carrier_activated && !carrierCreated)
            {
                carrierCreated = true;
                Vector3 carrierPosition = new Vector3(0.0f, 800.0f, 0.0f);
                Quaternion orientation = Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.PiOver2);
                carrier = new Carrier(carrierSettings.Tag, carrierPosition, Vector3.Zero, orientation, carrierSettings, parameters.spacecraftCarrier, gamePlayerManager);
                carrier.Pitch = Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.PiOver2);
                carrier.Orientation = carrier.Pitch;
                GamePlayManager.AddDynamicGameEntity(carrier);
            }
        }

        /// <summary>
        /// Created in either spawn mode, 800 units down the Y axis with identity orientation.
        /// Unlike the small ships, it is not counted in shipCount.
        /// </summary>
        private void AddJuggernautIfNeeded()
        {
            if (parameters.Juggernaut_activated && !juggernautCreated)
            {
                juggernautCreated = true;
                Vector3 juggernautPosition = new Vector3(0.0f, -800.0f, 0.0f);
               
                juggernaut = new Juggernaut(juggernautSettings.Tag, juggernautPosition, Vector3.Zero,
                    Quaternion.Identity, juggernautSettings, parameters.juggernautRadius);
				GamePlayManager.AddDynamicGameEntity(juggernaut);
            }
        }

        /// <summary>
        /// Picks a random player index, with Random.Next's upper bound excluded, and spawns on the
        /// upper hemisphere around that player at rusher_spawnDistance. The velocity points at that
        /// player at full thruster speed.
        /// </summary>
        private void AddRusherAroundPlayers()
        {
            if (rusherTicker >= ONE_MINUTE / parameters.rusher_productionRate)
            {
                int shooterIndex = random.Next(0, 
                    Globals.alphaMorph.GameStateManager.GamePlayManager.Alphas.Count);

                Quaternion orientation = Quaternion.Identity;
                Vector3 position = GetPositionAroundAlpha(parameters.rusher_spawnDistance, shooterIndex);
                Vector3 direction = gamePlayerManager.Alphas[shooterIndex].Position - position;
                direction.Normalize();
                direction *= rusherSettings.ThrusterSystemSettings.MaxSpeed;
                Rusher rusher = new Rusher(position, direction, orientation,
                    rusherSettings, parameters.rusherRadius);
                //for some reason, "Forward" is NOT the forward vector for the ship...
                //god knows why...
                Matrix matt = Matrix.CreateLookAt(Vector3.Zero, -direction, Vector3.Up);
                // CreateLookAt with the eye at the origin gives a pure rotation view matrix.
                // Transposing it inverts the rotation into the world rotation of an object looking
                // along -direction, so the ship's local +Z axis ends up along its velocity.
                matt = Matrix.Transpose(matt);
                rusher.Orientation = Quaternion.CreateFromRotationMatrix(matt);
                GamePlayManager.AddDynamicGameEntity(rusher);
                shipCount++;
                rusherTicker = 0;
            }
        }

        /// <summary>
        /// Spawns at the current launch point and, after advancing, aims at the next one, so ships
        /// travel along the ring. With points A, B, C and index 0, the ship starts at A heading for
        /// B, and the index becomes 1.
        /// </summary>
        private void AddRusherAroundLaunchPoints()
        {
            if (launchPoints.Count > 0 && rusherTicker >= ONE_MINUTE / parameters.rusher_productionRate)
            {
                Quaternion orientation = Quaternion.Identity;
                Vector3 position = launchPoints[currentLaunchPoint];
                AdvanceLaunchPoint();
                Vector3 direction = launchPoints[currentLaunchPoint] - position;
                direction.Normalize();
                direction *= rusherSettings.ThrusterSystemSettings.MaxSpeed;
                Rusher rusher = new Rusher(position, direction, orientation,
                    rusherSettings, parameters.rusherRadius);
                //for some reason, "Forward" is NOT the forward vector for the ship...
                //god knows why...
                Matrix matt = Matrix.CreateLookAt(Vector3.Zero, -direction, Vector3.Up);
                matt = Matrix.Transpose(matt);
                rusher.Orientation = Quaternion.CreateFromRotationMatrix(matt);
                GamePlayManager.AddDynamicGameEntity(rusher);
                shipCount++;
                rusherTicker = 0;
            }
        }

        /// <summary>
        /// Same scheme as AddRusherAroundPlayers, using the blaster distance, speed and radius; the
        /// blaster constructor also takes the settings tag.
        /// </summary>
        private void AddBlasterAroundPlayers()
        {
            if (blasterTicker >= ONE_MINUTE / parameters.blaster_productionRate)
            {
                int shooterIndex = random.Next(0, 
                    Globals.alphaMorph.GameStateManager.GamePlayManager.Alphas.Count);
                Vector3 position = GetPositionAroundAlpha(parameters.blaster_spawnDistance, shooterIndex);
                Vector3 direction = gamePlayerManager.Alphas[shooterIndex].Position - position;
                direction.Normalize();
                direction *= blasterSettings.ThrusterSystemSettings.MaxSpeed;

                Blaster blaster = new Blaster(blasterSettings.Tag, position, direction, Quaternion.Identity, blasterSettings,
                    parameters.blasterRadius);
                //for some reason, "Forward" is NOT the forward vector for the ship...
                //god knows why...
                Matrix matt = Matrix.CreateLookAt(Vector3.Zero, -direction, Vector3.Up);
                matt = Matrix.Transpose(matt);
                blaster.Orientation = Quaternion.CreateFromRotationMatrix(matt);
                GamePlayManager.AddDynamicGameEntity(blaster);
                shipCount++;
                blasterTicker = 0;
            }
        }

        /// <summary>
        /// Same launch-point scheme as the rushers. The shared currentLaunchPoint means rushers,
        /// blasters and grunts interleave along one rotation of the ring.
        /// </summary>
        private void AddBlasterAroundLaunchPoints()
        {
            if (launchPoints.Count > 0 && blasterTicker >= ONE_MINUTE / parameters.blaster_productionRate)
            {
                Quaternion orientation = Quaternion.Identity;
                Vector3 position = launchPoints[currentLaunchPoint];
                AdvanceLaunchPoint();
                Vector3 direction = launchPoints[currentLaunchPoint] - position;
                direction.Normalize();
                direction *= blasterSettings.ThrusterSystemSettings.MaxSpeed;
                Blaster blaster = new Blaster(blasterSettings.Tag, position, direction, orientation,
                    blasterSettings, parameters.blasterRadius);
                //for some reason, "Forward" is NOT the forward vector for the ship...
                //god knows why...
                Matrix matt = Matrix.CreateLookAt(Vector3.Zero, -direction, Vector3.Up);
                matt = Matrix.Transpose(matt);
                blaster.Orientation = Quaternion.CreateFromRotationMatrix(matt);
                GamePlayManager.AddDynamicGameEntity(blaster);
                shipCount++;
                blasterTicker = 0;
            }
        }

        /// <summary>
        /// Has no ticker check of its own and relies on AddGruntsIfNeeded having made it. The
        /// patrol list always holds five points: the origin, then four points at worldRadius / 3
        /// along two axes of a randomly chosen plane.
        /// </summary>
        private void AddGruntAroundPlayers()
        {

            int shooterIndex = random.Next(0, 
                    Globals.alphaMorph.GameStateManager.GamePlayManager.Alphas.Count);
 
            Vector3 position = GetPositionAroundAlpha(parameters.grunt_spawnDistance, shooterIndex);
            Vector3 direction = gamePlayerManager.Alphas[shooterIndex].Position - position;
            direction.Normalize();
            direction *= gruntSettings.ThrusterSystemSettings.MaxSpeed;

            //create a list from the launch points
            List<Vector3> gruntLaunchPoints = new List<Vector3>();
            //whether random or not, add the forward drone
            gruntLaunchPoints.Add(Vector3.Zero);
            // 0 picks the XY plane (up, right, down, left), 1 the XZ plane (forward, right,
            // backward, left) and 2 the YZ plane (forward, up, backward, down). With worldRadius
            // 900, the points lie 300 units from the origin.
            int fourOrThree = random.Next(0, 3);
            if (fourOrThree == 0)
            {
                gruntLaunchPoints.Add(Vector3.Up * (float)parameters.worldRadius / 3.0f);
                gruntLaunchPoints.Add(Vector3.Right * (float)parameters.worldRadius / 3.0f);
                gruntLaunchPoints.Add(Vector3.Down * (float)parameters.worldRadius / 3.0f);
                gruntLaunchPoints.Add(Vector3.Left * (float)parameters.worldRadius / 3.0f);
            }
            else if (fourOrThree == 1)
            {
                gruntLaunchPoints.Add(Vector3.Forward * (float)parameters.worldRadius / 3.0f);
                gruntLaunchPoints.Add(Vector3.Right * (float)parameters.worldRadius / 3.0f);
                gruntLaunchPoints.Add(Vector3.Backward * (float)parameters.worldRadius / 3.0f);
                gruntLaunchPoints.Add(Vector3.Left * (float)parameters.worldRadius / 3.0f);
            }
            else if (fourOrThree == 2)
            {
                gruntLaunchPoints.Add(Vector3.Forward * (float)parameters.worldRadius / 3.0f);
                gruntLaunchPoints.Add(Vector3.Up * (float)parameters.worldRadius / 3.0f);
                gruntLaunchPoints.Add(Vector3.Backward * (float)parameters.worldRadius / 3.0f);
                gruntLaunchPoints.Add(Vector3.Down * (float)parameters.worldRadius / 3.0f);
            }
            
            Grunt grunt = new Grunt(gruntSettings.Tag, position, direction, Quaternion.Identity, gruntSettings,
                parameters.gruntRadius, gruntLaunchPoints);
            //for some reason, "Forward" is NOT the forward vector for the ship...
            //god knows why...
            Matrix matt = Matrix.CreateLookAt(Vector3.Zero, -direction, Vector3.Up);
            matt = Matrix.Transpose(matt);
            grunt.Orientation = Quaternion.CreateFromRotationMatrix(matt);
            GamePlayManager.AddDynamicGameEntity(grunt);
            shipCount++;
            gruntTicker = 0;
        }

        /// <summary>
        /// Needs carrier to be set, because the direction runs from carrier.Position toward the
        /// next launch point rather than from the spawn point.
        /// </summary>
        private void AddGruntAroundLaunchPoints()
        {
            if (launchPoints.Count > 0 && gruntTicker >= ONE_MINUTE / parameters.grunt_productionRate)
            {
                Quaternion orientation = Quaternion.Identity;
                Vector3 position = launchPoints[currentLaunchPoint];
                AdvanceLaunchPoint();
                Vector3 direction = launchPoints[currentLaunchPoint] - carrier.Position;
                direction.Normalize();
                direction *= gruntSettings.ThrusterSystemSettings.MaxSpeed;

                //create a list from the launch points
                List<Vector3> gruntLaunchPoints = new List<Vector3>();

                // Adds two patrol points for each launch point. The first is the launch point
                // pushed outward by its own offset from the carrier, that is 2 * point - carrier;
                // the second is one of four points at the carrier's radius above, right of, below
                // or left of it. With the carrier at (0, 800, 0) and a point at (0, 900, 0), the
                // first is (0, 1000, 0).
                for (int i = 0; i < launchPoints.Count; ++i)
                {
                    gruntLaunchPoints.Add(launchPoints[i] + (launchPoints[i] - carrier.Position));
                    // Random.Next(0, 4) returns 0 to 3, so exactly one branch runs.
                    int firstDirection = random.Next(0, 4);
                    if (firstDirection == 0)
                    {
                        gruntLaunchPoints.Add(carrier.Position + Vector3.Up * carrier.Radius);
                    }
                    else if (firstDirection == 1)
                    {
                        gruntLaunchPoints.Add(carrier.Position + Vector3.Right * carrier.Radius);
                    }
                    else if (firstDirection == 2)
                    {
                        gruntLaunchPoints.Add(carrier.Position + Vector3.Down * carrier.Radius);
                    }
                    else if (firstDirection == 3)
                    {
                        gruntLaunchPoints.Add(carrier.Position + Vector3.Left * carrier.Radius);
                    }
                }

                Grunt grunt = new Grunt(gruntSettings.Tag, position, direction, orientation,
                    gruntSettings, parameters.gruntRadius, gruntLaunchPoints);
                //for some reason, "Forward" is NOT the forward vector for the ship...
                //god knows why...
                Matrix matt = Matrix.CreateLookAt(Vector3.Zero, -direction, Vector3.Up);
                matt = Matrix.Transpose(matt);
                grunt.Orientation = Quaternion.CreateFromRotationMatrix(matt);
                GamePlayManager.AddDynamicGameEntity(grunt);
                shipCount++;
                gruntTicker = 0;
            }
        }

        /// <summary>
        /// Adds elapsed seconds only for types whose unlock threshold is met; the carrier and
        /// juggernaut have no ticker here.
        /// </summary>
        private void UpdateClocks(GameTime gameTime)
        {
            if (upgradesCurrentStage >= parameters.grunt_numUpgradesToUnlock)
            {
                gruntTicker = gruntTicker + (float)(gameTime.ElapsedGameTime.TotalSeconds);
            }
            if (upgradesCurrentStage >= parameters.blaster_numUpgradesToUnlock)
            {
                blasterTicker = blasterTicker + (float)(gameTime.ElapsedGameTime.TotalSeconds);
            }
            if (upgradesCurrentStage >= parameters.rusher_numUpgradesToUnlock)
            {
                rusherTicker = rusherTicker + (float)(gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        /// <summary>
        /// Falls back to the world origin, with no random offset, when alphaIndex is past the end
        /// of the player list.
        /// </summary>
        private Vector3 GetPositionAroundAlpha(float distance, int alphaIndex)
        {
            if (gamePlayerManager.Alphas.Count > alphaIndex)
            {
                return GetRandomPositionAroundPoint(gamePlayerManager.Alphas[alphaIndex].Position, distance);
            }
            return Vector3.Zero;
        }

        /// <summary>
        /// Yaw is uniform in [0, 2π) and pitch in [0, π/2). Pitching Forward by a non-negative
        /// angle gives an offset whose Y is sin(pitch), and yaw about Y keeps that value. The point
        /// therefore lies exactly distance away on the upper half of a sphere, never below the
        /// given position. Pitch 0 gives a horizontal offset; pitch near π/2 gives one nearly
        /// straight up.
        /// </summary>
        private Vector3 GetRandomPositionAroundPoint(Vector3 position, float distance)
        {
            double yawAngle = random.NextDouble() * MathHelper.Pi * 2;
            double pitchAngle = random.NextDouble() * MathHelper.PiOver2;
            return position + (Vector3.Transform(Vector3.Forward,
                Quaternion.CreateFromYawPitchRoll((float)yawAngle, (float)pitchAngle, 0))) * distance;
        }

        /// <summary>
        /// Wraps to 0 after the last index; with three points the index goes 0, 1, 2, 0.
        /// </summary>
        private void AdvanceLaunchPoint()
        {
            currentLaunchPoint++;
            if (currentLaunchPoint > launchPoints.Count - 1)
                currentLaunchPoint = 0;
        }

		#endregion
	}
}
