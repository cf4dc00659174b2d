using AlphaMorph.Ships;
using AlphaMorph.WeaponSystem;
using GameLibrary.Camera;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Diagnostics;

namespace AlphaMorph.Gameplay
{
    /// <summary>
    /// Base class for moving objects: moves them by velocity, builds their orientation from yaw,
    /// pitch and roll, and checks collisions with bounding spheres.
    /// </summary>
    public abstract class DynamicGameEntity
    {
        protected Vector3 position;
        protected Vector3 lastPosition;
        protected Vector3 velocity;
        protected Quaternion orientation;
        protected Quaternion yawRotation;
        protected Quaternion yawDelta;
        protected Quaternion pitchRotation;
        protected Quaternion pitchDelta;
        protected Quaternion rollRotation;
        protected Quaternion rollDelta;
        protected Vector3 scale;
        protected Vector3 acceleration;
        protected int energyReleased;

        protected string modelPath;

        protected BoundingSphere boundingSphere;

        protected float radius;
        public float Radius
        {
            get { return radius; }
        }
        protected float collisionDamage;

        protected float energy;

        protected string tag;
        /// <summary>
        /// The tag is used for identifying the ownership of a particular
        /// game entity, useful for determining against what a collision takes
        /// place.
        /// </summary>
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        // Reference to the ship model, used for drawing off body parts in the
        // AlphaUnit class.
        protected Model modelRef;

        // The unscaled radius of the ship, used in the scaling of the ship.
        protected float unscaledRadius;

        protected bool tombstoned;
        protected float lifeTime;

        /// <summary>
        /// The energy property is overridden in the AlphaUnit objects, such that the resulting draining
        /// of the shield or health is properly modeled.
        /// </summary>
        public virtual float Energy
        {
            get { return energy; }
            // Clamps at zero, so energy is never negative, even after damage larger than what is
            // left.
            set
            {
                energy = value;
                if (energy < 0)
                    energy = 0;
            }
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Vector3 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
        public Quaternion Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }
        public Quaternion Yaw
        {
            get { return yawRotation; }
            set { yawRotation = value; }
        }
        public Quaternion Pitch
        {
            get { return pitchRotation; }
            set { pitchRotation = value; }
        }
        public Quaternion Roll { get { return rollRotation; } }

        public Vector3 Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        public Vector3 Acceleration
        {
            get { return acceleration; }
            set { acceleration = value; }
        }
        /// <summary>
        /// The energy released upon destruction of the ship.
        /// </summary>
        public virtual int EnergyReleased
        {
            get { return energyReleased; }
            set { energyReleased = value; }
        }

        public BoundingSphere BoundingSphere
        {
            get { return boundingSphere; }
            set { boundingSphere = value; }
        }

        /// <summary>
        /// The collision damage of the ship, property has been overridden by the player's shield and health display.
        /// </summary>
        public virtual float CollisionDamage
        {
            get { return collisionDamage; }
            set { collisionDamage = value; }
        }

        /// <summary>
        /// Indicates whether or not the ship is awaiting garbage collection.
        /// </summary>
        public bool Tombstoned
        {
            get { return tombstoned; }
            set { tombstoned = value; }
        }

        protected int rank;
        /// <summary>
        /// The rank is the relative danger of an alpha unit ship, used only for displaying the number of hostiles and
        /// difficulty level.
        /// </summary>
        public int Rank
        {
            get { return rank; }
            set { rank = value; }
        }

        public DynamicGameEntity(string tag, float energy, int rank)
        {
            Rank = rank;
            this.tag = tag;
            Energy = energy;
            tombstoned = false;
        }

        ~DynamicGameEntity()
        {
        }

        #region Initialization
        public virtual void Initialize()
        {

        }

        public virtual void LoadContent()
        {

        }
        #endregion

        public virtual void Update(GameTime gameTime)
        {
            // Saves the position first so that MoveBack can undo this frame's move after a
            // collision.
            lastPosition = position;
            Position += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The deltas are applied on every update, not scaled by elapsed time, so turning speed
            // depends on frame rate.
            yawRotation *= yawDelta;
            pitchRotation *= pitchDelta;
            rollRotation *= rollDelta;

            // Yaw, then pitch, then roll; changing this order changes the final orientation.
            orientation = yawRotation * pitchRotation * rollRotation;

            // Updated last, so the sphere matches the new position.
            UpdateBoundingSphere();
        }

        protected virtual void UpdateBoundingSphere()
        {
            boundingSphere.Center = position;
            boundingSphere.Radius = radius;
        }

        public virtual void Draw(GameTime gameTime, Camera camera, ref Model model, bool useLighting)
        {
            // Resets depth and blend state, which sprite drawing may have changed, before drawing
            // the 3D model.
            Globals.alphaMorph.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            Globals.alphaMorph.GraphicsDevice.BlendState = BlendState.Opaque;
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Casting to BasicEffect throws if a mesh uses any other kind of effect.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    if(useLighting)
                        effect.EnableDefaultLighting();

                    effect.World = Matrix.CreateScale(scale)
                                   * Matrix.CreateFromQuaternion(orientation)
                                   * Matrix.CreateTranslation(position);
                    effect.View = camera.View;
                    effect.Projection = camera.Projection;
                }

                mesh.Draw();
            }
        }
        
        /// <summary>
        /// Draws the bounding spheres around entities only in the Debug Mode.
        /// </summary>
        /// <param name="camera"></param>
        [Conditional("DEBUG")]
        protected virtual void DrawBoundingVolumes(Camera camera)
        {
        }

        [Conditional("DEBUG")]
        public virtual void DrawDebugAnnotations(GameTime gameTime, Camera camera)
        {
            DrawBoundingVolumes(camera);
        }

        protected bool LifetimeHasExpired()
        {
            return lifeTime <= 0;
        }

        #region Collision
        /// <summary>
        /// Tests to see if the current bounding sphere intersects with another entity's sphere.
        /// </summary>
        /// <param name="intoObject">Entity to test intersection against.</param>
        /// <returns>True if intersects, False otherwise.</returns>
        public virtual bool IsCollidedWith(DynamicGameEntity intoObject)
        {
            if (!IsCollisionCheckWarranted(intoObject))
                return false;

            // If the other object returns the intersection of the AlphaHull with AlphaUnit, the first object in 
            // the case below, correctly return the intersection by taking the opposite collision from the other
            // object.
            if (intoObject is LaserBlast || intoObject is Juggernaut || intoObject is Carrier)
            {
                return intoObject.IsCollidedWith(this);
            }

            // Containment is checked as well as intersection, so a sphere wholly inside the other
            // also counts as a hit.
            return ((boundingSphere.Intersects(intoObject.boundingSphere) ||
                    (boundingSphere.Contains(intoObject.boundingSphere) != ContainmentType.Disjoint)));

        }        

        protected virtual bool IsCollisionCheckWarranted(DynamicGameEntity intoObject)
        {
            // One of the object's are tombstoned, which means that the object is dead and awaiting
            // garbage collection.
            if (this.Tombstoned || intoObject.Tombstoned)
                return false;

            // Detect collision against a shattered ship, pay no attention to it.
            IShatterable shatObj = this as IShatterable;
            IShatterable intoShatObj = intoObject as IShatterable;
            if (shatObj != null && shatObj.IsShattered)
                return false;

            if (intoShatObj != null && intoShatObj.IsShattered)
                return false;

            // Objects with the same tag never collide with each other, so a weapon does not hit
            // the ship that fired it.
            if (this.tag == intoObject.tag)
                return false;// We don't want to check for collision detection against the entity that created this weapon,
            // since the such a case would result in a collision between this entity and its origin.

            return true;
        }
        #endregion

        /// <summary>
        /// Sets the correct size of the ship using the unscaledRadius and the radius properties.
        /// </summary>
        public virtual void SetScale()
        {
            // For example, an unscaled radius of 2 and a radius of 10 give a scale of 5 on every
            // axis. unscaledRadius must not be zero.
            scale = new Vector3((1 / unscaledRadius) * radius);
        }

        /// <summary>
        /// Moves the location of the ship back to a previous position to ensure no collisions.
        /// </summary>
        public virtual void MoveBack()
        {
            position = lastPosition;
        }
    }
}
