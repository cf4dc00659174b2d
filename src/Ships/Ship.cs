/*
 * Ship is the shared base for flying entities, built from one ShipSettings object. The constructor
 * stores the settings, then calls Initialize, LoadContent and SetScale in that order; Initialize
 * builds the missile, laser, shield and thruster systems from those settings. Derived classes
 * supply input by overriding the request methods. They combine the protected helpers:
 * ProcessFlightControls samples input, CalculateThrust, CalculateStrafe and UpdateYawAndPitch turn
 * it into vectors and rotation deltas, and ResetDeltas clears them. Update either advances the
 * shatter clock or updates the shield, and Draw always renders through the shatter shader.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary;
using GameLibrary.Camera;
using AlphaMorph.ParticleSystem;
using GameLibrary.Lightning;
using AlphaMorph.WeaponSystem;
using AlphaMorph.Gameplay;


namespace AlphaMorph.Ships
{
    /// <summary>
    /// Base class for all ships. It gathers flight input through the virtual request methods, runs
    /// the weapon and shield systems, applies stun from an Alpha, and plays a shader-driven shatter
    /// before the entity is tombstoned.
    /// </summary>
    public abstract class Ship : DynamicGameEntity
    {
         //Magic Numbers
        private const float translationRate = 10.0f;
        /// <summary>
        /// SetupEffect multiplies both rates by the shatter time. At the 1.25 s MaxShatterTime the
        /// shader receives TranslationAmount 12.5 and RotationAmount of about 11.78 radians, which
        /// is 1.875 turns.
        /// </summary>
        private const float rotationRate = MathHelper.TwoPi * 1.5f;

        //Physics Parameters
        protected Vector3 prevPosition;
        /// <summary>
        /// A world-space velocity, not a force. UpdateVelocity copies it straight into velocity,
        /// and ResetDeltas zeroes it.
        /// </summary>
        protected Vector3 thrust;
        /// <summary>
        /// A per-frame displacement. CalculateStrafe already multiplies by elapsed seconds, and
        /// ApplyStrafe adds it to position directly.
        /// </summary>
        protected Vector3 strafe;
        /// <summary>
        /// Signed scale factors of the maximum rates, sampled by ProcessFlightControls. For
        /// example, a pitch request of 0.5 asks for half of MaxPitchRate.
        /// </summary>
        protected float pitchRequested;
        protected float rollRequested;
        protected float yawRequested;
        protected float thrustRequested;
        protected float strafeRequested;
        /// <summary>
        /// These target roll angles are recomputed on every call, even when the request is zero, so
        /// releasing a control makes the roll ease back toward level.
        /// </summary>
        protected float strafeRollAngle;
        protected float turnRollAngle;
        protected float turnRollLerpFactor;
        protected Quaternion rollFromStrafing;
        protected Quaternion rollFromTurning;

        //Weapon systems for the ship
        protected MissileSystem missileSystem;
        protected LaserSystem laserSystem;
        protected ShieldSystem shieldSystem;

        //Subsystems
        protected Thruster thrusterSystem;

        //Ship settings
        protected ShipSettings shipSettings;
        /// <summary>
        /// Ship never assigns this. Alpha declares its own alphaSettings, which hides it and is
        /// the one ClampVelocity reads.
        /// </summary>
        protected AlphaSettings alphaSettings;

        //Stun effect
        protected bool stunned = false;
        /// <summary>
        /// Seconds of stun left. ProcessStunEffect counts it down, and StunShip only ever raises
        /// it.
        /// </summary>
        protected float stunDelay = 0.0f;

        //Targeting
        private int lockedOnMissiles;

        //Targeting Functionality
        protected DynamicGameEntity target;

        //Stun Effect
        protected LightningBolt stunTether;
        /// <summary>
        /// StunShip assigns this in the same call that sets stunned, so Draw's read guarded by
        /// stunned finds it set. ProcessStunEffect reads it unguarded, so it expects a prior
        /// StunShip.
        /// </summary>
        private Alpha stunner;

        // Effect variables
        private Vector3 lightPosition = Vector3.UnitY;
        /// <summary>
        /// Lighting inputs that SetupEffect writes into every mesh part's effect on each draw.
        /// </summary>
        private Vector4 ambientColor = Color.DarkGray.ToVector4();
        private Vector4 diffuseColor = Color.White.ToVector4();
        private Vector4 specularColor = Color.White.ToVector4();
        private float specularPower = 50f;

        // Shatter time
        private float time;
        /// <summary>
        /// Seconds since shattering began. UpdateShattered mirrors it into time, which the shader
        /// reads.
        /// </summary>
        private float currentShatterTime;

        //Virtual Properties
        protected virtual float PitchRequested(GameTime gameTime) { return 0; }
        protected virtual float YawRequested(GameTime gameTime) { return 0; }
        protected virtual float ThrustRequested(GameTime gameTime) { return 0; }
        protected virtual float StrafeRequested(GameTime gameTime) { return 0; }

        //Weapon requests

        protected virtual bool FireMainWeaponRequested() { return false; }
        protected virtual bool FireSecondaryWeaponRequested() { return false; }
        protected virtual bool FireTertiaryWeaponRequested() { return false; }
        protected virtual bool BoosterActivationRequested() { return false; }

        protected virtual bool BrakeRequested() { return false; }

        /// <summary>
        /// Hooks that ProcessWeaponsControls calls when the matching request returns true. The base
        /// versions do nothing, so a ship that overrides none of them never fires.
        /// </summary>
        protected virtual void FireLasers(GameTime gameTime) { }
        protected virtual void FireMissiles(GameTime gameTime) { }
        protected virtual void FireRepulsar(GameTime gameTime) { }
        protected virtual void FireBoosterRocket(GameTime gameTime) { }

        public bool Stunned
        {
            get { return stunned; }
        }

        public override int EnergyReleased
        {
            get { return shipSettings.EnergyReleased; }
        }

        public override float CollisionDamage
        {
            get { return shipSettings.CollisionDamage; }
        }

        /// <summary>
        /// These properties read and write fields of the shipSettings object itself, so a set is
        /// seen by everything else holding that same ShipSettings instance.
        /// </summary>
        public virtual ShipSettings ShipSettings
        {
            get { return shipSettings; }
        }

        public virtual LaserSystemSettings LaserSystemSettings
        {
            get { return shipSettings.LaserSystemSettings; }
            set { shipSettings.LaserSystemSettings = value; }
        }

        public virtual MissileSystemSettings MissileSystemSettings
        {
            get { return shipSettings.MissileSystemSettings; }
            set { shipSettings.MissileSystemSettings = value; }
        }

        public virtual ShieldSystemSettings ShieldSystemSettings
        {
            get { return shipSettings.ShieldSystemSettings; }
            set { shipSettings.ShieldSystemSettings = value; }
        }

        public virtual ThrusterSystemSettings ThrusterSystemSettings
        {
            get { return shipSettings.ThrusterSystemSettings; }
            set { shipSettings.ThrusterSystemSettings = value; }
        }

        public int MaxEnergy
        {
            get { return shipSettings.MaxEnergy; }
            set { shipSettings.MaxEnergy = value; }
        }

        /// <summary>
        /// With no target, this returns the vector from the ship to the world origin, so homing
        /// steers toward the origin.
        /// </summary>
        protected Vector3 VectorToTarget
        {
            get
            {
                if (target != null)
                {
                    return target.Position - position;
                }
                else
                {
                    return Vector3.Zero - position;
                }
            }
        }

        /// <summary>
        /// Unlike VectorToTarget, this returns 0 when there is no target, not the distance to the
        /// origin.
        /// </summary>
        protected float DistanceToTarget
        {
            get
            {
                if (target != null)
                {
                    return (target.Position - position).Length();
                }
                else
                {
                    return 0;
                }
            }
        }

        //Launch functionality

        //Added for homing capabilities of missiles
        protected void MoveTowardTargetDGE(GameTime gameTime)
        {
            // The speed is saved first because the lerp only bends the direction. The result is
            // renormalized and rescaled to this magnitude. For example, at speed 100 along +X,
            // with the target 50 units along +Z and a factor of 0.1, the lerp gives (90,0,5),
            // which is then stretched back to length 100.
            float velocityMagnitude = velocity.Length();

            //Move in the direction of the target
            velocity = Vector3.Lerp(velocity, VectorToTarget, shipSettings.HomingLerpFactor);
            velocity.Normalize();
            velocity = velocity * velocityMagnitude;

            position += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            UpdateBoundingSphere();

            // With the eye at the origin, the view matrix has no translation, and transposing it
            // yields a world rotation. Passing -velocity makes the model's Backward (+Z) axis, the
            // axis thrust uses, point along velocity.
            Matrix lookAtMatrix = Matrix.CreateLookAt(Vector3.Zero,
                    -velocity,
                    Vector3.Up);
            lookAtMatrix = Matrix.Transpose(lookAtMatrix);

            Quaternion targetRotation = Quaternion.CreateFromRotationMatrix(lookAtMatrix);
            // Slerp turns only a fraction of the way on each call, so the model's facing trails
            // its new heading.
            orientation = Quaternion.Slerp(orientation, targetRotation, shipSettings.HomingLerpFactor);
        }

        protected void MoveTowardTargetPoint(GameTime gameTime, Vector3 targetPoint)
        {
            // This seeds a velocity of MaxSpeed toward the target from a standstill, and the lerp
            // below keeps that magnitude.
            if (velocity.LengthSquared() == 0)
            {
                velocity = Vector3.Normalize(targetPoint - position) * shipSettings.ThrusterSystemSettings.MaxSpeed;
            }

            float velocityMagnitude = velocity.Length();

            //Move in the direction of the target
            velocity = Vector3.Lerp(velocity, targetPoint - position, shipSettings.HomingLerpFactor);
            velocity.Normalize();
            velocity = velocity * velocityMagnitude;

            position += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            UpdateBoundingSphere();

            // Unlike MoveTowardTargetDGE, this faces the target point itself rather than the
            // current velocity.
            FaceTarget(targetPoint);
        }

        protected void FaceTarget(Vector3 targetPosition)
        {
            Matrix lookAtMatrix = Matrix.CreateLookAt(Vector3.Zero,
                    -(targetPosition - position),
                    Vector3.Up);
            lookAtMatrix = Matrix.Transpose(lookAtMatrix);

            Quaternion targetRotation = Quaternion.CreateFromRotationMatrix(lookAtMatrix);
            orientation = Quaternion.Slerp(orientation, targetRotation, shipSettings.HomingLerpFactor);
        }

        /// <summary>
        /// Return or set how many player missiles are currently locked on to us.
        /// </summary>
        public int LockedOnMissiles
        {
            get { return lockedOnMissiles; }
            set { lockedOnMissiles = value; }
        }

        /// <summary>
        /// The base constructor receives the settings' MaxEnergy. shipSettings must be assigned
        /// before Initialize, because Initialize reads every subsystem's settings from it.
        /// </summary>
        public Ship( string tag,
            Vector3 position,Vector3 velocity, Quaternion orientation,
            ShipSettings shipSettings,float modelRadius ) : base(tag, shipSettings.MaxEnergy, 0)
        {
            this.unscaledRadius = modelRadius;
            this.position = position;
            this.prevPosition = position;
            this.velocity = velocity;
            this.orientation = orientation;
            this.radius = shipSettings.Radius;

            this.shipSettings = shipSettings;
           
            // These are virtual calls from a constructor. An override runs before the derived
            // constructor body, so it sees only the derived class's field initializers and what
            // this constructor has assigned.
            Initialize();
            LoadContent();
            SetScale();
        }

        public override void Initialize()
        {
            thrust = Vector3.Zero;
            yawRotation = Quaternion.Identity;
            pitchRotation = Quaternion.Identity;
            rollRotation = Quaternion.Identity;
            yawDelta = Quaternion.Identity;
            pitchDelta = Quaternion.Identity;
            rollDelta = Quaternion.Identity;
            strafeRollAngle = 0;
            turnRollAngle = 0;

            missileSystem = new MissileSystem(shipSettings.Tag,
                                            shipSettings.MissileSystemSettings,
                                            MissileModelRadius, this);
            
            laserSystem = new LaserSystem(shipSettings.LaserSystemSettings,
                                      LaserModelRadius, this);

            // Alpha ships get a shield factor of 1.0, and every other ship gets 0.33.
            float shieldFactor = 0.33f;

            if (this is Alpha)
            {
                shieldFactor = 1.0f;
            }

            shieldSystem = new ShieldSystem(shipSettings.ShieldSystemSettings,
                                            ShieldModelRadius, shieldFactor);
            thrusterSystem = new Thruster(shipSettings.ThrusterSystemSettings);
        }

        public override void LoadContent()
        {
            // The tether starts with zero length at the spawn point. StunShip and
            // ProcessStunEffect move its endpoints later.
            stunTether = new LightningBolt(position, position,
                                LightningDescriptor.ElectricityBolt);
        }

        public override void Update(GameTime gameTime)
        {

            // A shattered ship skips both the shield update and base.Update. It only advances the
            // shatter clock until tombstoned.
            if (IsShattered)
            {
                UpdateShattered(gameTime);
                return;
            }

            shieldSystem.Update(gameTime, position);

            base.Update(gameTime);
        }

        /// <summary>
        /// This is meant to be called each frame while stunned. It keeps the tether stretched
        /// between the ship and the stunner, and clears stunned once the timer runs out. For
        /// example, with 0.05 s left and a 0.02 s frame, the stun ends on the third call.
        /// </summary>
        protected void ProcessStunEffect(GameTime gameTime)
        {
            UpdateStunTimer(gameTime);

            stunTether.Source = position;
            stunTether.Destination = stunner.position;
            stunTether.Update(gameTime);

            if (stunDelay <= 0.0f)
            {
                stunned = false;
                // Leftover negative time is discarded, so the timer never stays below zero.
                stunDelay = 0.0f;
            }
        }

        private void UpdateStunTimer(GameTime gameTime)
        {
            stunDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Immobizes the entity until the time expires
        /// </summary>
        /// <param name="stunDelay"></param>
        /// <param name="stunner"></param>
        public void StunShip(float stunDelay, Ship stunner)
        {
            // Only an Alpha can stun. A null stunner or any other ship returns with the state
            // untouched.
            Alpha alphaStunner = stunner as Alpha;

            if (alphaStunner == null)
                return;

            // When stuns overlap, the longer remaining time is kept: with 2 s left, a new 1 s stun
            // leaves 2 s and a new 3 s stun sets 3 s. The stunner is replaced either way.
            if (stunDelay > this.stunDelay)
            {
                this.stunDelay = stunDelay;
            }
            stunned = true;
            this.stunner = alphaStunner;

            stunTether.Source = position;
            stunTether.Destination = stunner.position;
        }

        /// <summary>
        /// This clears the per-frame rotation deltas and inputs, but leaves velocity, rollRotation
        /// and the accumulated yaw and pitch untouched.
        /// </summary>
        protected virtual void ResetDeltas()
        {
            pitchDelta = Quaternion.Identity;
            yawDelta = Quaternion.Identity;
            rollDelta = Quaternion.Identity;

            strafe = Vector3.Zero;
            thrust = Vector3.Zero;
            pitchRequested = 0.0f;
            yawRequested = 0.0f;
            thrustRequested = 0.0f;
            strafeRequested = 0.0f;
        }

        protected virtual void ProcessFlightControls(GameTime gameTime)
        {
            pitchRequested = PitchRequested(gameTime);
            yawRequested = YawRequested(gameTime);
            thrustRequested = ThrustRequested(gameTime);
            strafeRequested = StrafeRequested(gameTime);
        }

        protected void ProcessWeaponsControls(GameTime gameTime)
        {
            if (FireMainWeaponRequested())
            {
                FireLasers(gameTime);
            }

            if (FireSecondaryWeaponRequested())
            {
                FireMissiles(gameTime);
            }

            if (FireTertiaryWeaponRequested())
            {
                FireRepulsar(gameTime);
            }
            if (BoosterActivationRequested())
            {
                FireBoosterRocket(gameTime);
            }
        }

        /// <summary>
        /// A zero request leaves thrust as it was unless ResetDeltas ran first. Otherwise the
        /// magnitude is MaxSpeed times the request times 1.2. For example, MaxSpeed 100 at full
        /// request gives 120; once UpdateVelocity copies it, ClampVelocity trims it back to 100.
        /// </summary>
        protected virtual void CalculateThrust(GameTime gameTime)
        {
            if (thrustRequested != 0.0f)
            {
                thrust = Vector3.Transform(Vector3.Backward, orientation);
                thrust *= ThrusterSystemSettings.MaxSpeed * thrustRequested;

                thrust *= 1.2f;
            }
        }

        protected virtual void CalculateStrafe(GameTime gameTime)
        {
            if (strafeRequested != 0.0f)
            {
                strafe = Vector3.Left;
                // Only yaw and pitch are applied, so banking from roll does not tilt the strafe
                // direction.
                strafe = Vector3.Transform(strafe, yawRotation * pitchRotation);
                strafe *= ThrusterSystemSettings.MaxStrafeSpeed *
                            strafeRequested * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            strafeRollAngle = ThrusterSystemSettings.MaxStrafeRollAngle * strafeRequested;
            rollFromStrafing = Quaternion.CreateFromAxisAngle(Vector3.Backward, strafeRollAngle);
        }

        protected virtual void UpdateYawAndPitch(GameTime gameTime)
        {
            if (pitchRequested != 0.0f)
            {
                // Each delta is the increment for this frame only. For example, a MaxPitchRate of
                // 2 rad/s, a request of 0.5 and a 0.02 s frame give 0.02 rad. The pitch axis
                // follows the roll, and the yaw axis follows the pitch.
                pitchDelta = Quaternion.CreateFromAxisAngle(Vector3.Transform(Vector3.Right, rollRotation),
                        ThrusterSystemSettings.MaxPitchRate * pitchRequested * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            if (yawRequested != 0.0f)
            {
                yawDelta = Quaternion.CreateFromAxisAngle(
                        Vector3.Transform(Vector3.Up, pitchRotation),
                        -ThrusterSystemSettings.MaxYawRate * yawRequested * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            turnRollAngle = ThrusterSystemSettings.MaxTurnRollAngle * yawRequested;
            rollFromTurning = Quaternion.CreateFromAxisAngle(Vector3.Backward, turnRollAngle);
        }

        protected virtual void UpdateOrientation(GameTime gameTime)
        {
            // Each call pulls the roll a fixed fraction toward the strafe target, then toward the
            // turn target. Banking eases in and out, and because the factors are not scaled by
            // elapsed time, the easing speed depends on the frame rate.
            rollRotation = Quaternion.Lerp(rollRotation, rollFromStrafing, ThrusterSystemSettings.StrafeRollLerpFactor);
            rollRotation = Quaternion.Lerp(rollRotation, rollFromTurning, ThrusterSystemSettings.TurnRollLerpFactor);
        }

        protected virtual void UpdateBrakes()
        {
            if (BrakeRequested())
            {
                // This stops the ship in a single frame, with no deceleration.
                velocity = Vector3.Zero;
            }
        }

        protected virtual void UpdateVelocity()
        {
            // Velocity is replaced outright each frame, so the ship carries no momentum between
            // frames.
            velocity = thrust;
        }

        /// <summary>
        /// The clamp runs before the boost is added, so a boosted ship can exceed MaxSpeed by
        /// BoostMaxSpeed: MaxSpeed 100 plus a boost of 50 gives 150. Passing true casts this to
        /// Alpha, which throws for any other ship, and ThrusterLevel must be a valid index into
        /// ThrusterPlatformSettings.
        /// </summary>
        protected virtual void ClampVelocity(bool boosting)
        {
            if (velocity.Length() > ThrusterSystemSettings.MaxSpeed)
            {
                velocity.Normalize();
                velocity *= ThrusterSystemSettings.MaxSpeed;
            }

            if (boosting)
            {
                Alpha alpha = (Alpha)this;
                thrust = Vector3.Transform(Vector3.Backward, orientation);
                thrust *= alpha.alphaSettings.ThrusterPlatformSettings[alpha.ThrusterLevel].BoostMaxSpeed;
                velocity += thrust;
            }
        }

        protected virtual void ApplyStrafe()
        {
            position += strafe;
        }


        public override void Draw(GameTime gameTime, Camera passedCamera, ref Model model, bool useLighting)
        {
            // Intact ships are drawn through the shatter shader too. Until shattering starts, time
            // is 0, so both shatter amounts are 0 and the model is drawn unbroken.
            DrawShattered(gameTime, passedCamera, ref model);

            shieldSystem.Draw(gameTime, passedCamera);

            if (stunned && !stunner.IsCockpitView)
            {
                stunTether.DrawLightning(gameTime,
                        Matrix.Identity, passedCamera.View, passedCamera.Projection);
                Globals.alphaMorph.RevertState();
            }
        }

        public void SetShieldActiveStatus(bool isActive)
        {
            if (isActive)
            {
                shieldSystem.ActivateShield();
            }
            else
            {
                shieldSystem.DeactivateShield();
            }
        }

        public void DrawShattered(GameTime gameTime, Camera passedCamera, ref Model model)
        {
            // Scale, then rotate, then translate, so scaling happens about the model's own origin.
            Matrix world = Matrix.CreateScale(this.scale) *
                Matrix.CreateFromQuaternion(orientation) *
                Matrix.CreateTranslation(position);

            Matrix[] transforms = new Matrix[model.Bones.Count];
            
            model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Each part's effect must define every parameter that SetupEffect sets,
                    // because each one is looked up by name.
                    SetupEffect(transforms, mesh, part, passedCamera, world);
                }
                mesh.Draw();
            }
        }

        private void SetupEffect(Matrix[] transforms, ModelMesh mesh, ModelMeshPart part, Camera passedCamera, Matrix world)
        {
            Effect effect = part.Effect;
            effect.Parameters["TranslationAmount"].SetValue(translationRate * time);
            effect.Parameters["RotationAmount"].SetValue(rotationRate * time);
            effect.Parameters["time"].SetValue(time);

            effect.Parameters["WorldViewProjection"].SetValue(
                transforms[mesh.ParentBone.Index] * world * passedCamera.View * passedCamera.Projection);

            effect.Parameters["World"].SetValue(
                transforms[mesh.ParentBone.Index] * world);

            effect.Parameters["eyePosition"].SetValue(passedCamera.Position);
            effect.Parameters["lightPosition"].SetValue(lightPosition);
            effect.Parameters["ambientColor"].SetValue(ambientColor);
            effect.Parameters["diffuseColor"].SetValue(diffuseColor);
            effect.Parameters["specularColor"].SetValue(specularColor);
            effect.Parameters["specularPower"].SetValue(specularPower);
        }

        public void UpdateShattered(GameTime gameTime)
        {
            // The ship is tombstoned once 1.25 s have accumulated, which is about 75 frames at 60
            // frames per second.
            this.currentShatterTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            this.time = currentShatterTime;
            tombstoned = currentShatterTime >= MaxShatterTime;
        }

        /// <summary>
        /// Nothing in Ship sets this. Once it is true, Update switches to the shatter clock.
        /// </summary>
        public bool IsShattered { get; set; }

        public float MaxShatterTime
        {
            get
            {
                return 1.25f;
            }
        }

        /// <summary>
        /// These static, shared radii are read by Initialize when each ship is built, so changing
        /// them affects only ships created afterwards.
        /// </summary>
        public static float LaserModelRadius = 10.0f;
        public static float MissileModelRadius = 10.0f;
        public static float ShieldModelRadius = 10.0f;
    }
}
