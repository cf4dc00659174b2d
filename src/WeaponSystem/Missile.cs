using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Camera;
using ExtensionMethods;

using AlphaMorph.Ships;
using AlphaMorph.Gameplay;
using AlphaMorph.ParticleSystem;

namespace AlphaMorph.WeaponSystem
{
    /// <summary>
    /// Homing projectile that flies for settings.maxLifeTime seconds, then shatters and is
    /// tombstoned once its shatter time reaches MaxShatterTime.
    /// </summary>
    public class Missile : DynamicGameEntity, IShatterable
    {
        #region Constants
        //Shard-specific constants
        const float translationRate = 10f;
        /// <summary>
        /// Scaled by elapsed shatter time in SetupEffect; at time 0.5 the shader gets a translation
        /// of 5 and a rotation of about 4.71.
        /// </summary>
        const float rotationRate = MathHelper.Pi * 3;
        #endregion

        /// <summary>
        /// A particle system for making it look like smoke is coming off each missile.
        /// </summary>
        private MissileThruster thruster;

        #region Static Properties

        /// <summary>
        /// The amount of damage that this missile does on collision.
        /// </summary>
        private float power;

        /// <summary>
        /// The ship that this missile is following.  Null if the missile is not targeted on a ship.
        /// </summary>
        private Ship homingTarget;

        /// <summary>
        /// The lerp factor of the homing missile, determining how quickly it can turn to follow its target.
        /// </summary>
        private float homingLerpFactor;        

        /// <summary>
        /// Missile parameter settings, packaged up for easy transport.
        /// </summary>
        private MissileSettings settings;
        #endregion

        /// <summary>
        /// With no target this points at the world origin rather than returning zero.
        /// </summary>
        private Vector3 VectorToTarget
        {
            get
            {
                if (homingTarget != null)
                {
                    return homingTarget.Position - position;
                }
                else
                {
                    return (Vector3.Zero - position);
                }
            }
        }

        private Vector3 lightPosition = Vector3.UnitY;
        private Vector4 ambientColor = Color.DarkGray.ToVector4();
        private Vector4 diffuseColor = Color.White.ToVector4();
        private Vector4 specularColor = Color.White.ToVector4();
        private float specularPower = 50f;

        #region Accessors
        public float Power
        {
            get { return power; }
            set { power = value; }
        }

        public Alpha Owner
        {
            get;
            private set;
        }
        #endregion

        #region Shatter variables
        //The current total shatter time, for interpolation
        private float time = 0.0f;

        //The current time that this particular missile has been shattered.
        private float currentShatterTime = 0.0f;
        #endregion


        //Constructor
        public Missile(string tag, Vector3 location, Quaternion initialOrientation, 
            MissileSettings settings, float modelRadius, Ship parent)
            : base(tag, settings.damagePower, 0)
        {
            this.settings = settings;
            // Counts down in Update; once expired the missile detonates.
            this.lifeTime = settings.maxLifeTime;
            this.unscaledRadius = modelRadius;
            this.power = energy;
            // The collision radius is half the missile length, independent of the model radius.
            this.radius = settings.length / 2f;

            this.position = location;
            // Half turn about the launcher's own up axis, so the model is turned around relative
            // to the launcher while velocity runs along the launcher's Backward direction.
            Vector3 turnAxis = Vector3.Transform(Vector3.Up, initialOrientation);
            this.orientation = Quaternion.CreateFromAxisAngle(turnAxis, (float)Math.PI) * initialOrientation;
            this.velocity = Vector3.Transform(Vector3.Backward, initialOrientation) * settings.speed;
            // Runs before Owner is set, and already locks onto a target, raising that ship's
            // LockedOnMissiles.
            Initialize();

            //If the launching ship is an Alpha, store that reference
            this.Owner = parent as Alpha;
        }

        public override void Initialize()
        {
            SetScale();
            UpdateBoundingSphere();

            // A fixed roll of 0.01 radians about Forward.
            rollDelta = Quaternion.CreateFromAxisAngle(Vector3.Forward, .01f);
            
            thruster = new MissileThruster(Vector3.Zero);

            AcquireTarget();
            this.homingLerpFactor = 0.1f;
        }

        public override void Update(GameTime gameTime)
        {
            // Once shattered, only the shatter clock advances; no movement, retargeting or
            // thruster update.
            if (IsShattered)
            {
                UpdateShattered(gameTime);
                return;
            }
            
            this.lifeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The rest of this frame still runs after Detonate; shatter updates begin next frame.
            if (LifetimeHasExpired())
            {
                Detonate();
            }

            // Retarget whenever the current ship is gone, dead or shattered.
            if (homingTarget == null || homingTarget.Tombstoned ||
                homingTarget.IsShattered)
            {
                AcquireTarget();
            }

            // A target sharing the missile's tag is never steered toward; the missile then keeps
            // its velocity.
            if (homingTarget != null &&
                !(homingTarget.Tombstoned) && homingTarget.Tag != tag)
            {
                MoveTowardTargetPoint(gameTime, homingTarget.Position);
            }
            else
            {
                //Assume velocity is unchanged if there's no target
                position += (velocity) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                UpdateBoundingSphere();
            }

            // The smoke emitter follows the missile's pose each frame.
            thruster.Update(gameTime, 1.0f, orientation, position);
        }

        /// <summary>
        /// A general method to move the missile toward the specified point, assuming this point has been
        /// validated as a proper target.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="targetPoint"></param>
        protected void MoveTowardTargetPoint(GameTime gameTime, Vector3 targetPoint)
        {
            // A stationary missile gets its first velocity from the raw offset to the target times
            // the thruster's max speed.
            if (velocity.LengthSquared() == 0.00f)
            {
                //This is an ugly way to set initial velocity, but should work
                velocity = (targetPoint - position) * (thruster.Settings.MaxSpeed);
            }

            //At present, this is just a lerp from the current velocity to the 
            //direction the missile should be firing
            float velLength = velocity.Length();
            // The offset is not normalized, so a distant target pulls the direction harder than a
            // near one.
            velocity = Vector3.Lerp(velocity, targetPoint - position, settings.homingLerpFactor);          
            //Do this to prevent acceleration
            velocity.Normalize();
            // Restores the old length so only direction changes. Example: velocity (10,0,0),
            // offset (0,0,100), factor 0.1 gives (9,0,10), rescaled to about (6.69,0,7.43).
            velocity *= velLength;
            position += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            UpdateBoundingSphere();
            FaceTarget(targetPoint);
        }

        /// <summary>
        /// A method to get the precise orientation for the input point, and then slowly begin
        /// turning toward it.
        /// </summary>
        /// <param name="targetPosition"></param>
        protected void FaceTarget(Vector3 targetPosition)
        {
            // CreateLookAt builds a view matrix; transposing its rotation inverts it into a world
            // orientation facing the target.
            Matrix targetMat = Matrix.CreateLookAt(Vector3.Zero, targetPosition - position, Vector3.Up);
            targetMat = Matrix.Transpose(targetMat);            
            Quaternion endQuat = Quaternion.CreateFromRotationMatrix(targetMat);

            // Turns a fixed fraction per call, regardless of elapsed time.
            orientation = Quaternion.Slerp(orientation, endQuat, settings.homingLerpFactor);
        }

        /// <summary>
        /// User-specified draw method; if the boolean useLighting is true, use the inherited method; 
        /// otherwise, use the default XNA model draw method.
        /// </summary>
        /// <param name="gameTime">The current game time.</param>
        /// <param name="camera">The game camera.</param>
        /// <param name="model">The model to draw.</param>
        /// <param name="useLighting">A setting which, if true, imployes specific lighting to the move.</param>
        public override void Draw(GameTime gameTime, Camera camera, ref Model model, bool useLighting)
        {
            base.Draw(gameTime, camera, ref model, useLighting);                          
        }

        /// <summary>
        /// Method to find a new homing target; called initially and in the update loop as well 
        /// when a target is lost.
        /// </summary>
        /// <returns>True if a target ship was found, false otherwise.</returns>
        private bool AcquireTarget()
        {
            List<Ship> shipList = GamePlayManager.GetShips();
            // Ships that share the missile's tag are on its own side.
            ListExtensions.RemoveAll(shipList, ship => ship.Tag == Tag);

            if (shipList.Count == 0)
            {
                return false;
            }

            //Start by sorting the list based on each ship's lockedOnMissiles total counter.
            //Missiles should naturally try to cover the load evenly, 
            shipList.Sort(delegate(Ship x, Ship y)
            {
                // Null entries sort ahead of every ship.
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    if (y == null)
                    {
                        return 1;
                    }
                    else
                    {
                        return x.LockedOnMissiles - y.LockedOnMissiles;
                    }
                }
            });

            // After the ascending sort, the first ship holds the smallest lock count.
            int lowest = shipList[0].LockedOnMissiles;
            //Find all ships that are stunned
            List<Ship> list = ListExtensions.FindAll(shipList, ship => ship.Stunned == true);
            if (list.Count == 0)
            {
                //If none of the ships are stunned, start filtering based on missile load
                list = ListExtensions.FindAll(shipList, ship => ship.LockedOnMissiles == lowest);
            }

            if (list.Count == 0)
            {
                return false;
            }

            // Distances are truncated to int; the nearest candidate is chosen however far away.
            const int LARGE_NUMBER = int.MaxValue;
            int smallestDistance = LARGE_NUMBER;
            int smallestIndex = 0;
            for (int i = 0; i < list.Count; i++)
            {
                int distance = (int)Vector3.Distance(list[i].Position, this.position);
                // Strict comparison, so on a tie the earlier candidate wins.
                if (distance < smallestDistance)
                {
                    smallestDistance = distance;
                    smallestIndex = i;
                }
            }

            // A lost target no longer counts this missile.
            if (homingTarget != null)
            {
                homingTarget.LockedOnMissiles--;
            }
            homingTarget = list[smallestIndex];
            // Balanced by the decrement in Detonate, or above when the target is lost.
            homingTarget.LockedOnMissiles++;
            return true;
        }

        private void Detonate()
        {
            IsShattered = true;

            if (homingTarget != null)
            {
                homingTarget.LockedOnMissiles--;
            }
        }

        /// <summary>
        /// Moves the model in graphical space to have it appear random pieces.
        /// </summary>
        /// <param name="gameTime">The current game time.</param>
        /// <param name="passedCamera">The game camera.</param>
        /// <param name="model">A reference to the model to use for the effect.</param>
        public void DrawShattered(GameTime gameTime, GameLibrary.Camera.Camera passedCamera,
            ref Model model)
        {
            // Scale, then rotate, then translate.
            Matrix world = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(orientation) *
                Matrix.CreateTranslation(position);
            Matrix[] transforms = new Matrix[model.Bones.Count];

            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                //Set various properties on the mesh's material effect
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    SetupEffect(transforms, mesh, part, passedCamera, world);
                }

                mesh.Draw();
            }
        }

        public void UpdateShattered(GameTime gameTime)
        {
            this.currentShatterTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            time = (this.currentShatterTime);

            // With MaxShatterTime at 0, this is true on the first shattered update.
            tombstoned = currentShatterTime >= MaxShatterTime;
        }

        /// <summary>
        /// Each named parameter must exist in the shattered-missile shader.
        /// </summary>
        private void SetupEffect(Matrix[] transforms, ModelMesh mesh, ModelMeshPart part,
            GameLibrary.Camera.Camera passedCamera, Matrix world)
        {
            Effect effect = part.Effect;
            effect.Parameters["TranslationAmount"].SetValue(translationRate * time);
            effect.Parameters["RotationAmount"].SetValue((rotationRate * time));
            effect.Parameters["time"].SetValue(time);
            effect.Parameters["WorldViewProjection"].SetValue(transforms[mesh.ParentBone.Index] *
                world * passedCamera.View * passedCamera.Projection);
            effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index]
                * world);
            effect.Parameters["eyePosition"].SetValue(passedCamera.Position);
            effect.Parameters["lightPosition"].SetValue(lightPosition);
            effect.Parameters["ambientColor"].SetValue(ambientColor);
            effect.Parameters["diffuseColor"].SetValue(diffuseColor);
            effect.Parameters["specularColor"].SetValue(specularColor);
            effect.Parameters["specularPower"].SetValue(specularPower);
        }

        #region IShatterable Members

        public bool IsShattered
        {
            get;
            set;
        }

        /// <summary>
        /// Shatter duration in seconds.
        /// </summary>
        public float MaxShatterTime
        {
            get { return 0f; }
        }

        #endregion
    }
}
