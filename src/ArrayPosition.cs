using System;

namespace AlphaMorph
{
    /// <summary>
    /// Object used directly for the menu of the system used to represent the functionality of a 2 dimensional array
    /// </summary>
    class ArrayPosition
    {
        /// <summary>
        /// x position of the array
        /// </summary>
        public int X;
        /// <summary>
        /// Y position of the array
        /// </summary>
        public int Y;

        /// <summary>
        /// Constructor for the array position with the X and Y location
        /// </summary>
        /// <param name="x">x position to create the array</param>
        /// <param name="y">y position to create the array</param>
        public ArrayPosition(int x, int y)
        {
            // X and Y are public fields and can be changed after construction.
            X = x;
            Y = y;
        }
    }
}
