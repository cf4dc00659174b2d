/*
 * Builds a textured, lit sphere mesh on the CPU, uploads it to GPU vertex and index buffers, and
 * draws it at the world origin. The constructor stores the radius and texture path. Initialize
 * fetches a camera service, and LoadContent loads the effect, builds and uploads the mesh, then
 * loads the texture. Draw then takes the camera passed in each call and renders every pass of the
 * effect's technique.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlphaMorph.Ships;
using GameLibrary.Camera;

namespace AlphaMorph.SpaceEnvironment
{
    public class Centroid
    {
		VertexBuffer centroidVertexBuffer;
		IndexBuffer centroidIndexBuffer;
		VertexDeclaration centroidVertexDeclaration;

		Effect effect;
		Texture2D skyTexture;
		string texturePath;
		/// <summary>
		/// Draw overwrites this with its argument each call, so the service lookup in Initialize
		/// only matters before the first Draw.
		/// </summary>
		Camera camera;

		VertexPositionNormalTexture[] centroidVertices;
		int[] centroidIndices;

		float radius;

		public Centroid(string path, float radius)
        {
			this.radius = radius;
			this.texturePath = path;
		}

        public void Initialize()
        {
			camera = (Camera)Globals.alphaMorph.Services.GetService(typeof(Camera));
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

		public void Draw(GameTime gameTime, Camera cam)
        {
			camera = cam;

			// Both states are set explicitly, so the sphere depth-tests and writes opaque pixels
			// whatever state an earlier draw left on the device.
			Globals.alphaMorph.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			Globals.alphaMorph.GraphicsDevice.BlendState = BlendState.Opaque;

			effect.CurrentTechnique = effect.Techniques["Textured"];
			effect.Parameters["xTexture"].SetValue(skyTexture);

			// With an identity world matrix the sphere stays centred on the origin; its size comes
			// only from radius times 0.4.
			Matrix worldMatrix = Matrix.Identity;
			effect.Parameters["xWorld"].SetValue(worldMatrix);
			effect.Parameters["xView"].SetValue(camera.View);
			effect.Parameters["xProjection"].SetValue(camera.Projection);
			effect.Parameters["xEnableLighting"].SetValue(true);
			effect.Parameters["xAmbient"].SetValue(0.4f);
			effect.Parameters["xLightDirection"].SetValue(new Vector3(-0.5f, -1, -0.5f));

			effect.CurrentTechnique.Passes[0].Apply();
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Apply();
				Globals.alphaMorph.GraphicsDevice.SetVertexBuffer(centroidVertexBuffer);
				Globals.alphaMorph.GraphicsDevice.Indices = centroidIndexBuffer;
				// Every three indices make one triangle: 15000 indices give 5000 triangles.
				Globals.alphaMorph.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, centroidVertexBuffer.VertexCount, 0, centroidIndexBuffer.IndexCount / 3);
			}

		}


		private void LoadVertices()
        {
			SetUpCentroidVerticesAndIndices();
			// The vertex buffer's layout comes from this declaration, so it must exist before
			// CopyToBuffers runs.
			centroidVertexDeclaration = new VertexDeclaration(Vertex2PositionNormalTexture.VertexElements);
			CopyToBuffers(centroidVertices, centroidIndices);
		}

		private void LoadTextures()
		{
			skyTexture = Globals.alphaMorph.Content.Load<Texture2D>(texturePath);
		}

		private void CopyToBuffers(VertexPositionNormalTexture[] vertices, int[] indices)
        {

			// Buffer size is given as a vertex count.
			centroidVertexBuffer = new VertexBuffer(Globals.alphaMorph.GraphicsDevice, centroidVertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
			centroidVertexBuffer.SetData(vertices);

			// typeof(int) makes these 32-bit indices.
			centroidIndexBuffer = new IndexBuffer(Globals.alphaMorph.GraphicsDevice, typeof(int), indices.Length, BufferUsage.WriteOnly);
			centroidIndexBuffer.SetData<int>(indices);
        }

		private void SetUpCentroidVerticesAndIndices()
        {
			// Create a sphere
			int stacks = 50;
			int slices = 50;

			// There are 51 rings of 51 vertices, 2601 in all. Each ring repeats its first position
			// at the end, so the texture can wrap from u=0 to u=1.
			centroidVertices = new VertexPositionNormalTexture[(stacks + 1) * (slices + 1)];
			// slicesStep (pi/50) walks the latitude from top to bottom, and stacksStep (2pi/50)
			// walks around each ring.
			float slicesStep = (float)Math.PI / (float)slices;
			float stacksStep = (2 * (float)Math.PI) / (float)stacks;
			float angle1, angle2;
			float x, y, z, xz;
			int index = 0;

			for (int i = 0; i <= slices; ++i)
			{
				angle1 = (float)Math.PI / 2f - (float)i * slicesStep; // starting from pi/2 to -pi/2
				y = radius * (float)Math.Sin(angle1);    // r * sin(u)
				xz = -radius * (float)Math.Cos(angle1);  // -r * cos(u)

				// add (stacks+1) vertices per slice
				// the first and last vertices have same position and normal, but different tex coords
				for (int j = 0; j <= stacks; ++j)
				{
					angle2 = (float)j * stacksStep;           // starting from 0 to 2pi

					// vertex position
					x = xz * (float)Math.Sin(angle2);             // -r * cos(u) * sin(v)
					z = xz * (float)Math.Cos(angle2);             // -r * cos(u) * cos(v)
					// The position is scaled by 0.4, while the normal is the unscaled vector. For
					// i=0 the ring collapses to the top point, at y = 0.4 * radius, with v=0.
					centroidVertices[index++] = new VertexPositionNormalTexture(new Vector3(x, y, z)*0.4f, new Vector3(x, y, z), new Vector2((float)j / (float)stacks, (float)i / (float)slices));

				}
			}

			// indices
			//  k1--k1+1
			//  |  / |
			//  | /  |
			//  k2--k2+1
			centroidIndices = new int[stacks * slices * 6];
			index = 0;
			// k is the number of vertices per ring, so i*k+j addresses vertex j of ring i.
			var k = stacks + 1;
			for (int i = 0; i < slices; ++i)
			{
				for (int j = 0; j < stacks; ++j)
				{
					// Each quad is split into two triangles. For i=0, j=0 this gives indices
					// 0,51,1 and 1,51,52.
					centroidIndices[index++] = i * k + j;
					centroidIndices[index++] = (i + 1) * k + j;
					centroidIndices[index++] = i * k + j + 1;
					centroidIndices[index++] = i * k + j + 1;
					centroidIndices[index++] = (i + 1) * k + j;
					centroidIndices[index++] = (i + 1) * k + j + 1;
				}

			}
		}
	}
}
