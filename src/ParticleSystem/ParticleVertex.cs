using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace AlphaMorph.ParticleSystem
{
    /// <summary>
    /// Our custom vertex type for defining a single billboard particle.
    /// </summary>
    public struct ParticleVertex
    {
        /// <summary>
        /// Must match the total size of VertexElements: 12 + 12 + 4 + 4 = 32 bytes.
        /// </summary>
        public const int SizeInBytes = 32;
        

        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random; // extra random info: x = rotation, y =relative size, z = texture, w = action probability
        public float Time;

        /// <summary>
        /// Every offset is 0 here, so the byte layout depends on how the code that uses this array
        /// sets each element's position.
        /// </summary>
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),   
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),     
            new VertexElement(0, VertexElementFormat.Color, VertexElementUsage.Color, 0),                      
            new VertexElement(0, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0)                  
        };
    }
}
