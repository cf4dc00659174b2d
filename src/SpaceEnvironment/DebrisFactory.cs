using System;
using Microsoft.Xna.Framework;
using AlphaMorph.Stage;
using AlphaMorph.Gameplay;

namespace AlphaMorph.SpaceEnvironment
{
    /// <summary>
    /// Debris Factroy used for cerating debris objects and placing them in the scene
    /// </summary>
    public class DebrisFactory
    {
        /// <summary>
        /// Game parmeters for the current scenario loaded
        /// </summary>
        StageParameters parameters;
        /// <summary>
        /// Random number generator used for generating random properties for debris objects
        /// </summary>
        private Random random;

        /// <summary>
        /// Constructor for the debris factory
        /// </summary>
        /// <param name="param">game parameters</param>
        public DebrisFactory(StageParameters param)
        {
            parameters = param;
        }
       
        /// <summary>
        /// Initialize the factory by creating the random number generator and creating the debris objects
        /// </summary>
        public void Initialize()
        {
            // The generator must exist before CreateDebris runs, so Initialize has to be called
            // before any debris can be made.
            random = new Random();
            CreateDebris();            
        }


        /// <summary>
        /// Create debris objects to be added to the scene along with their associated properties
        /// </summary>
        private void CreateDebris()
        {
            // loops for the number of debris in the scene
            for (int i = 0; i < parameters.amountOfDebris; i++)
            {
                // generate a random yaw and pitch angle for the position of the object
                double yawAngle = (random.NextDouble() * Math.PI * 2);
                // Yaw covers a full turn [0, 2π) and pitch covers [-π/2, π/2), so the direction
                // can point anywhere on the sphere.
                double pitchAngle = ((random.NextDouble() * Math.PI) - (Math.PI / 2));

                // generate the properties of the debris using the yaw and pitch angle
                Vector3 position = GeneratePosition((float)yawAngle, (float)pitchAngle);
                // The rotation is drawn before the velocity, and each draw advances the shared
                // generator, so reordering these calls changes every value that follows.
                Vector3 rotation = GenerateRotation();
                Vector3 velocity = GenerateVelocity(position, (float)yawAngle, (float)pitchAngle);
                float radius = GenerateRadius();
                
                // create the debris object
                Debris debris = new Debris("Debris", position, Quaternion.Identity, velocity, radius, rotation, 
                    parameters.debrisEnergyReleased, parameters.debrisEnergy, parameters.debris1Radius);

                // add the debris to the game scene
                GamePlayManager.AddDynamicGameEntity(debris);
            }
        }


        /// <summary>
        /// Generates the radius for the debris object
        /// </summary>
        /// <returns>Radius of the debris object</returns>
        private float GenerateRadius()
        {
            // Every piece of debris gets the same radius of 20.
            return 20;
        }
        
        /// <summary>
        /// Generates a random position using the yaw and pitch angle
        /// </summary>
        /// <param name="yawAngle">Yaw angle of the debris object</param>
        /// <param name="pitchAngle">pitch angle of the debris object</param>
        /// <returns>Generated position for the object passed</returns>
        private Vector3 GeneratePosition(float yawAngle, float pitchAngle)
        {
            // The yaw and pitch turn Forward into a unit direction, which is scaled by a random
            // fraction of worldRadius. For example, worldRadius 1000 and a draw of 0.25 put the
            // debris 250 units from the origin. The distance is always below worldRadius.
            return (Vector3.Transform(Vector3.Forward, Quaternion.CreateFromYawPitchRoll(yawAngle, pitchAngle, 0)) * (float)random.NextDouble()  * parameters.worldRadius);
        }

        /// <summary>
        /// Generates a random yaw, roll and pitch value for the debris
        /// </summary>
        /// <returns>The yaw, roll and pitch for the object being generated</returns>
        private Vector3 GenerateRotation()
        {
            // Each spin component falls in [0, max) for its axis, so debris only ever spins in the
            // positive direction, and a max of 0 stops spin on that axis.
            return (new Vector3((float)random.NextDouble() * parameters.debrisMaxYaw, (float)random.NextDouble() * parameters.debrisMaxPitch, (float)random.NextDouble() * parameters.debrisMaxRoll));
        }
        
        /// <summary>
        /// Generates a velocity for the debris passed
        /// </summary>
        /// <param name="position">position of the object being created</param>
        /// <param name="yawAngle">the yaw angle of the object</param>
        /// <param name="pitchAngle">the pitch angle of the object</param>
        /// <returns>velocity for the object which is normally create to be zero</returns>
        private Vector3 GenerateVelocity(Vector3 position, float yawAngle, float pitchAngle)
        {
            // Debris always starts at rest, and the position and angles passed in do not affect
            // the result.
            return Vector3.Zero;
        }

    }
}
