using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GameLibrary.Lightning
{
    /// <summary>
    /// A ball of bolts that crackle from a centre out to a sphere. The bolts start along evenly
    /// spread directions (from the faces, corners and edges of a cube, randomly turned) and each
    /// wanders around its direction whenever it re-randomises. Created by the LightningProvider.
    /// </summary>
    public class BallLightning
    {
        #region Nested types

        /// <summary>
        /// Number of bolts; the value is the count. Fourteen point at the faces and the corners of a
        /// cube.
        /// </summary>
        public enum BoltCount
        {
            Fourteen = 14
        }

        #endregion

        #region Constants

        /// <summary>How far (relative to a unit direction) a bolt may wander from its base direction.</summary>
        private const float WANDER = 0.35f;

        #endregion

        #region Variables

        private readonly LightningBolt[] bolts;
        private readonly Vector3[] baseDirections;
        private readonly Vector3[] directions;
        private readonly LineBuffer lines = new LineBuffer();

        private Vector3 position;
        private float radius;

        #endregion

        #region Constructor

        internal BallLightning(Vector3 position, float radius, BoltCount count, LightningDescriptor descriptor)
        {
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            Random random = Random.Shared;
            baseDirections = CreateDirections(count, random);
            directions = (Vector3[])baseDirections.Clone();
            bolts = new LightningBolt[baseDirections.Length];

            for (int i = 0; i < bolts.Length; i++)
            {
                bolts[i] = new LightningBolt(position, position, descriptor);
                // Staggered clocks keep the bolts from all flickering on the same frame.
                bolts[i].SetPhase((float)random.NextDouble());
            }

            UpdateParameters(position, radius);
        }

        /// <summary>
        /// Unit directions to the cube-lattice neighbours selected by the count, turned by one
        /// random rotation.
        /// </summary>
        private static Vector3[] CreateDirections(BoltCount count, Random random)
        {
            Quaternion turn = Quaternion.Normalize(new Quaternion(
                (float)(random.NextDouble() * 2.0 - 1.0),
                (float)(random.NextDouble() * 2.0 - 1.0),
                (float)(random.NextDouble() * 2.0 - 1.0),
                (float)(random.NextDouble() * 2.0 - 1.0) + 1e-3f));

            List<Vector3> result = new List<Vector3>();
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    for (int z = -1; z <= 1; z++)
                    {
                        int nonZero = Math.Abs(x) + Math.Abs(y) + Math.Abs(z);
                        bool use;
                        switch (count)
                        {
                            case BoltCount.Fourteen: use = nonZero == 1 || nonZero == 3; break;
                            default: throw new ArgumentOutOfRangeException("count");
                        }

                        if (use)
                            result.Add(Vector3.Transform(Vector3.Normalize(new Vector3(x, y, z)), turn));
                    }
                }
            }
            return result.ToArray();
        }

        #endregion

        #region Update

        /// <summary>
        /// Moves the ball: every bolt runs from the new centre to the sphere of the new radius.
        /// </summary>
        public void UpdateParameters(Vector3 position, float radius)
        {
            this.position = position;
            this.radius = radius;

            for (int i = 0; i < bolts.Length; i++)
                AimBolt(i);
        }

        /// <summary>
        /// Advances every bolt; a bolt that re-randomised also picks a new direction near its
        /// base direction.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Random random = Random.Shared;

            for (int i = 0; i < bolts.Length; i++)
            {
                if (!bolts[i].Advance(elapsed))
                    continue;

                Vector3 jitter = new Vector3(
                    (float)(random.NextDouble() * 2.0 - 1.0),
                    (float)(random.NextDouble() * 2.0 - 1.0),
                    (float)(random.NextDouble() * 2.0 - 1.0)) * WANDER;
                Vector3 direction = baseDirections[i] + jitter;
                directions[i] = direction.LengthSquared() > 1e-6f ? Vector3.Normalize(direction) : baseDirections[i];
                AimBolt(i);
            }
        }

        private void AimBolt(int index)
        {
            bolts[index].Source = position;
            bolts[index].Destination = position + directions[index] * radius;
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws all bolts in one batch with additive blending, reading but not writing depth. The
        /// blend and depth-stencil states are left changed.
        /// </summary>
        public void Draw(GameTime gameTime, Matrix world, Matrix view, Matrix projection)
        {
            Vector3 cameraPosition = LightningProvider.CameraPosition(world, view);

            lines.Clear();
            foreach (LightningBolt bolt in bolts)
                bolt.AppendLines(lines, cameraPosition);

            LightningProvider.DrawLines(lines, world, view, projection);
        }

        #endregion
    }
}
