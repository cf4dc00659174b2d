using Microsoft.Xna.Framework;
using AlphaMorph.Gameplay;
using AlphaMorph.Ships;

namespace AlphaMorph.WeaponSystem
{
    /// <summary>
    /// Represents a missile weapon system attached to some entity
    /// which is really just a bunch of offsets from the entity's
    /// position. It also stores missile settings and handles
    /// processes like firing and reloading.
    /// </summary>
    public class MissileSystem
    {
        #region Properties
        private MissileSystemSettings settings;
        /// <summary>
        /// Properties for the missile weapon system.
        /// </summary>
        public MissileSystemSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        /// <summary>
        /// Gets the controlling ship.
        /// </summary>
        public Ship Parent
        {
            get;
            private set;
        }
        #endregion

        #region inner variables
        /// <summary>
        /// The time at which the last shot was fired.
        /// </summary>
        private double lastShotTime;
        /// <summary>
        /// The radius of the missile model.
        /// </summary>
        private float missileModelRadius;
        #endregion

        #region Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlphaMorph.WeaponSystem.MissileSystem"/> class.
        /// </summary>
        /// <param name="tag">Set to the tag of the controlling ship.</param>
        /// <param name="settings">Obvious.</param>
        public MissileSystem(string tag, MissileSystemSettings settings, float missileModelRadius, Ship parent)
        {
            this.missileModelRadius = missileModelRadius;
            this.settings = settings;
            Parent = parent;
        }
        #endregion

        #region Handling Methods
        /// <summary>
        /// Attempts to fire a missile from a controlling ship.
        /// This method moderates the seperation of firing by only
        /// actually firing when enough time has passed since the last
        /// shot was fired. Returns whether or not it actually spawned
        /// a missile.
        /// </summary>
        /// <param name="tag">Should be the tag of the controlling ship</param>
        /// <param name="gameTime">The game time.</param>
        /// <param name="position">The objects position.</param>
        public bool AttemptToFire(string tag, GameTime gameTime, Vector3 position, Vector3 velocity, Quaternion rotation)
        {
            // An inactive system never fires and leaves lastShotTime untouched, so turning it back
            // on does not reset the cooldown.
            if (!settings.active)
                return false;

            double currentTime = gameTime.TotalGameTime.TotalMilliseconds;
            // The gap must strictly exceed millisecondsBetweenShots. With 500 ms, a shot at 1000
            // ms blocks another until after 1500 ms, so a call at exactly 1500 ms fails.
            // lastShotTime starts at 0, so the first shot waits until game time passes the gap.
            if (currentTime - lastShotTime > settings.millisecondsBetweenShots)
            {
                // The time is stamped before Fire runs, so the cooldown counts from the attempt
                // whether or not any missile spawns.
                lastShotTime = currentTime;

                // The velocity argument is passed on as shipVelocity, but Fire does not hand it to
                // the missiles.
                Fire(tag, position, rotation, velocity);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fires a missile from a ship.
        /// </summary>
        /// <param name="tag">Tag of the owner of the missile, set to 'Ship' if not
        /// fired by a player ship.</param>
        /// <param name="position">The position of the ship.</param>
        /// <param name="rotation">The rotation of the ship.</param>
        /// <param name="shipVelocity">The ships velocity at the time of shooting, 
        /// missiles travel at a constant velocity.</param>
        public void Fire(string tag, Vector3 position, Quaternion rotation, Vector3 shipVelocity)
        {
            // The firing sound plays once per volley, not once per pod.
            Globals.alphaMorph.AudioEngine.PlaySfx(settings.missileFiringSound, Globals.sfxVolume);

            // Each pod spawns one missile, so a volley holds as many missiles as settings.pods has
            // entries, and none when the list is empty.
            foreach (Pod p in settings.pods)
            {
                // Pod offsets are in ship space; rotating them by the ship's orientation keeps the
                // launch points fixed to the hull as the ship turns.
                Vector3 transformedLocation = Vector3.Transform(p.Location, rotation);
                GamePlayManager.AddDynamicGameEntity(new Missile(tag, position + transformedLocation, rotation, settings.missileSettings, missileModelRadius, Parent));
            }
        }
        #endregion
    }
}
