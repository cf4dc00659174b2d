/*
 * Configures a pooled particle system for explosion bursts and draws the particles as additive
 * sprites. InitializeConstants fills in the tuning values for this effect. AddParticles takes 20
 * to 25 particles from the shared free queue, or fewer when the queue runs dry, and initializes
 * each at the burst location. InitializeParticle gives each particle a deceleration matched to its
 * lifetime. Draw renders only the active particles whose close-range flag matches its argument,
 * inside its own SpriteBatch Begin/End pair, so close-range and far explosions can be drawn in
 * separate passes.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace AlphaMorph.ParticleSystem
{
    public class ExplosionParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Settings for one burst, handed unchanged to the base InitializeParticle; the private
        /// setters fix them once constructed.
        /// </summary>
        public struct ExplosionParameters
        {
            public float MinSpeed { get; private set; }
            public float MaxSpeed { get; private set; }
            public float MaxLife { get; private set; }
            public bool IsCloseRange { get; private set; }

            /// <summary>
            /// Chaining to this() zero-initializes the struct so its auto-properties can be
            /// assigned inside a struct constructor.
            /// </summary>
            public ExplosionParameters(float minSpeed, float maxSpeed, float maxLife, bool isCloseRange)
                : this()
            {
                this.MinSpeed = minSpeed;
                this.MaxSpeed = maxSpeed;
                this.MaxLife = maxLife;
                this.IsCloseRange = isCloseRange;
            }
        }


        public ExplosionParticleSystem(AlphaMorph.AlphaMorphGame game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = @"Textures/explosion";

            minInitialSpeed = 40;
            maxInitialSpeed = 50;

            // Left at zero because InitializeParticle replaces each particle's acceleration with a
            // lifetime-based deceleration.
            minAcceleration = 0.0f;
            maxAcceleration = 0.0f;

            minLifetime = .5f;
            maxLifetime = .75f;

            minScale = .3f;
            maxScale = .5f;

            minNumParticles = 20;
            maxNumParticles = 25;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            // Additive blending makes overlapping particles brighten each other; the draw order is
            // tied to that blend mode.
            blendState = BlendState.Additive;
            DrawOrder = AdditiveDrawOrder;

        }

        /// <summary>
        /// Only forwards to AddParticles, so a single call still spawns a whole burst rather than
        /// one particle.
        /// </summary>
        internal void AddParticle(Vector2 location, ExplosionParameters parameters)
        {
            this.AddParticles(location, parameters);
        }

        /// <summary>
        /// The loop checks the free queue on each pass, so a nearly exhausted pool yields a smaller
        /// burst and never throws on an empty queue.
        /// </summary>
        internal void AddParticles(Vector2 location, ExplosionParameters parameters)
        {
            // Figure out how many particles we should create.
            int numParticles = theRandom.Next(minNumParticles, maxNumParticles);

            // Then create them!
            for (int i = 0; i < numParticles && freeParticles.Count > 0; ++i)
            {
                // Grab a particle from the freelist
                Particle p = freeParticles.Dequeue();

                InitializeParticle(p, location, parameters);
            }
        }

        /// <summary>
        /// Acceleration is -Velocity / Lifetime, a constant deceleration that would take the
        /// velocity to zero at the end of the particle's life; for example, speed 45 with lifetime
        /// 0.6 s gives an acceleration of magnitude 75 opposing the motion.
        /// </summary>
        protected override void InitializeParticle(Particle particle, Vector2 where, ExplosionParameters parameters)
        {
            // Invoke base class's method first.
            base.InitializeParticle(particle, where, parameters);

            // Then add the explosions peculiar logic
            particle.Acceleration = -particle.Velocity / particle.Lifetime;
        }

        /// <summary>
        /// Inactive particles and those whose IsCloseRange differs from the argument are skipped,
        /// so each call draws one of the two groups.
        /// </summary>
        public void Draw(GameTime gameTime, bool isCloseRange)
        {
            AlphaMorphGame.game.SpriteBatch.Begin(SpriteSortMode.Deferred, blendState);

            foreach (Particle particle in particles)
            {
                if ((particle.Active == false) || (particle.IsCloseRange != isCloseRange))
                    continue;

                // Normalized lifetime
                // Goes from 0->1 as it goes from start->end of life.
                float normalizedLifetime = particle.TimeSinceStart / particle.Lifetime;

                // We want particles to fade in and fade out
                float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);

                // The alpha is 4t(1-t): 0 at birth and death, 1 at mid-life, and 0.75 at t = 0.25
                // or 0.75.
                Color fadeInAndSlowlyFadeOut = Color.White * alpha;

                // Make particles grow as they age.
                float scale = particle.Scale * (0.75f + 0.25f * normalizedLifetime);

                // The scale rises from 75% of particle.Scale at birth to 100% at end of life.
                AlphaMorphGame.game.SpriteBatch.Draw(texture, particle.Position, null, fadeInAndSlowlyFadeOut, particle.Rotation, origin, scale, SpriteEffects.None, 0.0f);
            }

            AlphaMorphGame.game.SpriteBatch.End();
        }

    }
}
