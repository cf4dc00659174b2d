#region File Description
//-----------------------------------------------------------------------------
// CockpitHud.cs
// 
// Contains the various hud elements that only need to be drawn in a cockpit view.
//-----------------------------------------------------------------------------
#endregion
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using AlphaMorph.Gameplay;
using AlphaMorph.Properties;
using System.Xml.Serialization;

namespace AlphaMorph.Hud
{
    /// <summary>
    /// A blend of the normal Hud and the field of view Hud, but also contains unique elements.
    /// </summary>
    class CockpitHud : HeadsUpDisplay
    {
        Texture2D cockpit; // A texture of a cockpit overlaying the view, to make it appear the static is the edge of the screen.
        Texture2D reticle; // The cockpit reticla, that is placed over the targets.

        Color dashColour = new Color(new Vector4(Color.Teal.ToVector3(), 0f)); // The colour of the dashboard.
        Vector3 reticleLocation; // location of the reticule.
        Color reticleColour; // colour of the reticule.

        /// <summary>
        /// Constructor using parent/base constructor, and instantiating local objects.
        /// </summary>
        /// <param name="viewport">Viewport of the player screen.</param>
        /// <param name="playerName">Name of the player.</param>
        /// <param name="playerIndex">Index of the player.</param>
        /// <param name="hudCount">Number of huds on screen.</param>
        /// <param name="playerPosition">Position of the player's hud.</param>
        /// <param name="player">The player owning this hud.</param>
        public CockpitHud(Viewport viewport, String playerName, String playerIndex, int hudCount, int playerPosition, Player player)
            : base(viewport, playerName, playerIndex, hudCount, playerPosition, player)
        {
            LoadContent();
            energyDisk = new EnergyDisk(Vector2.Zero, Vector2.Zero, Vector2.One);
            hud = this;
            PositionElements();
        }

        /// <summary>
        /// Loads the texture content for the Cockpit HUD.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();
            ContentManager content = Globals.alphaMorph.Content; 
            cockpit = content.Load<Texture2D>("Hud elements//Cockpit//cockpit");
            reticle = content.Load<Texture2D>("Hud elements//Cockpit//reticle");
        }

        /// <summary>
        /// Draws all HUD elements.
        /// </summary>
        /// <param name="gameTime">The current game time.</param>
        public override void Draw(GameTime gameTime) 
        {   
            PositionElements();
            spriteBatch.Begin();

            Color egColour = Color.Gray;
            // The cockpit tint moves from gray towards the morph system colour as the morph
            // progresses.
            Color energyColour = Color.Lerp(egColour, energyDisk.MorphSystem, energyDisk.MorphProgress);
            if (timer.Active)
            {
                if (GamePlayManager.stageState == StageState.GATEWAY_OPENING || GamePlayManager.stageState == StageState.WORMHOLE_OPENING)
                {
                    // Fraction of the gateway or wormhole opening time used so far, used to fade
                    // the tint to white or black.
                    float percentageDone = timer.CurrentDuration / (timer.Advancing ? timer.Gateway : timer.Wormhole);
                    if (timer.Advancing)
                    {
                        energyColour = Color.Lerp(egColour, Color.White, percentageDone); 
                    }
                    else
                    {
                        energyColour = Color.Lerp(egColour, Color.Black, percentageDone); 
                    }
                }
            }
            // Fixed alpha of 100 out of 255 keeps the cockpit overlay partly see-through.
            energyColour.A = 100;
            spriteBatch.Draw(cockpit, Globals.alphaMorph.GraphicsDevice.Viewport.Bounds, energyColour);

            DrawLeft();
            DrawRight();
            DrawUpgradeBar();
            spriteBatch.End();
        }

        /// <summary>
        /// Draws all HUD elements, given a different set of screen boundaries.
        /// </summary>
        /// <param name="boundaries">New boundaries (normally bound to one quadrant).</param>
        public void Draw(Rectangle boundaries)
        {
            PositionElements(boundaries);
            spriteBatch.Begin();

            // This overload tints from white, not gray, and has no gateway or wormhole fade.
            spriteBatch.Draw(cockpit, boundaries, Color.Lerp(Color.White, energyDisk.MorphSystem, energyDisk.MorphProgress));
            DrawLeft();
            DrawRight();
            DrawUpgradeBar();
            spriteBatch.End();
        }

        /// <summary>
        /// Renders all the left side gauges and dash Hud elements.
        /// </summary>
        protected override void DrawLeft()
        {
            spriteBatch.Draw(dash, dashLeftLocation, null, dashColour, 0f, Vector2.Zero, dashScale, SpriteEffects.None, 0f);
            base.DrawLeft();
        }

        /// <summary>
        /// Renders all the right side gauges and dash Hud elements.
        /// </summary>
        protected override void DrawRight()
        {
            spriteBatch.Draw(dash, dashRightLocation, null, dashColour, 0f, Vector2.Zero, dashScale, SpriteEffects.FlipHorizontally, 0f);
            base.DrawRight();
        }

        /// <summary>
        /// Renders the upgrade bar representing the the player's progression on his upgrades.
        /// </summary>
        private void DrawUpgradeBar()
        {
            // Four segments, each 60 px wide on a 64 px pitch, so there are 4 px gaps; one filled
            // per upgrade achieved.
            for (int i = 0; i < 4; i++)
            {
                Rectangle segment = new Rectangle((int)(upgradeBarLocation.X + i * 64), (int)upgradeBarLocation.Y, STATUS_WIDTH, STATUS_HEIGHT);
                Color segmentColour = i < playerPanel.UpgradesAchieved ? Color.DarkBlue : Color.DarkGray;
                spriteBatch.Draw(swatch, segment, segmentColour);
            }
        }

        /// <summary>
        /// Draws the targeting reticule if the player has a target. Automatically follows targets over the screen.
        /// </summary>
        /// <param name="gameTime">The current game time for this frame.</param>
        internal override void DrawTargetLock(GameTime gameTime, ref Model model)
        {
            Ships.ISelectable target = player.PlayerShip.CurrentTarget;

            // Sets the reticle location if there is no target.
            if (target == null)
            {
                // With no target the reticle rests at the centre of the title-safe area, drawn in
                // gray.
                reticleLocation = new Vector3(Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Center.X, Globals.alphaMorph.GraphicsDevice.Viewport.TitleSafeArea.Center.Y, 0);
                reticleColour = Color.DarkGray;
            }
            else
            {
                // Attempts to find the target location on the viewport, so we can move the reticle accordingly.
                reticleLocation = Globals.alphaMorph.GraphicsDevice.Viewport.Project(target.Position, player.Camera.Projection, player.Camera.View, Matrix.Identity);
                reticleColour = Color.White;
            }

            // Set the position of the reticle using texture width and height offsets.
            spriteBatch.Begin();
            // Offsets by half the texture size so the reticle is centred on the point.
            Vector2 pos = new Vector2(reticleLocation.X - reticle.Width / 2, reticleLocation.Y - reticle.Height / 2);
            spriteBatch.Draw(reticle, pos, reticleColour);
            spriteBatch.End();
        }

    }
}
