/*
 * Holds one ship type's settings as plain public fields with no logic: scalar values such as tag,
 * radius, energy and ranges, plus nested settings objects for the laser, missile, thruster and
 * shield systems.
 */
using AlphaMorph.WeaponSystem;

namespace AlphaMorph.Ships
{
    public class ShipSettings
    {
        public string Tag;
        public float HomingLerpFactor;
        public float Radius;
        public int EnergyReleased;
        public int CollisionDamage;
        public int MaxEnergy;
        public string ModelPath;
        public float SensorRange;
        public float LaserRange;
        public float MissileRange;

        public LaserSystemSettings LaserSystemSettings;
        public MissileSystemSettings MissileSystemSettings;
        public MissileSettings MissileSettings;
        public ThrusterSystemSettings ThrusterSystemSettings;
        public ShieldSystemSettings ShieldSystemSettings;
    }
}
