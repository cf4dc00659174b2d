#region File Description
//-----------------------------------------------------------------------------
// ShieldSystem.cs
//
// Contains the ShieldSystem.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using AlphaMorph.Properties;
using GameLibrary.Camera;
using AlphaMorph.Ships;
using AlphaMorph.Gameplay;

#endregion

namespace AlphaMorph.WeaponSystem
{
    /// <summary>
    /// Shows a shield model for a fixed time and fires repulsars at a limited rate.
    /// </summary>
    public class ShieldSystem
    {
        #region Fields
        //Graphics
        Model shieldModel;
        Quaternion orientation = Quaternion.Identity;
        Vector3 position;
        Vector3 scale = Vector3.One;

        //Misc & Managment
        bool shieldNeedsToDraw = false;
        float shieldActiveTime = 0;
        float shieldDuration = 1f;
        float currentAlpha = 0f;
        bool alphaGoingUp = true;
        float shieldModelRadius;

        
        double lastShotTime = 0;

        //Information
        ShieldSystemSettings settings = null;
        Alpha alpha;

        #endregion

        #region Properties
        public Model ShieldModel
        {
            get { return shieldModel; }
        }

        public ShieldSystemSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public Alpha MyAlpha { get { return alpha; } set { alpha = value; } }



        #endregion

        /// <summary>
        /// Creates the shield system from the given settings.
        /// </summary>
        /// <param name="settings">Shield settings.</param>
        /// <param name="shieldModelRadius">Radius of the shield model.</param>
        /// <param name="shieldDuration">Time in seconds the shield stays active.</param>
        public ShieldSystem(ShieldSystemSettings settings, float shieldModelRadius, float shieldDuration)
        {
            this.shieldModelRadius = shieldModelRadius;
            this.settings = settings;
            this.shieldDuration = shieldDuration;
            shieldModel = Globals.alphaMorph.Content.Load<Model>(settings.modelPath);
            position = Vector3.Zero;

            SetScale();

            Initialize();
        }

        /// <summary>
        /// Initializes variables and other data needed to begin.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Loads all content.
        /// </summary>
        public void LoadContent()
        {
        }

        /// <summary>
        /// Handle shield system behavior.
        /// </summary>
        /// <param name="gameTime">Current game time.</param>
        /// <param name="location">location of the player's ship.</param>
        public void Update(GameTime gameTime, Vector3 location)
        {
            this.position = location;
            if (shieldNeedsToDraw)
            {
                // The elapsed time in seconds, so the shield lasts shieldDuration seconds of play.
                shieldActiveTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f;

                ChangeAlpha();

                if (shieldActiveTime >= shieldDuration)
                {
                    DeactivateShield();
                }

            }
        }

        /// <summary>
        /// Used to change the alpha based on delta alpha changes.
        /// </summary>
        private void ChangeAlpha()
        {

            // The first update sets the alpha to 0.8 in one step; after that it drops by 0.01 each
            // update.
            if (alphaGoingUp)
            {
                currentAlpha += 0.8f;
                if (currentAlpha >= 0.8)
                {
                    alphaGoingUp = false;
                }
            }
            else
            {

                currentAlpha -= 0.01f;
            }

        }

        /// <summary>
        /// Draws the shield system model if shieldNeedsToDraw equals true.
        /// </summary>
        /// <param name="gameTime">The current elapsed time since the game started.</param>
        /// <param name="camera">Camera affecting this shield.</param>
        public void Draw(GameTime gameTime, Camera camera)
        {
            // Depth is read but not written, and blending is additive, so the shield glows over
            // the ship without hiding what lies behind it; RevertState restores the device state
            // afterwards.
            Globals.alphaMorph.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            Globals.alphaMorph.GraphicsDevice.BlendState = BlendState.Additive;
            if (shieldNeedsToDraw)
            {
                foreach (ModelMesh mesh in shieldModel.Meshes)
                {
                    foreach (BasicEffect be in mesh.Effects)
                    {
                        be.EnableDefaultLighting();
                        be.Alpha = currentAlpha;
                        // Rotation, then scale, then translation, giving the model its orientation
                        // and size before moving it to the ship's position.
                        be.World = Matrix.CreateFromQuaternion(orientation) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);
                        be.View = camera.View;
                        be.Projection = camera.Projection;
                    }
                    mesh.Draw();
                }
            }
            Globals.alphaMorph.RevertState();
        }

        /// <summary>
        /// Uses the first mesh of the shield model
        /// </summary>
        protected virtual void SetScale()
        {
            // The first mesh's bounding radius alone sets the size; a model with several meshes is
            // scaled by that mesh.
            float meshRadius = shieldModel.Meshes[0].BoundingSphere.Radius;

            //Scales the model to the configured radius.
            scale = new Vector3((1.0f / (meshRadius)) * this.settings.radius);
        }

        /// <summary>
        /// Sets the variables so the shield vortex begins drawing.
        /// </summary>
        public void ActivateShield()
        {
            shieldNeedsToDraw = true;
            shieldActiveTime = 0;
            currentAlpha = 0f;
            alphaGoingUp = true;
        }

        /// <summary>
        /// Sets the variables so the shield vortex stops drawing.
        /// </summary>
        internal void DeactivateShield()
        {
            shieldNeedsToDraw = false;
            shieldActiveTime = 0;
            currentAlpha = 0f;
            alphaGoingUp = true;
        }

        /// <summary>
        /// Attempts to fire a shot if the shield is active and we are out of the firing cooldown.
        /// </summary>
        /// <param name="gameTime">The current elapsed time since the game started.</param>
        /// <param name="position">Vector3 position to pass in.</param>
        /// <param name="velocity">Vector3 ship velocity.</param>
        /// <param name="rotation">Quaternion ship rotation.</param>
        /// <returns>True if the shot was fired.</returns>
        public bool AttemptToFire(string tag, GameTime gameTime, Vector3 position, Vector3 velocity, Quaternion rotation)
        {
            if (!settings.active)
            {
                return false;
            }

            double elapsedTimeMillsec = gameTime.TotalGameTime.TotalMilliseconds;

            //If it's been long enough between shots
            if (elapsedTimeMillsec - lastShotTime > settings.millisecondsBetweenShots)
            {
                lastShotTime = elapsedTimeMillsec;
                Fire(tag, position, rotation, velocity);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a new repulsar and plays the fire sound.
        /// </summary>
        /// <param name="position">The position the repulsar should appear.</param>
        /// <param name="rotation">The rotation of the ship.</param>
        /// <param name="shipVelocity">The velocity of the ship.</param>
        private void Fire(string tag, Vector3 position, Quaternion rotation, Vector3 shipVelocity)
        {
            Globals.alphaMorph.AudioEngine.PlaySfx(settings.repulsarFiringSound, Globals.sfxVolume);
            // The repulsar reuses the shield model path and radius, along with the settings'
            // range, speed and power.
            GamePlayManager.AddDynamicGameEntity(new Repulsar(tag, settings.modelPath, position, settings.range, settings.radius, settings.repulsarSpeed, settings.repulsarPower, shieldModelRadius, alpha));
        }

    }
}
