using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Camera;

namespace AlphaMorph.Ships
{
    interface ISelectable
    {
        //since this is for IChangeling, Position
        //has to be checked in case it changes
        Vector3 Position { get; set; }

        /// <summary>
        /// Read-only here; Position is the only member this interface can set.
        /// </summary>
        Vector3 Scale { get; }

        //since this is for IChangeling, Radius
        //needs to be read because the IChangeling changes
        float Radius { get; }

        /// <summary>
        /// Used to determine whether or not the object is shattered, e.g. exploding
        /// </summary>
        bool IsShattered { get; }

        //needed for collision detection
        BoundingSphere BoundingSphere { get; }
    }
}
