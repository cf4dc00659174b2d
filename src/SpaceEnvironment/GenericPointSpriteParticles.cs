/*
 * Generates a set of colored vertices scattered on a sphere of radius 20000 around a local origin
 * and draws them as a line list, using a loaded effect and the object's scale, rotation and
 * position combined with the camera's view and projection. The constructor only sets up state, and
 * LoadContent must run before Draw because it loads the texture and effect and builds the vertex
 * array. Setting ParticleCount or RandomColor rebuilds every vertex with new random directions and
 * colors. Rotate, Translate and Revolve move the whole set in its own local frame.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GameLibrary.Camera;

namespace AlphaMorph.SpaceEnvironment
{
    public class GenericPointSpriteParticles
    {
        #region Vertex Structure

        /// <summary>
        /// The vertex layout has a 12-byte position at offset 0, a 4-byte packed color at offset 12
        /// (3 floats × 4 bytes) and a 16-byte Vector4 at offset 16, in the same order as the
        /// fields.
        /// </summary>
        protected struct VertexParticle : IVertexType
        {
            public readonly static VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector3,
                VertexElementUsage.Position, 0 ),

                new VertexElement(sizeof(float) * 3, VertexElementFormat.Color,
                VertexElementUsage.Color, 0 ),

                new VertexElement(sizeof(float) * 3 + 4, VertexElementFormat.Vector4,
                VertexElementUsage.TextureCoordinate, 0)
            };

            public Vector3 Position;
            public Color Color;
            public Vector4 Data;

            public VertexParticle(Vector3 position, Color color)
            {
                Position = position;
                Color = color;
                Data = Vector4.Zero;
            }

            public static int SizeInBytes { get { return 52; } }

            /// <summary>
            /// A new VertexDeclaration is built on each access rather than cached.
            /// </summary>
            public VertexDeclaration VertexDeclaration { get { return new VertexDeclaration(VertexElements); } }

            public static bool operator !=(VertexParticle left, VertexParticle right)
            {
                return !(left == right);
            }

            /// <summary>
            /// Two vertices are equal only when position, color and data all match exactly.
            /// </summary>
            public static bool operator ==(VertexParticle left, VertexParticle right)
            {
                return left.Position == right.Position && left.Color == right.Color && left.Data == right.Data;
            }

            public override bool Equals(object obj)
            {
                return obj is VertexParticle && this == (VertexParticle)obj;
            }

            public override int GetHashCode()
            {
                // Combining with OR sets more bits with each field, so unequal vertices often
                // share a hash; equality compares the fields themselves.
                return Position.GetHashCode() | Color.GetHashCode() | Data.GetHashCode();
            }

            public override string ToString()
            {
                return Position.ToString();
            }
        }
        #endregion

        #region unchanged vars

        /// <summary>
        /// The array that Draw submits. RefreshParticles replaces it whole rather than resizing it.
        /// </summary>
        private VertexParticle[] m_sprites;

        private string textureAsset;
        private Texture2D myTexture;

        public Vector3 myPosition;
        public Vector3 myScale;
        public Quaternion myRotation;

        public Color particleColor;

        private bool randomColor;
        private Random m_rand;
        private String shaderAsset;
        private Effect effect;
        private int partCount;

        private ContentManager content;
        private GraphicsDevice myDevice;

        private Random random;

        /// <summary>
        /// The getter reports the length of the current array. The setter stores the requested
        /// count and rebuilds straight away, so the two agree after any set.
        /// </summary>
        public int ParticleCount
        {
            get { return m_sprites.Length; }
            set
            {
                partCount = value;
                RefreshParticles();
            }
        }

        public bool RandomColor
        {
            get { return randomColor; }
            set
            {
                randomColor = value;
                RefreshParticles();
            }
        }

        /// <summary>
        /// Creates its own ContentManager over the game's services, so the assets it loads are kept
        /// apart from the game's shared content. The starting rotation is a quarter-turn about
        /// Left, applied through Rotate to the identity quaternion.
        /// </summary>
        public GenericPointSpriteParticles(Game game, String texture, String shader, int particleCount)
        {
            content = new ContentManager(game.Services);
            myDevice = game.GraphicsDevice;

            myPosition = Vector3.Zero;
            myScale = Vector3.One;
            myRotation = new Quaternion(0, 0, 0, 1);

            Rotate(Vector3.Left, MathHelper.PiOver2);

            this.partCount = particleCount;
            this.randomColor = true;
            this.particleColor = Color.YellowGreen;

            textureAsset = texture;
            shaderAsset = shader;

            random = new Random();
        }

        /// <summary>
        /// The axis is given in the object's local frame. It is first carried into world space by
        /// the current rotation, then the new turn is combined with the current rotation, and the
        /// result is normalized so rounding cannot let its length drift away from 1.
        /// </summary>
        public void Rotate(Vector3 axis, float angle)
        {
            axis = Vector3.Transform(axis, Matrix.CreateFromQuaternion(myRotation));
            myRotation = Quaternion.Normalize(Quaternion.CreateFromAxisAngle(axis, angle) * myRotation);
        }

        /// <summary>
        /// The offset is given in local axes and turned by the current rotation before it is added
        /// to the position.
        /// </summary>
        public void Translate(Vector3 distance)
        {
            myPosition += Vector3.Transform(distance, Matrix.CreateFromQuaternion(myRotation));
        }

        /// <summary>
        /// Rotates the object first. Then the position is orbited about target by the same angle,
        /// around the axis as mapped through the updated rotation, so the distance to target stays
        /// the same.
        /// </summary>
        public void Revolve(Vector3 target, Vector3 axis, float angle)
        {
            Rotate(axis, angle);
            Vector3 transformedAxis = Vector3.Transform(axis, Matrix.CreateFromQuaternion(myRotation));
            Quaternion quat = Quaternion.CreateFromAxisAngle(transformedAxis, angle);
            myPosition = target + Vector3.Transform(myPosition - target, Matrix.CreateFromQuaternion(quat));
        }

        /// <summary>
        /// Must run before Draw. The try block lets an effect load even when setting
        /// particleTexture throws, for example when the effect has no parameter of that name.
        /// </summary>
        public void LoadContent()
        {
            myTexture = content.Load<Texture2D>(textureAsset);
            m_rand = new Random();

            effect = content.Load<Effect>(shaderAsset);
            try
            {
                effect.Parameters["particleTexture"].SetValue(myTexture);
            }
            catch
            {

            }

            RefreshParticles();
        }

        #region private methods

        /// <summary>
        /// Builds partCount new vertices: yaw is uniform in [0, 2π) and pitch is uniform in [-π/2,
        /// π/2). Because pitch itself is uniform, rather than its sine, points crowd toward the
        /// poles. A count of 0 gives an empty array, and a negative count makes the array
        /// allocation throw.
        /// </summary>
        void RefreshParticles()
        {
            m_sprites = new VertexParticle[partCount];

            for (int i = 0; i < m_sprites.Length; i++)
            {
                double yawAngle = random.NextDouble() * MathHelper.Pi * 2;
                double pitchAngle = random.NextDouble() * (float)Math.PI - MathHelper.PiOver2;
                m_sprites[i] = new VertexParticle();
                m_sprites[i].Position = GeneratePosition((float)yawAngle, (float)pitchAngle);

                m_sprites[i].Data = new Vector4(0);

                m_sprites[i].Color = GenerateColor();
            }
        }

        /// <summary>
        /// Turns Forward by yaw and pitch and scales the result to 20000, so every vertex lies on a
        /// sphere of that radius; for example, yaw 0 and pitch 0 give (0, 0, -20000).
        /// </summary>
        Vector3 GeneratePosition(float yawAngle, float pitchAngle)
        {
            return Vector3.Transform(Vector3.Forward, Quaternion.CreateFromYawPitchRoll(yawAngle, pitchAngle, 0)) * 20000f;
        }

        /// <summary>
        /// Next(0, 4) returns 0 to 3, so each of the four colors is equally likely.
        /// </summary>
        Color GenerateColor()
        {
            int r = random.Next(0, 4);
            if (r == 0)
            {
                return Color.DarkBlue;
            }
            else if (r == 1)
            {
                return Color.White;
            }
            else if (r == 2)
            {
                return Color.Orange;
            }
            else
            {
                return Color.Yellow;
            }
        }

        #endregion

        public void Update(GameTime gameTime)
        {
            
        }

        public void Draw(GameTime gameTime, GameLibrary.Camera.Camera camera)
        {

            // Scale, then rotation, then translation in local space, followed by the camera view
            // and projection, in XNA's row-vector order.
            Matrix worldViewProjection = Matrix.CreateScale(myScale) * Matrix.CreateFromQuaternion(myRotation) * Matrix.CreateTranslation(myPosition) * camera.View * camera.Projection;
            effect.Parameters["WorldViewProj"].SetValue(worldViewProjection);

            effect.CurrentTechnique.Passes[0].Apply();

            // Each pass of the technique draws the whole set again.
            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                effect.CurrentTechnique.Passes[i].Apply();

                // Big sets are drawn in three batches of Length/3 vertices, starting at 0,
                // Length/3 and 2·Length/3. LineList draws count as a number of lines, two vertices
                // each, so each batch is Length/6 lines.
                if (m_sprites.Length >= 15000)
                {
                    // For example, 15000 vertices give three batches of 2500 lines each, starting
                    // at vertices 0, 5000 and 10000, which together use all 15000 vertices.
                    myDevice.DrawUserPrimitives<VertexParticle>(PrimitiveType.LineList, m_sprites, 0,
                        m_sprites.Length / 6);

                    myDevice.DrawUserPrimitives<VertexParticle>(PrimitiveType.LineList, m_sprites, m_sprites.Length / 3,
                        m_sprites.Length / 6);

                    myDevice.DrawUserPrimitives<VertexParticle>(PrimitiveType.LineList, m_sprites, 2 * m_sprites.Length / 3,
                        m_sprites.Length / 6);
                }
                else
                {
                    myDevice.DrawUserPrimitives<VertexParticle>(PrimitiveType.LineList, m_sprites, 0,
                        m_sprites.Length / 3);
                }
            }
        }

        #endregion

    }
}
