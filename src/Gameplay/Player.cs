/*
 * Groups one local player's viewport, camera, ship, HUDs, render target and stage stats. The
 * Camera, PlayerShip and PlayerIndex setters push the camera and the controller index onto the
 * ship, so the ship gets both values whichever is assigned first. Each frame Update advances the
 * camera, feeds the ship and victory count into the main HUD, and then updates that HUD. The
 * timer, incident and radar setters write identical values into both the detailed and the cockpit
 * HUD, so both must be assigned before any of them is called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using AlphaMorph.Hud;
using GameLibrary.Camera;
using AlphaMorph.Ships;

namespace AlphaMorph.Gameplay
{
    public class Player
    {
        private Viewport viewport;
        private Camera camera;
        private Alpha alpha;
        private PlayerIndex playerIndex;
        /// <summary>
        /// Main HUD driven by Update. The internal timer and radar setters never touch it; they
        /// write only detailedHud and cockpitHud.
        /// </summary>
        private HeadsUpDisplay hud;
        private string playername;
        private int upgradesPerStage;
        private bool displayHud;
        /// <summary>
        /// Taken from the constructor's viewportPosition argument.
        /// </summary>
        private int playerPosition;
        private int battleVictories;
        private RenderTarget2D renderTarget;
        private HeadsUpDisplay detailedHud;
        private HeadsUpDisplay cockpitHud;

        public Viewport PlayerViewport
        {
            get { return viewport; }
            set { viewport = value; }
        }

        public Camera Camera
        {
            get { return camera; }
            set
            {
                // A ship assigned later picks up this camera in the PlayerShip setter, so the two
                // can be set in either order.
                camera = value;
                if (alpha != null)
                {
                    alpha.Camera = value;
                }
            }
        }

        public Alpha PlayerShip
        {
            get { return alpha; }
            set
            {
                // The value must not be null, because PlayerIndex is written on it straight away.
                // The camera is copied only if one is already set.
                alpha = value;
                alpha.PlayerIndex = this.playerIndex;
                if (camera != null)
                {
                    alpha.Camera = this.camera;
                }
            }
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
            set
            {
                // Kept in step with the ship when one exists; otherwise PlayerShip copies it when
                // the ship arrives.
                playerIndex = value;
                if (alpha != null)
                {
                    alpha.PlayerIndex = playerIndex;
                }
            }
        }

        public int BattleVictories
        {
            get { return battleVictories; }
            set { battleVictories = value; }
        }

        public HeadsUpDisplay Hud
        {
            get { return hud; }
            set { hud = value; }
        }

        public HeadsUpDisplay DetailedHud
        {
            get { return detailedHud; }
            set { detailedHud = value; }
        }

        public HeadsUpDisplay CockpitHud
        {
            get { return cockpitHud; }
            set { cockpitHud = value; }
        }

        public int PlayerPosition
        {
            get { return playerPosition; }
            set { playerPosition = value; }
        }

        public bool DisplayHud
        {
            get { return displayHud; }
            set { displayHud = value; }
        }

        public String PlayerName
        {
            get { return playername; }
            set { playername = value; }
        }

        public int UpgradesRequiredPerStage
        {
            get { return upgradesPerStage; }
            set { upgradesPerStage = value; }
        }

        public RenderTarget2D RenderTarget
        {
            get { return renderTarget; }
            set { renderTarget = value; }
        }

        public Player(int index, int viewportPosition)
        {
            // The cast maps 0 to PlayerIndex.One, so Player(2, 1) controls PlayerIndex.Three. An
            // index outside 0 to 3 still casts without error.
            this.playerIndex = (PlayerIndex)index;
            playerPosition = viewportPosition;
            Initialize();
        }

        public void Initialize()
        {
            // The HUD is shown by default; calling Initialize again resets only this flag.
            displayHud = true;
        }

        public void Update(GameTime gameTime)
        {
            // Camera, Hud and the ship must all be assigned first. The HUD values are pushed
            // before Hud.Update, so it works with this frame's ship state and victory count.
            Camera.Update(gameTime);
            UpdateHudValues();
            Hud.Update(gameTime);
        }

        private void UpdateHudValues()
        {
            hud.UpdateValues(alpha, battleVictories);
        }

        internal void SetHudTimerState(bool active)
        {
            // Both HUDs are written unconditionally, so a missing detailed or cockpit HUD stops
            // this and every following setter.
            detailedHud.Timer.Active = active;
            cockpitHud.Timer.Active = active;
        }

        internal void SetTimerValues(float wormhole, float gateway, float endOfStageTimer)
        {
            // The three durations are copied unchanged into both timers, keeping the two HUD
            // layouts identical.
            detailedHud.Timer.Wormhole = wormhole;
            detailedHud.Timer.Gateway = gateway;
            detailedHud.Timer.CurrentDuration = endOfStageTimer;

            cockpitHud.Timer.Wormhole = wormhole;
            cockpitHud.Timer.Gateway = gateway;
            cockpitHud.Timer.CurrentDuration = endOfStageTimer;
        }

        internal void SetTimerPercentage(float percentage)
        {
            // The same fill fraction goes to both timers, whatever range the caller uses.
            detailedHud.Timer.TimerPercentFull = percentage;
            cockpitHud.Timer.TimerPercentFull = percentage;
        }

        internal void SetHudIncident(Color color, bool advancing)
        {
            detailedHud.Timer.BarColor = color;
            detailedHud.Timer.Advancing = advancing;

            cockpitHud.Timer.BarColor = color;
            cockpitHud.Timer.Advancing = advancing;
        }

        /// <summary>
        /// Both radars share the same render target instance rather than separate copies.
        /// </summary>
        internal void SetRadarImage(RenderTarget2D radarImage)
        {
            detailedHud.Radar.RadarImage = radarImage;
            cockpitHud.Radar.RadarImage = radarImage;
        }
    }
}
