using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Lightning
{
    /// <summary>
    /// Owns the effect every bolt is drawn with and creates ball lightning. It can be built before
    /// the graphics device exists: the effect is created in LoadContent (or on the first draw).
    /// Bolts find the most recently created provider, so a LightningBolt needs no reference to it.
    /// </summary>
    public class LightningProvider
    {
        #region Variables

        private static LightningProvider current;

        private readonly Game game;
        private BasicEffect effect;

        #endregion

        #region Constructor

        public LightningProvider(Game game)
        {
            if (game == null)
                throw new ArgumentNullException("game");

            this.game = game;
            current = this;
        }

        #endregion

        #region Content

        /// <summary>
        /// Creates the vertex-coloured BasicEffect on the game's graphics device. Calling it again
        /// keeps the effect unless the device changed or the effect was disposed.
        /// </summary>
        public void LoadContent()
        {
            GraphicsDevice device = game.GraphicsDevice;
            if (device == null)
                throw new InvalidOperationException("LightningProvider.LoadContent needs the game's GraphicsDevice.");

            if (effect != null && !effect.IsDisposed && effect.GraphicsDevice == device)
                return;

            if (effect != null && !effect.IsDisposed)
                effect.Dispose();

            effect = new BasicEffect(device);
            effect.VertexColorEnabled = true;
            effect.LightingEnabled = false;
            effect.TextureEnabled = false;
        }

        #endregion

        #region Factory

        /// <summary>
        /// Creates a ball of bolts centred at position and reaching out to radius.
        /// </summary>
        public BallLightning CreateBallLightning(Vector3 position, float radius,
            BallLightning.BoltCount count, LightningDescriptor descriptor)
        {
            return new BallLightning(position, radius, count, descriptor);
        }

        #endregion

        #region Drawing (used by the bolts)

        /// <summary>
        /// The eye position in the space the world matrix transforms from.
        /// </summary>
        internal static Vector3 CameraPosition(Matrix world, Matrix view)
        {
            return Matrix.Invert(world * view).Translation;
        }

        /// <summary>
        /// Draws a line list with the current provider's effect: additive blending, depth read
        /// but not written.
        /// </summary>
        internal static void DrawLines(LineBuffer lines, Matrix world, Matrix view, Matrix projection)
        {
            if (lines.LineCount == 0)
                return;

            if (current == null)
                throw new InvalidOperationException("A LightningProvider must be created before lightning is drawn.");

            current.LoadContent();

            BasicEffect basicEffect = current.effect;
            GraphicsDevice device = basicEffect.GraphicsDevice;

            device.BlendState = BlendState.Additive;
            device.DepthStencilState = DepthStencilState.DepthRead;

            basicEffect.World = world;
            basicEffect.View = view;
            basicEffect.Projection = projection;

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives(PrimitiveType.LineList, lines.Vertices, 0, lines.LineCount);
            }
        }

        #endregion
    }
}
