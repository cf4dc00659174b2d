/*
 * Gathers line-list vertices, two per line, in an array that doubles when full and survives Clear,
 * so later frames reuse its storage; LightningProvider.DrawLines draws Vertices up to LineCount.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.Lightning
{
    /// <summary>
    /// A growable array of line-list vertices, reused from frame to frame.
    /// </summary>
    internal class LineBuffer
    {
        private VertexPositionColor[] vertices = new VertexPositionColor[256];
        private int count;

        public VertexPositionColor[] Vertices
        {
            get { return vertices; }
        }

        public int LineCount
        {
            get { return count / 2; }
        }

        public void Clear()
        {
            count = 0;
        }

        public void AddLine(Vector3 start, Color startColor, Vector3 end, Color endColor)
        {
            // Doubling keeps pairs together: with 256 vertices stored, the 129th line grows the
            // array to 512 before writing.
            if (count + 2 > vertices.Length)
                Array.Resize(ref vertices, vertices.Length * 2);

            vertices[count++] = new VertexPositionColor(start, startColor);
            vertices[count++] = new VertexPositionColor(end, endColor);
        }
    }
}
