using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlphaMorph.MenuSystem
{
    /// <summary>
    /// The background screen sits behind all the other menu screens.
    /// It draws a background image that remains fixed in place regardless
    /// of whatever transitions the screens on top of it may be doing.
    /// </summary>
    internal class BackgroundScreen : Screen
    {
        Texture2D backgroundTexture;
        string backgroundTexturePath;

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen(string backgroundTexturePath)
        {
            this.backgroundTexturePath = backgroundTexturePath;

            // Fades in and out over half a second.
            TransitionOnTime = System.TimeSpan.FromSeconds(0.5);
            TransitionOffTime = System.TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            // A content manager already set is kept; otherwise the game's shared one is used.
            if (content == null)
            {
                content = Globals.alphaMorph.Content;
            }

            // An empty path falls back to the default menu background.
            if (backgroundTexturePath == "")
            {
                backgroundTexture = content.Load<Texture2D>("Textures/Menu/background");
            }
            else
            {
                backgroundTexture = content.Load<Texture2D>(backgroundTexturePath);
            }

        }


        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadContent()
        {
            // The game's shared content manager stays loaded, since other screens use its
            // assets; only a manager of this screen's own is unloaded.
            if (content != Globals.alphaMorph.Content)
            {
                content.Unload();
            }
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the background screen. Unlike most screens, this should not
        /// transition off even if it has been covered by another screen: it is
        /// supposed to be covered, after all! This overload forces the
        /// coveredByOtherScreen parameter to false in order to stop the base
        /// Update method wanting to transition off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherProgramHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passing false means this screen never starts to go away because other screens cover
            // it.
            base.Update(gameTime, otherProgramHasFocus, false);
        }


        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Globals.alphaMorph.SpriteBatch;

            Viewport viewport = Globals.alphaMorph.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // Scaling the tint by the transition alpha fades to black rather than to transparent,
            // because blending is opaque.
            byte fade = TransitionAlpha;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);

            spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));

            spriteBatch.End();
        }


        #endregion
    }
}
