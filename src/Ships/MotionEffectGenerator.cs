/*
 * Produces a motion effect for one Alpha ship by drawing a small sphere model at four positions.
 * The positions are respawned near a point ahead of the ship and drift opposite to its velocity.
 * Update accumulates elapsed seconds and, while the ship moves faster than half its
 * ThrusterMaxSpeed, replaces one slot every 0.15 seconds in round-robin order, then moves all
 * slots. Draw renders the spheres while the ship is moving.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GameLibrary.Camera;


namespace AlphaMorph.Ships
{
    public class MotionEffectGenerator
    {
        #region Fields

        const int POINT_COUNT = 4;
        const int POINTS_PER_LEVEL = 12;

        Vector3 position;
        Alpha alpha;

        Effect effect;
        VertexDeclaration myVertexDeclaration;

        PointVertex[] motionParticles;
        Vector3 velocity;

        float currentTime;
        /// <summary>
        /// The next slot in modelPositions to overwrite; it wraps to 0 at maxPoints, so the oldest
        /// position is replaced.
        /// </summary>
        int index;

        Vector3 offset = new Vector3(0, 0, 20);
        Vector3 myPosition = Vector3.Zero;
        Vector3 myScale = Vector3.One;        
        Quaternion myRotation = new Quaternion(0, 0, 0, 1);

        bool negateY;
        bool negateX = true;

        /// <summary>
        /// Seconds that must accumulate in currentTime before another position is spawned.
        /// </summary>
        private float DustTime       = 0.15f;
        int maxPoints = POINTS_PER_LEVEL;

        System.Random random;

        Model spacePoint;
        Vector3[] modelPositions;
        #endregion

        #region Structs

        protected struct VertexParticle : IVertexType
        {
            public Vector3 Position;
            public Color Color;
            public Vector4 Data;

            public VertexParticle(Vector3 position, Vector3 normal, Color color, Vector3 tex)
            {
                this.Position = position;
                this.Color = color;
                Data = Vector4.Zero;
            }

            #region XNA stuff making this work...

            public static int SizeInBytes
            {
                get { return 11 * sizeof(float); }
            }

            public static bool
                operator !=(VertexParticle left, VertexParticle right)
            {
                return !(left.GetHashCode() == right.GetHashCode());
            }
            public static bool
                operator ==(VertexParticle left, VertexParticle right)
            {
                return left.GetHashCode() == right.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                return this == (VertexParticle)obj;
            }

            public override int GetHashCode()
            {
                return (this.Position.GetHashCode() | this.Color.GetHashCode() | this.Data.GetHashCode());
            }

            public override string ToString()
            {
                return this.Position.ToString();
            }

            public readonly static VertexElement[] VertexElements = new VertexElement[]
       {
           new VertexElement( 0, VertexElementFormat.Vector4, VertexElementUsage.Position, 0 ),
           new VertexElement( 16, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0 ),
           new VertexElement( 28, VertexElementFormat.Vector4, VertexElementUsage.Color, 0 ),
       };

            public VertexDeclaration VertexDeclaration
            {
                get { return new VertexDeclaration(VertexElements); }
            }
            #endregion
        }

        public struct PointVertex : IVertexType
        {
            #region Vertex Data
            /// <summary>
            /// The xyz components hold the position; w is -1 for a vertex built with First set and
            /// 1 otherwise.
            /// </summary>
            public Vector4 PositionAndOffset;
            public Color Color;

            public PointVertex(Vector3 p, Color c, bool First)
            {
                this.PositionAndOffset = new Vector4(p, First ? -1 : 1);
                this.Color = c;
            }
            #endregion

            #region IVertexType Members
            public VertexDeclaration VertexDeclaration
            {
                get { return vertexDec; }
            }

            /// <summary>
            /// The declaration matches the field layout: a Vector4 at byte 0, then a packed Color
            /// at byte 16, right after the four floats.
            /// </summary>
            static VertexDeclaration vertexDec = new VertexDeclaration(
                new VertexElement(0, VertexElementFormat.Vector4,
                VertexElementUsage.Position, 0),
                new VertexElement(sizeof(float) * 4,
                    VertexElementFormat.Color,
                    VertexElementUsage.Color, 0));
            #endregion
        }




        #endregion

        #region Initialization

        public MotionEffectGenerator(Alpha craft)
        {
            alpha = craft;
            position = craft.Position;
            motionParticles = new PointVertex[POINT_COUNT*2];
            modelPositions = new Vector3[POINT_COUNT];
            velocity = Vector3.Transform(Vector3.Forward, alpha.Orientation) * 4.0f;
            random = new Random();
            Initialize();
        }

        public void Initialize()
        {
            // ContentManager caches loaded assets, so the generators share one sphere model
            // instance.
            spacePoint = AlphaMorphGame.game.Content.Load<Model>("Models/Hud/sphere");
        }

        #endregion

        #region Update

        public void Update(GameTime gameTime, bool thrusting)
        {
            currentTime += (float)(gameTime.ElapsedGameTime.TotalMilliseconds) / 1000.0f;
            // The spawn centre lies 15 velocity steps ahead of the ship, and the drift is half the
            // ship's velocity, reversed.
            position = alpha.Position + (alpha.Velocity * 15);
            velocity = alpha.Velocity * -1.0f * 0.5f;
            maxPoints = POINT_COUNT;

            
            // currentTime resets only when a position is spawned, so it keeps growing while the
            // ship is too slow. The first update above the speed threshold then spawns at once.
            if (currentTime > DustTime)
            {
                if (alpha.Velocity.Length() > alpha.ThrusterMaxSpeed/2)
                {
                    AddParticles(index);
                    currentTime = 0.0f;
                    index++;
                    if (index >= maxPoints)
                    {
                        index = 0;
                    }
                }
            }

            // Drift per update is velocity times modifier: with a ship velocity of (0, 0, -4),
            // points move (0, 0, 4) while thrusting and (0, 0, 1) otherwise.
            float modifier = (thrusting) ? 2f : 0.5f;

            for (int i = 0; i < motionParticles.Length; i++)
            {
            
            }

            for (int i = 0; i < modelPositions.Length; i++)
            {
                modelPositions[i] += velocity * modifier;
            }
            
        }

        #endregion

        #region Particle Logic

        private void AddParticles(int index)
        {
            //add point to array at index
            modelPositions[index] = GeneratePosition(position);
        }
        private Vector3 GeneratePosition(Vector3 pos)
        {
            // Each offset component lies in [Radius, 2 * Radius). The sign flags make successive
            // calls cycle the x and y signs through (-, +), (+, -), (-, -), (+, +). With four
            // slots filled in turn, each slot always gets the same pair.
            float x = (float)random.NextDouble() * alpha.Radius + alpha.Radius;
            float y = (float)random.NextDouble() * alpha.Radius + alpha.Radius;

            if (negateX)
            {
                x = -x;
                negateX = false;
            }
            else
            {                
                negateX = true;                
                negateY = !negateY;
            }

            if (negateY)
            {
                y = -y;
            }
            // z stays positive, toward the local back since Vector3.Forward is -Z, before the
            // offset is rotated by the ship's orientation and added to pos.
            float z = (float)random.NextDouble() * alpha.Radius + alpha.Radius; ;

            Vector3 newPos = new Vector3(x, y, z);
            newPos = Vector3.Transform(newPos, alpha.Orientation);
            pos += newPos;

            return pos;
        }

        #endregion

        #region Draw

        public void Draw(GameTime gameTime, Camera camera)
        {
            // Nothing is drawn while the ship is at rest. Each sphere is scaled by 2 about its own
            // origin and then moved to its slot.
            if(alpha.Velocity.Length() > 0)
            for (int i = 0; i < maxPoints; i++)
            {
                spacePoint.Draw(Matrix.Identity * Matrix.CreateScale(2.0f) * Matrix.CreateTranslation(modelPositions[i]), camera.View, camera.Projection);
            }
        }

        #endregion
    }
}
