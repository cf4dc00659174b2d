using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GameLibrary.Lightning
{
    /// <summary>
    /// Describes how a bolt looks: its width, how often it is re-randomised and the shaping passes
    /// that build it. The static presets return a new descriptor on every call, so a caller may
    /// change the one it receives without affecting anybody else.
    /// </summary>
    public class LightningDescriptor
    {
        #region Variables

        private readonly List<LightningOption> topology = new List<LightningOption>();

        /// <summary>Colour of the bright core line.</summary>
        internal Color InteriorColor = Color.White;

        /// <summary>Colour of the two glow lines either side of the core.</summary>
        internal Color ExteriorColor = new Color(120, 140, 255, 200);

        /// <summary>Largest midpoint displacement, as a fraction of the split segment's length.</summary>
        internal float JitterDeviation = 0.3f;

        /// <summary>Chance that a JitterAndFork pass grows a branch from a main-bolt segment.</summary>
        internal float ForkChance = 0.25f;

        /// <summary>Length of a branch relative to the half segment it grows from.</summary>
        internal float ForkLength = 0.8f;

        #endregion

        #region Properties

        /// <summary>Width of the bolt, in world units, at its source.</summary>
        public float BaseWidth { get; set; }

        /// <summary>When true the bolt narrows from its source to its destination.</summary>
        public bool IsWidthDecreasing { get; set; }

        /// <summary>How many times per second the bolt's shape is re-randomised.</summary>
        public float AnimationFramerate { get; set; }

        /// <summary>Shaping passes, applied in order.</summary>
        public List<LightningOption> Topology
        {
            get { return topology; }
        }

        #endregion

        #region Presets

        /// <summary>
        /// A thin, branching, blue-white bolt re-randomised 15 times a second.
        /// </summary>
        public static LightningDescriptor Default
        {
            get
            {
                LightningDescriptor descriptor = new LightningDescriptor();
                descriptor.BaseWidth = 0.5f;
                descriptor.IsWidthDecreasing = false;
                descriptor.AnimationFramerate = 15;
                descriptor.Topology.AddRange(new[]
                {
                    LightningOption.Jitter,
                    LightningOption.Jitter,
                    LightningOption.JitterAndFork,
                    LightningOption.Jitter,
                    LightningOption.JitterAndFork,
                    LightningOption.Jitter
                });
                return descriptor;
            }
        }

        /// <summary>
        /// A wider, cyan electric arc that tapers toward its destination, re-randomised 30 times
        /// a second; used for tethers between two points.
        /// </summary>
        public static LightningDescriptor ElectricityBolt
        {
            get
            {
                LightningDescriptor descriptor = new LightningDescriptor();
                descriptor.BaseWidth = 1.0f;
                descriptor.IsWidthDecreasing = true;
                descriptor.AnimationFramerate = 30;
                descriptor.InteriorColor = new Color(230, 250, 255, 255);
                descriptor.ExteriorColor = new Color(60, 200, 255, 180);
                descriptor.JitterDeviation = 0.35f;
                descriptor.ForkChance = 0.15f;
                descriptor.Topology.AddRange(new[]
                {
                    LightningOption.Jitter,
                    LightningOption.JitterAndFork,
                    LightningOption.Jitter,
                    LightningOption.JitterAndFork,
                    LightningOption.Jitter,
                    LightningOption.Jitter,
                    LightningOption.Jitter
                });
                return descriptor;
            }
        }

        #endregion
    }
}
