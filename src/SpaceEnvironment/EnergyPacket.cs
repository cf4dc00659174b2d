using Microsoft.Xna.Framework;
using AlphaMorph.Gameplay;

namespace AlphaMorph.SpaceEnvironment
{
    /// <summary>
    /// Game object used to represent a packet of energy released by a destroyed object; an Alpha
    /// absorbs it by flying into it or by touching it with its repulsar
    /// </summary>
    public class EnergyPacket : DynamicGameEntity
    {
        /// <summary>
        /// Constructor for an energy packet passing its position, the energy it carries
        /// and the radius of its model
        /// </summary>
        /// <param name="location">position of the packet to be created</param>
        /// <param name="power">energy granted to the Alpha that absorbs the packet</param>
        /// <param name="modelRadius">radius of the model of the packet, also its size in the world</param>
        public EnergyPacket(Vector3 location, float power, float modelRadius)
            : base("EnergyPacket", power, 0)
        {
            unscaledRadius = modelRadius;
            radius = modelRadius;
            position = location;
            velocity = Vector3.Zero;

            // the packet spins slowly about its up axis
            orientation = Quaternion.Identity;
            yawRotation = Quaternion.Identity;
            pitchRotation = Quaternion.Identity;
            rollRotation = Quaternion.Identity;
            yawDelta = Quaternion.CreateFromAxisAngle(Vector3.Up, 0.02f);
            pitchDelta = Quaternion.Identity;
            rollDelta = Quaternion.Identity;

            SetScale();
            UpdateBoundingSphere();
        }
    }
}
