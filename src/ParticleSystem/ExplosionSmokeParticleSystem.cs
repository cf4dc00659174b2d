using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using AlphaMorph.Gameplay;

namespace AlphaMorph.ParticleSystem
{
    /* This works the same way as the ExplosionParticleSystem,
     * this uses many of the same settings but uses a smoke texture, and reduces
     * the scale and transparency over time to appear to dissipate.
     */
    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        /// <param name="game">The game, required so this can inherit game components</param>
        /// <param name="howManyEffects">The amount of effects allowed to occur at once</param>
        public ExplosionSmokeParticleSystem(AlphaMorphGame game, int howManyEffects)
            : base(game, howManyEffects) { }

        /// <summary>
        /// Set the 'constant' values here, these are the settings used for all instances of these effects
        /// </summary>
        protected override void InitializeConstants()
        {
            // The remaining ranges are picked per effect or per particle between each min and max.
            textureFilename = "smoke";

            //The spawned particles are base, then maxIntialSpeed is added on, this is multiplied by random rotated
            //x and y unit vectors (a random direction), and that is added to the crash's velocity
            minInitialSpeed = 20;
            maxInitialSpeed = 200;

            //Particles this speed (in the direction they traveled originally) are added to every frame
            minAcceleration = -10;
            maxAcceleration = -50;

            //How long the speed should occur, it doesn't stop when lifetime expires though
            minLifetime = 1.0f;
            maxLifetime = 2.5f;

            //self explanatory
            minScale = 1.0f;
            maxScale = 2.0f;

            //Range of how many particles to spawn
            minNumParticles = 10;
            maxNumParticles = 20;

            //Range of how fast rotation can go (clockwise or counterclockwise)
            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            // Alpha blending lets the smoke hide what lies behind it. DrawOrder 100 sets its place
            // among the drawn game components.
            blendState = BlendState.AlphaBlend;
            DrawOrder = AlphaBlendDrawOrder;
        }
    }
}
