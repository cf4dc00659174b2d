using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// Popup box that shows a message on top of the screens beneath it and raises Accepted or
    /// Cancelled before it closes.
    /// </summary>
    public class MessageScreen : MenuScreen
    {
        string message;

        // Stores the background texture with the gradient texture
        Texture2D gradientTexture;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public MessageScreen(string message) : this(message, true) { }
        /// <summary>
        /// Passes the message to the base class as the menu title, but the Draw override below
        /// never draws that title.
        /// </summary>
        public MessageScreen(string message, bool includeUsageText) : base(message, MenuType.LIST)
        {
            if (includeUsageText)
                this.message = message + Properties.Resources.MessageBoxUsage;
            else
                this.message = message;

            // As a popup, the screens beneath stay visible and are darkened in Draw.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            ContentManager content = Globals.alphaMorph.Content;

            gradientTexture =
                    content.Load<Texture2D>("Textures/Menu/gradient");
        }

        /// <summary>
        /// Overridden message screen function to draw the gradient texture behind the centered message
        /// </summary>
        /// <param name="gameTime">Game time</param>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = MenuSystemManager.SpriteBatch;
            SpriteFont font = MenuSystemManager.MenuFont;

            // Darken down any other screens that were drawn beneath the popup.
            MenuSystemManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message on the screen with the gradient behind it
            Viewport vp = Globals.alphaMorph.GraphicsDevice.Viewport;
            Vector2 size = new Vector2((float)vp.Width, (float)vp.Height);

            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (size - textSize) / 2;

            // Pads the gradient 32 pixels on each side and 16 above and below the text.
            Rectangle background = new Rectangle((int)textPosition.X - 32,
                                                 (int)textPosition.Y - 16,
                                                 (int)textSize.X + 64,
                                                 (int)textSize.Y + 32);

            Color color = new Color(255, 255, 255, (int)TransitionAlpha);

            spriteBatch.Begin();

            spriteBatch.Draw(gradientTexture, background, color);
            spriteBatch.DrawString(font, message, textPosition, color);

            spriteBatch.End();
        }

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput()
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a
            // null controlling player, the InputState helper returns to us
            // which player actually provided the input. We pass that through to
            // OnAccept and OnCancel, so they can reexamine this player's gamepad.
            if (WasMenuItemSelected(ControllingPlayer, out playerIndex))
            {
                // Subscribers run before ExitScreen, so they can still check this screen and the
                // player who chose.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (WasCancelRequested(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }        
    }
}
