/*
 * Builds the per-player cockpit overlay for a split-screen game: a timer, a player panel, a radar
 * and a cluster of four upgrade icons with energy and clock readouts. The constructor chooses the
 * timer, panel and radar positions from how many displays share the screen and which slot this one
 * fills. LoadContent must run before either PositionElements overload, because those measure the
 * loaded textures and font to lay out the dash, icons, energy text, clock and radar rectangle.
 * Each frame UpdateValues copies ship statistics into the energy disk and player panel, and
 * subclasses call DrawLeft and DrawRight between SpriteBatch Begin and End.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


using AlphaMorph.Ships;
using AlphaMorph.Gameplay;

namespace AlphaMorph.Hud
{
    /// <summary>
    /// Abstract base for a player's overlay; it holds the layout and the shared draw helpers, and
    /// subclasses decide what is drawn in Update, Draw and DrawTargetLock.
    /// </summary>
    public abstract class HeadsUpDisplay
    {
        //statics for the Viewport
        const float RADAR_OFFSET = 150;
        /// <summary>
        /// Radar scales also set the radar's distance from the corner: RADAR_OFFSET times 0.75 puts
        /// the single-player radar 112.5 pixels in from the safe-area corner.
        /// </summary>
        const float SINGLE_PLAYER_RADAR_SCALE = .75F;
        /// <summary>
        /// With four or two displays, 150 times 0.35 puts the radar 52.5 pixels in from its corner.
        /// </summary>
        const float MULTIPLE_PLAYER_RADAR_SCALE = .35F;
        protected const float PLAYER_PANEL_OFFSET = 50;
        const float SINGLE_PLAYER_PLAYER_PANEL_SCALE = .4F;
        const float MULTIPLE_PLAYER_PLAYER_PANEL_SCALE = .5F;
        const int PLAYER_PANEL_UPGRADE_BAR_WIDTH = 40;
        const int TIMER_HORIZONTAL_OFFSET = 250;
        const int TIMER_VERTICAL_OFFSET = 10;
        const float SINGLE_PLAYER_TIMER_SCALE = 1;
        const float MULTIPLE_PLAYER_TIMER_SCALE = 1;
        /// <summary>
        /// Upgrades per stage: UpdateValues subtracts Stage times this from the ship's total
        /// upgrades, so the panel counts only the current stage's upgrades.
        /// </summary>
        const int UPGRADES_TO_ACHIEVE = 4;
        const int PIXEL_GAP_FOR_TIMER = 10;

        //meant to be used, not just statics to help visualize
        protected const float ICON_SCALE = .8F;
        protected const int STATUS_WIDTH = 60;
        protected const int STATUS_HEIGHT = 9;
        protected const int STATUS_OFFSET = 4;
        protected const int PADDING = 2;

        protected Timer timer;

        protected EnergyDisk energyDisk;
        /// <summary>
        /// UpdateValues writes to the energy disk and player panel through this reference, not
        /// through this instance's own fields.
        /// </summary>
        protected HeadsUpDisplay hud;
        protected PlayerPanel playerPanel;

        /// <summary>
        /// Timer layout values are filled by the constructor or its position helpers and passed
        /// once to the Timer constructor; later changes here do not move an existing timer.
        /// </summary>
        Vector2 timerPosition;
        Vector2 timerScale;
        int timerWidth;

        Vector2 playerPanelPosition;
        Vector2 playerPanelScale;
        int playerPanelUpgradeBarWidth;


        public Timer Timer
        {
            get { return timer; }
        }
        public EnergyDisk EnergyDisk
        {
            get { return energyDisk; }
            set { energyDisk = value; }
        }
        public PlayerPanel PlayerPanel
        {
            get { return playerPanel; }
            set { playerPanel = value; }
        }

        Radar radar;
        public Radar Radar { get { return radar; } set { radar = value; } }

        protected Viewport viewport;
        public Viewport Viewport { get { return viewport; } }

        protected SpriteBatch spriteBatch;

        //icons
        protected Texture2D iconMissile;
        protected Texture2D iconLaser;
        protected Texture2D iconShield;
        protected Texture2D iconThruster;
        protected Rectangle iconThrusterLocation;
        protected Rectangle iconLaserLocation;
        protected Rectangle iconShieldLocation;
        protected Rectangle iconMissileLocation;

        protected Texture2D iconBackdrop;

        protected Texture2D swatch;
        protected SpriteFont tickerFont;

        /// <summary>
        /// Radar position and scale exist only to build the Radar in the constructor;
        /// PositionElements later sets Radar.Position to a rectangle of its own.
        /// </summary>
        Vector2 radarPosition;
        Vector2 radarScale;

        protected Player player;
        protected Vector2 dashLeftLocation;
        protected Vector2 dashRightLocation;
        protected Vector2 clockLocation;
        protected Rectangle clockBackdrop;
        protected Vector2 energyLocation;
        protected Rectangle energyBackdrop;
        /// <summary>
        /// Ratio of the wanted dash height to the dash texture's height, also used to scale the
        /// dash width when placing the right-hand dash.
        /// </summary>
        protected float dashScale;
        protected Texture2D dash;
        protected Vector2 upgradeBarLocation;
        
        /// <summary>
        /// hudCount 1 lays out a full-screen display, 2 a two-way split, and any other value the
        /// four-way split; playerPosition picks the slot, and in the split helpers any value not
        /// listed explicitly falls into their final branch.
        /// </summary>
        public HeadsUpDisplay(Viewport viewport, string playerName, string playerIndex, int hudCount, int playerPosition, Player parent)
        {
            this.viewport = viewport;
            player = parent;

            if (hudCount == 1)
            {
                timerScale = new Vector2(SINGLE_PLAYER_TIMER_SCALE);
                // The single-player timer starts 250 pixels from the viewport's left edge and 10
                // below the safe-area top; the width leaves 260 pixels of the safe area unused,
                // e.g. a 1152-wide safe area gives a 892-pixel timer.
                timerPosition = new Vector2(TIMER_HORIZONTAL_OFFSET, (viewport.TitleSafeArea.Top + TIMER_VERTICAL_OFFSET));
                timerWidth = viewport.TitleSafeArea.Width - TIMER_HORIZONTAL_OFFSET - TIMER_VERTICAL_OFFSET;

                playerPanelScale = new Vector2(SINGLE_PLAYER_PLAYER_PANEL_SCALE);
                playerPanelPosition = new Vector2(viewport.TitleSafeArea.Left, viewport.TitleSafeArea.Top);
                playerPanelUpgradeBarWidth = PLAYER_PANEL_UPGRADE_BAR_WIDTH;


                radarScale = new Vector2(SINGLE_PLAYER_RADAR_SCALE);
                // Anchors the radar at the lower-right of the safe area, pulled in by 112.5 pixels
                // on each axis.
                radarPosition = new Vector2((viewport.TitleSafeArea.Right - (RADAR_OFFSET * SINGLE_PLAYER_RADAR_SCALE)), (viewport.TitleSafeArea.Bottom - (RADAR_OFFSET * SINGLE_PLAYER_RADAR_SCALE)));
            }
            else
            {
                timerScale = new Vector2(MULTIPLE_PLAYER_TIMER_SCALE);
                // Width uses the same formula as the single-player case, so on split screens it
                // follows this viewport's own safe-area width.
                timerWidth = viewport.TitleSafeArea.Width - TIMER_HORIZONTAL_OFFSET - TIMER_VERTICAL_OFFSET;
                if (hudCount == 2)
                {
                    GetTimerPosition2Player(viewport, playerPosition);
                }
                else
                {
                    GetTimerPosition4Player(viewport, playerPosition);
                }

                playerPanelScale = new Vector2(MULTIPLE_PLAYER_PLAYER_PANEL_SCALE);
                playerPanelUpgradeBarWidth = PLAYER_PANEL_UPGRADE_BAR_WIDTH;
                if (hudCount == 2)
                {
                    GetPlayerPanelPosition2Player(viewport, playerPosition);
                }
                else
                {
                    GetPlayerPanelPosition4Player(viewport, playerPosition);
                }

                radarScale = new Vector2(MULTIPLE_PLAYER_RADAR_SCALE);
                if (hudCount == 2)
                {
                    GetRadarPosition2Player(viewport, playerPosition);
                }
                else
                {
                    GetRadarPosition4Player(viewport, playerPosition);
                }
            }
            // The three sub-elements are created only after every branch has set its position
            // fields, so the call order of the helpers above must stay before these lines.
            timer = new Timer(timerPosition, timerScale, timerWidth);

            playerPanel = new PlayerPanel(playerPanelPosition, playerPanelScale,
                                playerPanelUpgradeBarWidth, playerName, playerIndex, UPGRADES_TO_ACHIEVE);

            radar = new Radar(radarPosition, radarScale);
        }
        /// <summary>
        /// Four-way split: slots 1 to 4 are upper left, upper right, bottom left and bottom right.
        /// Edges shared with a neighbouring viewport use the raw Width or Height; outer edges use
        /// the safe area, shifted by the viewport's X or Y into the viewport's own coordinates.
        /// </summary>
        private void GetRadarPosition4Player(Viewport viewport, int playerPosition)
        {
            //upper left
            if (playerPosition == 1)
            {
                // Upper-left slot: both right and bottom edges face other viewports, so the plain
                // viewport size is used, giving Width minus 52.5 and Height minus 52.5.
                radarPosition = new Vector2((viewport.Width - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE)), (viewport.Height - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE)));
            }
            //upper right
            else if (playerPosition == 2)
            {
                radarPosition = new Vector2((viewport.TitleSafeArea.Right - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE) - viewport.X), (viewport.Height - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE)));
            }
            //bottom left
            else if (playerPosition == 3)
            {
                radarPosition = new Vector2((viewport.Width - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE)), (viewport.TitleSafeArea.Bottom - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE) - viewport.Y));
            }
            //bottom right
            else
            {
                // Bottom-right slot: both edges are outer screen edges, so both come from the safe
                // area, made relative by subtracting the viewport origin.
                radarPosition = new Vector2((viewport.TitleSafeArea.Right - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE) - viewport.X), (viewport.TitleSafeArea.Bottom - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE) - viewport.Y));
            }
        }
        /// <summary>
        /// Two-way split: slot 1 is the bottom viewport, and any other value is the top one; only
        /// the vertical edge choice differs between them.
        /// </summary>
        private void GetRadarPosition2Player(Viewport viewport, int playerPosition)
        {
            //bottom
            if (playerPosition == 1)
            {
                radarPosition = new Vector2((viewport.TitleSafeArea.Right - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE)), (viewport.Height - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE)));
            }
            //top
            else
            {
                radarPosition = new Vector2((viewport.TitleSafeArea.Right - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE)), (viewport.TitleSafeArea.Bottom - (RADAR_OFFSET * MULTIPLE_PLAYER_RADAR_SCALE) - viewport.Y));
            }
        }
        /// <summary>
        /// Left-column slots add the safe-area left edge to the 250-pixel offset; right-column
        /// slots use 250 alone. The top row sits 10 below the safe-area top and the bottom row 10
        /// from the viewport top.
        /// </summary>
        private void GetTimerPosition4Player(Viewport viewport, int playerPosition)
        {

            //upper left
            if (playerPosition == 1)
            {
                timerPosition = new Vector2(viewport.TitleSafeArea.Left + TIMER_HORIZONTAL_OFFSET, (viewport.TitleSafeArea.Top+ TIMER_VERTICAL_OFFSET));
            }
            //upper right
            else if (playerPosition == 2)
            {
                timerPosition = new Vector2(TIMER_HORIZONTAL_OFFSET, (viewport.TitleSafeArea.Top + TIMER_VERTICAL_OFFSET));
            }
            //bottom left
            else if (playerPosition == 3)
            {
                timerPosition = new Vector2(viewport.TitleSafeArea.Left + TIMER_HORIZONTAL_OFFSET, TIMER_VERTICAL_OFFSET);
            }
            //bottom right
            else
            {
                timerPosition = new Vector2(TIMER_HORIZONTAL_OFFSET, TIMER_VERTICAL_OFFSET);
            }
        }
        /// <summary>
        /// Slot 1 keeps 10 pixels below the safe-area top; the other slot uses a flat 10 pixels
        /// from the viewport top.
        /// </summary>
        private void GetTimerPosition2Player(Viewport viewport, int playerPosition)
        {
            //bottom
            if (playerPosition == 1)
            {
                timerPosition = new Vector2(TIMER_HORIZONTAL_OFFSET, (viewport.TitleSafeArea.Top + TIMER_VERTICAL_OFFSET));
            }
            //top
            else
            {
                timerPosition = new Vector2((TIMER_HORIZONTAL_OFFSET), TIMER_VERTICAL_OFFSET);
            }
        }

        /// <summary>
        /// Mirrors the timer rule: left-column and top-row slots follow the safe area, the other
        /// edges use 0 at the viewport's inner edge.
        /// </summary>
        private void GetPlayerPanelPosition4Player(Viewport viewport, int playerPosition)
        {
            //upper left
            if (playerPosition == 1)
            {
                playerPanelPosition = new Vector2(viewport.TitleSafeArea.Left, viewport.TitleSafeArea.Top);
            }
            //upper right
            else if (playerPosition == 2)
            {
                playerPanelPosition = new Vector2(0, viewport.TitleSafeArea.Top);
            }
            //bottom left
            else if (playerPosition == 3)
            {
                playerPanelPosition = new Vector2(viewport.TitleSafeArea.Left, 0);
            }
            //bottom right
            else
            {
                playerPanelPosition = new Vector2(0, 0);
            }
        }
        private void GetPlayerPanelPosition2Player(Viewport viewport, int playerPosition)
        {
            //bottom
            if (playerPosition == 1)
            {
                playerPanelPosition = new Vector2(viewport.TitleSafeArea.Left, viewport.TitleSafeArea.Top);
            }
            //top
            else
            {
                playerPanelPosition = new Vector2(viewport.TitleSafeArea.Left, 0);
            }
        }

        /// <summary>
        /// The base update only advances the player panel; timer and radar updates are left to
        /// subclasses or callers.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
        
            playerPanel.Update(gameTime);
            
        }
        /// <summary>
        /// The base draw only renders the player panel; subclasses add the cockpit parts through
        /// DrawLeft and DrawRight.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            playerPanel.Draw();
        }

        /// <summary>
        /// Positions all the elements of this hud instance. 
        /// </summary>
        public void PositionElements(Rectangle boundaries)
        {

            // The dash is made 4.5 icon heights plus four paddings tall, e.g. a 64-pixel icon
            // gives 64 × 0.8 × 4.5 + 8 = 238 pixels; a 476-pixel dash texture then gets a scale of
            // 0.5.
            int dashSize = (int)(iconLaser.Height * ICON_SCALE * 4.5 + 4 * PADDING );
            // Multiplying by 1.0f keeps the divide in floating point, so the scale is not cut to a
            // whole number.
            dashScale = (float)dashSize / (dash.Height * 1.0f);
            dashLeftLocation = new Vector2(boundaries.Left, boundaries.Bottom - dashSize);

            // The cluster's start is inset from the dash corner by STATUS_OFFSET plus the icon
            // height scaled a second time by the single-player radar scale.
            Vector2 iconShieldStart = new Vector2(dashLeftLocation.X + STATUS_OFFSET + (iconLaser.Height * ICON_SCALE * SINGLE_PLAYER_RADAR_SCALE), dashLeftLocation.Y + STATUS_OFFSET + (iconLaser.Height * ICON_SCALE * SINGLE_PLAYER_RADAR_SCALE));

            //new icons
            iconThrusterLocation = new Rectangle((int)(iconShieldStart.X + (iconShield.Width * ICON_SCALE)), (int)iconShieldStart.Y, (int)(iconLaser.Width * ICON_SCALE), (int)(iconLaser.Height * ICON_SCALE));
            // The four icons form a plus shape: thruster at the top, shield below it to the left,
            // laser below it to the right, missile below the thruster under the shield row.
            iconShieldLocation = new Rectangle((int)(iconThrusterLocation.Left - (iconShield.Width * ICON_SCALE)), iconThrusterLocation.Bottom, (int)(iconShield.Width * ICON_SCALE), (int)(iconShield.Height * ICON_SCALE));
            iconLaserLocation = new Rectangle(iconThrusterLocation.Right, iconThrusterLocation.Bottom, (int)(iconMissile.Width * ICON_SCALE), (int)(iconMissile.Height * ICON_SCALE));
            iconMissileLocation = new Rectangle(iconThrusterLocation.Left, iconShieldLocation.Bottom, (int)(iconThruster.Width * ICON_SCALE), (int)(iconThruster.Height * ICON_SCALE));
            // The upgrade bar sits 126 pixels left of the boundary's centre and 9 pixels below its
            // top.
            upgradeBarLocation = new Vector2(boundaries.Center.X - 126, boundaries.Top + PADDING * 4 + 1);

            Vector2 energyText = tickerFont.MeasureString("100%");
            // Energy text starts half a laser-icon width right of the laser icon and two-thirds of
            // the way down the missile icon; the integer division drops any odd pixel.
            energyLocation = new Vector2((float)(iconLaserLocation.Right + iconLaserLocation.Width / 2), iconMissileLocation.Top + iconMissileLocation.Height * 0.66f);
            // The backdrop is sized to the text "100%" plus padding on every side, so any
            // percentage up to 100 fits on the black box.
            energyBackdrop = new Rectangle((int)(energyLocation.X - PADDING), (int)(energyLocation.Y - PADDING), (int)energyText.X + 2 * PADDING, (int)energyText.Y + 2 * PADDING);

            //Update the radar's location, to be on the right.
            int radarDimension = (int)((iconShield.Width + iconThruster.Width + iconMissile.Width) * ICON_SCALE);

            //dash right
            dashRightLocation = new Vector2(boundaries.Right - (dash.Width * dashScale), dashLeftLocation.Y);

            // The radar mirrors the laser icon's right edge about the boundary's centre, e.g.
            // centre 640 and laser right edge 200 gives X = 1080, and lines up with the thruster
            // icon's top; its side is the summed width of three icons.
            Rectangle radarRectangle = new Rectangle(boundaries.Center.X + (boundaries.Center.X - iconLaserLocation.Right), iconThrusterLocation.Top, radarDimension, radarDimension);
            // Writing through the Radar property requires the constructor to have created the
            // radar first.
            this.Radar.Position = radarRectangle;

            //clock
            Vector2 timerSize = tickerFont.MeasureString("88");
            // The clock sits to the left of the radar by half an icon width plus the width of
            // "88", at the same height as the energy text.
            clockLocation = new Vector2(radarRectangle.Left - iconLaserLocation.Width / 2 - timerSize.X, energyLocation.Y);
            clockBackdrop = new Rectangle((int)(clockLocation.X-PADDING), (int)(clockLocation.Y - PADDING), (int)(timerSize.X + 2*PADDING), (int)(timerSize.Y + 2 * PADDING));
            
        }
        /// <summary>
        /// Same layout as the overload that takes a rectangle, but it uses the game's full
        /// GraphicsDevice viewport safe area and makes the radar 1.5 times larger, anchored to the
        /// right edge instead of mirrored about the centre.
        /// </summary>
        protected virtual void PositionElements()
        {
            int dashSize = (int)(iconLaser.Height * ICON_SCALE * 4.5 + 4 * PADDING );
            dashScale = (float)dashSize / (dash.Height * 1.0f);
            dashLeftLocation = new Vector2(Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Left, Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Bottom - dashSize);

            Vector2 iconShieldStart = new Vector2(dashLeftLocation.X + STATUS_OFFSET + (iconLaser.Height * ICON_SCALE * SINGLE_PLAYER_RADAR_SCALE), dashLeftLocation.Y + STATUS_OFFSET + (iconLaser.Height * ICON_SCALE * SINGLE_PLAYER_RADAR_SCALE));

            //new icons
            iconThrusterLocation = new Rectangle((int)(iconShieldStart.X + (iconShield.Width * ICON_SCALE)), (int)iconShieldStart.Y, (int)(iconLaser.Width * ICON_SCALE), (int)(iconLaser.Height * ICON_SCALE));
            iconShieldLocation = new Rectangle((int)(iconThrusterLocation.Left - (iconShield.Width * ICON_SCALE)), iconThrusterLocation.Bottom, (int)(iconShield.Width * ICON_SCALE), (int)(iconShield.Height * ICON_SCALE));
            iconLaserLocation = new Rectangle(iconThrusterLocation.Right, iconThrusterLocation.Bottom, (int)(iconMissile.Width * ICON_SCALE), (int)(iconMissile.Height * ICON_SCALE));
            iconMissileLocation = new Rectangle(iconThrusterLocation.Left, iconShieldLocation.Bottom, (int)(iconThruster.Width * ICON_SCALE), (int)(iconThruster.Height * ICON_SCALE));
            upgradeBarLocation = new Vector2(Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Center.X - 126, Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Top + PADDING * 4 + 1);

            Vector2 energyText = tickerFont.MeasureString("100%");
            energyLocation = new Vector2((float)(iconLaserLocation.Right + iconLaserLocation.Width / 2), iconMissileLocation.Top + iconMissileLocation.Height * 0.66f);
            energyBackdrop = new Rectangle((int)(energyLocation.X - PADDING), (int)(energyLocation.Y - PADDING), (int)energyText.X + 2 * PADDING, (int)energyText.Y + 2 * PADDING);

            //Update the radar's location, to be on the right.
            int radarDimension = (int)((iconShield.Width + iconThruster.Width + iconMissile.Width) * ICON_SCALE * 1.5F);

            //dash right
            dashRightLocation = new Vector2(Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Right - (dash.Width * dashScale), dashLeftLocation.Y);

            //Update the radar's location.
            int rightEdge;
            // Values filled in the nested scope below and read afterwards, so they are declared
            // outside it.
            Rectangle radarRectangle;
            Vector2 timerSize;
            {
                Viewport v = Globals.alphaMorph.GraphicsDevice.Viewport;
                {
                    Rectangle r = v.TitleSafeArea;
                    rightEdge = r.Center.X;
                    // The radar's left edge is chosen so that its right side touches the safe
                    // area's right edge.
                    rightEdge = Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Right - radarDimension;
                    // The radar's top aligns with the right-hand dash, which shares the left
                    // dash's Y.
                    radarRectangle = new Rectangle(rightEdge, (int)dashRightLocation.Y, radarDimension, radarDimension);
                    this.Radar.Position = radarRectangle;

                    //clock
                    timerSize = tickerFont.MeasureString("88");
                    clockLocation = new Vector2(radarRectangle.Left - iconLaserLocation.Width / 2 - timerSize.X, energyLocation.Y);
                    clockBackdrop = new Rectangle((int)(clockLocation.X - PADDING), (int)(clockLocation.Y - PADDING),
                        (int)(timerSize.X + 2 * PADDING), (int)(timerSize.Y + 2 * PADDING));
                    
                }
            }
            
        }
        /// <summary>
        /// This method takes a snapshot of the Alpha's important statistics for drawing the upgrade/status panel.
        /// </summary>
        public void UpdateValues(Alpha alpha, int battleVictories)
        {
            //update the form
            hud.EnergyDisk.EnergyPercentFull = alpha.Energy / alpha.MaxEnergy;
            // Each ratio is energy over the cost of that upgrade, so a value of 1 or more means
            // the upgrade is affordable; e.g. 50 energy against a cost of 100 gives 0.5.
            hud.EnergyDisk.LaserPercentFull = alpha.Energy / alpha.LaserUpgradeCost;
            hud.EnergyDisk.MissilesPercentFull = alpha.Energy / alpha.MissileUpgradeCost;
            hud.EnergyDisk.ShieldPercentFull = alpha.Energy / alpha.ShieldUpgradeCost;
            hud.EnergyDisk.ThrustersPercentFull = alpha.Energy / alpha.ThrusterUpgradeCost;

            hud.EnergyDisk.LaserRank = alpha.LaserLevel;
            hud.EnergyDisk.ShieldRank = alpha.ShieldLevel;
            hud.EnergyDisk.MissileRank = alpha.MissileLevel;
            hud.EnergyDisk.ThrusterRank = alpha.ThrusterLevel;

            // A system is at max once its level reaches the last index, since levels run from 0 to
            // the count minus 1.
            hud.EnergyDisk.LasersAtMax = alpha.LaserLevel >= alpha.alphaSettings.LaserLevelCount - 1;
            hud.EnergyDisk.MissilesAtMax = alpha.MissileLevel >= alpha.alphaSettings.MissileLevelCount - 1;
            hud.EnergyDisk.ShieldsAtMax = alpha.ShieldLevel >= alpha.alphaSettings.ShieldLevelCount - 1;
            hud.EnergyDisk.ThrustersAtMax = alpha.ThrusterLevel >= alpha.alphaSettings.ThrusterLevelCount - 1;

            Color color;
            // GetMorphProgress returns the progress and, through the out parameter, the colour
            // tied to it; both are stored together for drawing.
            hud.EnergyDisk.MorphProgress = alpha.GetMorphProgress(out color);
            hud.EnergyDisk.MorphSystem = color;

            // Battle mode scores by victories passed in by the caller; other modes show the ship's
            // stage number.
            if (Globals.gameType == Globals.GameType.BATTLE_MODE)
            {
                hud.PlayerPanel.Score = (battleVictories);
            }
            else
            {
                hud.PlayerPanel.Score = (alpha.Stage);
            }
            // E.g. 10 total upgrades at stage 2 gives 10 − 2 × 4 = 2 upgrades shown for the
            // current stage.
            hud.PlayerPanel.UpgradesAchieved = alpha.TotalUpgrades - (alpha.Stage * UPGRADES_TO_ACHIEVE);

        }
        /// <summary>
        /// Loads the textures and font the layout and draw helpers depend on; calling
        /// PositionElements or any Draw helper before this leaves those fields unset.
        /// </summary>
        protected virtual void LoadContent()
        {
            ContentManager content = Globals.alphaMorph.Content;
            spriteBatch = Globals.alphaMorph.SpriteBatch;

            #region HUD Elements

            //new icon image sets
            iconLaser = content.Load<Texture2D>("Hud elements//Cockpit//lazer_icon");
            iconMissile = content.Load<Texture2D>("Hud elements//Cockpit//missle_icon");
            iconShield = content.Load<Texture2D>("Hud elements//Cockpit//shield_icon");
            iconThruster = content.Load<Texture2D>("Hud elements//Cockpit//engine_icon");
            iconBackdrop = content.Load<Texture2D>("Hud elements//Cockpit//icon_backdrop");

            tickerFont = content.Load<SpriteFont>("Hud elements//Cockpit//digi");
            
            // Loaded through the game's content manager with a backslash path, while the rest use
            // the local reference and double slashes.
            swatch = Globals.alphaMorph.Content.Load<Texture2D>(@"Hud elements\swatch");

            dash = content.Load<Texture2D>("Hud elements//Cockpit//dash_cr");

            
            #endregion
        }
        /// <summary>
        /// Expects a SpriteBatch batch to be open on entry: it draws the clock, ends the batch so
        /// the radar can render on its own, then begins a new batch with default settings for
        /// whatever the caller draws next.
        /// </summary>
        protected virtual void DrawRight()
        {
            DrawClock();
            //flush sprites
            spriteBatch.End();
            
            //draw radar
            this.Radar.Draw();

            spriteBatch.Begin();
           
        }
        /// <summary>
        /// Draws the icon cluster first and then the energy readout, so the text lands over
        /// anything the icons share with it.
        /// </summary>
        protected virtual void DrawLeft()
        {
            DrawIconPanel();
            DrawEnergyPercentage();
            
        }
        protected void DrawClock()
        {
            // 88 is shown in white whenever the timer is off or the stage is not opening a gateway
            // or wormhole, e.g. right after Reset.
            int timerDisplay = 88;
            Color timerColor = Color.White;
            if (timer.Active && (GamePlayManager.stageState == StageState.GATEWAY_OPENING || GamePlayManager.stageState == StageState.WORMHOLE_OPENING))
            {
                //facing the gateway case, shorter count.
                if (timer.Advancing)
                {
                    // The remaining count is truncated toward zero by the int cast, e.g. Gateway
                    // 30 minus a duration of 12.7 shows 17.
                    timerDisplay = (int)(timer.Gateway - timer.CurrentDuration);
                }
                    //facing the wormhole case, longer count
                else
                {
                    timerDisplay = (int)(timer.Wormhole - timer.CurrentDuration);
                }
                // During a countdown the digits take the timer bar's colour instead of white.
                timerColor = timer.BarColor;

            }
            // Draws a black box first so the digits stay readable over the dash.
            this.spriteBatch.Draw(swatch, clockBackdrop, Color.Black);
            this.spriteBatch.DrawString(tickerFont, timerDisplay.ToString(), clockLocation, timerColor);
        }
        protected void DrawEnergyPercentage()
        {
            // Below a quarter of full energy the readout turns yellow, e.g. 0.237 is shown as
            // "23%" in yellow.
            float LOW_ENERGY_THRESHOLD = 0.25F;
            StringBuilder sb = new StringBuilder();
            // The int cast truncates the percentage, so 0.999 shows "99%" and only a full tank
            // shows "100%".
            sb.Append(((int)(this.energyDisk.EnergyPercentFull * 100)).ToString());
            sb.Append("%");
            Color c = energyDisk.EnergyPercentFull < LOW_ENERGY_THRESHOLD ? Color.Yellow : Color.White;
            this.spriteBatch.Draw(swatch, energyBackdrop, Color.Black);
            this.spriteBatch.DrawString(this.tickerFont, sb, energyLocation, c);
        }

        protected void DrawIconPanel()
        {
            Color laserColor = Color.White;
            Color missileColor = Color.White;
            Color shieldColor = Color.White;
            Color thrusterColor = Color.White;

            // While the gateway is opening every icon stays white; at all other times each system
            // gets its own colour.
            if (GamePlayManager.stageState != StageState.GATEWAY_OPENING)
            {
                laserColor = Color.Red;
                missileColor = Color.Green;
                shieldColor = Color.Blue;
                thrusterColor = Color.Yellow;
            }

            #region icon drawing
            DrawIcon(iconLaser, iconLaserLocation, laserColor, energyDisk.LasersAtMax, energyDisk.LaserPercentFull);
            DrawIcon(iconMissile, iconMissileLocation, missileColor, energyDisk.MissilesAtMax, energyDisk.MissilesPercentFull);
            DrawIcon(iconShield, iconShieldLocation, shieldColor, energyDisk.ShieldsAtMax, energyDisk.ShieldPercentFull);
            DrawIcon(iconThruster, iconThrusterLocation, thrusterColor, energyDisk.ThrustersAtMax, energyDisk.ThrustersPercentFull);

            #endregion
        }
        /// <summary>
        /// The icon fades from black toward its colour as percentFull rises; a maxed system is
        /// drawn plain white whatever its ratio, and the backdrop appears only when the upgrade is
        /// affordable and not yet maxed.
        /// </summary>
        protected void DrawIcon(Texture2D icon, Rectangle location, Color color, bool max, float percentFull)
        {
            if (!max && (percentFull >= 1.0f))
            {
                this.spriteBatch.Draw(iconBackdrop, location, Color.White);
            }
            this.spriteBatch.Draw(icon, location, (max) ? Color.White : Color.Lerp(Color.Black, color, percentFull));
        }
        /// <summary>
        /// Turning the timer off makes DrawClock fall back to its default white 88, and the panel's
        /// current-stage upgrade count returns to zero.
        /// </summary>
        public void Reset()
        {
            timer.Active = false;
            PlayerPanel.UpgradesAchieved = 0;
        }

        /// <summary>
        /// Empty by default; subclasses that show a target lock override it.
        /// </summary>
        internal virtual void DrawTargetLock(GameTime gameTime, ref Model asteroidModel){}
    }
}
