using GameLibrary.Camera;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using GameLibrary;

namespace AlphaMorph.Ships
{
	/// <summary>
	/// Manager class that manages a model with multiple levels
	/// Loads multiple levels of a model using a pattern of [modelName][number].x
	/// Example HugeModel0.x, HugeModel1.x, etc
	/// Currently allows morphing by paremetric linear equation
	/// </summary>
	public class MorphingModel
	{
		public enum State
		{
			MORPHING,
			STATIC,
		}

		//Other
		private GraphicsDevice graphics;
		private int currentLevel;
		private int morphLevel;
		public int CurrentLevel { get { return currentLevel; } set { currentLevel = value; } }
		public State MorphState { get { return morphState; } }
		public float MorphInterval { get { return morphInterval; } }

		//Graphics
		private Model[] models; //index is the level of detail
		private Texture2D[] textures;

		//Vars
		private int levelCount;
		private string modelPath;

		//Morphing State
		private State morphState;
		private Effect staticEffect, morphingEffect;
		private EffectTechnique technique;
		private EffectPass pass;
		private float morphTime;
		private float morphInterval;
		private VertexDeclaration dualPositionTextureVertexDeclaration;

		//Lighting
		private Vector3 directionalLight;
		private float ambientLight;

		public MorphingModel(int levelCount, string modelPath)
		{
			this.levelCount = levelCount;
			this.modelPath = modelPath;

			// Initialize must run before LoadContent so the graphics device is already set.
			Initialize();
			LoadContent();
		}

		public void LoadContent()
		{
			models = new Model[levelCount];
			textures = new Texture2D[levelCount];

			//Load Models and their textures
			for (int i = 0; i < levelCount; i++)
			{
				models[i] = Globals.alphaMorph.Content.Load<Model>(modelPath + i);
				//Get the textures dynamically
				textures[i] = (models[i].Meshes[0].MeshParts[0].Effect as BasicEffect).Texture;
			}

			//Load Effects
			staticEffect = Globals.alphaMorph.Content.Load<Effect>("Effects/Morphing/Static");
			morphingEffect = Globals.alphaMorph.Content.Load<Effect>("Effects/Morphing/Morph");

			//Init Lighting
			directionalLight = new Vector3(10000, -10000, 0);
			ambientLight = 0.3f;
		}

		public void Initialize()
		{
			graphics = Globals.alphaMorph.GraphicsDevice;
			currentLevel = 0;
			morphLevel = 0;
			morphState = State.STATIC;
			morphInterval = 0;
			dualPositionTextureVertexDeclaration = new VertexDeclaration(
										Vertex2PositionNormalTexture.VertexElements);
		}

		public void Update(GameTime gameTime)
		{
			// Finishing happens at the start of the next Update, so the interval may briefly go
			// past 1 before it is reset.
			if (morphInterval >= 1)
			{
				currentLevel = morphLevel;
				morphInterval = 0;
				morphState = State.STATIC;
			}

			//If currently morphing I.E. has a morphstate of MORPHING
			if (morphState == State.MORPHING)
			{
				// Advances the blend by the elapsed fraction of morphTime: with morphTime 2 and a
				// 1/60 s frame the step is about 0.0083, so the morph takes about 120 updates.
				// morphTime must not be zero.
				morphInterval += (float)gameTime.ElapsedGameTime.TotalSeconds / morphTime;
			}
		}

		public void Draw(Camera camera, Matrix transform, Color tint)
		{
			// While morphing, the morph shader blends the current level into the next by the
			// interval.
			if (morphState == State.MORPHING)
			{
				DrawByBufferMorphing(camera, transform);
				return;
			}
			// Draws with the model's own effects; the loop below then sets the lighting and tint
			// and draws the meshes a second time.
			models[currentLevel].Draw(transform, camera.View, camera.Projection);
			foreach (ModelMesh mesh in models[currentLevel].Meshes)
			{
				foreach (BasicEffect effect in mesh.Effects)
				{
					effect.EnableDefaultLighting();
					effect.EmissiveColor = tint.ToVector3();

					// Set the effect parameters
					effect.World = transform;
					effect.View = camera.View;
					effect.Projection = camera.Projection;
				}
				// Render the mesh.
				mesh.Draw();
			}
		}

		private void DrawByBufferStatic(Camera camera, Matrix transform)
		{
			technique = staticEffect.Techniques[0];
			pass = technique.Passes[0];

			//Go through each mesh
			for (int i = 0; i < models[currentLevel].Meshes.Count; i++)
			{
				ModelMesh mesh = models[currentLevel].Meshes[i];

				//Go through each part
				for (int j = 0; j < models[currentLevel].Meshes[i].MeshParts.Count; j++)
				{
					ModelMeshPart part = models[currentLevel].Meshes[i].MeshParts[j];

					//Setup Buffers
					graphics.SetVertexBuffer(part.VertexBuffer);
					graphics.Indices = part.IndexBuffer;

					//Set Parameters
					staticEffect.Parameters["World"].SetValue(transform);
					staticEffect.Parameters["Projection"].SetValue(camera.Projection);
					staticEffect.Parameters["View"].SetValue(camera.View);
					staticEffect.Parameters["Texture"].SetValue(textures[currentLevel]);
					staticEffect.Parameters["DirectionalLight"].SetValue(directionalLight);
					staticEffect.Parameters["AmbientLight"].SetValue(ambientLight);

					//Start Effect
					staticEffect.CurrentTechnique.Passes[0].Apply();
					pass.Apply();

					//Draw	
					graphics.DrawIndexedPrimitives(
						PrimitiveType.TriangleList,
						part.VertexOffset, 0, part.NumVertices,
						part.StartIndex, part.PrimitiveCount
					);
				}
			}
		}

		private void DrawByBufferMorphing(Camera camera, Matrix transform)
		{
			technique = morphingEffect.Techniques[0];
			pass = technique.Passes[0];

			//Go through each mesh
			for (int i = 0; i < models[currentLevel].Meshes.Count; i++)
			{
				ModelMesh mesh = models[currentLevel].Meshes[i];
				// Morphing pairs meshes and parts by index, so both levels need the same mesh and
				// part layout.
				ModelMesh mesh2 = models[morphLevel].Meshes[i];

				//Go through each part
				for (int j = 0; j < models[currentLevel].Meshes[i].MeshParts.Count; j++)
				{
					ModelMeshPart part = models[currentLevel].Meshes[i].MeshParts[j];
					ModelMeshPart part2 = models[morphLevel].Meshes[i].MeshParts[j];

					//Set Vertex Buffers
					VertexBufferBinding[] binds =
					{ 
						new VertexBufferBinding(part.VertexBuffer, part.VertexOffset),
						new VertexBufferBinding(part2.VertexBuffer, part2.VertexOffset)
					};

					// Binds the two vertex streams that the morph shader blends by Interval.
					graphics.SetVertexBuffers(binds);
					graphics.Indices = part.IndexBuffer;

					//Set Parameters
					morphingEffect.Parameters["World"].SetValue(transform);
					morphingEffect.Parameters["Projection"].SetValue(camera.Projection);
					morphingEffect.Parameters["View"].SetValue(camera.View);
					morphingEffect.Parameters["Interval"].SetValue(morphInterval);
					morphingEffect.Parameters["Texture"].SetValue(textures[currentLevel]);
					morphingEffect.Parameters["Texture1"].SetValue(textures[morphLevel]);
					morphingEffect.Parameters["DirectionalLight"].SetValue(directionalLight);
					morphingEffect.Parameters["AmbientLight"].SetValue(ambientLight);

					//Start Effect
					morphingEffect.CurrentTechnique.Passes[0].Apply();
					pass.Apply();

					//Draw	
					graphics.DrawIndexedPrimitives(
						PrimitiveType.TriangleList,
						0, 0, part.NumVertices,
						part.StartIndex, part.PrimitiveCount
					);
				}
			}
		}

		/// <summary>
		/// Morph
		/// </summary>
		/// <param name="morphtime"> should be a degree of path interval </param>
		/// <param name="direction"> the direction you want to morph, must be a negative integer or positive integer
		/// returns -1 if you invoke a morph action when the model is currently morphing
		/// or if you try to morph to a non-existant level
		/// </param>
		public int Morph(float morphTime, int direction)
		{
			//Can only start morphing if not already morphing
			if (morphState == State.STATIC && currentLevel + direction >= 0 && currentLevel + direction < levelCount)
			{
				this.morphTime = morphTime;
				morphState = State.MORPHING;
				morphLevel = currentLevel + direction;
				return morphLevel;
			}
			return -1;
		}

	}
}
