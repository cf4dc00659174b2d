/*
 * Shows a help page with a sample cockpit HUD, filled with fixed gauge values, and draws an
 * overlay image on top of it.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using AlphaMorph.Hud;
using AlphaMorph.MenuSystem.Screens.HelpScreens;

namespace AlphaMorph.MenuSystem.Screens.HelpScreens
{
    class InfoScreen : HelpScreen
    {
        SpriteFont hudFont;
        private CockpitHud demoHud;
        Texture2D overlay;
 

        public InfoScreen(ContentManager content, SpriteFont hudFont, Rectangle boundaries)
        {
            this.hudFont = hudFont;
            // The HUD viewport uses half the given X and a fixed width of 1080, so an X of 200
            // becomes 100. The rectangle is a struct copy, so the caller's value is unchanged.
            boundaries.X = boundaries.X / 2;
            boundaries.Width = 1080;
            this.demoHud = new CockpitHud(new Viewport(boundaries), "", "1", 1, 1, null);
            overlay = content.Load<Texture2D>("Textures//Menu//ControllerImage//hud_overlay");
            demoHud.EnergyDisk.LaserPercentFull = 1f;
            demoHud.EnergyDisk.MissilesAtMax = true;
            demoHud.EnergyDisk.ThrustersPercentFull = 0.65f;
            demoHud.EnergyDisk.MissilesPercentFull = 0.25f;
            demoHud.EnergyDisk.EnergyPercentFull = 0.6f;
            demoHud.PlayerPanel.UpgradesAchieved = 2;
        }

        public override void Draw(SpriteBatch spritebatch, Rectangle boundaries)
        {
            // Expects the caller's SpriteBatch to be begun. It is ended so the HUD can draw
            // itself, then restarted with default settings before the overlay is drawn, so the
            // caller's custom batch settings are not restored.
            spritebatch.End();
            demoHud.Draw(boundaries);
            spritebatch.Begin();
            spritebatch.Draw(overlay, boundaries, Color.White);
        }
    }
}
