/*
 * Defines an enemy ship type that adds nothing of its own: its constructor hands tag, position,
 * velocity, orientation, settings and model radius straight to Ship.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph.Ships;

namespace AlphaMorph.Enemies
{
    public class Dreamwraith : Ship
    {
        #region Constructor
        public Dreamwraith(string tag, int energy, Vector3 position, Vector3 velocity, Quaternion orientation,
            ShipSettings shipSettings, float modelRadius)
            : base(tag, position, velocity, orientation, shipSettings, modelRadius)
        {
        }
        #endregion
    }

}
