using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace AlphaMorph.Hud
{
    /// <summary>
    /// Describes a player's information panel
    /// </summary>
    public class PlayerPanel
    {
        /// <summary>
        /// The shared sprite batch from the game object, so the panel does not make its own.
        /// </summary>
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Panel background
        /// </summary>
        Texture2D background;

        /// <summary>
        /// Background color of the panel
        /// </summary>
        Color backgroundColor;

        /// <summary>
        /// Color of the upgrade bar
        /// </summary>
        Color barColor;

        /// <summary>
        /// Percent full of upgrade bar
        /// </summary>
        float upgradeBarPercentFull;

        /// <summary>
        /// Percent each segment of the upgrade bar corresponds to
        /// </summary>
        float upgradeBarSegmentSize;

        /// <summary>
        /// Number of upgrades acheived
        /// </summary>
        int upgradesAchieved;

        /// <summary>
        /// Number of upgrades to achieve
        /// </summary>
        int upgradesToAchieve;

        /// <summary>
        /// The width of the upgrade bar in pixels
        /// </summary>
        int upgradeBarWidth;

        /// <summary>
        /// Gets or sets the number of upgrades acheived
        /// </summary>
        /// <value>The number of upgrades.</value>
        public int UpgradesAchieved
        {
            get { return upgradesAchieved; }
            set
            {
                upgradesAchieved = value;
                // The value is capped at upgradesToAchieve; values below zero are stored as given.
                if (upgradesAchieved > upgradesToAchieve)
                    upgradesAchieved = upgradesToAchieve;
            }
        }

        /// <summary>
        /// Upper left position of panel
        /// </summary>
        Vector2 position;

        /// <summary>
        /// Scale of the panel
        /// </summary>
        Vector2 scale;

        /// <summary>
        /// Name of the player on the panel
        /// </summary>
        string playerName;

        /// <summary>
        /// Player's index number
        /// </summary>
        string playerIndex;

        /// <summary>
        /// Sets or gets the players score
        /// </summary>
        int score;

        /// <summary>
        /// Font for panel text
        /// </summary>
        SpriteFont font;

        /// <summary>
        /// Offset for position of name
        /// </summary>
        Vector2 nameOffset;

        /// <summary>
        /// Offset for position of score
        /// </summary>
        Vector2 scoreOffset;

        /// <summary>
        /// offset for position of upgrade bar
        /// </summary>
        Vector2 upgradeBarOffset;

        /// <summary>
        /// Rectangle for the upgrade bar
        /// </summary>
        Rectangle barRectangle;

        /// <summary>
        /// Gets or sets the player's score.
        /// </summary>
        /// <value>The score.</value>
        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        /// <summary>
        /// Gets the number of upgrades that the player has achieved
        /// </summary>
        /// <value>The number of upgrades.</value>
        public int NumberOfUpgrades
        {
            get { return numberOfUpgrades; }
        }
        /// <summary>
        /// Set only in Draw, so it shows the bar count from the last drawn frame.
        /// </summary>
        int numberOfUpgrades;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerPanel"/> class.
        /// </summary>
        /// <param name="position">Upper left position of panel.</param>
        /// <param name="scale">Panel scale factor.</param>
        /// <param name="upgradeBarWidth">Width of the upgrade bar in pixels.</param>
        /// <param name="playerName">Name of the player.</param>
        /// <param name="playerIndex">Player's index.</param>
        /// <param name="upgradesToAchieve">Number of upgrades player must achieve.</param>
        public PlayerPanel
            (Vector2 position, Vector2 scale, int upgradeBarWidth, string playerName,
            string playerIndex, int upgradesToAchieve)
        {
            spriteBatch = Globals.alphaMorph.SpriteBatch;

            this.position = position;
            this.scale = scale;
            this.upgradeBarWidth = upgradeBarWidth;
            this.playerName = playerName;
            this.playerIndex = playerIndex;
            this.upgradesToAchieve = upgradesToAchieve;

            // This field is never read; if upgradesToAchieve is 0 it is infinity.
            upgradeBarSegmentSize = 1.0f/(float)upgradesToAchieve;

            Initialize();
            LoadContent();
        }

        /// <summary>
        /// Initializes the player panel.
        /// </summary>
        private void Initialize()
        {
            upgradeBarPercentFull = 0;
            upgradesAchieved = 0;
            score = 0;
            barColor = Color.MediumBlue;
            backgroundColor = Color.Gray;
            // Half transparent; Draw sets the color again for each bar before drawing.
            backgroundColor.A = 127;

            nameOffset = new Vector2(10, 10);
            scoreOffset = new Vector2(10, 30);
            upgradeBarOffset = new Vector2(10, 55);

            // The source rectangle takes the upgradeBarWidth by 7 pixel top-left area of the bar
            // texture.
            barRectangle = new Rectangle(0,0, upgradeBarWidth, 7);
        }

        /// <summary>
        /// Loads any content neccessary for the panel.
        /// </summary>
        private void LoadContent()
        {
            ContentManager content = Globals.alphaMorph.Content;

            background = content.Load<Texture2D>("Hud elements/upgradeBar");

            font = content.Load<SpriteFont>("Fonts//hudfont");
        }

        /// <summary>
        /// Updates the panel.
        /// </summary>
        /// <param name="gametime">Time passed since the last update</param>
        public void Update(GameTime gametime)
        {
            // With 0 upgrades to achieve this divides by zero: 0/0 gives NaN and n/0 gives
            // infinity.
            upgradeBarPercentFull = (float)upgradesAchieved/(float)upgradesToAchieve;

            //Add this so that player sees bar change full color
            if ((int)(upgradeBarPercentFull * 100) == 100)
            {
                // Float division can land just under 1, for example 0.9999; the small bump lets
                // the bar count in Draw reach 4 when all upgrades are done.
                upgradeBarPercentFull += 0.0099f;
            }

            // Only alpha is set; the MediumBlue channels stay from Initialize.
            barColor.A = 127;
        }

        /// <summary>
        /// Draws the panel.
        /// </summary>
        public void Draw()
        {
            
            // Draw opens and closes its own batch, so it must not be called inside another Begin
            // and End.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            #region PlayerID
            //Draw player id
            if (playerName == null)
                spriteBatch.DrawString(font,
                    Properties.Resources.Player + " " + playerIndex, position + nameOffset,
                    Color.White);
            else
                spriteBatch.DrawString(font,
                    playerName, position + nameOffset,
                    Color.White);
            #endregion

            #region Score
            //Draw the player's score
            if(Globals.gameType == Globals.GameType.BATTLE_MODE)
                spriteBatch.DrawString(font,
                    Properties.Resources.Victories + " : " + score.ToString(), position + scoreOffset,
                    Color.White);
            //Level Mode
            else spriteBatch.DrawString(font,
                    Properties.Resources.Level + " : " + (score + 1).ToString(), position + scoreOffset,
                    Color.White);
            #endregion

            #region UpgradeBar
            //Draw the upgrade bars
            Vector2 upgradeBarLocation = Vector2.Zero;

            //Draw the upgrade bar for every level
            for (int x = 0; x < 4; x++)
            {
                // Four empty slots are always drawn, whatever upgradesToAchieve is.
                backgroundColor = Color.LightGray;
                backgroundColor.A = 127;

                // Slots are placed upgradeBarWidth plus 5 pixels apart, for example 0, 55, 110 and
                // 165 for a width of 50.
                upgradeBarLocation = position + upgradeBarOffset +
                    new Vector2(x * (upgradeBarWidth + 5), 0);
                spriteBatch.Draw(background, upgradeBarLocation,
                    barRectangle,
                    backgroundColor);
            }

            //Fill all the upgrade bars for upgrades that the player has made
            numberOfUpgrades = (int)(upgradeBarPercentFull/.25f);
            // A full bar gives a count of 4, so it fills all four slots. The filled slots are
            // drawn over the empty ones with the bar color.
            for (int x = 0; x < numberOfUpgrades; x++)
            {
                // These two lines set backgroundColor, but the fill below uses barColor.
                backgroundColor = Color.LightGray;
                backgroundColor.A = 127;

                upgradeBarLocation = position + upgradeBarOffset +
                        new Vector2(x * (upgradeBarWidth + 5), 0);
                spriteBatch.Draw(background, upgradeBarLocation,
                    barRectangle,
                    barColor);
            }
            #endregion

            // With Immediate sort mode each draw call was sent to the GPU as it ran, so the order
            // of the calls is the order on screen.
            spriteBatch.End();
        }
    }
}
