/*
 * Stage tuning values held as public fields, with defaults, in the form that XmlSerializer reads
 * and writes. When a stage file omits an element, the field keeps its initializer, or falls back
 * to 0, false or null if it has none. XmlSerializer matches element names to field names exactly,
 * case included, so renaming a field breaks existing stage files.
 */
using System.Xml.Serialization;

namespace AlphaMorph.Stage
{
    public class StageParameters
    {
        //Generic Attributes
        public int difficulty;
        /// <summary>
        /// For example, a file that sets only difficulty still uses 4 upgrades per player to
        /// advance, while additionalUpgradesAllowed stays 0.
        /// </summary>
        public int numUpgradesPerPlayerToAdvance = 4;
        public int additionalUpgradesAllowed;
        public float energyDrainDistance = 500.0f;
        public float energyFallOffRate = 10.0f;
        public float transitionTime = 3.0f;
        public float playerSpawnDistance = 200.0f;
        public int worldRadius = 1000;
        public float centroidRadius = 100.0f;
        public int initialAlphaEnergy = 500;

        //Skybox textures
        public string skybox_positive_z;
        public string skybox_negative_z;
        public string skybox_positive_y;
        public string skybox_negative_y;
        public string skybox_positive_x;
        public string skybox_negative_x;

        //Radius
        public float asteroidRadius = 10.0f;
        public float debris1Radius = 10.0f;
        public float gruntRadius = 10.0f;
        public float blasterRadius = 10.0f;
        public float rusherRadius = 10.0f;
        public float juggernautRadius = 10.0f;
        public float spacecraftCarrier = 10.0f;
        public float laserRadius = 10.0f;
        public float missileRadius = 10.0f;
        public float shieldRadius = 10.0f;
        public float energyPacketRadius = 10.0f;

        //Asteroid Factory Attributes
        public int asteroidFactoryRate;
        public int asteroidFactoryInitialAsteroidCount;
        public float asteroidFactoryMinRadius;
        public float asteroidFactoryMaxRadius;
        public float asteroidMinYaw;
        public float asteroidMaxYaw;
        public float asteroidMinPitch;
        public float asteroidMaxPitch;
        public float asteroidMinRoll;
        public float asteroidMaxRoll;
        public float asteroidFactoryMinVelocity;
        public float asteroidFactoryMaxVelocity;

        //Music
        public string musicName = "";
        public string musicPath = "";

        //Turret Area Factory Attributes
        public int amountOfDebris;
        public int debrisEnergyReleased;
        public float debrisMinVelocity;
        /// <summary>
        /// The XML element must use this exact spelling, since the serializer maps it by field
        /// name.
        /// </summary>
        public float debisMaxVelocity;
        public float debrisMinYaw;
        public float debrisMaxYaw;
        public float debrisMinPitch;
        public float debrisMaxPitch;
        public float debrisMinRoll;
        public float debrisMaxRoll;
        
        //Grunt Attributes
        public int grunt_numUpgradesToUnlock;
        public int gruntLimit;
        public float grunt_productionRate;
        public float grunt_frontSpawnPercentage;
        public float grunt_backSpawnPercentage;
        public float grunt_sidesSpawnPercentage;
        public float grunt_spawnDistance;
        public bool grunt_activated;

        //Blaster Attributes
        public int blaster_numUpgradesToUnlock;
        public int blasterLimit;
        public float blaster_productionRate;
        public float blaster_frontSpawnPercentage;
        public float blaster_backSpawnPercentage;
        public float blaster_sidesSpawnPercentage;
        public float blaster_spawnDistance;
        public bool blaster_activated;

        //Rusher Attributes
        public int rusher_numUpgradesToUnlock;
        public int rusherLimit;
        public float rusher_productionRate;
        public float rusher_frontSpawnPercentage;
        public float rusher_backSpawnPercentage;
        public float rusher_sidesSpawnPercentage;
        public float rusher_spawnDistance;
        public bool rusher_activated;

        //RockelGanger Attributes
        public int rockelGanger_numUpgradesToUnlock;
        public int rockelGangerLimit;
        public float rockelGanger_productionRate;
        public float rockelGanger_frontSpawnPercentage;
        public float rockelGanger_backSpawnPercentage;
        public float rockelGanger_sidesSpawnPercentage;
        public float rockelGanger_spawnDistance;
        public bool rockelGanger_activated;

        //Juggernaut Attributes
        public int Juggernaut_numUpgradesToUnlock;
        public int juggernautLimit;
        public float Juggernaut_productionRate;
        public float Juggernaut_frontSpawnPercentage;
        public float Juggernaut_backSpawnPercentage;
        public float Juggernaut_sidesSpawnPercentage;
        public float Juggernaut_spawnDistance;
        public bool Juggernaut_activated;

        //Carrier
        public int carrier_numUpgradesToUnlock;
        public int carrierLimit;
        public float carrier_productionRate;
        public float carrier_frontSpawnPercentage;
        public float carrier_backSpawnPercentage;
        public float carrier_sidesSpawnPercentage;
        public float carrier_spawnDistance;
        public bool carrier_activated;

        //DreamWraith Attributes
        public int dreamWraith_numUpgradesToUnlock;
        public int dreamWraithLimit;
        public float dreamWraith_productionRate;
        public float dreamWraith_frontSpawnPercentage;
        public float dreamWraith_backSpawnPercentage;
        public float dreamWraith_sidesSpawnPercentage;
        public float dreamWraith_spawnDistance;
        public bool dreamWraith_activated;

        //Wormhole
        public float wormholeTime = 30.0f;
        public float wormholeDistance = 800.0f;
        public float wormholeRadius = 200.0f;
        public int wormholeParticleCount = 1000;
        public float wormholeSwirlRate = 5.0f;
        public float wormholeReleaseTime = 0.1f;
        public float wormholeYDecrementRate = -10.0f;
        public string wormholeTexturePath = "Textures/SpaceEnvironment/Wormhole/wormholeTexture";
        public string wormholeModelPath = "Models/SpaceEnvironment/Wormhole/wormholeModel";

        //Gateway
        public float gatewayTime = 30.0f;
        public float gatewayDistance = 800.0f;
        public float gatewayRadius = 200.0f;
        public int gatewayParticleCount = 1000;
        public float gatewaySwirlRate = 5.0f;
        public float gatewayReleaseTime = 0.1f;
        public float gatewayYDecrementRate = -10.0f;
        public string gatewayTexturePath = "Textures/SpaceEnvironment/Gateway/gatewayTexture";
        public string gatewayModelPath = "Models/SpaceEnvironment/Gateway/gatewayModel";

        //Skybox Textures
        public string skyTexturePath = "Stan";
        public string centroidTexturePath = "Bob";

        //Debris attributes
        public int debrisEnergy = 20;

        //Battle mode attributes
        public int battleModeStartingLaserLevel = 1;
        public int battleModeStartingMissileLevel = 1;
        public int battleModeStartingShieldLevel = 1;
        public int battleModeStartingThrusterLevel = 1;

    }
}
