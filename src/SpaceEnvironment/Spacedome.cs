/*
 * Draws a textured sky sphere. LoadContent must run before Draw. It loads the effect, builds a UV
 * sphere of radius 1000 on the CPU, copies it into write-only GPU vertex and index buffers, and
 * then loads the texture named by the path given to the constructor. Draw sets the effect's
 * camera, world and lighting parameters and renders every triangle of that sphere, centered on the
 * position passed in.
 */
using System;
using GameLibrary.Camera;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace AlphaMorph.SpaceEnvironment
{
    public class Spacedome
    {
        VertexBuffer spaceVertexBuffer;
        IndexBuffer spaceIndexBuffer;
        VertexDeclaration spaceVertexDeclaration;
        Effect effect;
        Texture2D skyTexture;
        string texturePath;
        VertexPositionNormalTexture[] spaceVertices;
        int[] spaceIndices;

        public Spacedome(string path)
        {
            texturePath = path;
        }

        public void Initialize()
        {
        }

        public void LoadContent()
        {
            effect = Globals.alphaMorph.Content.Load<Effect>("Effects/SpaceEnvironment/Textured");
            LoadVertices();
            LoadTextures();
        }

        public void Update(GameTime gameTime) 
        { 
        }

        public void Draw(GameTime gameTime, Camera camera, Vector3 position)
        {
           effect.CurrentTechnique = effect.Techniques["Textured"];
           effect.Parameters["xTexture"].SetValue(skyTexture);
           // Only a translation is applied, so the sphere keeps its built radius of 1000 and stays
           // centered on whatever position the caller passes each frame.
           Matrix worldMatrix = Matrix.CreateTranslation(position);
           effect.Parameters["xWorld"].SetValue(worldMatrix);
           effect.Parameters["xView"].SetValue(camera.View);
           effect.Parameters["xProjection"].SetValue(camera.Projection);
           effect.Parameters["xEnableLighting"].SetValue(true);
           effect.Parameters["xAmbient"].SetValue(0.4f);
           effect.Parameters["xLightDirection"].SetValue(new Vector3(-.5f, -1, -.5f));
           effect.CurrentTechnique.Passes[0].Apply();

           foreach (EffectPass pass in effect.CurrentTechnique.Passes)
           {
               pass.Apply();
               Globals.alphaMorph.GraphicsDevice.Indices = spaceIndexBuffer;
               Globals.alphaMorph.GraphicsDevice.SetVertexBuffer(spaceVertexBuffer);
               // This draws 240000 / 3 = 80000 triangles over 40401 vertices, covering the whole
               // sphere in each pass.
               Globals.alphaMorph.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, spaceVertexBuffer.VertexCount, 0, spaceIndexBuffer.IndexCount / 3);
           }
       }

        private void LoadVertices()
        {
            SetUpSpaceVerticesAndIndices();

            CopyToSpaceBuffers(spaceVertices, spaceIndices);

            spaceVertexDeclaration = new VertexDeclaration(VertexPositionNormalTexture.VertexDeclaration.GetVertexElements());
        }

        private void LoadTextures()
        {
           skyTexture = Globals.alphaMorph.Content.Load<Texture2D>(texturePath);
        }

        private void CopyToSpaceBuffers(VertexPositionNormalTexture[] vertices, int[] indices)
        {
            // WriteOnly buffers cannot be read back, so the arrays in spaceVertices and
            // spaceIndices remain the only readable copy of the geometry.
            spaceVertexBuffer = new VertexBuffer(Globals.alphaMorph.GraphicsDevice, typeof(VertexPositionNormalTexture), vertices.Length, BufferUsage.WriteOnly);
            spaceVertexBuffer.SetData(vertices);

            spaceIndexBuffer = new IndexBuffer(Globals.alphaMorph.GraphicsDevice, typeof(int), indices.Length, BufferUsage.WriteOnly);
            spaceIndexBuffer.SetData(indices);
        }

        private void UpdateVertexBuffer(VertexPositionNormalTexture[] spaceVertices)
        {
        }

        private void SetUpSpaceVerticesAndIndices()
        {
            //-----------Space vertices---------------

            int phiSubDiv= 200;
            int betaSubDiv = 200;
            float radius = 1000;


            // There are 201 rows of 201 vertices, giving 40401 in total. The last column repeats
            // the first column's position with u = 1 instead of 0, so the texture wraps around the
            // seam without a jump.
            this.spaceVertices = new VertexPositionNormalTexture[(phiSubDiv + 1) * (betaSubDiv + 1)];
            float phi, beta;
            float phiIncrement = MathHelper.Pi / betaSubDiv;
            float betaIncrement = MathHelper.TwoPi / phiSubDiv;

            float x, y, z, lay;
            float r;

            int count = 0;
            for (int b = 0; b <= betaSubDiv; b++)
            {
                // phi steps from π/2 at b = 0 down to -π/2 at b = 200, so row 0 is the top pole (y
                // = 1000) and the last row is the bottom pole. r is the ring radius, negated,
                // which mirrors x and z.
                phi = MathHelper.PiOver2 - b * phiIncrement;
                y = radius * (float)Math.Sin(phi);
                r = -radius * (float)Math.Cos(phi);

                for (int p = 0; p <= phiSubDiv; p++)
                {
                    beta = p * betaIncrement;
                    x = r * (float)Math.Sin(beta);
                    z = r * (float)Math.Cos(beta);

                    // The normal is the position itself, so it points outward from the center but
                    // has length 1000, not 1. u runs around the ring, and v runs from 0 at the top
                    // to 1 at the bottom.
                    spaceVertices[count++] = new VertexPositionNormalTexture(
                        new Vector3(x, y, z),
                            new Vector3(x, y, z),
                            new Vector2((float)p / phiSubDiv, (float)b / betaSubDiv));
                }

            }

            // Each grid cell becomes two triangles, six indices in all. For b = 0 and p = 0 this
            // writes 0, 201, 1 and then 1, 201, 202, joining row b to row b + 1.
            this.spaceIndices = new int[phiSubDiv * betaSubDiv * 6];
            count = 0;
            int phiVerts = phiSubDiv + 1; //200 + 1 = 201
            for (int b = 0; b < betaSubDiv; b++)
            {
                for (int p = 0; p < phiSubDiv; p++)
                {
                    this.spaceIndices[count++] = (b * phiVerts) + p;
                    this.spaceIndices[count++] = ((b + 1) * phiVerts) + p;
                    this.spaceIndices[count++] = (b * phiVerts) + p + 1;
                    this.spaceIndices[count++] = (b * phiVerts) + p + 1;
                    this.spaceIndices[count++] = ((b + 1) * phiVerts) + p;
                    this.spaceIndices[count++] = ((b + 1) * phiVerts) + p + 1;

                }
            }
        }
    }
}
