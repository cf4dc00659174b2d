/*
 * Defines a boss ship that fires six separate laser systems from pods on the +X, -X, +Y, -Y, +Z
 * and -Z sides of its body, and that fades away once its energy is gone. The constructor first
 * builds an axis-aligned bounding box and uses half its width as the pod offset. It stores each
 * pod's world position, taken from the constructor position, in podLocations, and its local offset
 * as the single pod of that direction's laser. On each Update the ship asks GamePlayManager for
 * one target per pod location, in the same axis order, and aims each laser at its target.
 * Collisions are tested against the box rather than a sphere, and Draw applies the current fade
 * alpha to every mesh effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using AlphaMorph.Gameplay;
using AlphaMorph.WeaponSystem;

namespace AlphaMorph.Ships
{
    public class Juggernaut : Ship, IBoss
    {
        #region Private Fields
        /// <summary>
        /// Alpha lost per Update once energy is gone; from 1 the ship reaches zero after about 250
        /// updates.
        /// </summary>
        private const float VANISH = 0.004f;

        /// <summary>
        /// Axis-aligned cube around the ship, built by UpdateBoundingSphere and used for pod
        /// spacing and collision tests.
        /// </summary>
        private BoundingBox boundingBox;

        private LaserSystem
            laserSysPositiveX,
            laserSysNegativeX,
            laserSysPositiveY,
            laserSysNegativeY,
            laserSysPositiveZ,
            laserSysNegativeZ;

        /// <summary>
        /// Pod world positions in the order +X, -X, +Y, -Y, +Z, -Z; Update relies on this order to
        /// match targets to lasers.
        /// </summary>
        private List<Vector3> podLocations;

        private float alpha = 1;
        #endregion

        #region Public Fields
        #endregion

        #region Math

        #endregion

        #region LoadContent
        #endregion

        #region Initialization

        public Juggernaut(string tag, Vector3 position, Vector3 velocity, Quaternion orientation, ShipSettings shipSettings, float modelRadius)
            : base(tag, position, velocity, orientation, shipSettings, modelRadius)
        {
            // Must run before the pods are placed, because the pod offset below is read from
            // boundingBox.
            UpdateBoundingSphere();

            // Each laser gets its own settings copy with its own pod list, so giving one system
            // its pod does not change the others.
            laserSysPositiveX = new LaserSystem(MakeNewLaserSettings(shipSettings.LaserSystemSettings), Ship.LaserModelRadius, this);
            laserSysNegativeX = new LaserSystem(MakeNewLaserSettings(shipSettings.LaserSystemSettings), Ship.LaserModelRadius, this);
            laserSysPositiveY = new LaserSystem(MakeNewLaserSettings(shipSettings.LaserSystemSettings), Ship.LaserModelRadius, this);
            laserSysNegativeY = new LaserSystem(MakeNewLaserSettings(shipSettings.LaserSystemSettings), Ship.LaserModelRadius, this);
            laserSysPositiveZ = new LaserSystem(MakeNewLaserSettings(shipSettings.LaserSystemSettings), Ship.LaserModelRadius, this);
            laserSysNegativeZ = new LaserSystem(MakeNewLaserSettings(shipSettings.LaserSystemSettings), Ship.LaserModelRadius, this);

            podLocations = new List<Vector3>();

            // Half the box width, which equals the cube's half-side; for radius 100 it is 100 /
            // sqrt(3) * 0.85, about 49.1 units from the centre.
            float tipToTipDiameter = this.boundingBox.Max.X - this.boundingBox.Min.X;
            tipToTipDiameter /= 2;

            // The list from MakeNewLaserSettings is already empty; clearing it guarantees the
            // single pod added next is pods[0], which FireLaserSystemAt reads.
            this.laserSysPositiveX.Settings.pods.Clear();
            Vector3 positiveX = new Vector3(tipToTipDiameter, 0, 0);
            podLocations.Add(position + positiveX);
            this.laserSysPositiveX.Settings.pods.Add(new Pod(positiveX, Vector3.Zero));

            this.laserSysNegativeX.Settings.pods.Clear();
            Vector3 negativeX = new Vector3(-tipToTipDiameter, 0, 0);
            podLocations.Add(position + negativeX);
            this.laserSysNegativeX.Settings.pods.Add(new Pod(negativeX, Vector3.Zero));

            this.laserSysPositiveY.Settings.pods.Clear();
            Vector3 positiveY = new Vector3(0, tipToTipDiameter, 0);
            podLocations.Add(position + positiveY);
            this.laserSysPositiveY.Settings.pods.Add(new Pod(positiveY, Vector3.Zero));

            this.laserSysNegativeY.Settings.pods.Clear();
            Vector3 negativeY = new Vector3(0, -tipToTipDiameter, 0);
            podLocations.Add(position + negativeY);
            this.laserSysNegativeY.Settings.pods.Add(new Pod(negativeY, Vector3.Zero));

            this.laserSysPositiveZ.Settings.pods.Clear();
            Vector3 positiveZ = new Vector3(0, 0, tipToTipDiameter);
            podLocations.Add(position + positiveZ);
            this.laserSysPositiveZ.Settings.pods.Add(new Pod(positiveZ, Vector3.Zero));

            this.laserSysNegativeZ.Settings.pods.Clear();
            Vector3 negativeZ = new Vector3(0, 0, -tipToTipDiameter);
            podLocations.Add(position + negativeZ);
            this.laserSysNegativeZ.Settings.pods.Add(new Pod(negativeZ, Vector3.Zero));            
        }

        /// <summary>
        /// Copies the firing settings field by field into a new object, but gives it a fresh empty
        /// pod list instead of the source's pods.
        /// </summary>
        private LaserSystemSettings MakeNewLaserSettings(LaserSystemSettings oldSettings)
        {
            LaserSystemSettings answer = new LaserSystemSettings();
            answer.active = oldSettings.active;
            answer.fireCost = oldSettings.fireCost;
            answer.laserFiringSound = oldSettings.laserFiringSound;
            answer.laserPulseSettings = oldSettings.laserPulseSettings;
            answer.millisecondsBetweenShots = oldSettings.millisecondsBetweenShots;
            answer.pods = new List<Pod>();

            return answer;
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            // A ship with no energy stops firing and fades each update; tombstoned turns true once
            // alpha reaches zero or below.
            if(this.energy <= 0 )
            {
                alpha -= VANISH;
                tombstoned = (alpha <= 0);
                return;
            }

            // The code indexes six entries below, one per pod in podLocations order; a null entry
            // means no target for that pod.
            List<DynamicGameEntity> targets = GamePlayManager.GetJuggernautTargets(this.podLocations, this.shipSettings.SensorRange);

            FireLaserSystemAt(gameTime, laserSysPositiveX, targets[0]);
            FireLaserSystemAt(gameTime, laserSysNegativeX, targets[1]);
            FireLaserSystemAt(gameTime, laserSysPositiveY, targets[2]);
            FireLaserSystemAt(gameTime, laserSysNegativeY, targets[3]);
            FireLaserSystemAt(gameTime, laserSysPositiveZ, targets[4]);
            FireLaserSystemAt(gameTime, laserSysNegativeZ, targets[5]);                                                                                                       
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime, GameLibrary.Camera.Camera passedCamera, ref Model model, bool useLighting)
        {
            // Scale, then rotation, then translation, so the model is sized and turned about its
            // own origin before it is placed.
            Matrix transformMatrix = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(position);
            // SpriteBatch drawing, such as the additive explosions, leaves these states changed,
            // so both are reset first. Alpha blending lets the ship fade out as its alpha drops.
            Globals.alphaMorph.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            Globals.alphaMorph.GraphicsDevice.BlendState = BlendState.AlphaBlend;

            foreach (ModelMesh mm in model.Meshes)
            {
                foreach (BasicEffect be in mm.Effects)
                {
                    // Lighting is only switched on here; when useLighting is false the effect's
                    // current lighting state is left unchanged.
                    if (useLighting)
                        be.EnableDefaultLighting();

                    // Applies the fade factor from Update, which AlphaBlend turns into
                    // transparency.
                    be.Alpha = this.alpha;
                    be.World = transformMatrix;
                    be.View = passedCamera.View;
                    be.Projection = passedCamera.Projection;
                }

                mm.Draw();
            }
        }
        #endregion

        #region Collision Detection
        protected override void UpdateBoundingSphere()
        {
            // The sphere keeps the ship's centre with radius zero; IsCollidedWith tests the box
            // instead.
            boundingSphere.Center = position;
            boundingSphere.Radius = 0;

            // A cube inscribed in a sphere of radius r has half-side r / sqrt(3); the 0.85 factor
            // shrinks it to sit inside the model.
            float sideLength = radius / (float) Math.Sqrt(3);
            sideLength *= .85f;

            Vector3 minimum = new Vector3(position.X - sideLength, position.Y - sideLength, position.Z - sideLength);
            Vector3 maximim = new Vector3(position.X + sideLength, position.Y + sideLength, position.Z + sideLength);

            this.boundingBox = new BoundingBox(minimum, maximim);
        }

        public override bool IsCollidedWith(DynamicGameEntity intoObject)
        {
            if (IsCollisionCheckWarranted(intoObject) == false)
                return false;

            // A box-to-sphere test: the other object collides when its bounding sphere overlaps
            // this ship's cube.
            return this.boundingBox.Intersects(intoObject.BoundingSphere);
        }
        #endregion

        /// <summary>
        /// Aims from the pod's current world position, the ship position plus the pod's local
        /// offset, and skips pods that have no target.
        /// </summary>
        private void FireLaserSystemAt(GameTime gameTime, LaserSystem firingLaserSystem, DynamicGameEntity target)
        {
            if (target == null)
                return;

            Vector3 vectorToTarget = target.Position - (position + firingLaserSystem.Settings.pods[0].Location);

            // The look-at view matrix is transposed to turn it into an orientation whose Backward
            // (+Z) axis points along vectorToTarget; LaserBlast moves along the rotated Backward
            // axis.
            Matrix lookAtMatrix = Matrix.CreateLookAt(Vector3.Zero, -vectorToTarget, Vector3.Up);
            lookAtMatrix = Matrix.Transpose(lookAtMatrix);
            Quaternion rotation = Quaternion.CreateFromRotationMatrix(lookAtMatrix);

            firingLaserSystem.AttemptToFire(shipSettings.Tag, gameTime, position + firingLaserSystem.Settings.pods[0].Location, velocity, rotation, -1);
        }
    }
}
