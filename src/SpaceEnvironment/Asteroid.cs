using Microsoft.Xna.Framework;
using AlphaMorph.Gameplay;
using AlphaMorph.Stage;
using AlphaMorph.Ships;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Camera;
using AlphaMorph.Hud;

namespace AlphaMorph.SpaceEnvironment
{
    /// <summary>
    /// Game object to represent an asteroid
    /// </summary>
    public class Asteroid : DynamicGameEntity
    {
        /// <summary>
        /// Move rate of the astroid
        /// </summary>
        private float moveRate;
        /// <summary>
        /// Direction of the asteroid
        /// </summary>
        private Vector3 direction = Vector3.Up;
        
        /// <summary>
        /// Constructor for the asteroid passing the tag, location, orientation, velocity, radius, 
        /// energy and model radius for the object
        /// </summary>
        /// <param name="tag">tag of the asteroid to create</param>
        /// <param name="location">position of the asteroid to be created</param>
        /// <param name="orientation">orientation of the asteroid to be created</param>
        /// <param name="velocity">velocity of the astroid to be created</param>
        /// <param name="radius">radius of the asteroid to created</param>
        /// <param name="deltaOrientation">orientation of the asteroid to be created</param>
        /// <param name="energy">energy of the asteroid to be created</param>
        /// <param name="modelRadius">radius of the model for the asteroid</param>
        public Asteroid(string tag, Vector3 location, Quaternion orientation, Vector3 velocity, 
            float radius, Vector3 deltaOrientation, int energy, float modelRadius)
            : base(tag, energy, 0)
        {
            // set the properties of the asteroid
            position = location;
            // Every property is assigned before Initialize, LoadContent and SetScale are called,
            // so those calls see the final values.
            this.orientation = orientation;
            this.velocity = velocity;
            this.radius = radius;
            // unscaledRadius is the radius of the model itself, and radius is the size wanted in
            // the game world.
            this.unscaledRadius = modelRadius;
            // The spin starts from the given orientation and turns each update by deltaOrientation:
            // X about Up (yaw), Y about Right (pitch) and Z about Forward (roll), in radians.
            yawRotation = orientation;
            pitchRotation = rollRotation = Quaternion.Identity;
            yawDelta = Quaternion.CreateFromAxisAngle(Vector3.Up, deltaOrientation.X);
            pitchDelta = Quaternion.CreateFromAxisAngle(Vector3.Right, deltaOrientation.Y);
            rollDelta = Quaternion.CreateFromAxisAngle(Vector3.Forward, deltaOrientation.Z);
            
            // initialize the asteroids
            Initialize();
            // load the content for the asteroid and scale it
            LoadContent();
            // Scaling happens after LoadContent, and the bounding sphere is updated after scaling,
            // so it matches the final size.
            SetScale();

            // update the bounding sphere for the asteroid
            UpdateBoundingSphere();
        }

        /// <summary>
        /// Initialize the asteroid
        /// </summary>
        public override void Initialize()
        {
            
        }

        /// <summary>
        /// Load the content for the asteroid
        /// </summary>
        public override void LoadContent()
        {
        }


        /// <summary>
        /// Update the asteroid each frame
        /// </summary>
        /// <param name="gameTime">current gameTime of the program</param>
        public override void Update(GameTime gameTime)
        {
            // The asteroid has no behaviour of its own; movement and drawing come from
            // DynamicGameEntity.
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw the asteroid passing the game time, model to draw and camera
        /// </summary>
        /// <param name="gameTime">current gameTime of the program</param>
        /// <param name="camera">the camera to draw the model in terms of</param>
        /// <param name="model">the model of the asteroid that will be used to draw the asteroid</param>
        public override void Draw(GameTime gameTime, Camera camera, ref Model model, bool useLighting)
        {
            base.Draw(gameTime, camera, ref model, useLighting);
        }
    }
}
