namespace AlphaMorph.WeaponSystem
{
    public class ShieldSystemSettings
    {
        public bool active;
        public int fireCost;
        public float percentageDamageBlocked;
        public int upgradeCost;
        public int downgradeCost;
        public float upgradeTime;
        public float downgradeTime;
        public int repulsarPower;
        public string modelPath;
        public float radius;
        /// <summary>
        /// These two fields carry non-zero defaults. A repulsar shot is limited to one every 75 ms
        /// unless changed.
        /// </summary>
        public float repulsarSpeed = 10;
        public int millisecondsBetweenShots = 75;
        public float range;
        public string repulsarFiringSound;

        /// <summary>
        /// Get a bare minimum version of the settings for this class It will be so base previously, that even
        /// the game would lag if tried to run. Just call this when you want a basic and functional version.
        /// </summary>
        /// <returns></returns>
        internal static ShieldSystemSettings GetDefaultSettings()
        {
            //All settings are default to 0 basically. modelPath may still be required, I'm just not sure..
            return new ShieldSystemSettings() { modelPath = "Models/PlayerShip/Shield/shield" };
        }
    }
}
