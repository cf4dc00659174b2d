using System;
using System.Linq;
using GameLibrary.Camera;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace AlphaMorph.Ships
{
    /// <summary>
    /// Game object used to represent the laser sights of a player model
    /// </summary>
    public class LaserSight
    {
        /// <summary>
        /// starting point of the laser sight
        /// </summary>
        VertexPositionColor start;
        /// <summary>
        ///  finishing point of the laser sight
        /// </summary>
        VertexPositionColor finish;
        /// <summary>
        /// length of the laser sight
        /// </summary>
        float length;
        /// <summary>
        /// effect used to draw the laser sight
        /// </summary>
        private BasicEffect effect;
        /// <summary>
        /// Vertex declaration of the laser sight
        /// </summary>
        private VertexDeclaration myVertexDeclaration;

        /// <summary>
        /// Beginning of the laser sight
        /// </summary>
        public VertexPositionColor Begin
        {
            // Begin and End read and write the array, not the start and finish fields. Update
            // copies those fields over the array, which replaces anything set through these
            // properties.
            get { return vertices[0]; }
            set { vertices[0] = value; }
        }
        /// <summary>
        /// Ending of the laser sight
        /// </summary>
        public VertexPositionColor End
        {
            get { return vertices[1]; }
            set { vertices[1] = value; }
        }

        /// <summary>
        /// Array storing vertex-color positions for drawing the laser sight
        /// </summary>
        private VertexPositionColor[] vertices = new VertexPositionColor[2];
        /// <summary>
        /// indices array for drawing a laser
        /// </summary>
        private int[] indices = new int[2];

        /// <summary>
        /// Constructor for the laser sight passing the origin, orientation and length of the sight
        /// </summary>
        /// <param name="origin">origin of the object</param>
        /// <param name="orientation">orientation of the object</param>
        /// <param name="length">length of the object</param>
        public LaserSight(Vector3 origin, Quaternion orientation, float length)
        {
            // The length is stored so Update can rebuild the end point each frame.
            this.length = length;
            start.Color = Color.White;
            start.Position = origin;
            // The end point is origin + forward × length. XNA's Forward is (0,0,-1), so with the
            // identity orientation and a length of 100 the line ends at origin + (0,0,-100).
            finish.Color = Color.White;
            finish.Position = origin + (Vector3.Transform(Vector3.Forward, orientation) * (length));

            // VertexPositionColor is a struct, so the array holds copies and must be refreshed
            // whenever start or finish changes.
            vertices[0] = start;
            vertices[1] = finish;
            indices[0] = 0;
            indices[1] = 1;

            Initialize();
        }

        /// <summary>
        /// Initialises the laser sight passing the graphics device to the sight
        /// </summary>
        private void Initialize()
        {
            // This needs AlphaMorphGame.game and its GraphicsDevice to exist before any sight is
            // constructed.
            effect = new BasicEffect(AlphaMorphGame.game.GraphicsDevice);
            myVertexDeclaration = new VertexDeclaration(VertexPositionColor.VertexDeclaration.GetVertexElements());
        }

        /// <summary>
        /// Updates the sights beginning and finishing points
        /// </summary>
        /// <param name="gameTime">game time of the system</param>
        /// <param name="position">position of the sight</param>
        /// <param name="orientation">orientation of the sight</param>
        public void Update(GameTime gameTime, Vector3 position, Quaternion orientation)
        {
            // Only the positions change; the colours set in the constructor are kept.
            start.Position = position;
            finish.Position = position + (Vector3.Transform(Vector3.Forward, orientation) * (length));

            vertices[0] = start;
            vertices[1] = finish;
        }
        
        /// <summary>
        /// Draws the laser sight passing in the camera to draw from
        /// </summary>
        /// <param name="camera">the camera to draw from</param>
        public void Draw(Camera camera)
        {
            effect.View = camera.View;
            effect.Projection = camera.Projection;
            // The vertices are already in world space, so the world matrix is left as the
            // identity.
            effect.World = Matrix.Identity;

            effect.CurrentTechnique.Passes[0].Apply();
            // A LineList with 2 vertices and indices 0 and 1 gives exactly one line primitive.
            AlphaMorphGame.game.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, vertices, 0, 2, indices, 0, 1);
        }
    }
}
