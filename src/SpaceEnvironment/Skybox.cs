/*
 * Builds a cube-map sky from six separate images and draws it on a sphere model through a custom
 * effect. The constructor stores the six asset paths and allocates a cube texture with 512-pixel
 * faces. LoadContent has to run before Draw: it copies each image into its face, loads the sphere
 * and the effect, binds the cube to the effect and assigns the effect to every mesh part. Draw
 * then only refreshes the camera matrices and draws the meshes.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph.MenuSystem;
using GameLibrary.Audio;
using AlphaMorph.Properties;
using System.Security.Cryptography;
#endregion

namespace AlphaMorph.SpaceEnvironment
{
    #region Skybox Background Class
    /// <summary>
    /// Skybox Background Class
    /// </summary>
    class Skybox
    {
        private TextureCube SkyboxTexture;
        private Model SkySphere;
        private Effect SkySphereEffect;

        /// <summary>
        /// Asset paths for each cube face, held from construction until LoadContent reads them.
        /// </summary>
        private string positive_x, negative_x, positive_y, negative_y, positive_z, negative_z;

        public Skybox(string plusx, string minusx, string plusy, string minusy, string plusz, string minusz)
        {
            //Image Constructors
            positive_x = plusx;
            positive_y = plusy;
            positive_z = plusz;
            negative_x = minusx;
            negative_y = minusy;
            negative_z = minusz;

            // One mip level in Color format, so each face takes a plain 512 by 512 array of
            // colours.
            SkyboxTexture = new TextureCube(Globals.alphaMorph.GraphicsDevice,512,false,SurfaceFormat.Color);
        }

        /// <summary>
        /// Load textures into TextureCubeMap
        /// </summary>
        private void LoadIt(TextureCube tex, CubeMapFace cubeMapFace, string path)
        {
            Texture2D image = Globals.alphaMorph.Content.Load<Texture2D>(path);
                                                                    
            // The array is sized from the loaded image, and SetData without a rectangle fills the
            // whole face, so each image has to be 512 by 512 to fit.
            Color[] colors = new Color[image.Width * image.Height];
            image.GetData<Color>(colors);
            tex.SetData(cubeMapFace, colors);

        }

        internal void Initialize()
        {

        }
        
        internal void LoadContent()
        {
            LoadIt(SkyboxTexture, CubeMapFace.PositiveZ, positive_z);
            LoadIt(SkyboxTexture, CubeMapFace.NegativeZ, negative_z);
            LoadIt(SkyboxTexture, CubeMapFace.PositiveY, positive_y);
            LoadIt(SkyboxTexture, CubeMapFace.NegativeY, negative_y);
            LoadIt(SkyboxTexture, CubeMapFace.PositiveX, positive_x);
            LoadIt(SkyboxTexture, CubeMapFace.NegativeX, negative_x);
            //-------------------------------
            // Load SkySphere Model and Effect
            SkySphere = Globals.alphaMorph.Content.Load<Model>("Textures/Skybox/SphereHighPoly");
            SkySphereEffect = Globals.alphaMorph.Content.Load<Effect>("Textures/Skybox/SkySphere");
            
            // Bound once here, after all six faces are filled, because the same cube texture
            // object is used for every frame.
            SkySphereEffect.Parameters["SkyboxTexture"].SetValue(SkyboxTexture);

            // Set Effect for current model
            foreach (ModelMesh mesh in SkySphere.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Replacing each mesh part's effect makes mesh.Draw render with the sky shader
                    // instead of the model's own effect.
                    meshPart.Effect = SkySphereEffect;
                }
            }
            //-------------------------------
        }

        internal void Draw(GameTime gameTime, GameLibrary.Camera.Camera cam, Vector3 shipPosiiton)
        {
            // Only the view and projection parameters are updated each frame, both taken from the
            // camera argument.
            SkySphereEffect.Parameters["ViewMatrix"].SetValue(cam.View);
            SkySphereEffect.Parameters["ProjectionMatrix"].SetValue(cam.Projection);

                foreach (ModelMesh mesh in SkySphere.Meshes)
                {
                    mesh.Draw();
                }

        }
    }
    #endregion
}
