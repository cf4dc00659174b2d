/*
 * Models a laser shot as a segment between position, the leading end, and tip, the trailing end,
 * and moves it through three stages. While LAUNCHING only position advances, so the segment grows
 * from nothing; once its Y scale would pass the full value, the status becomes IN_FLIGHT and both
 * ends move together. A hit sets IMPACTING, which freezes position while tip keeps moving. The
 * shot removes itself when the tip catches up or when its lifetime runs out. The collision test
 * checks the two ends against the other object's bounding sphere.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameLibrary.Camera;
using AlphaMorph.Gameplay;
using AlphaMorph.Ships;
using GameLibrary;

namespace AlphaMorph.WeaponSystem
{
    public class LaserBlast : DynamicGameEntity
    {        
        #region Private Fields
        /// <summary>
        /// Full segment length; while growing or shrinking, scale.Y = current gap / length *
        /// savedScale.
        /// </summary>
        private float length;        
        #endregion

        #region Public Fields
        public enum LaserStatus
        {
            LAUNCHING,
            IN_FLIGHT,
            IMPACTING
        }

        /// <summary>
        /// Set by Update, by a successful collision, by TombstoneLaser or through BlastStatus.
        /// </summary>
        private LaserStatus status;

        public Vector3 Beginnning
        {
            get { return this.position; }
        }

        public Vector3 End
        {
            get { return this.tip; }
        }

        private Vector3 tip;

        public LaserStatus BlastStatus
        {
            set { status = value; }
        }

        public Alpha Owner { get; private set; }
        #endregion

        #region Math

        #endregion

        #region Initialization
        public LaserBlast(String tag, float ttl, Vector3 location, Quaternion orientation, float speed,
            float length, int energy, float modelRadius, int laserLevel, Ship owner
            )
            : base(tag, energy, laserLevel)
        {
            lifeTime = ttl;
            unscaledRadius = modelRadius;
            position = location;

            // The quarter turn about Right maps the model's local Y axis onto the travel
            // direction, so stretching scale.Y lengthens the beam along its flight.
            this.orientation = orientation * Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.PiOver2);
            // Velocity uses the unrotated orientation argument, so the shot travels along that
            // orientation's Backward (+Z) axis.
            velocity = Vector3.Transform(Vector3.Backward, orientation) * speed;
            this.length = length;

            // Radius is half the full length, so the bounding radius covers the whole segment at
            // full size.
            this.radius = length / 2f;

            Initialize();

            LoadContent();

            SetScale();

            UpdateBoundingSphere();

            // Keeps the Y scale that SetScale produced as the full-length value, then resets the
            // scale so the shot starts with zero length along Y.
            savedScale = scale.Y;
            scale.Z = 1;
            scale.X = 1;
            scale.Y = 0;

            // Owner is null when the firing ship is not an Alpha.
            Owner = owner as Alpha;
        }

        public override void Initialize()
        {
            status = LaserStatus.LAUNCHING;
            // Starting the tip at position makes the initial segment zero length.
            tip = position;
            base.Initialize();
        }
        #endregion

        #region LoadContent
        public override void LoadContent()
        {
            base.LoadContent();
        }
        #endregion
        private float savedScale;

        #region Update
        public override void Update(GameTime gameTime)
        {
            // Expiry is checked before this frame's time is subtracted, so the shot is removed on
            // the first update after its lifetime runs out.
            if (LifetimeHasExpired())
            {
                GamePlayManager.RemoveDynamicGameEntity(this);
                return;
            }

            lifeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The tip stays put only while launching, so the segment grows from its start point.
            if (status != LaserStatus.LAUNCHING)
            {
                tip += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // The leading end stops on impact while the tip keeps closing the gap.
            if (status != LaserStatus.IMPACTING)
            {
                position += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // Once the tip has caught up with the stopped position, the shot has shrunk away.
            if (status == LaserStatus.IMPACTING && Vector3.Dot(position - tip, velocity) <= 0)
            {
                GamePlayManager.RemoveDynamicGameEntity(this);
                return;
            }

            if (status != LaserStatus.IN_FLIGHT)
            {
                // Outside IN_FLIGHT the scale follows the gap; for example, length 20 and
                // savedScale 2 give 0.5 after the front has moved 5 units.
                scale.Y = (position - tip).Length() / length * savedScale;
            }

            // Crossing the full scale ends the launch and clamps the value, so the beam is never
            // drawn longer than full size.
            if (scale.Y > savedScale)
            {
                status = LaserStatus.IN_FLIGHT;
                scale.Y = savedScale;
            }

            UpdateBoundingSphere();



        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime, Camera camera, ref Model model, bool useLighting)
        {
            base.Draw(gameTime, camera, ref model, useLighting);
        }
        #endregion

        //UpdateBoundingSphere is inherited from DynamicGameEntity

        #region Collison Virtual Calls        
        public override bool IsCollidedWith(DynamicGameEntity intoObject)
        {
            if (IsCollisionCheckWarranted(intoObject) == false)
                return false;

            // Two laser shots never collide with each other.
            if (intoObject is LaserBlast)
                return false;

            if (ObjectLaserBlastIntersectionTest(this, intoObject))
            {
                // A positive test also switches the shot to IMPACTING, so the caller's collision
                // check starts the shrink-out.
                status = LaserStatus.IMPACTING;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Reports a hit only when either end lies strictly inside the sphere; points between the
        /// ends are not tested.
        /// </summary>
        protected virtual bool ObjectLaserBlastIntersectionTest(LaserBlast laserBlast, DynamicGameEntity dge)
        {
            Vector3 vectorBeginningToCenter = laserBlast.Beginnning - dge.BoundingSphere.Center;
            if (vectorBeginningToCenter.Length() < dge.BoundingSphere.Radius)
                return true;

            Vector3 vectorEndToCenter = laserBlast.End - dge.BoundingSphere.Center;
            if (vectorEndToCenter.Length() < dge.BoundingSphere.Radius)
                return true;

            return false;
        }
        #endregion Collision Virtual Calls

        /// <summary>
        /// Sets IMPACTING as well as tombstoned, so Update's shrink-out logic applies if the shot
        /// keeps updating.
        /// </summary>
        public void TombstoneLaser()
        {
            this.status = LaserStatus.IMPACTING;
            this.tombstoned = true;
        }
    }
}
