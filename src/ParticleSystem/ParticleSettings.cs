using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlphaMorph.ParticleSystem
{
    /// <summary>
    /// The settings a particle system fills in InitializeSettings: its texture, how many particles
    /// it keeps, how long they live, how they move, and their colours, sizes and blending.
    /// </summary>
    public class ParticleSettings
    {
        public string TextureName;
        public int MaxParticles;
        public TimeSpan Duration;
        public float DurationRandomness;
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;
        public Vector3 Gravity;
        public Color MinColor;
        public Color MaxColor;
        public float MinStartSize;
        public float MaxStartSize;
        public float MinEndSize;
        public float MaxEndSize;
        public Blend SourceBlend;
        public Blend DestinationBlend;
    }
}
