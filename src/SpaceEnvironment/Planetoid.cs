#region File Description
//-----------------------------------------------------------------------------
// Planetoid.cs
// 
// Contains the class for creating a planetoid.
//-----------------------------------------------------------------------------
#endregion
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlphaMorph.Gameplay;
using AlphaMorph.Properties;
using GameLibrary.Camera;

namespace AlphaMorph.SpaceEnvironment
{
    /// <summary>
    /// Class used for creating planetoids.
    /// </summary>
    class Planetoid : DynamicGameEntity
    {
        #region Fields
        private float scaleFactor;
        #endregion

        #region Construktor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="scaleFactor">Scalefactor of the planetoid size.</param>
        public Planetoid(float scaleFactor)
            : base("planetoid", 0, 0)
        {
            this.scaleFactor = scaleFactor;
            // Placed 800 units below the origin.
            this.position = new Vector3(0, -800, 0);
        }
        #endregion

        /// <summary>
        /// Sets the spherecollider of the planetoid.
        /// </summary>
        /// <param name="planetoidModel">The planetoid model.</param>
        internal void SetSphere(Model planetoidModel)
        {
            // The collision radius is the first mesh's radius multiplied by the same scaleFactor
            // used in Draw, so the collider stays in line with the drawn size. Call this after the
            // position is set.
            this.boundingSphere = new BoundingSphere(this.position, (planetoidModel.Meshes[0].BoundingSphere.Radius) * scaleFactor);
        }
        #region Drawing
        /// <summary>
        /// Draws the object.
        /// </summary>
        /// <param name="gameTime">The current gameTime.</param>
        public override void Draw(GameTime gameTime, Camera cam, ref Model model, bool useLighting)
        {       
            // Sets the depth and blend states itself, since other draws such as the shield leave
            // additive and read-only depth states behind.
            Globals.alphaMorph.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            Globals.alphaMorph.GraphicsDevice.BlendState = BlendState.Opaque;

            Matrix terrainWorld;

            //postion, scale, rotate            
            Matrix scaleMatrix = Matrix.CreateScale(scaleFactor);
            // Rotation of zero leaves the rotation matrix as the identity.
            Matrix rotateX = Matrix.CreateRotationX(0f);
            Matrix TranslatePosition = Matrix.CreateTranslation(position);
            terrainWorld = scaleMatrix * rotateX * TranslatePosition;

            //Drawing.
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect be in mesh.Effects)
                {
                    if (useLighting)
                    {
                        be.EnableDefaultLighting();
                    }
                    be.World = terrainWorld;
                    be.View = cam.View;
                    be.Projection = cam.Projection;
                }
                mesh.Draw();
            }//end foreach, ModelMesh.
        }//end method, Draw.
        #endregion
    }//end class, Planetoid.
}//end namespace, SpaceEnvironment.
