using Microsoft.Xna.Framework;
using AlphaMorph.Gameplay;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Camera;
using AlphaMorph.Ships;
using AlphaMorph.Stage;

namespace AlphaMorph.SpaceEnvironment
{
    /// <summary>
    /// Game object used to represent debris
    /// </summary>
    public class Debris : DynamicGameEntity, ISelectable
	{
        /// <summary>
        /// Constructor for a debris object passing the tag, position, rotation, velocity, radius
        /// Debris Delta, energy released by shattering, energy of this debris
        /// and radius of the object
        /// </summary>
        /// <param name="tag">tag of the object to be created</param>
        /// <param name="location">position of the object to be created</param>
        /// <param name="rotation">rotation of the object to be created</param>
        /// <param name="initialVelocity">initial velocity of the object to be created</param>
        /// <param name="radius">the radius of the debris object to be created</param>
        /// <param name="deltaOrientation">orientation of the debris object to be created</param>
        /// <param name="debrisEnergyReleased">energy to be released by the debris when shattered</param>
        /// <param name="energy">Current energy of the debris object</param>
        /// <param name="modelRadius">radius of the model of the object</param>
        public Debris(string tag, Vector3 location, Quaternion rotation, Vector3 initialVelocity, float radius,
            Vector3 deltaOrientation, int debrisEnergyReleased, int energy, float modelRadius)
            :base(tag, energy, 0)
        {
            // These fields and the radius are set before LoadContent and UpdateBoundingSphere run,
            // which both come later in this constructor.
            energyReleased = debrisEnergyReleased;
            unscaledRadius = modelRadius;

            this.radius = radius;
            position = location;
            orientation = rotation;

            // create the yaw, pitch and roll delta quaternions for the object, turning from the
            // given rotation
            yawRotation = rotation;
            pitchRotation = rollRotation = Quaternion.Identity;
            yawDelta = Quaternion.CreateFromAxisAngle(Vector3.Up, deltaOrientation.X);
            // The X component is a per-step turn about Up (yaw), Y about Right (pitch) and Z about
            // Forward (roll). All three are in radians.
            pitchDelta = Quaternion.CreateFromAxisAngle(Vector3.Right, deltaOrientation.Y);
            rollDelta = Quaternion.CreateFromAxisAngle(Vector3.Forward, deltaOrientation.Z);

            velocity = initialVelocity;

            // The radius passed here is not used by LoadContent; scaling goes through SetScale.
            LoadContent(radius);
            UpdateBoundingSphere();
        }
        
        /// <summary>
        /// Load content for the debris
        /// </summary>
        /// <param name="radius">the radius of the debris object</param>
        private void LoadContent(float radius)
		{
            // set the scale for the debris based on the model
            SetScale();           
        }

        /// <summary>
        /// Determines whether the debris is shattered or not
        /// </summary>
        public bool IsShattered
        {
            // Always false, so debris never reports itself as shattered.
            get { return false; }
        }
    }
}
