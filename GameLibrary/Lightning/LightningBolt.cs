using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GameLibrary.Lightning
{
    /// <summary>
    /// A jagged bolt between Source and Destination. Its shape is built by random midpoint
    /// displacement in a frame running from the source (0) to the destination (1), so the bolt
    /// follows moving end points smoothly, and is rebuilt AnimationFramerate times a second.
    /// It is drawn as lines: a bright core and, BaseWidth apart, two glow lines facing the viewer.
    /// Creating one allocates no GPU resources; drawing uses the LightningProvider's effect.
    /// </summary>
    public class LightningBolt
    {
        #region Nested types

        /// <summary>A segment in the bolt frame (x along the bolt, y and z across it).</summary>
        private struct Segment
        {
            public Vector3 Start;
            public Vector3 End;
            public int Depth;

            public Segment(Vector3 start, Vector3 end, int depth)
            {
                Start = start;
                End = end;
                Depth = depth;
            }
        }

        #endregion

        #region Constants

        private const int ALTERNATING_CURRENT_LEVELS = 5;
        private const int MAXIMUM_FORK_DEPTH = 2;
        private const float TAPERED_END_WIDTH = 0.25f;
        private const float FORK_WIDTH_SCALE = 0.5f;
        private const float FORK_FADE = 0.6f;

        #endregion

        #region Variables

        private static List<Segment> scratch = new List<Segment>();

        private readonly LightningDescriptor descriptor;
        private List<Segment> segments = new List<Segment>();
        private bool isGenerated;
        private float timeSinceGeneration;
        private LineBuffer lines;

        private Vector3 source;
        private Vector3 destination;

        #endregion

        #region Properties

        /// <summary>Start point of the bolt.</summary>
        public Vector3 Source
        {
            set { source = value; }
        }

        /// <summary>End point of the bolt.</summary>
        public Vector3 Destination
        {
            set { destination = value; }
        }

        #endregion

        #region Constructor

        public LightningBolt(Vector3 source, Vector3 destination, LightningDescriptor descriptor)
        {
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            this.source = source;
            this.destination = destination;
            this.descriptor = descriptor;
        }

        #endregion

        #region Update

        /// <summary>
        /// Advances the animation clock and re-randomises the shape when a frame is due.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            Advance((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        /// <summary>
        /// Advances the animation clock; returns true when the shape was rebuilt.
        /// </summary>
        internal bool Advance(float elapsedSeconds)
        {
            if (!isGenerated)
            {
                Generate();
                return true;
            }

            if (descriptor.AnimationFramerate <= 0.0f)
                return false;

            float period = 1.0f / descriptor.AnimationFramerate;
            timeSinceGeneration += elapsedSeconds;
            if (timeSinceGeneration < period)
                return false;

            timeSinceGeneration %= period;
            Generate();
            return true;
        }

        /// <summary>Starts the animation clock part-way through a frame.</summary>
        internal void SetPhase(float fraction)
        {
            if (descriptor.AnimationFramerate > 0.0f)
                timeSinceGeneration = fraction / descriptor.AnimationFramerate;
        }

        /// <summary>
        /// Rebuilds the shape: a straight segment from 0 to 1 along x, shaped by each topology
        /// pass in turn.
        /// </summary>
        private void Generate()
        {
            segments.Clear();
            segments.Add(new Segment(Vector3.Zero, Vector3.UnitX, 0));

            foreach (LightningOption option in descriptor.Topology)
            {
                switch (option)
                {
                    case LightningOption.Jitter:
                        Subdivide(0.0f);
                        break;
                    case LightningOption.JitterAndFork:
                        Subdivide(descriptor.ForkChance);
                        break;
                    case LightningOption.AcCur:
                        for (int level = 0; level < ALTERNATING_CURRENT_LEVELS; level++)
                            Subdivide(0.0f);
                        break;
                }
            }

            isGenerated = true;
        }

        /// <summary>
        /// Splits every segment at its midpoint, displaced across the segment by up to
        /// JitterDeviation of its length, and with the given chance grows a branch from the
        /// midpoints of segments that are not too deep in the branching already.
        /// </summary>
        private void Subdivide(float forkChance)
        {
            Random random = Random.Shared;
            scratch.Clear();

            foreach (Segment segment in segments)
            {
                Vector3 direction = segment.End - segment.Start;
                float length = direction.Length();
                float displacement = descriptor.JitterDeviation * length * (float)(random.NextDouble() * 2.0 - 1.0);

                Vector3 middle = (segment.Start + segment.End) * 0.5f + RandomPerpendicular(direction, random) * displacement;

                scratch.Add(new Segment(segment.Start, middle, segment.Depth));
                scratch.Add(new Segment(middle, segment.End, segment.Depth));

                if (segment.Depth < MAXIMUM_FORK_DEPTH && random.NextDouble() < forkChance)
                {
                    Vector3 half = middle - segment.Start;
                    float halfLength = half.Length();
                    Vector3 forkDirection = half + RandomPerpendicular(half, random) * (halfLength * 0.7f);
                    if (forkDirection.LengthSquared() > 0.0f)
                    {
                        forkDirection.Normalize();
                        Vector3 forkEnd = middle + forkDirection * (halfLength * descriptor.ForkLength);
                        scratch.Add(new Segment(middle, forkEnd, segment.Depth + 1));
                    }
                }
            }

            // The lists swap roles so neither is reallocated.
            List<Segment> temporary = segments;
            segments = scratch;
            scratch = temporary;
        }

        /// <summary>A random unit vector at right angles to the given direction.</summary>
        private static Vector3 RandomPerpendicular(Vector3 direction, Random random)
        {
            for (int attempt = 0; attempt < 8; attempt++)
            {
                Vector3 candidate = new Vector3(
                    (float)(random.NextDouble() * 2.0 - 1.0),
                    (float)(random.NextDouble() * 2.0 - 1.0),
                    (float)(random.NextDouble() * 2.0 - 1.0));
                Vector3 perpendicular = Vector3.Cross(direction, candidate);
                if (perpendicular.LengthSquared() > 1e-12f)
                    return Vector3.Normalize(perpendicular);
            }
            return Vector3.Zero;
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the bolt with additive blending, reading but not writing depth. The blend and
        /// depth-stencil states are left changed.
        /// </summary>
        public void DrawLightning(GameTime gameTime, Matrix world, Matrix view, Matrix projection)
        {
            if (lines == null)
                lines = new LineBuffer();

            lines.Clear();
            AppendLines(lines, LightningProvider.CameraPosition(world, view));
            LightningProvider.DrawLines(lines, world, view, projection);
        }

        /// <summary>
        /// Adds the bolt's lines to the buffer, in the space the world matrix transforms from.
        /// </summary>
        internal void AppendLines(LineBuffer buffer, Vector3 cameraPosition)
        {
            Vector3 axis = destination - source;
            float length = axis.Length();
            if (length < 1e-4f)
                return;

            if (!isGenerated)
                Generate();

            // Orthonormal frame of the bolt: x along it, y and z across it, all scaled by length.
            Vector3 axisX = axis / length;
            Vector3 reference = Math.Abs(axisX.Y) < 0.99f ? Vector3.Up : Vector3.Right;
            Vector3 axisY = Vector3.Normalize(Vector3.Cross(axisX, reference));
            Vector3 axisZ = Vector3.Cross(axisX, axisY);

            foreach (Segment segment in segments)
            {
                Vector3 start = ToWorld(segment.Start, axisX, axisY, axisZ, length);
                Vector3 end = ToWorld(segment.End, axisX, axisY, axisZ, length);

                float fade = (float)Math.Pow(FORK_FADE, segment.Depth);
                Color core = descriptor.InteriorColor * fade;
                Color glow = descriptor.ExteriorColor * fade;

                buffer.AddLine(start, core, end, core);

                float depthScale = (float)Math.Pow(FORK_WIDTH_SCALE, segment.Depth);
                float startWidth = WidthAt(segment.Start.X) * depthScale;
                float endWidth = WidthAt(segment.End.X) * depthScale;
                if (startWidth <= 0.0f && endWidth <= 0.0f)
                    continue;

                // The glow lines lie in the plane facing the viewer, half a width either side.
                Vector3 side = Vector3.Cross(end - start, cameraPosition - start);
                if (side.LengthSquared() < 1e-12f)
                    continue;
                side.Normalize();

                Vector3 startOffset = side * (startWidth * 0.5f);
                Vector3 endOffset = side * (endWidth * 0.5f);
                buffer.AddLine(start + startOffset, glow, end + endOffset, glow);
                buffer.AddLine(start - startOffset, glow, end - endOffset, glow);
            }
        }

        private Vector3 ToWorld(Vector3 point, Vector3 axisX, Vector3 axisY, Vector3 axisZ, float length)
        {
            return source + (axisX * point.X + axisY * point.Y + axisZ * point.Z) * length;
        }

        private float WidthAt(float along)
        {
            if (!descriptor.IsWidthDecreasing)
                return descriptor.BaseWidth;

            float t = MathHelper.Clamp(along, 0.0f, 1.0f);
            return descriptor.BaseWidth * MathHelper.Lerp(1.0f, TAPERED_END_WIDTH, t);
        }

        #endregion
    }
}
