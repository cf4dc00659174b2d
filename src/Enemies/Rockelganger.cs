#region Using Statements
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Audio;
using AlphaMorph.SpaceEnvironment;
using AlphaMorph.Ships;
using Microsoft.Xna.Framework.Content;
#endregion

namespace AlphaMorph.Enemies
{
    /// <summary>
    /// Rockelganger Class 
    /// </summary>
    public class Rockelganger : Ship, IShatterable, ISelectable
    {
        /// <summary>
        /// Rockelganger Constructor
        /// </summary>
        public Rockelganger(string tag, Vector3 position, Vector3 velocity, Quaternion orientation,
            ShipSettings shipSettings, float modelRadius)
            : base(tag, position, velocity, orientation, shipSettings, modelRadius)
        {
        }
    }
}
