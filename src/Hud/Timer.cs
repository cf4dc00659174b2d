/*
 * Draws a translucent horizontal HUD bar whose filled part tracks TimerPercentFull, with one of
 * two yellow captions centred over it depending on Advancing. The constructor loads the bar
 * texture and font and fixes the bar's rectangles. Draw does nothing until Active is set, and
 * otherwise runs its own SpriteBatch Begin and End pair.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using AlphaMorph.Gameplay;

namespace AlphaMorph.Hud
{
    public class Timer
    {
        #region Constants
        private const string ADVANCING_TEXT   = "MAINTAIN UPGRADE LEVEL";
        private const string REGRESSING_TEXT  = "ENERGY TOO LOW";
        #endregion

        #region Fields
        
        SpriteBatch spriteBatch;

        Texture2D background;
       

        Color backgroundColor;
        Color barColor;

        float timerPercentFull;

        int timerWidth;

        Vector2 position;
        Vector2 scale;

        bool active;
        
        Rectangle destinationRect;
        Rectangle destinationRectFill;

        bool advancing;

        SpriteFont font;

        int dimRegressing;
        int dimAdvancing;
        #endregion

        #region Properties
        
        public float TimerPercentFull
        {
            get
            {
                return timerPercentFull;
            }
            set
            {
                // Values above 1 are clamped to 1, so the fill never exceeds timerWidth; lower
                // values are stored unchanged.
                this.timerPercentFull = value;
                if (timerPercentFull > 1f)
                {
                    timerPercentFull = 1f;
                }
            }
        }

        public Color BarColor
        {
            get
            {
                return barColor;
            }
            set
            {
                // Whatever colour is assigned, its alpha is forced to 127, about half opacity, the
                // same as the background.
                barColor = value;
                barColor.A = 127;
            }
        }

        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }
        
        public bool Advancing
        {
            get
            {
                return advancing;
            }
            set
            {
                advancing = value;
            }
        }

        public float Wormhole
        {
            get;
            set;
        }
        public float Gateway
        {
            get;
            set;
        }

        public float CurrentDuration
        {
            get;
            set;
        }
        #endregion

        #region Initialization
        public Timer(Vector2 position, Vector2 scale, int timerWidth)
        {
            spriteBatch = Globals.alphaMorph.SpriteBatch;
            active = false;

            // Neither call uses the constructor arguments, so both can run before the fields below
            // are set.
            Initialize();
            LoadContent();

            this.position = position;
            this.scale = scale;
            this.timerWidth = timerWidth;

            // Both rectangles start at position and are 20 pixels tall; the fill's width of 10 is
            // replaced on every Draw.
            destinationRect = new Rectangle((int)position.X, (int)position.Y, timerWidth, 20);
            destinationRectFill = new Rectangle((int)position.X, (int)position.Y, 10, 20);
        }

        private void Initialize()
        {
            timerPercentFull = 0f;
            barColor = Color.Red;


            backgroundColor = Color.Gray;
            backgroundColor.A = 127;
        }

        private void LoadContent()
        {
            ContentManager content = Globals.alphaMorph.Content;
            background = content.Load<Texture2D>("Hud elements/upgradeBar");
            font = content.Load<SpriteFont>("Fonts/hudFont");
            // The half widths are measured once here and reused every frame for centring.
            dimAdvancing = (int)(font.MeasureString(ADVANCING_TEXT).X / 2);
            dimRegressing = (int)(font.MeasureString(REGRESSING_TEXT).X / 2);
        }
        #endregion

        #region Draw
        public void Draw()
        {
            if (active)
            {
                // Because the batch is begun and ended here, Draw must not be called between
                // another Begin and End on the shared SpriteBatch, which XNA rejects with an
                // exception.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                spriteBatch.Draw(background, destinationRect, null, backgroundColor, 0, Vector2.Zero, SpriteEffects.None, 0);
            
                // The fill width is the fraction times timerWidth, truncated: with timerWidth 200
                // and 0.35 full, the fill is 70 pixels.
                destinationRectFill.Width = (int)(timerPercentFull * timerWidth);
                spriteBatch.Draw(background, destinationRectFill, null, barColor, 0, Vector2.Zero, SpriteEffects.None, 0);


                // The caption is centred by subtracting half its measured width from the bar's
                // centre X; dimAdvancing and dimRegressing hold those half widths.
                spriteBatch.DrawString(font, (advancing)?ADVANCING_TEXT:REGRESSING_TEXT,
                    new Vector2(destinationRect.Center.X - ((advancing)?dimAdvancing:dimRegressing), destinationRect.Top), Color.Yellow);
                
                
                spriteBatch.End();
            }
        }
        #endregion
    }
}
