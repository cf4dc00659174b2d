/*
 * Shows an upgrade screen for one player. The screen is a grid of four system rows by six level
 * columns of checkboxes. The grid mirrors the ship's thruster, shield, laser and missile levels,
 * and the screen also shows energy cost predictions and upgrade progress for the stage.
 * LoadContent builds systemArray and textLabels from texture and font sizes, so it must run before
 * Update, HandleInput or Draw, which index them. Each Update reads the ship levels back into the
 * grid through RedrawArray and Populate, and caches the selected cell's energy change in bar
 * pixels. HandleInput moves the cursor with the left stick and turns A into a morph request, and
 * Draw uses the same cursor and cached values to choose its prompt.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using AlphaMorph.MenuSystem;
using AlphaMorph.Gameplay;

namespace AlphaMorph
{
    class MorphScreen : MenuScreen
    {
        /// <summary>
        /// Columns per system. Populate treats the level as the count of checked boxes, so a level of
        /// 6 fills a whole row and leaves no upgrade box.
        /// </summary>
        private const int MAX_SYSTEM_LEVEL = 6;
        /// <summary>
        /// Row count of the grid. Rows are indexed by the *_INDEX constants below, and the same row
        /// index selects the text label and the description row.
        /// </summary>
        private const int SYSTEMS = 4;

        //Strings
        private const string UPGRADE = "UPGRADE";
        private const string DOWNGRADE = "DOWNGRADE";
        private const string A_BUTTON = "'";

        /// <summary>
        /// Row order from the top of the screen: thruster, shield, laser, missile. The rows are
        /// drawn at startingHeight + offset * index, so a smaller index sits higher.
        /// </summary>
        private const int THRUSTER_INDEX = 0;
        private const int SHIELD_INDEX = 1;
        private const int LASER_INDEX = 2;
        private const int MISSILE_INDEX = 3;

        /// <summary>
        /// Minimum time in milliseconds between cursor moves while the stick is held. Update
        /// accumulates elapsed time in ticker against this value.
        /// </summary>
        private const int CONTROLLER_DELAY = 100;

        //strings
        const string LASER = "LASER";
        const string MISSILE = "MISSILE";
        const string SHIELD = "SHIELD";
        const string THRUSTER = "THRUSTER";

        //energy
        private const string ENERGY = "ENERGY";
        private const string COST = "COST";
        private const string REFUND = "REFUND";
        private const string PROJECTED = "PROJECTED";

        private const string NOT_ENOUGH_ENERGY = "NOT ENOUGH ENERGY";
        private const string NOT_AVAILABLE = "NOT AVAILABLE";
        private const string PROGRESS = "UPGRADES THIS LEVEL:";

        //gauge sizes
        private const int UPGRADE_BAR_HEIGHT = 28;
        private const int UPGRADE_BAR_WIDTH = 160;
        private const int UPGRADE_BAR_OFFSET = 28;

        private Player player;
        private Texture2D swatch;

        //the array for making morph selections
        private MenuEntryCheckbox[,] systemArray;
        /// <summary>
        /// Indexed [system row, level column], the same shape as systemArray. Draw shows the entry
        /// under the cursor.
        /// </summary>
        private String[,] systemDescription;

        private TextLabel[] textLabels;

        //Ship morphing
        private Model model;

        /// <summary>
        /// Milliseconds accumulated since the last poll window opened. Update and
        /// UpdateArrayPosition both reset it to zero.
        /// </summary>
        private int ticker;
        private bool allowPoll;        //need these when using the 4-way digital pad

        //needed for drawing strings and boxes
        private int startingPosition;
        private int startingHeight; //need this for sizing, overall starting height for array
        private int textStartingPosition;
        private int offset;

        //sizing for drawing bars
        private int maxEnergyBarHeight;
        /// <summary>
        /// The ship's current energy scaled to pixels of maxEnergyBarHeight. Draw compares it
        /// against energyDifferential, which Update puts in the same units.
        /// </summary>
        private int currentEnergy;
        /// <summary>
        /// After Update this holds the selected cell's cost or refund in bar pixels, not in energy
        /// units. A negative value means a refund.
        /// </summary>
        private float energyDifferential;

        private TextLabel progressLabel;
        private TextLabel energyLabel;
        private Vector2 progressBarPosition;
        private int progressWidth;
        private int progressHeight;
        private int progressOffset;

        //the dpad
        private Texture2D dpad;

        private bool energyPermitsUpgrade = true;

        protected Texture2D iconMissile;
        protected Texture2D iconLaser;
        protected Texture2D iconShield;
        protected Texture2D iconThruster;
        protected Texture2D iconBackdrop;

        protected Rectangle iconThrusterLocation;
        protected Rectangle iconLaserLocation;
        protected Rectangle iconShieldLocation;
        protected Rectangle iconMissileLocation;

        private Rectangle dpadTarget;

        private SpriteFont tickerFont;

        private SpriteFont font;

        /// <summary>
        /// X is the system row and Y is the level column. HandleInput keeps exactly one cell marked
        /// IsSelected at this position.
        /// </summary>
        private ArrayPosition arrayPosition = new ArrayPosition(0, 0);

        /******************************************/
        public MorphScreen(Player player)
            : base("Morph Selection", MenuType.LIST)
        {
            this.player = player;

            // Each row lists the text for levels 0 to 5 of one system, in row index order. The
            // cursor's column picks the entry, whether or not that box is checked.
            systemDescription = new String[SYSTEMS, MAX_SYSTEM_LEVEL] { 
                { "BASIC THRUSTER" , "MINOR INCREASE IN SPEED AND HANDLING", "MODERATE INCREASE IN SPEED AND HANDLING", 
                    "MAJOR INCREASE IN SPEED AND HANDLING", "SIGNIFICANT INCREASE IN SPEED AND HANDLING", "MAXIMUM SPEED AND HANDLING" },
                { "BASIC SHIELD" , "MINOR INCREASE IN DEFENSE, EMP STUN LENGTHENED", "MODERATE INCREASE IN DEFENSE, EMP STUN LENGTHENED", 
                    "MAJOR INCREASE IN DEFENSE, EMP STUN LENGTHENED", "SIGNIFICANT INCREASE IN DEFENSE, EMP STUN LENGTHENED", "MAXIMUM DEFENSE" },
                { "BASIC LASER" , "ENHANCED LASER", "BASIC DOUBLE BEAM", 
                    "ENHANCED DOUBLE BEAM", "BASIC TRI-BEAM", "ULTIMATE TRI-BEAM" },
                { "TWO BASIC MISSILES WITH MINOR TRACKING" , "TWO MISSILES WITH MINOR TRACKING", "FOUR MISSILES WITH BASIC TRACKING", 
                    "FOUR MSSILES WITH ENHANCED TRACKING", "SIX MISSILES WITH ENHANCED TRACKING", "SIX POWERFUL MISSILES WITH EXCEPTIONAL TRACKING" }
            };
        }

        /******************************************/
        public override void LoadContent()
        { 
            //load each texture
            base.LoadContent();
            // The checkbox textures are static members of MenuEntryCheckbox, so one assignment
            // serves every box. They must be loaded before startingHeight reads Checked.Height
            // below.
            font = Globals.alphaMorph.Content.Load<SpriteFont>("Fonts/energydiskfont");
            swatch = Globals.alphaMorph.Content.Load<Texture2D>("Hud elements\\swatch");
            MenuEntryCheckbox.Checked = Globals.alphaMorph.Content.Load<Texture2D>("Textures\\checked");
            MenuEntryCheckbox.Unchecked = Globals.alphaMorph.Content.Load<Texture2D>("Textures\\unchecked");

            iconLaser = content.Load<Texture2D>("Hud elements//Cockpit//lazer_icon");
            iconMissile = content.Load<Texture2D>("Hud elements//Cockpit//missle_icon");
            iconShield = content.Load<Texture2D>("Hud elements//Cockpit//shield_icon");
            iconThruster = content.Load<Texture2D>("Hud elements//Cockpit//engine_icon");
            // The backdrop must be loaded before offset is taken from its width. Every grid, icon
            // and label spacing is a multiple of offset.
            iconBackdrop = content.Load<Texture2D>("Hud elements//Cockpit//icon_backdrop");

            dpad = content.Load<Texture2D>("Textures//Menu//ControllerImage//d_pad_legend");

            //calculate height, based upon viewport
            Viewport viewport = Globals.alphaMorph.GraphicsDevice.Viewport;
            Rectangle titleSafe = viewport.TitleSafeArea;
            // The grid top sits 4.5 checkbox heights above the safe area's vertical centre. For
            // example, a centre at 360 with a box height of 32 gives 360 - 144 = 216.
            startingHeight = (int)(titleSafe.Center.Y - MenuEntryCheckbox.Checked.Height * 1.5 * 3);

            //card-based upgrade boxes are 50% bigger (an arbitrary number).
            offset = (int)(MenuEntryCheckbox.Checked.Width * 1.5);

            //upgrade boxes are as big as the icon backdrop.
            offset = iconBackdrop.Width;

            //these guys are intersting
            textStartingPosition = GetStartingPosition(new String[] { LASER, MISSILE, SHIELD, THRUSTER, PROGRESS });
            // Widest label width in pixels plus one cell width. Later steps measure leftward from
            // the grid with this value.
            textStartingPosition += offset;

            textLabels = new TextLabel[]
            {
                new TextLabel(new Vector2(startingPosition - textStartingPosition, startingHeight), THRUSTER                      ,  Color.Yellow)
               ,new TextLabel(new Vector2(startingPosition - textStartingPosition, startingHeight + offset), SHIELD              ,  Color.Blue)
               ,new TextLabel(new Vector2(startingPosition - textStartingPosition, startingHeight + (offset * 2)), LASER         ,  Color.Red)
               ,new TextLabel(new Vector2(startingPosition - textStartingPosition, startingHeight + (offset * 3)), MISSILE       ,  Color.Green)
            };
            tickerFont = content.Load<SpriteFont>("Hud elements//Cockpit//digi");

            // dpad array
            int topIconYPosition = GetIconYPosition(THRUSTER_INDEX);
            // The bottom edge of the missile icon. Together with the top of the thruster icon it
            // bounds the column of icons that the d-pad legend is scaled to span.
            int bottomIconYPosition = GetIconYPosition(MISSILE_INDEX) + iconMissile.Height;
            // Scale factor that makes the d-pad image as tall as the icon column. For example,
            // icons spanning from 100 to 400 with an image 150 tall give a scale of 2.0.
            float percentScale = (bottomIconYPosition - topIconYPosition) / (dpad.Height + 0.0f);
            // Passing the negative scaled d-pad width yields centreX - (6 * offset - dpadWidth) /
            // 2. For example, a centre of 640, offset 64 and width 100 give 640 - 142 = 498.
            startingPosition = GetButtonStartingPosition((int)-(dpad.Width * percentScale));
            // The legend sits left of the icon column, which is itself one cell left of the grid.
            // With the example above it starts at 498 - 64 - 100 = 334.
            dpadTarget = new Rectangle(startingPosition - (offset) - (int)(dpad.Width * percentScale), topIconYPosition, (int)(dpad.Width * percentScale), (int)(dpad.Height * percentScale));

            /*************cost************************/

            int barLength = offset * MAX_SYSTEM_LEVEL / player.UpgradesRequiredPerStage;
            textStartingPosition += (iconBackdrop.Width);

            // The upgrade progress row is split into UpgradesRequiredPerStage segments spanning
            // six cells, so that count must not be zero. Each segment keeps 80% of its slot as bar
            // and 20% as gap; progressOffset also serves as the bar's height. For example, offset
            // 64 and 4 upgrades give 96-pixel slots: 77 wide plus a 19 gap.
            progressOffset = (int)(barLength * 0.2);
            progressWidth = barLength - progressOffset;

            energyLabel = new TextLabel(new Vector2(startingPosition + offset * 8 + 10, startingHeight + maxEnergyBarHeight / 2), ENERGY, Color.White);

            // Draw reads only X from this vector; the row's Y comes from progressHeight, which is
            // set on the next line.
            progressBarPosition = new Vector2(startingPosition, progressHeight);
            // The progress segments sit one cell above the top of the grid.
            progressHeight = startingHeight - (offset);
            // The caption is raised 1.5 text heights above the segments so it clears them.
            progressLabel = new TextLabel(new Vector2(startingPosition, progressHeight - font.MeasureString(PROGRESS).Y * 1.5f), PROGRESS, Color.White);

            // Each row is one system and each column one level. Box [j, i] is placed i cells right
            // and j cells down from the grid origin.
            systemArray = new MenuEntryCheckbox[SYSTEMS, MAX_SYSTEM_LEVEL];

            for (int j = 0; j < SYSTEMS; j++)
            {
                for (int i = 0; i < MAX_SYSTEM_LEVEL; i++)
                {
                    systemArray[j, i] = new MenuEntryCheckbox(new Vector2(startingPosition + offset * i, startingHeight + offset * j));
                    systemArray[j, i].Selected += new EventHandler<EventArgs>(CheckBoxSelected);
                }
            }

            /************Create System icons*******************************/
            iconLaserLocation = new Rectangle(startingPosition - offset, GetIconYPosition(LASER_INDEX), iconLaser.Width, iconLaser.Height);
            // Every icon is one cell left of the grid, vertically aligned with its row's label
            // through GetIconYPosition.
            iconMissileLocation = new Rectangle(startingPosition - offset, GetIconYPosition(MISSILE_INDEX), iconMissile.Width, iconMissile.Height);
            iconShieldLocation = new Rectangle(startingPosition - offset, GetIconYPosition(SHIELD_INDEX), iconShield.Width, iconShield.Height);
            iconThrusterLocation = new Rectangle(startingPosition - offset, GetIconYPosition(THRUSTER_INDEX), iconThruster.Width, iconThruster.Height);

            // Max bar height is as big as an fully-checked array + 1.5 "check spaces"
            // for each icon present (4 icons).
            maxEnergyBarHeight = (int)((4 * (MenuEntryCheckbox.Checked.Height)) + (3 * (MenuEntryCheckbox.Checked.Height * 0.5)));
        }

        /// <summary>
        /// Returns the label's bottom edge minus half the backdrop height, so the icon straddles
        /// the baseline of the row's label. It needs textLabels and font to be set already.
        /// Example: label Y 280, text height 20, backdrop 64 gives 280 + 20 - 32 = 268.
        /// </summary>
        private int GetIconYPosition(int pos)
        {
            return (int)(textLabels[pos].Position.Y + font.MeasureString(textLabels[pos].LabelText).Y - (iconBackdrop.Height / 2));
        }

        /// <summary>
        /// Centres a span of initialPosition plus six cell widths on the title-safe centre and
        /// returns its left edge. The division is integer division, so odd spans round toward zero.
        /// </summary>
        private int GetButtonStartingPosition(int initialPosition)
        {
            return (Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Center.X - (initialPosition + offset * (MAX_SYSTEM_LEVEL - 1 + 1)) / 2);
        }

        /******************************************/
        private int GetStartingPosition(String[] labels)
        {
            // Returns the pixel width of the widest label, truncated. An empty array returns 0.
            int maxNumber = 0;
            foreach (String label in labels)
            {
                Vector2 size = font.MeasureString(label);
                if (size.X > maxNumber)
                {
                    maxNumber = (int)size.X;
                }
            }
            return maxNumber;
        }


        /******************************************/
        private void CheckBoxSelected(object sender, EventArgs e)
        {
            
        }

        /******************************************/
        public override void Update(GameTime gameTime, bool otherProgramHasFocus, bool coveredByOtherScreen)
        { 
            // The morphing models are advanced here even though the screen covers gameplay, so the
            // ship shown in Draw keeps animating.
            player.PlayerShip.UpdateMorphingModels(gameTime);

            //the hud update uses the playerscore and age update
            player.Hud.UpdateValues(player.PlayerShip, player.BattleVictories);
            player.Hud.Update(gameTime);

            // The grid is rebuilt from the ship every frame, so a morph applied by HandleInput
            // shows up on the next Update without any bookkeeping on this screen.
            RedrawArray();
            // Converts the energy fraction into bar pixels. For example, 80 of 100 energy with a
            // 176-pixel bar gives 140.
            currentEnergy = (int)(maxEnergyBarHeight * (player.PlayerShip.Energy / player.PlayerShip.MaxEnergy));
            energyDifferential = GetEnergyDifferential();
            // Caps a refund at the room left below MaxEnergy. For example, energy 80, max 100 and
            // a -30 refund give -(-30) + 80 = 110 >= 100, so the value becomes -20.
            energyDifferential = (-(energyDifferential) + player.PlayerShip.Energy >= player.PlayerShip.MaxEnergy) ? -(player.PlayerShip.MaxEnergy - player.PlayerShip.Energy) : (energyDifferential);
            // Converts the cost or refund to bar pixels, truncated. For example, -20 of 100 on a
            // 176-pixel bar gives -35.
            energyDifferential = (int)(maxEnergyBarHeight * (energyDifferential/player.PlayerShip.MaxEnergy));

            //join poll method & seperate the polling delay using a ticker
            ticker += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Opens one poll window per CONTROLLER_DELAY of game time. UpdateArrayPosition
            // consumes the window when it moves the cursor.
            if (ticker > CONTROLLER_DELAY)
            {
                allowPoll = true;
                ticker = 0;
            }
        }

        /*        * ENERGY PREDICTIONS HAPPEN HERE*/
        private int GetEnergyDifferential()
        {
            // Returns the selected system's cost only when the cursor is on a box that Populate
            // can enable: the first unchecked box (upgrade cost) or the last checked box past
            // column 0 (downgrade cost). Anything else returns 0. Draw treats a negative result as
            // a refund. Example: at laser level 3, column 3 gives LaserUpgradeCost, column 2 gives
            // LaserDowngradeCost, and column 1 gives 0.
            int energyDifferential = 0;
            if (arrayPosition.X == LASER_INDEX)
            {
                // The && binds tighter than ||, so the column 0 exclusion applies only to the
                // downgrade case; column 0 at level 0 still gives the upgrade cost.
                if (arrayPosition.Y == player.PlayerShip.LaserLevel || arrayPosition.Y == player.PlayerShip.LaserLevel - 1 && arrayPosition.Y > 0)
                {
                    energyDifferential = systemArray[arrayPosition.X, arrayPosition.Y].IsChecked ? player.PlayerShip.LaserDowngradeCost : player.PlayerShip.LaserUpgradeCost;
                }
            }
            else if (arrayPosition.X == MISSILE_INDEX)
            {
                if (arrayPosition.Y == player.PlayerShip.MissileLevel || arrayPosition.Y == player.PlayerShip.MissileLevel - 1 && arrayPosition.Y > 0)
                {
                    energyDifferential = systemArray[arrayPosition.X, arrayPosition.Y].IsChecked ? player.PlayerShip.MissileDowngradeCost : player.PlayerShip.MissileUpgradeCost;
                }
            }
            else if (arrayPosition.X == SHIELD_INDEX)
            {
                if (arrayPosition.Y == player.PlayerShip.ShieldLevel || arrayPosition.Y == player.PlayerShip.ShieldLevel - 1 && arrayPosition.Y > 0)
                {
                    energyDifferential = systemArray[arrayPosition.X, arrayPosition.Y].IsChecked ? player.PlayerShip.ShieldDowngradeCost : player.PlayerShip.ShieldUpgradeCost;
                }
            }
            else if (arrayPosition.X == THRUSTER_INDEX)
            {
                if (arrayPosition.Y == player.PlayerShip.ThrusterLevel || arrayPosition.Y == player.PlayerShip.ThrusterLevel - 1 && arrayPosition.Y > 0)
                {
                    energyDifferential = systemArray[arrayPosition.X, arrayPosition.Y].IsChecked ? player.PlayerShip.ThrusterDowngradeCost : player.PlayerShip.ThrusterUpgradeCost;
                }
            }

            return energyDifferential;
        }

        /******************************************/
        private void RedrawArray()
        {
            // Every box is disabled first, so after Populate only a row's next box and, from level
            // 2 up, its last checked box can be chosen.
            for(int j = 0; j < SYSTEMS; j++)
            {
                for(int i = 0; i < MAX_SYSTEM_LEVEL; i++)
                {
                    systemArray[j,i].IsEnabled = false;
                }   
            }

            Populate(LASER_INDEX, player.PlayerShip.LaserLevel, player.PlayerShip.LaserUpgradeCost);
            Populate(MISSILE_INDEX, player.PlayerShip.MissileLevel, player.PlayerShip.MissileUpgradeCost);
            Populate(SHIELD_INDEX, player.PlayerShip.ShieldLevel, player.PlayerShip.ShieldUpgradeCost);
            Populate(THRUSTER_INDEX, player.PlayerShip.ThrusterLevel, player.PlayerShip.ThrusterUpgradeCost);
        }

        /******************************************/
        private void Populate(int SYSTEM, int level, int upgradeCost)
        {
            for (int i = 0; i < level; i++)
            {
                systemArray[SYSTEM, i].IsChecked = true; 
            }
            for (int j = level; j < MAX_SYSTEM_LEVEL; j++)
            {
                systemArray[SYSTEM,j].IsChecked = false;
            }

            if (level < MAX_SYSTEM_LEVEL)
            {
                // The next box is enabled only when energy strictly exceeds its upgrade cost and
                // the stage's upgrade quota is not yet met; no upgrades at all also counts as not
                // met. At exactly equal energy it stays disabled.
                systemArray[SYSTEM, level].IsEnabled = player.PlayerShip.Energy > upgradeCost 
                                                    && (player.PlayerShip.TotalUpgrades == 0 
                                                        || player.Hud.PlayerPanel.UpgradesAchieved != player.PlayerShip.UpgradesRequiredThisStage);
            }
            // The last checked box can be enabled for downgrading only when level is 2 or more, so
            // a system never drops below level 1 through the grid. Level 0 skips this step.
            if (level - 1 >= 0)
                systemArray[SYSTEM, level - 1].IsEnabled = level - 1 > 0;
        }

        /******************************************/
        public override void HandleInput()
        {
            // If the alpha player has tried to shoot... use this as a buttonpress
            systemArray[arrayPosition.X, arrayPosition.Y].IsSelected = false;
            // The old cell is deselected before the move and the new one selected after, so only
            // one box is highlighted even when the cursor stays put.
            UpdateArrayPosition();
            systemArray[arrayPosition.X, arrayPosition.Y].IsSelected = true;

            PlayerIndex playerIndex;

            // A fires the system we are wishing to modify
            if (input.ButtonJustPressed(Buttons.A, ControllingPlayer, out playerIndex))
            {
                // The A button goes through the grid, so it acts only on an enabled box and its
                // direction comes from the box's check state.
                SystemModificationRequested();
            }

            //keypresses
            if (input.ButtonJustPressed(Buttons.DPadUp, ControllingPlayer, out playerIndex))
            {
                // The d-pad directions match the legend image drawn at dpadTarget. Each one asks
                // for a one-level upgrade without consulting the grid's IsEnabled flags.
                player.PlayerShip.AttemptThrusterMorph(1);
            }
            if (input.ButtonJustPressed(Buttons.DPadLeft, ControllingPlayer, out playerIndex))
            {
                player.PlayerShip.AttemptShieldMorph(1);
            }
            if (input.ButtonJustPressed(Buttons.DPadRight, ControllingPlayer, out playerIndex))
            {
                player.PlayerShip.AttemptLaserMorph(1);
            }
            if (input.ButtonJustPressed(Buttons.DPadDown, ControllingPlayer, out playerIndex))
            {
                player.PlayerShip.AttemptMissileMorph(1);
            }
            
            if (WasCancelRequested(ControllingPlayer, out playerIndex))
            {
                // OnCancel raises GameUnpaused before the base class closes the screen.
                OnCancel(playerIndex);
            }           
        }


        /*        * Uses information from the array position to 
                determine what system the modification is using to
                upgrade and what the modification states will be,
                this event is then sent to the player ship*/   
        private void SystemModificationRequested()
        {
            // Only allow shooting if it's active/visible/etc on the screen
            if (systemArray[arrayPosition.X, arrayPosition.Y].IsEnabled)
            {
                // An enabled checked box can only be the last checked one, so it means a
                // downgrade; an enabled unchecked box is the next level, so it means an upgrade.
                int direction = 1;

                // The system has modified itself to NO do the next part of its
                // Enabled stage IF it is still checked. IsChecked will hold
                // the new info, prior to the check state magically changing.
                if (systemArray[arrayPosition.X, arrayPosition.Y].IsChecked)
                    direction = -1;

                int energyDifferential = GetEnergyDifferential();

                if (arrayPosition.X == LASER_INDEX)
                {
                    player.PlayerShip.AttemptLaserMorph(direction);
                }
                else if (arrayPosition.X == MISSILE_INDEX)
                {
                    player.PlayerShip.AttemptMissileMorph(direction);
                }
                else if (arrayPosition.X == SHIELD_INDEX)
                {
                    player.PlayerShip.AttemptShieldMorph(direction);
                }
                else if (arrayPosition.X == THRUSTER_INDEX)
                {
                    player.PlayerShip.AttemptThrusterMorph(direction);
                }
            }
        }

        /******************************************/
        private void UpdateArrayPosition()
        {
            /* X = i = weapons in array, Y = j = power sources*/
            int i = arrayPosition.X;
            // The left stick drives the cursor. Vertical tilt changes the row and horizontal tilt
            // changes the column, whichever axis is larger.
            int j = arrayPosition.Y;

            int arrayX = i;
            int arrayY = j;

            // ControllingPlayer must have a value here; reading Value on an empty nullable throws
            // InvalidOperationException.
            Vector2 sticksPosition = input.GamePadStates[(int)ControllingPlayer.Value].ThumbSticks.Left;

            //digital gamepad controls, 4-way
            if (Math.Abs(sticksPosition.X) < Math.Abs(sticksPosition.Y))
            {
                // Stick Y is positive when pushed up, so pushing up decreases the row index and
                // moves toward the thruster row drawn at the top.
                int joydir = Math.Sign(sticksPosition.Y);
                arrayX -= joydir;
                // A move past the edge of the grid is ignored rather than wrapped.
                if (0 <= arrayX && arrayX < SYSTEMS)
                    i = arrayX;
            }
            else if (Math.Abs(sticksPosition.Y) < Math.Abs(sticksPosition.X))
            {
                int joydir = Math.Sign(sticksPosition.X);
                arrayY += joydir;
                if (0 <= arrayY && arrayY < MAX_SYSTEM_LEVEL)
                    j = arrayY;
            }
            else
            {
                // A centred stick, or exactly equal tilt on both axes, restarts the delay. The
                // next push then moves the cursor once the ticker passes CONTROLLER_DELAY, and a
                // held push repeats at that interval.
                allowPoll = true;
                ticker = 0;
            }
            if (allowPoll)
            {
                // The new cell is committed only inside a poll window; outside one the computed
                // move is discarded and the stick is read again on the next call.
                arrayPosition.X = i;
                arrayPosition.Y = j;
                allowPoll = false;
            }
        }

        /******************************************/
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The unpause event is raised before the base class handles the cancel.
            eventManager.GameUnpaused.Invoke(this, EventArgs.Empty);
            base.OnCancel(playerIndex);    
        }

        /******************************************/
        public override void Draw(GameTime gameTime)
        {
            // The ship and HUD are drawn first, so the dimming swatch and the grid are layered
            // over them.
            player.PlayerShip.Draw(gameTime, player.Camera, ref model, true);
            player.Hud.Draw(gameTime);

            spriteBatch.Begin();

            // Black at alpha 170 of 255 dims the player's viewport to about two thirds.
            spriteBatch.Draw(
                swatch,
                new Rectangle(
                    player.PlayerViewport.X,
                    player.PlayerViewport.Y,
                    player.PlayerViewport.Width,
                    player.PlayerViewport.Height),
                new Color(0, 0, 0, 170));

            // legend
            progressLabel.Draw(spriteBatch, font);
            // One segment per upgrade required this stage. Achieved upgrades are drawn dark blue
            // and the rest dark gray.
            for (int i = 0; i < player.UpgradesRequiredPerStage; i++)
            {
                Color c = Color.DarkGray;
                if (i < player.Hud.PlayerPanel.UpgradesAchieved)
                {
                    c = Color.DarkBlue;
                }
                Rectangle location = new Rectangle((int)progressBarPosition.X + ((progressWidth + progressOffset) * i), progressHeight, progressWidth, progressOffset);
                spriteBatch.Draw(swatch, location, c);
            }

            //dpad
            spriteBatch.Draw(dpad, dpadTarget, Color.White);

            // Passing max false with 1.0 draws each icon on its backdrop, tinted fully to its
            // row's colour.
            DrawIcon(iconLaser, iconLaserLocation, Color.Red, false, 1.0f);
            DrawIcon(iconMissile, iconMissileLocation, Color.Green, false, 1.0f);
            DrawIcon(iconShield, iconShieldLocation, Color.Blue, false, 1.0f);
            DrawIcon(iconThruster, iconThrusterLocation, Color.Yellow, false, 1.0f);


            for (int j = 0; j < SYSTEMS; j++)
            {
                for (int i = 0; i < MAX_SYSTEM_LEVEL; i++)
                {
                    systemArray[j, i].Draw(gameTime, spriteBatch);
                }
            }

            float energyLevel = player.PlayerShip.Energy / player.PlayerShip.MaxEnergy;
            // Unlike energyDifferential, this fraction uses the raw cost without the refund cap
            // from Update.
            float changeLevel = Math.Abs(GetEnergyDifferential()) / (player.PlayerShip.MaxEnergy + 0.0f);

            bool somethingMade = false;

            // The button glyph is drawn with controllerImageFont at half scale. Subtracting
            // arrowTranslation moves it 25 pixels right and 35 up from where the centred
            // glyph-plus-word group would put it.
            Vector2 arrowSize = controllerImageFont.MeasureString(A_BUTTON);
            Vector2 arrowTranslation = new Vector2(-25, 35);

            // An upgrade prompt needs a positive cost below current energy in bar pixels and an
            // unfilled stage quota. The projected fraction is energy minus cost; for example, 0.8
            // - 0.3 shows 50%.
            if (energyDifferential > 0 && energyDifferential < currentEnergy && player.Hud.PlayerPanel.NumberOfUpgrades != player.UpgradesRequiredPerStage)
            {
                DrawEnergyPanel(COST, Color.Red, changeLevel, Math.Abs(changeLevel - energyLevel));

                Vector2 upgradeSize = font.MeasureString(UPGRADE);
                spriteBatch.DrawString(controllerImageFont, A_BUTTON, new Vector2(player.PlayerViewport.TitleSafeArea.Center.X, startingHeight + offset * 4) - (new Vector2((arrowSize.X + upgradeSize.X) / 2, 0)) - arrowTranslation, Color.White, 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, UPGRADE, new Vector2(player.PlayerViewport.TitleSafeArea.Center.X, startingHeight + offset * 4) - (new Vector2((arrowSize.X + upgradeSize.X) / 2, 0)) + new Vector2(arrowSize.X, 0), Color.White);

                somethingMade = true;
            }
            else if (energyDifferential < 0)
            {
                // The projected fraction here is energy plus the uncapped refund, which can exceed
                // 1. DrawEnergyPercentage clamps it to 100%.
                DrawEnergyPanel(REFUND, Color.Green, changeLevel, changeLevel + energyLevel);

                Vector2 downgradeSize = font.MeasureString(DOWNGRADE);
                spriteBatch.DrawString(controllerImageFont, A_BUTTON, new Vector2(player.PlayerViewport.TitleSafeArea.Center.X, startingHeight + offset * 4) - (new Vector2((arrowSize.X + downgradeSize.X) / 2, 0)) - arrowTranslation, Color.White, 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, DOWNGRADE, new Vector2(player.PlayerViewport.TitleSafeArea.Center.X, startingHeight + offset * 4) - (new Vector2((arrowSize.X + downgradeSize.X) / 2, 0)) + new Vector2(arrowSize.X, 0), Color.White);

                somethingMade = true;
            }
            else if (energyDifferential >= currentEnergy)
            {
                Vector2 noEnergy = new Vector2(player.PlayerViewport.TitleSafeArea.Center.X - font.MeasureString(NOT_ENOUGH_ENERGY).X / 2, startingHeight + offset * 4);
                spriteBatch.DrawString(font, NOT_ENOUGH_ENERGY, noEnergy, Color.LightGray);

                somethingMade = true;
            }

            MenuEntryCheckbox curMenuEntry = systemArray[arrayPosition.X, arrayPosition.Y];
            // NOT AVAILABLE appears only when no prompt above was drawn and the cursor is on a
            // disabled, unchecked box. This covers the case of an upgrade blocked by the stage
            // quota.
            if (!somethingMade && !curMenuEntry.IsEnabled && !curMenuEntry.IsChecked)
            {
                Vector2 noEnergy = new Vector2(player.PlayerViewport.TitleSafeArea.Center.X - font.MeasureString(NOT_AVAILABLE).X / 2, startingHeight + offset * 4);
                spriteBatch.DrawString(font, NOT_AVAILABLE, noEnergy, Color.LightGray);
            }

            String curSystemDesc = systemDescription[arrayPosition.X, arrayPosition.Y];
            // Prompt, energy panel and description sit on the rows 4, 5 and 6 cells below the grid
            // top.
            spriteBatch.DrawString(font, curSystemDesc, new Vector2(player.PlayerViewport.TitleSafeArea.Center.X - (int)(font.MeasureString(curSystemDesc).X / 2), startingHeight + offset * 6), Color.GhostWhite);

            spriteBatch.End();
        }

        /// <summary>
        /// Lays out ENERGY, the cost or refund label, and PROJECTED as one centred line. ENERGY
        /// starts at the left edge of the line, the middle label is centred, and PROJECTED ends at
        /// the right edge. Example: widths 100, 80 and 120 give a total of 100 + 60 + 80 + 60 + 120
        /// = 420, so the groups start at centre - 210, centre - 40 and centre + 90.
        /// </summary>
        private void DrawEnergyPanel(String label, Color color, float dif, float projected)
        {
            int labelHeight = startingHeight + offset * 5;

            int energyLabelLength = CalculateLength(ENERGY);
            int labelLength = CalculateLength(label);
            int projectedLabelLength = CalculateLength(PROJECTED);

            int half = projectedLabelLength / 2;

            int totalLength = energyLabelLength + half + labelLength + half + projectedLabelLength;

            DrawEnergyPercentage(ENERGY, player.PlayerShip.Energy / player.PlayerShip.MaxEnergy, new Vector2(player.PlayerViewport.TitleSafeArea.Center.X - totalLength / 2, labelHeight), Color.Cyan);
            DrawEnergyPercentage(label, dif, new Vector2(player.PlayerViewport.TitleSafeArea.Center.X - labelLength / 2, labelHeight), color);
            DrawEnergyPercentage(PROJECTED, projected, new Vector2(player.PlayerViewport.TitleSafeArea.Center.X + (totalLength / 2 - projectedLabelLength), labelHeight), Color.Yellow);
        }

        /// <summary>
        /// The backdrop is drawn only for a non-max icon that is at least full. A max icon is drawn
        /// plain white; otherwise the tint fades from black to the given colour by percentFull.
        /// </summary>
        protected void DrawIcon(Texture2D icon, Rectangle location, Color color, bool max, float percentFull)
        {
            if (!max && percentFull >= 1)
            {
                spriteBatch.Draw(iconBackdrop, location, Color.White);
            }

            spriteBatch.Draw(icon, location, (max) ? Color.White : Color.Lerp(Color.Black, color, percentFull));
        }

        protected void DrawEnergyPercentage(String label, float energyLevel, Vector2 location, Color energyColor)
        {
            Vector2 labelSize = tickerFont.MeasureString(label);
            Vector2 fullPercentSize = tickerFont.MeasureString("100%");
            int margin = 2;

            // The black box starts 2 pixels right of the label and 2 above it, sized to hold
            // "100%" with a 2-pixel margin on each side, so the width stays the same for any
            // percentage.
            Rectangle percentBox = new Rectangle((int)(location.X + labelSize.X + margin), (int)(location.Y - margin), (int)(fullPercentSize.X + margin * 2), (int)(fullPercentSize.Y + margin * 2));

            spriteBatch.DrawString(tickerFont, label, location, Color.White);

            energyLevel = MathHelper.Clamp(energyLevel, 0, 1);
            // The clamped fraction is truncated, not rounded: 0.876 shows 87%.
            string percentage = string.Format("{0}%", ((int)(energyLevel * 100)).ToString());

            spriteBatch.Draw(swatch, percentBox, Color.Black);

            spriteBatch.DrawString(tickerFont, percentage, new Vector2(percentBox.Left+margin, percentBox.Top+margin), energyColor);
        }

        /// <summary>
        /// Matches the width that DrawEnergyPercentage uses: label, then "100%", plus the two
        /// 2-pixel box margins.
        /// </summary>
        private int CalculateLength(String label)
        {
            Vector2 labelSize = tickerFont.MeasureString(label);
            Vector2 fullPercentSize = tickerFont.MeasureString("100%");
            return (int)(labelSize.X + fullPercentSize.X + 4);
        }
    }
}
