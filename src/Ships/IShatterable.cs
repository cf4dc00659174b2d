using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Camera;

namespace AlphaMorph.Ships
{
    /// <summary>
    /// IsShattered is settable here but read-only in ISelectable; one public property with both
    /// accessors meets both interfaces. MaxShatterTime has no setter here.
    /// </summary>
    interface IShatterable
    {
        /// <summary>
        /// Draws a ship that is in the shattered state.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="passedCamera"></param>
        /// <param name="model"></param>        
        void DrawShattered(GameTime gameTime, Camera passedCamera, ref Model model);

        /// <summary>
        /// Tells how to update the ship when it is in a shattered state        
        /// </summary>
        /// <param name="gameTime"></param>
        void UpdateShattered(GameTime gameTime);

        /// <summary>
        /// Used to determine whether or not a ship is shattered, e.g. exploding
        /// </summary>
        bool IsShattered { get; set; }

        /// <summary>
        /// How long the ship stays shattered
        /// </summary>
        float MaxShatterTime { get; }
    }
}
