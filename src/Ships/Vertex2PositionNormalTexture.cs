/*
 * Holds two complete vertices, a source shape and a destination shape, each with position, normal
 * and texture coordinate, in one vertex record. VertexElements gives the first set usage index 0
 * and the second set usage index 1, so the vertex stage can read both sets, as
 * POSITION0/NORMAL0/TEXCOORD0 and POSITION1/NORMAL1/TEXCOORD1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlphaMorph.Ships
{
    //the first three elements reflect the source shpaes
    //the second three elements reflect the destination
    public struct Vertex2PositionNormalTexture
    {
        /// <summary>
        /// Field order must match the byte offsets in VertexElements, because the declaration
        /// describes this struct's memory layout.
        /// </summary>
        public Vector3 SourcePosition;
        public Vector3 SourceNormal;
        public Vector2 SourceTextureCoord;

        public Vector3 DestinationPosition;
        public Vector3 DestinationNormal;
        public Vector2 DestinationTextureCoord;

        public Vertex2PositionNormalTexture( Vector3 sourcePosition, Vector3 sourceNormal, Vector2 sourceTexCoord, 
            Vector3 destinationPosition, Vector3 destinationNormal, Vector2 destinationTexCoord
        )
        {
            SourcePosition = sourcePosition;
            SourceTextureCoord = sourceTexCoord;
            SourceNormal = sourceNormal;
            DestinationPosition = destinationPosition;
            DestinationNormal = destinationNormal;
            DestinationTextureCoord = destinationTexCoord;
        }

        /// <summary>
        /// 3 + 3 + 2 floats per set, two sets, 4 bytes per float: 16 * 4 = 64 bytes per vertex.
        /// </summary>
        public static int SizeInBytes = (3 + 3 + 2) * 2 * sizeof(float);
        /// <summary>
        /// Each offset is the running total of the floats before it: 0, 3, 6, 8, 11 and 14.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[] 
        { 
            new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(sizeof(float) * 6, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(sizeof(float) * 8, VertexElementFormat.Vector3, VertexElementUsage.Position, 1),
            new VertexElement(sizeof(float) * 11, VertexElementFormat.Vector3, VertexElementUsage.Normal, 1),
            new VertexElement(sizeof(float) * 14, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1)
        };
    }
}
