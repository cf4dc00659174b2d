/*
 * Draws a controller help page: the controller image and its legends are stretched over the
 * boundaries, and the d-pad image is drawn at its own size in the bottom-left corner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AlphaMorph.MenuSystem.Screens.HelpScreens
{
    class ControllerLayoutScreen : HelpScreen
    {
        Texture2D controller;
        Texture2D dpad;
        Texture2D legends;

        public ControllerLayoutScreen(Texture2D controller, Texture2D dPad, Texture2D legends)
        {
            this.dpad = dPad;
            this.controller = controller;
            this.legends = legends;
        }

        public override void Draw(SpriteBatch spritebatch, Rectangle boundaries)
        {
            spritebatch.Draw(controller, boundaries, Color.White);
            spritebatch.Draw(legends, boundaries, Color.White);
            // For example, boundaries (100, 50, 800, 600) and a 128x128 d-pad give (100, 522, 128,
            // 128), because Bottom is 650.
            Rectangle dPadBoundaries = new Rectangle(boundaries.Left, boundaries.Bottom - dpad.Height, dpad.Width, dpad.Height);

            spritebatch.Draw(dpad, dPadBoundaries, Color.White);
        }
    }
}
