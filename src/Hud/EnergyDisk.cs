/*
 * Draws a circular HUD gauge that shows four ship systems as fill levels, an energy arc, rank
 * numbers and an edge-of-screen warning. Game code writes fractions from 0 to 1 into the percent
 * properties and sets the ranks, at-max flags and OutOfBounds. Update turns those fractions into
 * texture row offsets and an arc angle and picks the blink colours. Draw then renders everything
 * in one sprite batch. Update has to run before Draw each frame, because Draw reads only the
 * levels and rotation that Update last computed. Construction pulls the sprite batch, services and
 * content from Globals.alphaMorph, so that object must already exist.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using AlphaMorph.Gameplay;
using AlphaMorph.Event;

namespace AlphaMorph.Hud
{
    public class EnergyDisk
    {
        #region Variables

        /// <summary>
        /// Shared batch taken from Globals.alphaMorph; Draw opens and closes it itself, so Draw
        /// must not be called while another Begin/End pair is open on it.
        /// </summary>
        SpriteBatch spriteBatch;
        GamePlayManager gamePlayManager;

        /// <summary>
        /// Reference to the global Event Manager.
        /// </summary>
        IEventManager eventManager;

        // Textures
        Texture2D background, missiles, shield, thrusters, laser, energy;

        // Colors
        Color backgroundColor;
        /// <summary>
        /// Base colours are reassigned in Update every frame and their alpha forced to 127, so
        /// these fields never keep a value across frames.
        /// </summary>
        Color missilesColor;
        Color shieldColor;
        Color thrustersColor;
        Color laserColor;
        Color energyColor;

        // Energy bar rotation
        float energyRotation;

        // Ranges
        int minMissilesLevel;
        int minShieldLevel;
        int minThrustersLevel;
        int minLaserLevel;
        float minEnergyRotation;

        /// <summary>
        /// Number of texture rows a system's level moves through as its fraction goes from 1 down
        /// to 0; the level is its minimum plus (1 - fraction) times this span.
        /// </summary>
        int missilesRange;
        int shieldRange;
        int thrustersRange;
        int laserRange;
        /// <summary>
        /// Arc angle in radians added to minEnergyRotation at a full energy fraction; Draw sweeps
        /// the arc from zero up to the resulting angle.
        /// </summary>
        float energyRotationRange;
        /// <summary>
        /// Below this arc angle the energy arc turns red and flashes; the constructor sets it to
        /// π/4, about 0.785, and the public property can change it.
        /// </summary>
        float energyRotationCriticalRange;

        // Levels
        float missilesPercentFull;
        float shieldPercentFull;
        float thrustersPercentFull;
        float laserPercentFull;
        float energyPercentFull;

        // Positions
        Vector2 position;
        /// <summary>
        /// Scale applied to every sprite; Initialize multiplies both components of each text offset
        /// by scale.Y alone, and Draw scales the level shifts by scale.Y.
        /// </summary>
        Vector2 scale;
        /// <summary>
        /// Centre of the background texture, used as the origin for every layer so all of them
        /// pivot on the same point at position.
        /// </summary>
        Vector2 origin;

        /// <summary>
        /// Offsets from position to the centre of each rank number, in unscaled pixels that
        /// Initialize multiplies by scale.Y.
        /// </summary>
        Vector2 laserTextOffset;
        Vector2 missileTextOffsetRight;
        Vector2 missileTextOffsetLeft;
        Vector2 shieldTextOffset;
        Vector2 thrusterTextOffset;

        // Level variables
        int missileLevel;
        int shieldLevel;
        int thrusterLevel;
        int laserLevel;

        // Rank variables
        int missileRank;
        int shieldRank;
        int thrusterRank;
        int laserRank;

        float morphProgress;
        Color morphSystem;

        /// <summary>
        /// Set by outside code; when true, Draw tints the energy arc yellow and blinks it, and
        /// shows the warning text, unless the critical red state takes precedence.
        /// </summary>
        bool outOfBounds;

        /// <summary>
        /// Screen point the warning text is centred on, kept separate from the disk's own position.
        /// </summary>
        Vector2 centerPosition;

        SpriteFont font;
        /// <summary>
        /// Font used only for the out-of-bounds warning text.
        /// </summary>
        SpriteFont warningfont;


        #endregion

        #region Properties

        public float MorphProgress
        {
            get { return morphProgress; }
            set { morphProgress = value; }
        }

        public Color MorphSystem
        {
            get { return morphSystem; }
            set { morphSystem = value; }
        }

        public float MissilesPercentFull
        {
            get { return missilesPercentFull; }
            set
            {
                // Fractions above 1 are capped at 1, so the level never rises past its minimum;
                // values below 1, including negatives, are stored unchanged.
                if (value > 1.0f)
                    missilesPercentFull = 1.0f;
                else
                    missilesPercentFull = value;
            }
        }

        public float ShieldPercentFull
        {
            get { return shieldPercentFull; }
            set
            {
                if (value > 1.0f)
                    shieldPercentFull = 1.0f;
                else
                    shieldPercentFull = value;
            }
        }

        public float ThrustersPercentFull
        {
            get { return thrustersPercentFull; }
            set
            {
                if (value > 1.0f)
                    thrustersPercentFull = 1.0f;
                else
                    thrustersPercentFull = value;
            }
        }

        public float LaserPercentFull
        {
            get { return laserPercentFull; }
            set
            {
                if (value > 1.0f)
                    laserPercentFull = 1.0f;
                else
                    laserPercentFull = value;
            }
        }

        /// <summary>
        /// When true, a full laser slot stays its base colour; Update blinks a full slot only while
        /// this flag is false.
        /// </summary>
        public bool LasersAtMax { get; set; }

        public bool MissilesAtMax { get; set; }
        
        public bool ShieldsAtMax { get; set; }

        public bool ThrustersAtMax { get; set; }

        /// <summary>
        /// Not capped like the system fractions; Update multiplies it straight into the arc angle,
        /// so a value of 1 gives 6.25 radians.
        /// </summary>
        public float EnergyPercentFull
        {
            get { return energyPercentFull; }
            set { energyPercentFull = value; }
        }

        /// <summary>
        /// Compared with the computed arc angle in Draw, not with the fraction; with the default
        /// π/4 and a range of 6.25, the flash starts below a fraction of about 0.126.
        /// </summary>
        public float EnergyRotationCriticalRange
        {
            get { return energyRotationCriticalRange; }
            set { energyRotationCriticalRange = value; }
        }

        /// <summary>
        /// Ranks are only stored here and shown as plain numbers through ToString in Draw.
        /// </summary>
        public int LaserRank
        {
            get { return laserRank; }
            set { laserRank = value; }
        }

        public int MissileRank
        {
            get { return missileRank; }
            set { missileRank = value; }
        }

        public int ShieldRank
        {
            get { return shieldRank; }
            set { shieldRank = value; }
        }

        public int ThrusterRank
        {
            get { return thrusterRank; }
            set { thrusterRank = value; }
        }

        public bool OutOfBounds
        {
            get { return outOfBounds; }
            set { outOfBounds = value; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// scale has to be stored before Initialize runs, because Initialize multiplies the text
        /// offsets by it; Initialize and LoadContent both read Globals.alphaMorph.
        /// </summary>
        public EnergyDisk(Vector2 position, Vector2 center, Vector2 scale)
        {
            this.position = position;
            this.centerPosition = center;
            this.scale = scale;

            this.energyRotationCriticalRange = ((float)Math.PI / 4.0f);

            Initialize();
            LoadContent();
        }

        /// <summary>
        /// Sets initial rank
        /// </summary>
        private void Initialize()
        {
            // Get service references
            this.spriteBatch = Globals.alphaMorph.SpriteBatch;
            // GetService returns null when no IEventManager is registered, and the cast then
            // leaves the field null.
            this.eventManager = (IEventManager)Globals.alphaMorph.Services.GetService(typeof(IEventManager));

            // Placeholder values
            missileLevel = 211;
            shieldLevel = 169;
            thrusterLevel = 233;
            laserLevel = 113;
            energyRotation = 0;

            // Minimums
            minMissilesLevel = 44;
            minShieldLevel = 88;
            minThrustersLevel = 145;
            minLaserLevel = 23;
            minEnergyRotation = 0;

            // Ranges
            missilesRange = 167;
            shieldRange = 81;
            thrustersRange = 88;
            laserRange = 90;
            // With a minimum of 0, energy fractions 0 to 1 map to arc angles of 0 to 6.25 radians.
            energyRotationRange = 6.25f;

            // Initialize percent bar fulls to 0
            missilesPercentFull = 0;
            shieldPercentFull = 0;
            thrustersPercentFull = 0;
            laserPercentFull = 0;
            energyPercentFull = 0;

            // Initialize levels to a oldschool symmetrical style
            missileLevel = 0;
            shieldLevel = 2;
            thrusterLevel = 3;
            laserLevel = 1;

            // Initialize text offsets
            laserTextOffset = new Vector2(0, -62);
            // With scale (0.5, 0.5) the laser rank is centred 31 pixels above the disk centre, and
            // the thruster rank 31 below.
            laserTextOffset *= scale.Y;
            thrusterTextOffset = new Vector2(0, 62);
            thrusterTextOffset *= scale.Y;
            shieldTextOffset = new Vector2(0, 5);
            shieldTextOffset *= scale.Y;
            missileTextOffsetRight = new Vector2(85, 5);
            missileTextOffsetRight *= scale.Y;
            missileTextOffsetLeft = new Vector2(-85, 5);
            missileTextOffsetLeft *= scale.Y;

            // Indicators for mouse position and collisions
            outOfBounds = false;

            // Set initial colors
            this.backgroundColor = Color.Gray;
            // These are the same base colours that Update falls back to whenever a slot is not
            // full or is not blinking.
            this.missilesColor = Color.Green;
            this.shieldColor = Color.Blue;
            this.thrustersColor = Color.Yellow;
            this.laserColor = Color.Red;
            this.energyColor = Color.Cyan;
        }

        /// <summary>
        /// Loads textures
        /// </summary>
        private void LoadContent()
        {
            // Load textures
            ContentManager content = Globals.alphaMorph.Content;

            // All six textures are drawn with the background's centre as origin, so their layers
            // line up only if they share its size.
            background = content.Load<Texture2D>("Hud elements//radarback");
            missiles = content.Load<Texture2D>("Hud elements//C-missiles");
            shield = content.Load<Texture2D>("Hud elements//C-shield");
            thrusters = content.Load<Texture2D>("Hud elements//C-thruster");
            laser = content.Load<Texture2D>("Hud elements//C-laser");
            energy = content.Load<Texture2D>("Hud elements//C-energy");

            font = content.Load<SpriteFont>("Fonts//energydiskfont");
            warningfont = content.Load<SpriteFont>("Fonts//warningfont");

            // Set origin
            origin = new Vector2(background.Width / 2, background.Height / 2);
        }
        #endregion

        #region Update
        /// <summary>
        /// Derives per-frame display values from the stored fractions and flags and leaves them in
        /// fields for Draw; it draws nothing itself.
        /// </summary>
        public void Update(GameTime gametime)
        {
            // Take percentages and convert them to levels
            missileLevel = (int)(minMissilesLevel + (1 - missilesPercentFull) * missilesRange);
            // For example, a shield fraction of 0.5 gives 88 + 0.5 × 81 = 128.5, which the int
            // cast truncates to 128; a full shield gives 88 and an empty one 169.
            shieldLevel = (int)(minShieldLevel + (1 - shieldPercentFull) * shieldRange);
            thrusterLevel = (int)(minThrustersLevel + (1 - thrustersPercentFull) * thrustersRange);
            laserLevel = (int)(minLaserLevel + (1 - laserPercentFull) * laserRange);

            // An energy fraction of 0.4 gives 0 + 0.4 × 6.25 = 2.5 radians of arc.
            energyRotation = minEnergyRotation + (energyPercentFull * energyRotationRange);

            // If missiles are low or full, make their slot blink. If they are low,
            // the player needs to know there are not enough missiles so that they
            // can replenish the warheads. If they are full, letting them know they
            // are full helps the player keep their systems balanced, and the blink
            // on the slot is not as nearly as attention-grabbing as the flash on the
            // edge of the screen
            if (missilesPercentFull < 1)
                missilesColor = Color.Green;
            else if (GamePlayManager.stageState != StageState.GATEWAY_OPENING &&
                MissilesAtMax == false)
            {
                // Milliseconds is the 0–999 millisecond part of the elapsed time, so the light
                // colour shows in the upper half of each second and the base colour in the lower
                // half.
                if (gametime.TotalGameTime.Milliseconds %1000 > 500)
                    missilesColor = Color.LightGreen;
                else
                    missilesColor = Color.Green;
            }
            else
                missilesColor = Color.Green;

            // Same rule as for the missiles: any fraction under 1 keeps the base colour, and a
            // full slot blinks unless the gateway is opening or ShieldsAtMax is set.
            if (shieldPercentFull < 1)
                shieldColor = Color.Blue;
            else if (GamePlayManager.stageState != StageState.GATEWAY_OPENING &&
                ShieldsAtMax == false)
            {
                if (gametime.TotalGameTime.Milliseconds % 1000 > 500)
                    shieldColor = Color.LightBlue;
                else
                    shieldColor = Color.Blue;
            }
            else
                shieldColor = Color.Blue;

            // Full thrusters blink between yellow and a lighter yellow under the same gateway and
            // at-max conditions.
            if (thrustersPercentFull < 1)
                thrustersColor = Color.Yellow;
            else if (GamePlayManager.stageState != StageState.GATEWAY_OPENING &&
                ThrustersAtMax == false)
            {
                if (gametime.TotalGameTime.Milliseconds % 1000 > 500)
                    thrustersColor = Color.LightGoldenrodYellow;
                else
                    thrustersColor = Color.Yellow;
            }
            else
                thrustersColor = Color.Yellow;

            // Full lasers alternate red and light pink under the same conditions.
            if (laserPercentFull < 1)
                laserColor = Color.Red;
            else if (GamePlayManager.stageState != StageState.GATEWAY_OPENING &&
                LasersAtMax == false)
            {
                if (gametime.TotalGameTime.Milliseconds % 1000 > 500)
                    laserColor = Color.LightPink;
                else
                    laserColor = Color.Red;
            }
            else
                laserColor = Color.Red;


            // Maintain a certain transparency - that means the edge of the screen
            // can be seen through the display, which helps avoid or be aware of
            // obstacles/enemies.
            backgroundColor.A = 127;
            // Alpha is set again after the colour choice because assigning a named Color replaces
            // the whole value, including its alpha.
            missilesColor.A = 127;
            shieldColor.A = 127;
            thrustersColor.A = 127;
            laserColor.A = 127;
            energyColor.A = 127;
        }
        #endregion


        #region Draw
        /// <summary>
        /// Renders the gauge in one immediate-mode, alpha-blended batch: background, the four
        /// system layers, the energy arc, the rank numbers and an optional warning.
        /// </summary>
        public void Draw(GameTime gametime)
        {
            // Draw artwork
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            spriteBatch.Draw(background, position, null, this.backgroundColor, 0.0f, origin, scale, SpriteEffects.None, 0f);

            // Shifts the sprite down by the level in scaled pixels and starts the source rectangle
            // the same number of rows down, so the remaining texture rows stay in place and only
            // the rows above the level are cut off; a level of 128 at scale 0.5 moves the sprite
            // 64 pixels down.
            Vector2 tempPosition = new Vector2(position.X, position.Y + missileLevel * scale.Y);
            spriteBatch.Draw(missiles, tempPosition, new Rectangle(0, missileLevel, missiles.Width, missiles.Height),
                missilesColor, 0.0f, origin, scale, SpriteEffects.None, 0f);

            tempPosition.Y = position.Y + shieldLevel * scale.Y;
            spriteBatch.Draw(shield, tempPosition, new Rectangle(0, shieldLevel, shield.Width, shield.Height),
                shieldColor, 0.0f, origin, scale, SpriteEffects.None, 0f);

            tempPosition.Y = position.Y + thrusterLevel * scale.Y;
            spriteBatch.Draw(thrusters, tempPosition, new Rectangle(0, thrusterLevel, thrusters.Width, thrusters.Height),
                thrustersColor, 0.0f, origin, scale, SpriteEffects.None, 0f);

            tempPosition.Y = position.Y + laserLevel * scale.Y;
            spriteBatch.Draw(laser, tempPosition, new Rectangle(0, laserLevel, laser.Width, laser.Height),
                laserColor, 0.0f, origin, scale, SpriteEffects.None, 0f);

            // Compares the arc angle, not the fraction, and tests it first, so the critical red
            // flash takes precedence over the out-of-bounds yellow.
            if (energyRotation < energyRotationCriticalRange)
            {
                // If player is on death's doorstep, do flashy effect and make magic colors
                energyColor = Color.Red;
                energyColor.A = 127;
                // Alpha 0 in the upper half of each second hides the red arc, so it blinks once
                // per second.
                if (gametime.TotalGameTime.Milliseconds % 1000 > 500)
                    energyColor.A = 0;
            }
            else if (outOfBounds)
            {
                // If player is too close to screen edge, alert them they are leaving energy
                // feed
                energyColor = Color.Yellow;
                energyColor.A = 127;

                // A 500 ms period, twice as fast as the critical flash: the arc is hidden from 251
                // to 499 within each half second.
                if (gametime.TotalGameTime.Milliseconds % 500 > 250)
                    energyColor.A = 0;
            }
            else
            {
                // Otherwise, just make a boring light blue color
                energyColor = Color.Cyan;
                energyColor.A = 127;
            }


            // Stamps the energy texture once per 0.01 radian, from energyRotation down to just
            // above zero, each copy rotated to 2π minus that step, so the copies overlap into a
            // swept arc; 2.5 radians takes about 250 draws, and an angle of 0 or less draws
            // nothing.
            for (float i = energyRotation; i > 0; i -= 0.01f)
            {

                spriteBatch.Draw(energy, position, null, energyColor, 2.0f * (float)Math.PI - i,
                    origin, scale, SpriteEffects.None, 0f);
            }

            // Draw "progress toward next rank" numbers
            Vector2 drawPos;

            // Subtracts half the measured size so the text is centred on the offset point; the
            // text itself is drawn at font size, and only the offset is scaled.
            drawPos = position + (laserTextOffset - font.MeasureString(laserRank.ToString()) / 2.0f);
            spriteBatch.DrawString(font, laserRank.ToString(), drawPos, Color.White);

            drawPos = position + (thrusterTextOffset - font.MeasureString(thrusterRank.ToString()) / 2.0f);
            spriteBatch.DrawString(font, thrusterRank.ToString(), drawPos, Color.White);

            drawPos = position + (shieldTextOffset - font.MeasureString(shieldRank.ToString()) / 2.0f);
            spriteBatch.DrawString(font, shieldRank.ToString(), drawPos, Color.White);

            // The missile rank is drawn twice, at mirrored offsets to the right and left of
            // centre.
            drawPos = position + (missileTextOffsetRight - font.MeasureString(missileRank.ToString()) / 2.0f);
            spriteBatch.DrawString(font, missileRank.ToString(), drawPos, Color.White);

            drawPos = position + (missileTextOffsetLeft - font.MeasureString(missileRank.ToString()) / 2.0f);
            spriteBatch.DrawString(font, missileRank.ToString(), drawPos, Color.White);

            // The warning is centred on centerPosition rather than on the disk, and its text comes
            // from the resource strings.
            if (this.outOfBounds)
            {
                // Draw warning text
                spriteBatch.DrawString(warningfont, Properties.Resources.LeavingEnergyFeed, 
                    centerPosition - warningfont.MeasureString(Properties.Resources.LeavingEnergyFeed) / 2.0f,
                    Color.Yellow);
            }

            // Closes the batch opened at the start of Draw so the shared SpriteBatch can be begun
            // elsewhere.
            spriteBatch.End();
        }
        #endregion
    }
}
