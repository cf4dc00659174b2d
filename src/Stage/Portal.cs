using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlphaMorph.Stage
{
    /// <summary>
    /// A swirl of coloured points around position. One point is added per Update until
    /// totalNumParticles exist, after which points are respawned at the rim as they shrink inward.
    /// </summary>
    public class Portal
    {
        #region Vertex Structure

        /// <summary>
        /// Vertex structure we're going to send to the video ram.
        /// </summary>
        public struct VertexParticle : IVertexType
        {
            /// <summary>
            /// Position of multitextured vertex.
            /// </summary>
            public Vector3 Position;
            /// <summary>
            /// The radius is carried in a Vector3 so it can be sent as the Normal element; only X
            /// is used. Field order must match the offsets 0, 12 and 24 in VertexElements.
            /// </summary>
            public Vector3 Radius;

            /// <summary>
            /// Color of multitextured vertex.
            /// </summary>
            public Color Color;

            /// <summary>
            /// Vertex state.
            /// </summary>
            /// <param name="position">Position of multitextured vertex.</param>
            /// <param name="color">Color of multitextured vertex.</param>
            public VertexParticle(Vector3 position, Color color, float radius)
            {
                Position = position;
                Color = color;
                Radius = new Vector3(radius, 0, 0);
            }

            /// <summary>
            /// Vertex size in bytes.
            /// </summary>
            public static int SizeInBytes { get { return 7 * sizeof(float); } }
            public static bool operator !=(VertexParticle left, VertexParticle right) { return !(left == right); }
            public static bool operator ==(VertexParticle left, VertexParticle right) { return (left.Position == right.Position && left.Radius == right.Radius && left.Color == right.Color); }
            public override bool Equals(object obj) { return (obj is VertexParticle && this == (VertexParticle)obj); }
            public override int GetHashCode() { return (Position.GetHashCode() | Color.GetHashCode() | Radius.GetHashCode()); }
            public override string ToString() { return Position.ToString(); }

            /// <summary>
            /// Vertex elements of multitextured vertex.
            /// This needs to be public in order to use multitextured vertex as IVertexType.
            /// </summary>
            public static readonly VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 0)
            };

            /// <summary>
            /// Vertex declaration property of multitextured vertex.
            /// This needs to be public in order to use multitextured vertex as IVertexType.
            /// </summary>
            public VertexDeclaration VertexDeclaration
            {
                get
                {
                    // A new declaration is built on every read of this property.
                    return new VertexDeclaration(VertexElements);
                }
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Position of the portal in the world
        /// </summary>
        Vector3 position = Vector3.Zero;
        public Vector3 Position
        {
            get { return position; }
        }

        /// <summary>
        /// Vertex declaration.
        /// </summary>
        VertexDeclaration myVertexDeclaration;

        /// <summary>
        /// Array of particles
        /// </summary>
        VertexParticle[] particles;

        /// <summary>
        /// Effect used to draw the particles.
        /// </summary>
        Effect effect;

        /// <summary>
        /// The radius of the stars whirl
        /// </summary>
        float radius;

        /// <summary>
        /// How many particles will there be
        /// </summary>
        int totalNumParticles;

        /// <summary>
        /// Used for randomly assigning colors to particles
        /// </summary>
        Random random;

        /// <summary>
        /// Where we should put the next particle
        /// </summary>
        int currentParticleIndex;

        /// <summary>
        /// Var to control how fast particles move outward from the origin
        /// </summary>
        float releaseTime;

        /// <summary>
        /// The rate at which the starts whirl
        /// </summary>
        float swirlRate;

        /// <summary>
        /// How fast we move the y coordinates of the particles
        /// </summary>
        float yShift;

        #endregion
        

        #region Constructor

        /// <summary>
        /// Creates a new Whirling Star Particle Initializer
        /// </summary>
        /// <param name="location">Where we wanna place the initializer</param>
        /// <param name="startingRadius">The radius of the star whirl</param>
        /// <param name="particles">The number of particles</param>
        /// <param name="swirl">How fast the stars whirl</param>
        /// <param name="releaseTime">How fast particles move outwards</param>
        /// <param name="yShift">How fast we move the y coordinates of particles</param>
        public Portal(
            Vector3 location,
            float startingRadius,
            int particles,
            float swirl,
            float releaseTime,
            float yShift)
        {
            position = location;
            radius = startingRadius;
            totalNumParticles = particles;
            swirlRate = swirl;
            this.releaseTime = releaseTime;
            this.yShift = yShift;
            // Content is loaded from the constructor, so Globals.alphaMorph and its content
            // manager must exist before a Portal is created.
            LoadContent();
        }

        #endregion
        

        #region Init and Load Content

        private void LoadContent()
        { 
            // Slots beyond currentParticleIndex stay default until AddParticle fills them.
            particles = new VertexParticle[totalNumParticles];
            random = new Random();

            myVertexDeclaration = new VertexDeclaration(VertexParticle.VertexElements);

            // The effect must expose the particleTexture and WorldViewProj parameters, or these
            // lookups fail.
            effect = Globals.alphaMorph.Content.Load<Effect>("Effects/WorkBitch");
            Texture2D texture = Globals.alphaMorph.Content.Load<Texture2D>("Textures\\Particle");
            effect.Parameters["particleTexture"].SetValue(texture);
        }
        #endregion


        #region Update and Helper Methods

        /// <summary>
        /// Updates the star particles.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            // One point is added per Update, so 300 points at 60 updates per second take 5 seconds
            // to fill.
            if (currentParticleIndex < totalNumParticles)
                AddParticle();

            UpdateParticlePositions(gameTime);
        }

        /// <summary>
        /// Adds a new star to the list of particles
        /// </summary>
        private void AddParticle()
        {
            particles[currentParticleIndex] = new VertexParticle(
                new Vector3(position.X + radius, position.Y, position.Z),
                GenerateColor(),
                250f);

            currentParticleIndex++;
        }

        /// <summary>
        /// Updates the positions of the star points
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        private void UpdateParticlePositions(GameTime gameTime)
        {
            // Only slots already filled are moved.
            for (int i = 0; i < currentParticleIndex; i++)
            {
                // The radius shrinks by 0.1 per update regardless of elapsed time. From 250, with
                // radius 100, it reaches the respawn limit of 10 after 2400 updates.
                particles[i].Radius.X = particles[i].Radius.X - .1f;

                // Y is set from this frame's elapsed time, not accumulated, and is later scaled by
                // Radius.X together with X and Z.
                particles[i].Position.Y = (float)gameTime.ElapsedGameTime.TotalSeconds * yShift;

                // Keep the star particles 'contained' properly
                if (particles[i].Radius.X <= radius*.1f)
                    particles[i] = new VertexParticle(
                        new Vector3(position.X + radius, position.Y, position.Z),
                         GenerateColor(),
                        250);

                // Compute the angle we need to rotate by
                // given the star particle's position
                float theta = (float)Math.Atan(particles[i].Position.Z /
                    particles[i].Position.X);

                // Account for the 'negative' tangent values
                if (particles[i].Position.X <= 0)
                    theta += MathHelper.ToRadians(180);

                // Incremenet our particle's angle with respect to time
                theta += (float)gameTime.ElapsedGameTime.TotalSeconds / swirlRate * MathHelper.Pi * 2;

                // Update our particle's position
                particles[i].Position = new Vector3(
                    (float)Math.Cos(theta),
                    particles[i].Position.Y,
                    (float)Math.Sin(theta))
                    * (particles[i].Radius.X);
            }
        }

        /// <summary>
        /// Generates the color for a particle
        /// </summary>
        private Color GenerateColor()
        {
            // Next(0, 4) returns 0 through 3, so the default branch is never taken.
            int num = random.Next(0, 4);
            switch (num)
            {
                case 0: return Color.Red;
                case 1: return Color.Green;
                case 2: return Color.Yellow;
                case 3: return Color.Blue;
                default: return Color.Blue;
            }
        }
        #endregion


        #region Draw

        /// <summary>
        /// Draws the star particles
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="camera">The game's camera.</param>
        public void Draw(GameTime gameTime, GameLibrary.Camera.Camera camera)
        {
            // Unit scale and identity rotation leave only the translation, so points computed
            // around the origin are placed at the portal's position.
            Matrix worldViewProjection = Matrix.CreateScale(1) *
                Matrix.CreateFromQuaternion(Quaternion.Identity) *
                Matrix.CreateTranslation(position) * camera.View *
                camera.Projection;

            effect.Parameters["WorldViewProj"].SetValue(worldViewProjection);

            // Pass 0 is applied here and then again on the first loop iteration.
            effect.CurrentTechnique.Passes[0].Apply();

            // Loop through each pass in the effect
            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                // Put the current pass of the effect to work
                effect.CurrentTechnique.Passes[i].Apply();

                // Draw
                AlphaMorphGame.game.GraphicsDevice.DrawUserPrimitives
                    <VertexParticle>(PrimitiveType.LineList, particles, 0,
                                     particles.Length / 2);


            }
        }
        #endregion

    }
}
