using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AlphaMorph.WeaponSystem
{
    /// <summary>
    /// Mutable value type: editing a Pod read from the list changes a copy, so write the whole Pod
    /// back.
    /// </summary>
    public struct Pod
    {
        
        public Vector3 Location;
        public Vector3 Rotation;

        public Pod(Vector3 location, Vector3 rotation)
        {
            Location = location;
            Rotation = rotation;
        }
    }
	public class MissileSystemSettings
	{
        public bool active;

        /// <summary>
        /// Each pod is one launch point, with its own location and rotation.
        /// </summary>
        public List<Pod> pods = new List<Pod>();                //Every missile launcher in the system

        /// <summary>
        /// Defaults to 500 ms, allowing at most two shots per second.
        /// </summary>
        public int millisecondsBetweenShots = 500;               //The amount of time between shots
        public int upgradeCost;                         //The cost (in points) to upgrade the system
        public int downgradeCost;                       //The cost (in points) to downgrade the system
        public int fireCost;                            //The cost (in points) to fire the system
        public float upgradeTime;                       //The amount of time it takes to upgrade
        public float downgradeTime;                     //The amount of time it takes to downgrade

        public MissileSettings missileSettings = new MissileSettings();  //Settings for the missile itself
        public string missileFiringSound;
    }
}
