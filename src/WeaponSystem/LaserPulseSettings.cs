using System.Xml.Serialization;

namespace AlphaMorph.WeaponSystem
{
    /// <summary>
    /// The settings for one laser pulse.
    /// </summary>
    public class LaserPulseSettings
    {
        /// <summary>How fast the pulse can travel.</summary>
        public float speed;
        /// <summary>Damage per hit.</summary>
        public int damagePower;

        /// <summary>
        /// Defaults apply only when a loaded value does not set the field.
        /// </summary>
        public float maxLifeTime = 25;

        public float length = 20;        
        public string modelName = "missile_model.fbx";
    }
}
