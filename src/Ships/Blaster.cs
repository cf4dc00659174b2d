/*
 * An enemy ship driven by a state machine in Update that hides behind an asteroid, attacks once it
 * has a clear shot, and falls back to ramming when no cover exists. Each frame it updates its
 * shield, handles stun, and reacquires the closest Alpha as target before acting on its status.
 * FindCoverObject and Hide choose an asteroid and steer to the point on its far side from the
 * target, then ATTACKING fires missiles only along an unobstructed ray. After a successful shot it
 * returns to HIDING, giving a hide, attack, hide cycle.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using AlphaMorph.Gameplay;

namespace AlphaMorph.Ships
{
    /// <summary>
    /// This is an enemy ship type.
    /// </summary>
    public class Blaster : Ship, IShatterable, ISelectable
    {
        /// <summary>
        /// Transitions: IN_THE_OPEN goes to HIDING or KAMAKAZI in FindCoverObject, HIDING becomes
        /// HIDDEN on arrival, HIDDEN becomes ATTACKING, and ATTACKING returns to HIDING after a
        /// missile is fired.
        /// </summary>
        enum Status
        {
            HIDING,
            HIDDEN,
            ATTACKING,
            IN_THE_OPEN,
            KAMAKAZI
        };

        Status status;

        Vector3 hidingLocation;
        DynamicGameEntity coverObject;
        /// <summary>
        /// Set in FindCoverObject and read by Hide to push the hiding point past the cover's
        /// centre.
        /// </summary>
        float distanceNeededFromCover;

        public Blaster(string tag, Vector3 position, Vector3 velocity, Quaternion orientation, ShipSettings shipSettings, float modelRadius)
            : base(tag, position, velocity, orientation, shipSettings, modelRadius)
        {
            Initialize();

            // Set after Initialize, so the first Update with a target starts by looking for cover.
            status = Status.IN_THE_OPEN;

            UpdateBoundingSphere();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (IsShattered)
            {
                base.Update(gameTime);
                return;
            }

            
            shieldSystem.Update(gameTime, position);

            if (stunned)
            {
                ProcessStunEffect(gameTime);
                return;
            }
            // A new target is only acted on from the next frame, because this branch returns;
            // every state below may therefore use target without a null check.
            if (target == null || target.Tombstoned)
            {                
                target = GamePlayManager.GetClosestAlpha(position);
                return;
            }

            switch (status)
            {
                case Status.ATTACKING:
                    // Movement
                    Ray AttackRay = new Ray(position, Vector3.Normalize(target.Position - position));
                    DynamicGameEntity AttackObject = GamePlayManager.FirstObjectHitByRay(shipSettings.Tag, AttackRay);

                    // Firing happens only when the ray's first hit is the target itself, so any
                    // asteroid in between makes the ship strafe instead.
                    if (AttackObject != null && AttackObject == target)
                    {
                        if (missileSystem.AttemptToFire(shipSettings.Tag, gameTime, position, velocity, orientation))
                        {
                            status = Status.HIDING;
                        }
                    }

                    else
                    {
                        // Move sideways
                        Vector3 right = Vector3.Transform(Vector3.Right, orientation);
                        // The step is speed times frame seconds, e.g. a MaxStrafeSpeed of 30 at
                        // 1/60 s moves 0.5 units; position is changed directly rather than through
                        // velocity.
                        strafe = right * shipSettings.ThrusterSystemSettings.MaxStrafeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        position += strafe;
                        FaceTarget(target.Position);
                    }
                    break;

                case Status.HIDDEN:
                    // TargetIsFacingAway returns true, so a HIDDEN ship switches to ATTACKING on
                    // its next update.
                    if (TargetIsFacingAway())
                    {
                        status = Status.ATTACKING;
                        FaceTarget(target.Position);
                    }

                    else
                    {
                        Hide(gameTime);
                    }
                    break;

                case Status.HIDING:

                    Hide(gameTime);

                    break;

                case Status.IN_THE_OPEN:
                    FindCoverObject();
                    break;

                // KAMAKAZI has no exit; once in it, the ship keeps closing on
                // the target and firing.
                case Status.KAMAKAZI:
                    MoveTowardTargetDGE(gameTime);
                    missileSystem.AttemptToFire(shipSettings.Tag, gameTime, position, velocity, orientation);

                    break;
            }//sw
        }//method  

        private void Hide(GameTime gameTime)
        {
            // A destroyed or missing cover is replaced; FindCoverObject may itself set KAMAKAZI.
            if (coverObject == null || coverObject.Tombstoned)
            {
                FindCoverObject();
            }

            if (coverObject == null)
            {
                status = Status.KAMAKAZI;
                return;
            }

            // Find the location behind the object, relative to the position of target            
            Vector3 toCover = coverObject.Position - target.Position;
            toCover.Normalize();
            // The point lies on the line from the target through the cover, on the far side. E.g.
            // target at the origin, cover at (100,0,0), distance 20 gives (120,0,0).
            hidingLocation = coverObject.Position + toCover * distanceNeededFromCover;

            // Move to hiding location
            if ((hidingLocation - position).Length() > shipSettings.Radius)
            {
                MoveTowardTargetPoint(gameTime, hidingLocation);
            }
            // Hover
            else
            {
                velocity = Vector3.Zero;
                FaceTarget(target.Position);
                status = Status.HIDDEN;
            }
        }

        protected bool TargetIsFacingAway()
        {
            return true;
        }
         
        protected void FindCoverObject()
        {                        
            // Status is set to HIDING first, so a successful search leaves the ship moving to
            // cover.
            status = Status.HIDING;
            
            // First asks for an asteroid with the ship's radius as the size argument, then retries
            // with 0 before giving up and ramming.
            coverObject = GamePlayManager.FindClosestAsteroidOfSize(position, radius);

            if(coverObject == null)
            {
                coverObject = GamePlayManager.FindClosestAsteroidOfSize(position, 0);

                if(coverObject == null)
                {
                    status = Status.KAMAKAZI;
                }
            }
            // Because target is already a bounding radius away from target, 
            // And because the first check relies on distance of the two radii         
            // This is to make sure that at worst, the distance will be the same as the first check            
            distanceNeededFromCover = target.Radius + shipSettings.Radius * 2;
        }

        /// <summary>
        /// These request hooks report no pitch, yaw, thrust, strafe, firing, boost or braking; this
        /// ship moves and fires from the Update state machine instead.
        /// </summary>
        protected override float PitchRequested(GameTime gameTime)
        {
            return 0.0f;
        }

        protected override float YawRequested(GameTime gameTime)
        {
            return 0.0f;
        }

        protected override float ThrustRequested(GameTime gameTime)
        {
            return 0.0f;
        }

        protected override float StrafeRequested(GameTime gameTime)
        {
            return 0.0f;
        }

        protected override bool FireMainWeaponRequested()
        {
            return false;
        }

        protected override bool FireSecondaryWeaponRequested()
        {
            return false;
        }

        protected override bool FireTertiaryWeaponRequested()
        {
            return false;
        }

        protected override bool BoosterActivationRequested()
        {
            return false;
        }

        protected override bool BrakeRequested()
        {
            return false;
        }

        /// <summary>
        /// Left empty; missiles are launched through missileSystem.AttemptToFire in Update.
        /// </summary>
        protected override void FireLasers(GameTime gameTime)
        {

        }

        protected override void FireMissiles(GameTime gameTime)
        {

        }

        protected override void FireRepulsar(GameTime gameTime)
        {

        }

        protected override void FireBoosterRocket(GameTime gameTime)
        {
        }
    }
}// namespace
