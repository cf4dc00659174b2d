/*
 * Configures a fire particle effect: the constructor asks the base system for 10 effects and
 * ignores its content manager, and InitializeSettings fills a ParticleSettings with texture,
 * particle cap, lifetime, colors, sizes and blending.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AlphaMorph.ParticleSystem
{
    class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(AlphaMorphGame game, ContentManager content)
            : base(game, 10)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            ///////////////////
            //particle settings
            settings.TextureName = "Textures/fire";

            settings.MaxParticles = 2400;

            settings.Duration = TimeSpan.FromSeconds(.15f);

            settings.DurationRandomness = 1;
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            settings.Gravity = Vector3.Forward;

            settings.MinColor = new Color(255, 255, 255, 10);
            // Alpha runs from 10 to 40 out of 255, so each particle is faint on its own.
            settings.MaxColor = new Color(255, 255, 255, 40);

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            // End sizes of 10 to 40 are above the start sizes of 5 to 10, so particles are set to
            // grow.
            settings.MinEndSize = 10;
            settings.MaxEndSize = 40;
            settings.SourceBlend = Blend.SourceAlpha;
            // Source color times its alpha is added onto what is already drawn, so overlapping
            // particles brighten.
            settings.DestinationBlend = Blend.One;
        }


        protected override void InitializeConstants()
        {
        }

        public override void InitializeConstants(ParticleSettings settigns)
        {
        }
    }
}
