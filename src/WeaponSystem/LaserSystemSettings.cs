/*
 * Holds the settings of one laser system: pods, pulse settings, an active flag, upgrade and
 * downgrade costs and times, and the firing cost, interval and sound. The pod list starts empty
 * rather than null.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AlphaMorph.WeaponSystem
{
    public class LaserSystemSettings
    {
        public List<Pod> pods = new List<Pod>();

        public LaserPulseSettings laserPulseSettings;

        public bool active;

        public int upgradeCost;
        public int downgradeCost;
        public float upgradeTime;
        public float downgradeTime;

        public int fireCost = 10;
        public int millisecondsBetweenShots = 75;
        public string laserFiringSound;
    }
}
