using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace AlphaMorph.MenuSystem.Screens.HelpScreens
{
    /// <summary>
    /// Help screen that shows a single picture
    /// </summary>
    class PictureScreen : HelpScreen
    {
        /// <summary>
        /// The texture containing controllers for the game
        /// </summary>
        Texture2D controller;

        /// <summary>
        /// Initializes a new instance of the <see cref="PictureScreen"/> class.
        /// </summary>
        /// <param name="controller">The texture containing controllers.</param>
        /// <param name="boundaries">The boundaries of the screen.</param>
        public PictureScreen(Texture2D controller, Rectangle boundaries)
        {
            // The boundaries argument is not stored; Draw uses the rectangle passed to it each
            // time.
            this.controller = controller;
        }

        /// <summary>
        /// Draws the screen's picture
        /// </summary>
        public override void Draw(SpriteBatch spritebatch, Rectangle boundaries)
        {
            // White leaves the picture's own colors unchanged, and it is stretched to fill the
            // given rectangle.
            spritebatch.Draw(controller, boundaries, Color.White);
        }
    }
}
