/*
 * Holds one thruster configuration as plain public fields: turn and speed limits, roll angles with
 * their lerp factors, boost speed, energy drains, upgrade and downgrade costs and times, the
 * firing sound, and particle and booster visual settings.
 */
using System.Collections.Generic;
using AlphaMorph.WeaponSystem;

namespace AlphaMorph.Ships
{
    public class ThrusterSystemSettings
    {
        public float MaxYawRate;
        public float MaxPitchRate;
        public float MaxRollRate;
        public float MaxSpeed;
        public float MinSpeed;
        public float MaxStrafeSpeed;
        public float MaxStrafeRollAngle;
        public float StrafeRollLerpFactor;
        public float MaxTurnRollAngle;
        public float TurnRollLerpFactor;
        public float BoostMaxSpeed;
        public float MaxThrusterEnergyDrain;
        public int BoostEneryDrain;
        public int upgradeCost;
        public int downgradeCost;
        public float upgradeTime;
        public float downgradeTime;
        public string thrusterFiringSound;        


        /// <summary>
        /// Default asset names and sizes that stay in effect only when the loader does not
        /// replace them.
        /// </summary>
        public string texturePath = "texture_path";
        public float thrusterRadius = 1.0f;
        public float particleDuration = 1.0f;
        public int particleCount = 20;        
        
        /// <summary>
        /// Each instance starts with its own empty pods list and with active set to true.
        /// </summary>
        public List<Pod> pods = new List<Pod>();
        public bool active = true;

        public float boostRadius = 2.0f;
        public float boosterParticleDuration = 2.0f;
        public string boosterTexture = "booster_texture";
    }
}
