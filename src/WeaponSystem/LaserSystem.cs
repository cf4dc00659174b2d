using Microsoft.Xna.Framework;

using AlphaMorph.Ships;
using AlphaMorph.Gameplay;

namespace AlphaMorph.WeaponSystem
{
    /// <summary>
    /// Limits a ship's firing rate and creates one LaserBlast for each pod in the settings on every
    /// shot.
    /// </summary>
    public class LaserSystem
    {
        /// <summary>
        /// Total game time in milliseconds of the last shot fired through AttemptToFire; it starts
        /// at 0.
        /// </summary>
        double lastBulletTime;

        private LaserSystemSettings settings;

        /// <summary>
        /// Passed on to every blast this system creates.
        /// </summary>
        float laserModelRadius;

        /// <summary>
        /// Gets or sets the LaserSystemSettings object associated with this LaserSystem object.
        /// </summary>
        /// <value>The laser's settings</value>
        public LaserSystemSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        /// <summary>
        /// The ship that owns the laser system
        /// </summary>
        public Ship Parent { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LaserSystem"/> class.
        /// </summary>
        /// <param name="settings">The laser system settings.</param>
        public LaserSystem(LaserSystemSettings settings, float laserModelRadius, Ship parent)
        {
            this.laserModelRadius = laserModelRadius;
            this.settings = settings;
            this.Parent = parent;
        }

        /// <summary>
        /// Fires the laser if the game has gone past a threshold time
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="position">The firing position.</param>
        /// <param name="velocity">The firing velocity.</param>
        /// <param name="rotation">The firing rotation.</param>
        public bool AttemptToFire(string tag, GameTime gameTime, Vector3 position, Vector3 velocity,
            Quaternion rotation, int laserLevel)
        {
            // An inactive laser never fires and never moves the shot timer.
            if (!settings.active) return false;
            
            double elapsedGameTime = gameTime.TotalGameTime.TotalMilliseconds;

            // Strictly greater: with 200 ms between shots, a shot at 1000 ms allows the next only
            // after 1200 ms. The velocity argument is not used.
            if (elapsedGameTime - lastBulletTime > settings.millisecondsBetweenShots)
            {
                // The time is stored before firing, so each allowed call makes exactly one volley.
                lastBulletTime = elapsedGameTime;

                // Calling Fire directly skips the rate limit and does not change lastBulletTime.
                Fire(tag, gameTime, position, rotation, laserLevel);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fires the laser.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="position">The firing position.</param>
        /// <param name="rotation">The firing rotation.</param>
        public void Fire(string tag, GameTime gameTime, Vector3 position, Quaternion rotation, 
            int laserLevel)
        {
            // One sound is played per volley, not one per pod.
            Globals.alphaMorph.AudioEngine.PlaySfx(settings.laserFiringSound, Globals.sfxVolume);

            foreach (Pod pod in settings.pods)
            {
                // The pod offset is given in ship space; rotating it gives the world offset from
                // the ship's position.
                Vector3 podOffset = Vector3.Transform(pod.Location, rotation);

                GamePlayManager.AddDynamicGameEntity(new LaserBlast(tag, 
                    settings.laserPulseSettings.maxLifeTime, position + podOffset, rotation,
                    settings.laserPulseSettings.speed, settings.laserPulseSettings.length,
                    settings.laserPulseSettings.damagePower, this.laserModelRadius, laserLevel,
                    this.Parent));
            }
        }
    }
}
