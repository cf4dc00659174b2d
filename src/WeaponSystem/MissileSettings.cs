namespace AlphaMorph.WeaponSystem
{
    /// <summary>
    /// Plain tuning data. Only maxLifeTime (25), explosionDuration (2) and modelName have defaults;
    /// speed, turn and roll rates, homing factor, damage and length stay 0 until assigned.
    /// </summary>
    public class MissileSettings
    {
        /// <summary>
        /// The missiles lerp factor for homing.
        /// </summary>
        public float homingLerpFactor;

        /// <summary>
        /// The speed of the missile (envorced to Y axis).
        /// </summary>
        public float speed;

        /// <summary>
        /// The rate at which the missile will roll in the z-axis.
        /// </summary>
        public float rollRate;

        /// <summary>
        /// The maximum lifetime of the bullet before destruction.
        /// </summary>
        public float maxLifeTime = 25f;

        /// <summary>
        /// The explosion duration.
        /// </summary>
        public float explosionDuration = 2f;

        /// <summary>
        /// The model that is loaded and placed in game.
        /// </summary>
        public string modelName = "missile_model.fbx";

        /// <summary>
        /// The amount of damage the missile will apply to the target.
        /// </summary>
        public int damagePower;

        /// <summary>
        /// The amount of turning allowance the missile has in its flight.
        /// </summary>
        public float turnRate;

        /// <summary>
        /// The length of the cylinder collidable.
        /// </summary>
        public float length;
    }
}
