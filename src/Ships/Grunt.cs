using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph.Gameplay;
using AlphaMorph.ParticleSystem;

namespace AlphaMorph.Ships
{
    /// <summary>
    /// Enemy fighter with three states. It patrols its points until the nearest Alpha comes within
    /// sensor range, attacks until it gets too close, then retreats to a point and resumes
    /// patrolling.
    /// </summary>
    public class Grunt : Ship, IShatterable, ISelectable
    {
        #region Variables

        float breakAwayDistance = 200;

        enum Status
        {
            PATROLING,
            ATTACKING,
            GOING_ROUND
        }

        Status status;

        List<Vector3> patrolPoints;
        int currentPatrolPoint = 0;

        /// <summary>
        /// The first patrol leg heads toward the world origin, because this starts at zero and only
        /// takes a patrol point once the ship gets within 100 units of it.
        /// </summary>
        Vector3 pointOfRetreat = Vector3.Zero;


        #endregion

        #region Constructor
        public Grunt(string tag, Vector3 position, Vector3 velocity, Quaternion orientation,
            ShipSettings shipSettings, float modelRadius, List<Vector3> patrolLocations)
            : base(tag, position, velocity, orientation, shipSettings, modelRadius)
        {
            this.patrolPoints = patrolLocations;

            Initialize();

            this.status = Status.PATROLING;
            UpdateBoundingSphere();
        }
        #endregion

        
        /// <summary>
        /// Building off the base initialize, this one sets up any particles
        /// necessary for the object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }



        public override void Update(GameTime gameTime)
        {
            // A shattered ship runs only the base update and skips its shield, stun and AI
            // processing.
            if (this.IsShattered == true)
            {
                // Taking the shortcut versus fully overriding this method...
                base.Update(gameTime);
                return;
            }

            // Update the shield simulation
            shieldSystem.Update(gameTime, position);

            // Check stun status, and do nothing else if grunt is stunned
            if (this.stunned == true)
            {
                ProcessStunEffect(gameTime);
                return;
            }

            switch (status)
            {
                case Status.PATROLING:
                    {
                        // Is target in range?
                        DynamicGameEntity tempTarget = GamePlayManager.GetClosestAlpha(position);
                        if (tempTarget != null)
                        {
                            // A target is picked only when the closest Alpha is inside sensor
                            // range. Otherwise the patrol continues.
                            if ((tempTarget.Position - this.position).Length() < this.shipSettings.SensorRange)
                            {
                                // This implementation doesn't know what a radar is, although it
                                // does have a sensor radius, so instead we just check if the
                                // Alpha is the nearest craft. Once it has range, it has a  target.
                                this.target = tempTarget;
                                status = Status.ATTACKING;
                                // Breaking out here skips the patrol movement for the frame the
                                // target is acquired.
                                break;
                            }
                        }

                        // If no target, continue patrolling

                        // Thrust towards the current patrol point
                        MoveTowardTargetPoint(gameTime, pointOfRetreat);

                        // Are we nearing the last target patrol point?
                        if ((this.position - pointOfRetreat).Length() < 100)
                        {
                            // Update break point
                            pointOfRetreat = patrolPoints[currentPatrolPoint];

                            AdvancePatrolPoint();
                        }

                        break;

                    }

                case Status.ATTACKING:
                    {
                        // Is target too close?
                        if (DistanceToTarget < this.breakAwayDistance)
                        {
                            status = Status.GOING_ROUND;
                            // The retreat point lies behind this ship, away from the target, at
                            // twice the distance to it.
                            this.pointOfRetreat = position - this.VectorToTarget * 2;
                            // This returns rather than breaks, so no movement or firing happens in
                            // the frame the ship breaks away.
                            return;
                        }

                        // Thrust towards the target
                        MoveTowardTargetDGE(gameTime);

                        this.laserSystem.AttemptToFire(this.shipSettings.Tag, gameTime, position, velocity,
                            orientation, -1);

                        break;
                    }

                case Status.GOING_ROUND:
                    {
                        // Flee a certain distance from the target after being too close
                        // for too long, and regroup
                        MoveTowardTargetPoint(gameTime, pointOfRetreat);

                        Vector3 distanceToReassess = this.position - this.pointOfRetreat;

                        if (distanceToReassess.Length() < 100)
                        {
                            status = Status.PATROLING;
                        }

                        break;
                    }
            }
        }


        private void AdvancePatrolPoint()
        {
            currentPatrolPoint++;
            // Wraps back to the first point, so the patrol loops forever.
            if (currentPatrolPoint > patrolPoints.Count - 1)
            {
                currentPatrolPoint = 0;
            }
        }
    }
}
