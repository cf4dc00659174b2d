/*
 * Holds one 2D particle's motion, spin and age for a particle emitter to reuse. Initialize resets
 * a particle for a new life, Update advances it by one time step, and Active reports whether its
 * age is still below its lifetime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using AlphaMorph.Gameplay;

namespace AlphaMorph.ParticleSystem
{
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;

        float lifetime;
        public float Lifetime
        {
            get { return lifetime; }
            set { lifetime = value; }
        }

        float timeSinceStart;
        public float TimeSinceStart
        {
            get { return timeSinceStart; }
            set { timeSinceStart = value; }
        }

        float scale;
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        float rotation;
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        float rotationSpeed;
        public float RotationSpeed
        {
            get { return rotationSpeed; }
            set { rotationSpeed = value; }
        }

        /// <summary>
        /// A lifetime of 0 or less makes a freshly initialized particle inactive straight away.
        /// </summary>
        public bool Active
        {
            get { return TimeSinceStart < Lifetime; }
        }

        public bool IsCloseRange { get; private set; }

        /// <summary>
        /// Set properties of the particle. Used by the particle emitter
        /// when creating new particles.
        /// </summary>
        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            TimeSinceStart = 0.0f;
            // The starting angle comes from ParticleSystem.RandomBetween over 0 to TwoPi rather
            // than from any argument.
            rotation = ParticleSystem.RandomBetween(0, MathHelper.TwoPi);
        }



        /// <summary>
        /// Sets IsCloseRange and then delegates; the six-argument overload leaves IsCloseRange
        /// untouched, so a reused particle keeps its previous value there.
        /// </summary>
        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, 
                               float rotationSpeed, bool isCloseRange)
        {
            IsCloseRange = isCloseRange;
            Initialize(position, velocity, acceleration, lifetime, scale, rotationSpeed);
        }

        /// <summary>
        /// Update the position/velocity/acceleration/rotation of this particle.
        /// Just a simple explitic Euler integrator.
        /// </summary>
        public void Update(float dt)
        {
            // Velocity is updated before position, so this step's move already uses the new
            // velocity: with velocity 0, acceleration 10 and dt 0.1, velocity becomes 1 and
            // position moves 0.1.
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            // Age grows by dt on each call, so dt must use the same units as Lifetime.
            TimeSinceStart += dt;
        }
    }
}
