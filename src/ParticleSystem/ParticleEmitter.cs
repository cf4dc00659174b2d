using Microsoft.Xna.Framework;
using System;

namespace AlphaMorph.ParticleSystem
{
    /// <summary>
    /// Helper for emitting particles from a moving object.
    /// </summary>
    public class ParticleEmitter
    {
        #region Fields

        /// <summary>
        /// The particle system controlled by this particle emitter.
        /// </summary>
        private ParticleSystem particleSystem;
       
        /// <summary>
        /// The amount of time to wait between emitting each particle.
        /// </summary>
        private float timeBetweenParticles;
        
        /// <summary>
        /// The position at the last update.
        /// </summary>
        private Vector3 previousPosition;

        /// <summary>
        /// Work out how many particles we need to emit, then throw away any
        /// fractional part, so we can figure out how much time is still left
        /// over after emitting all those whole particles. We'll use this later.
        /// </summary>
        private float timeLeftOver;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new particle emitter object, for controlling the how
        /// particles are emitted from the specified particle system.
        /// </summary>
        public ParticleEmitter(ParticleSystem particleSystem,
                               float particlesPerSecond,
                               Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;

            // A rate of zero makes this infinite, so no particles are ever emitted.
            this.timeBetweenParticles = 1 / particlesPerSecond;
            this.previousPosition = initialPosition;
        }


        #endregion

        #region Update Methods     


        /// <summary>
        /// Updates the emitter, emitting new particles to match the object
        /// if movement.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
            {
                throw new ArgumentNullException("gameTime");
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A zero time step skips emitting, so the velocity division never divides by zero.
            if (dt > 0)
            {
                // Work out how fast we are moving.
                Vector3 velocity = (newPosition - previousPosition) / dt;

                // If we had any time left over that we didn't use during the
                // previous update, add that to the current elapsed time.
                float timeToSpend = timeLeftOver + dt;

                // Counter for looping over the time interval.
                float currentTime = -timeLeftOver;

                // Create the particles.
                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    // Work out the optimal position for this particle. This will produce
                    // evenly spaced particles regardless of the object speed, particle
                    // creation frequency, or game update rate.
                    float mu = currentTime / dt;

                    // mu is at most 1. For example, with dt 0.1, spacing 0.04 and leftover 0.02,
                    // particles land at mu 0.2, 0.6 and 1.0.
                    Vector3 position = Vector3.Lerp(previousPosition, newPosition, mu);

                    particleSystem.AddParticle(position, velocity);
                }

                // The leftover is always less than or equal to one interval and carries into the
                // next update.
                this.timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }

        #endregion
    }
}
