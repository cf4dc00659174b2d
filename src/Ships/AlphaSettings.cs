using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using AlphaMorph.Ships;
using AlphaMorph.WeaponSystem;

namespace AlphaMorph.Ships
{
    /// <summary>
    /// Serializable settings for the upgradeable ship. Each subsystem has a model path, a level
    /// count, a starting level and a model offset, and the per-level settings lists below are
    /// indexed by the current level.
    /// </summary>
    public class AlphaSettings : ShipSettings
    {
        //List of model paths for the model upgrades
        public string LaserModelPath;
        public string MissileModelPath;
        public string ShieldModelPath;
        public string ThrusterModelPath;
        public string BodyModelPath;
        public string CockpitModelPath;

        public int LaserLevelCount;
        public int MissileLevelCount;
        public int ShieldLevelCount;
        public int ThrusterLevelCount;
        public int BodyLevelCount;
        public int CockpitLevelCount;
        public int BoostMaxSpeed;

        //Starting default levels for the subsystems
        public int LasersStartingLevel;
        public int MissileStartingLevel;
        public int ShieldStartingLevel;
        public int ThrusterStartingLevel;
        public int BodyStartingLevel;
        public int CockpitStartingLevel;

        // model offsets for the model upgrade so they are in the right position
        public Vector3 LaserOffset;
        public Vector3 MissileOffset;
        public Vector3 ShieldOffset;
        public Vector3 ThrusterOffset;
        public Vector3 BodyOffset;
        public Vector3 CockpitOffset;

        //The settings given the current level of the subsystem
        public List<LaserSystemSettings> LaserPlatformSettings;
        public List<MissileSystemSettings> MissilePlatformSettings;
        public List<ShieldSystemSettings> ShieldPlatformSettings;
        public List<ThrusterSystemSettings> ThrusterPlatformSettings;

        // model path for the shield upgrades
        public string ActivatedShieldModelPath;

        public string LaserFiringSound;
        public string MissileFiringSound;
        public string RepulsarFiringSound;
        public string ThrusterFiringSound;

        public string UpgradeSound;
        public string DowngradeSound;

        /// <summary>
        /// CameraOffset and CameraTargetOffset are separate vectors, so the camera position and its
        /// look-at point can be tuned independently.
        /// </summary>
        public Vector3 CameraOffset;
        public Vector3 CameraTargetOffset;
    }
}
