using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Camera
{
    /// <summary>
    /// A look-at camera for one local player. The owner moves it by setting Position, Target and
    /// Up, then calls Update to rebuild the view matrix. The projection is fixed at construction
    /// and matches the aspect ratio of one player's share of the split screen.
    /// </summary>
    public class Camera
    {
        #region Constants

        private const float FIELD_OF_VIEW = MathHelper.PiOver4;
        private const float NEAR_PLANE = 1.0f;
        private const float FAR_PLANE = 10000.0f;

        private const float TARGETING_FIELD_OF_VIEW = MathHelper.Pi / 12.0f;
        private const float TARGETING_FAR_PLANE = 3000.0f;

        #endregion

        #region Variables

        private static readonly Matrix targetingProjectionMatrix =
            Matrix.CreatePerspectiveFieldOfView(TARGETING_FIELD_OF_VIEW, 1.0f, NEAR_PLANE, TARGETING_FAR_PLANE);

        private Vector3 position;
        private Vector3 target;
        private Vector3 up = Vector3.Up;
        private Vector3 offset;
        private Matrix view = Matrix.Identity;
        private Matrix projection;

        #endregion

        #region Properties

        /// <summary>Eye position in world space.</summary>
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>World-space point the camera looks at.</summary>
        public Vector3 Target
        {
            set { target = value; }
        }

        /// <summary>Up direction used when the view is rebuilt.</summary>
        public Vector3 Up
        {
            set { up = value; }
        }

        /// <summary>Chase offset from the followed object, as given to the constructor.</summary>
        public Vector3 Offset
        {
            get { return offset; }
        }

        /// <summary>View matrix built by the last Update (or the constructor).</summary>
        public Matrix View
        {
            get { return view; }
        }

        /// <summary>Perspective projection for one player's viewport.</summary>
        public Matrix Projection
        {
            get { return projection; }
        }

        /// <summary>
        /// Narrow square perspective (15 degrees, 3000 units deep) used to build the target-lock
        /// frustum in front of a ship. It does not depend on any camera, so it is static.
        /// </summary>
        public static Matrix TargetingProjectionMatrix
        {
            get { return targetingProjectionMatrix; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the projection for one player's viewport: the full back buffer for one player,
        /// a top or bottom half for two, and a quarter for three or four.
        /// </summary>
        /// <param name="graphicsDevice">Device whose back buffer is split between the players.</param>
        /// <param name="offset">Chase offset, read back through Offset.</param>
        /// <param name="localPlayerCount">Number of local players sharing the screen.</param>
        public Camera(GraphicsDevice graphicsDevice, Vector3 offset, int localPlayerCount)
        {
            if (graphicsDevice == null)
                throw new ArgumentNullException("graphicsDevice");

            this.offset = offset;
            position = offset;
            target = Vector3.Zero;

            int width = graphicsDevice.PresentationParameters.BackBufferWidth;
            int height = graphicsDevice.PresentationParameters.BackBufferHeight;

            if (localPlayerCount == 2)
            {
                height /= 2;
            }
            else if (localPlayerCount > 2)
            {
                width /= 2;
                height /= 2;
            }

            float aspectRatio = (width > 0 && height > 0) ? (float)width / height : 1.0f;
            projection = Matrix.CreatePerspectiveFieldOfView(FIELD_OF_VIEW, aspectRatio, NEAR_PLANE, FAR_PLANE);

            RebuildView();
        }

        #endregion

        #region Update

        /// <summary>
        /// Rebuilds View from Position, Target and Up.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            RebuildView();
        }

        /// <summary>
        /// A degenerate pose (eye on the target, or up parallel to the line of sight) would give
        /// a NaN matrix, so the previous view is kept in that case.
        /// </summary>
        private void RebuildView()
        {
            Vector3 forward = target - position;
            if (forward.LengthSquared() < 1e-8f || up.LengthSquared() < 1e-8f)
                return;
            if (Vector3.Cross(forward, up).LengthSquared() < 1e-10f)
                return;

            view = Matrix.CreateLookAt(position, target, up);
        }

        #endregion
    }
}
