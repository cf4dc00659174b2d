/*
 * Spawns the stage's asteroid field when the factory is constructed, adding four times as many
 * asteroids in battle mode. Each asteroid gets a direction from a yaw in [0, 2π) and a pitch in
 * [0, π/2), a position along that direction, a random spin vector and radius, and a velocity
 * pointing back at the world origin. The helpers share one Random and the stage parameters, so
 * both must be set before any asteroid is generated.
 */
#region referenced libraries
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using AlphaMorph.Gameplay;
using AlphaMorph.Stage;


#endregion

namespace AlphaMorph.SpaceEnvironment
{
    public class AsteroidFactory
    {
        private float elapsedAsteroidTime;

        private int asteroidCreateTime;

        private StageParameters parameters;

        private Random random;

        private float asteroidVelocity;


        /// <summary>
        /// Order matters here: parameters and random are set before CreateInitialAsteroids, which
        /// reads both, so the initial field exists as soon as construction returns.
        /// </summary>
        public AsteroidFactory(StageParameters level)
        {
            parameters = level;
            asteroidCreateTime = parameters.asteroidFactoryRate;

            random = new Random();

            CreateInitialAsteroids();
        }

        private void CreateInitialAsteroids()
        {
            int initialAsteroidCount = parameters.asteroidFactoryInitialAsteroidCount;
            if (Globals.gameType == Globals.GameType.BATTLE_MODE)
            {
                initialAsteroidCount *= 4;
            }

            for (int i = 0; i < initialAsteroidCount; i++)
            {
                double randomYawAngle = random.NextDouble() * MathHelper.Pi * 2;
                // Pitch stays below π/2, so the rotated Forward vector is (0, sin pitch, -cos
                // pitch) before yaw and has y ≥ 0, which puts spawns in the upper half of the
                // world.
                double randomPitchAngle = random.NextDouble() * (MathHelper.Pi / 2);
                Vector3 position = GeneratePosition((float)randomYawAngle, (float)randomPitchAngle);
                Vector3 rotation = GenerateRotation();
                Vector3 velocity = GenerateVelocityOfNewAsteroid(position, (float)randomYawAngle, (float)randomPitchAngle);
                float radius = GenerateRadius();

                GamePlayManager.AddDynamicGameEntity(new Asteroid("Asteroid", position, Quaternion.Identity, velocity, radius,
                    rotation, (int)radius, parameters.asteroidRadius));                    
            }
        }

        public void Initialize()
        {
        }

        public void Update(GameTime gameTime)
        {
        }

        private void AddAsteroid()
        {
            double yawAngle = random.NextDouble() * MathHelper.Pi * 2;
            double pitchAngle = random.NextDouble() * (MathHelper.Pi / 2);
            Vector3 position = GeneratePositionAtEdgeOfWorld((float)yawAngle, (float)pitchAngle);
            Vector3 rotation = GenerateRotation();
            Vector3 velocity = GenerateVelocityOfNewAsteroid(position, (float)yawAngle, (float)pitchAngle);
            float radius = GenerateRadius();

            GamePlayManager.AddDynamicGameEntity(new Asteroid("Asteroid", position, Quaternion.Identity, velocity, radius,
                    rotation, (int)radius, parameters.asteroidRadius));
        }

        private float GenerateRadius()
        {
            // The result is uniform in [min, max). With min 2, max 6 and NextDouble 0.25, this
            // gives 0.25 × 4 + 2 = 3, and the caller also passes that value truncated to int.
            return (((float)random.NextDouble() * (parameters.asteroidFactoryMaxRadius -
                parameters.asteroidFactoryMinRadius)) + parameters.asteroidFactoryMinRadius);
        }

        private Vector3 GeneratePositionAtEdgeOfWorld(float yawAngle, float pitchAngle)
        {
            return Vector3.Transform(Vector3.Forward, Quaternion.CreateFromYawPitchRoll(yawAngle, pitchAngle, 0)) * (float)parameters.worldRadius;
        }

        private Vector3 GeneratePosition(float yawAngle, float pitchAngle)
        {
            // The unit direction is scaled by a random fraction in [0, 1), so initial asteroids
            // fill the interior rather than the outer shell that GeneratePositionAtEdgeOfWorld
            // gives.
            return Vector3.Transform(Vector3.Forward, Quaternion.CreateFromYawPitchRoll(yawAngle, pitchAngle, 0)) * (float)random.NextDouble() * (float)parameters.worldRadius;
        }

        private Vector3 GenerateRotation()
        {
            return new Vector3((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble());
        }

        private Vector3 GenerateVelocityOfNewAsteroid(Vector3 position, float yawAngle,
            float pitchAngle)
        {
            // Vector3 is a struct passed by value, so normalizing here leaves the caller's
            // position untouched.
            position.Normalize();

            //The negative is added at the end, to generate velocity toward the player again.
            Vector3 velocity = position * -1;

            // Random.Next excludes its upper bound, and both bounds are truncated to int, so min
            // 10.7 and max 20.9 give speeds 10 to 19. The chosen speed is also kept in the
            // asteroidVelocity field, which each call overwrites.
            asteroidVelocity = random.Next((int)parameters.asteroidFactoryMinVelocity,
                (int)parameters.asteroidFactoryMaxVelocity);

            // The position already came from the spawn yaw and pitch, so the inward direction
            // only needs scaling.
            return velocity * asteroidVelocity;

        }
    }
}
