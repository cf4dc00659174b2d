using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlphaMorph.ParticleSystem
{
    /// <summary>
    /// Represents the component in the game which holds all the 
    /// data structures needed to make particle system magic work.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        
        /// <summary>
        /// Components draw in ascending DrawOrder, so a system given AdditiveDrawOrder (200) draws
        /// after one given AlphaBlendDrawOrder (100).
        /// </summary>
        public const int AlphaBlendDrawOrder = 100;
        public const int AdditiveDrawOrder = 200;

        Game game;

        /// <summary>
        /// The system's image used in the effects
        /// </summary>
        protected Texture2D texture;

        /// <summary>
        /// The texture data used to determine the position of texture and center
        /// it properly.
        /// </summary>
        protected Vector2 origin;


        /// <summary>
        /// Number of how many total effects will this system receive to draw,
        /// used to create proper number of particles for the system.
        /// </summary>
        private int howManyEffects;

        /// <summary>
        /// Array of all the particles within the system.
        /// </summary>
        protected Particle[] particles;

        /// <summary>
        /// Particle queue which holds all the inactive particles in the system, as which
        /// particles become inactive, they are put in this queue, and as particles are
        /// released or used by the effect, then are taken out of the queue.
        /// </summary>
        protected Queue<Particle> freeParticles;
        /// <summary>
        /// Counts particles available for new bursts; zero means AddParticles will release nothing
        /// until some particle expires.
        /// </summary>
        public int FreeParticleCount { get { return freeParticles.Count; } }


        /// <summary>
        /// The amount of all particles that could be released per one particle 
        /// release.
        /// </summary>
        protected int minNumParticles;

        /// <summary>
        /// The amount of all particles that could be released per one particle 
        /// release.
        /// </summary>
        protected int maxNumParticles;

        /// <summary>
        /// The name of the textures we want to use within thesystem.
        /// </summary>
        protected string textureFilename;

        /// <summary>
        /// Minimum random single speed of the particle per duration.
        /// </summary>
        protected float minInitialSpeed;

        /// <summary>
        /// Maximum random single speed of the particle per duration.
        /// </summary>
        protected float maxInitialSpeed;

        /// <summary>
        /// Minimum random single acceleration speed of the particle per duration.
        /// </summary>
        protected float minAcceleration;

        /// <summary>
        /// Maximum random single acceleration speed of the particle per duration.
        /// </summary>
        protected float maxAcceleration;


        /// <summary>
        /// Minimum random speed the particle rotates at per duration .
        /// </summary>
        protected float minRotationSpeed;

        /// <summary>
        /// Maximum random speed the particle rotates at per duration .
        /// </summary>
        protected float maxRotationSpeed;
        
        
        /// <summary>
        /// Minimum random particle time before it disappears.
        /// </summary>
        protected float minLifetime;

        /// <summary>
        /// Maximum random particle time before it disappears.
        /// </summary>
        protected float maxLifetime;


        /// <summary>
        /// The random size of the particle.
        /// </summary>
        protected float minScale, maxScale;

        /// <summary>
        /// Particle system's BlendState which is used to draw 
        /// particle systems into different ways.
        /// </summary>
        protected BlendState blendState;


        /// <summary>
        /// Helper for initializing values for the particle system.
        /// Need to be called before particle system initialization
        /// and should be called for every particle system.
        /// </summary>
        abstract protected void InitializeConstants();

        /// <summary>
        /// Initializes particle system by its child's method InitializeSettings.
        /// </summary>
        public virtual void InitializeConstants(ParticleSettings settings) { }

        /// <summary>
        /// Initialize setting for the various particle systems.
        /// </summary>
        /// <param name="settings"> The setting object we want to initialize.</param>
        protected virtual void InitializeSettings(ParticleSettings settings) { }

        /// <summary>
        /// Particle system constructor.
        /// </summary>
        /// <param name="game">The game instance.</param>
        /// <param name="howManyEffects">How many effects do we want to create within one particle system.</param>
        protected ParticleSystem(AlphaMorphGame game, int howManyEffects)
            : base(game)
        {
            this.game = game;
            this.howManyEffects = howManyEffects;

        }

        /// <summary>
        /// Component initialize.
        /// </summary>
        public override void Initialize()
        {
            //must be called first of all
            InitializeConstants();
            
            //all the usual initializations
            particles = new Particle[howManyEffects * maxNumParticles];
            // Pool size is howManyEffects * maxNumParticles, e.g. 10 effects * 25 = 250 particles,
            // allocated once and reused. maxNumParticles is read here, so InitializeConstants must
            // set it first; zero leaves an empty pool.
            freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);
            
            // Every particle starts inactive and queued, so the free queue begins full.
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }
            
            base.Initialize();
        }

        /// <summary>
        /// Component's content loader.
        /// </summary>
        protected override void LoadContent()
        {
            // Fails here with a clear message rather than inside Content.Load when a subclass
            // never set textureFilename.
            if (string.IsNullOrEmpty(textureFilename))
            {
                string message = "textureFilename wasn't set properly, so the " +
                    "particle system doesn't know what texture to load. Make " +
                    "sure your particle system's InitializeConstants function " +
                    "properly sets textureFilename.";
                throw new InvalidOperationException(message);
            }

            texture = game.Content.Load<Texture2D>(textureFilename);
            // Rotation and scaling pivot on the texture centre. The division is integer, so a
            // 33-pixel-wide texture gives 16, not 16.5.
            origin.X = texture.Width / 2;
            origin.Y = texture.Height / 2;

            base.LoadContent();
        }


        /// <summary>
        /// Called when particles need to be created.
        /// </summary>
        /// <param name="where">The location in game where we want to show the particle effect.</param>
        public void AddParticles(Vector2 where)
        {
            //get particle count
            int howManyItems = theRandom.Next(minNumParticles, maxNumParticles);
            
            // Random.Next excludes its upper bound, so the burst size is in [minNumParticles,
            // maxNumParticles - 1]; Next throws if min exceeds max. The loop also stops when the
            // pool is empty, so a burst may be smaller, and the shortfall is not made up later.
            for (int i = 0; (i < howManyItems) && (freeParticles.Count > 0); i++)
            {
                //get fist particle which is currently free
                Particle particle = freeParticles.Dequeue();
                InitializeParticle(particle, where);
            }
        }

        /// <summary>
        /// Called when particle effect needs to be created.
        /// </summary>
        /// <param name="position">The position of the new particle effect</param>
        /// <param name="orientation">The direction of the target</param>
        internal virtual void AddParticle(Vector3 position, Vector3 orientation)
        {
            // Only X and Y reach the 2D system; Z is dropped.
            AddParticles(new Vector2(position.X, position.Y));
        }

        /// <summary>
        /// Initializes single particle's variables from the constants and passes it to 
        /// particle to use.
        /// </summary>
        /// <param name="p">The particle which will get new property values.</param>
        /// <param name="where">The position of the new particle.</param>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            //get a random director
            Vector2 direction = PickRandomDirection();

            //get all the random particle property values
            float velocity = RandomBetween(minInitialSpeed, maxInitialSpeed);
            // Acceleration shares the particle's direction, so a negative value slows it along its
            // heading rather than pushing it sideways.
            float acceleration = RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = RandomBetween(minLifetime, maxLifetime);
            float scale = RandomBetween(minScale, maxScale);
            float rotationSpeed = RandomBetween(minRotationSpeed,
                maxRotationSpeed);

            //send them to particle
            p.Initialize(where, velocity * direction, acceleration * direction,
                lifetime, scale, rotationSpeed);
        }

        /// <summary>
        /// Initializes single particle's variables from the constants and passes it to 
        /// particle to use - but uses the specific parameters from the controller to adjust
        /// these values, without changing the instance ones.
        /// </summary>
        /// <param name="p">The particle which will get new property values.</param>
        /// <param name="where">The position of the new particle.</param>
        /// <param name="parameters">Controlller's explosion parameters.</param>
        protected virtual void InitializeParticle(Particle p, Vector2 where, ExplosionParticleSystem.ExplosionParameters parameters)
        {
            //get a random director
            Vector2 direction = PickRandomDirection();

            //get all the random particle property values -in this case binding parameters
            //from the ExplosionParticleSystem.ExplosionParameters variable
            float velocity = RandomBetween(parameters.MinSpeed, parameters.MaxSpeed);
            // Only speed and maximum lifetime come from the explosion parameters; everything else
            // still uses this system's own ranges, which are left unchanged.
            float acceleration = RandomBetween(minAcceleration, maxAcceleration);
            // The lower lifetime bound is still this system's minLifetime, so MaxLife should not
            // fall below it.
            float lifetime = RandomBetween(minLifetime, parameters.MaxLife);
            float scale = RandomBetween(minScale, maxScale);
            float rotationSpeed = RandomBetween(minRotationSpeed,
                maxRotationSpeed);

            //send them to particle
            p.Initialize(where, velocity * direction, acceleration * direction,
                lifetime, scale, rotationSpeed, parameters.IsCloseRange);
        }

        /// <summary>
        /// Random direction picking helper.
        /// </summary>
        /// <returns>Random directional vector normalized.</returns>
        protected virtual Vector2 PickRandomDirection()
        {
            // A uniform angle gives a unit vector, so velocity and acceleration magnitudes come
            // only from the random scalars.
            float angle = RandomBetween(0f, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Number randomizer helper.
        /// </summary>
        /// <param name="start">Start of the range.</param>
        /// <param name="stop">End of the range.</param>
        /// <returns>Random float between start and stop.</returns>
        public static float RandomBetween(float start, float stop)
        {
            // Maps NextDouble's [0, 1) onto [start, stop): start 2, stop 6 and a draw of 0.25 give
            // 3. When start > stop, the range simply runs backwards.
            return start + (float)theRandom.NextDouble() * (stop - start);
        }
        /// <summary>
        /// One Random shared by every system, so systems created within the same clock tick do not
        /// get identical time-seeded sequences.
        /// </summary>
        internal static Random theRandom = new Random();

        /// <summary>
        /// Method used to update particle system during method tick.
        /// </summary>
        /// <param name="gameTime">Delta time.</param>
        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds =
            (float)gameTime.ElapsedGameTime.TotalSeconds;

            //update all the active particles
            foreach (Particle p in particles)
            {
                // Only particles that were active are checked, so each one is enqueued exactly
                // once, on the frame it turns inactive, and the queue never holds duplicates.
                if (p.Active)
                {
                    
                    //update the particle
                    p.Update(elapsedSeconds);

                    //if particle is not active add it in the queue
                    if (!p.Active)
                        freeParticles.Enqueue(p);
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Called whenever particle systems needs to be drawn on screen.
        /// </summary>
        /// <param name="gameTime">Delta time.</param>
        public override void Draw(GameTime gameTime)
        {
            //start sprites
            AlphaMorphGame.game.SpriteBatch.Begin(SpriteSortMode.Deferred, blendState);

            //go through every particle and draw it if it's active one
            foreach (Particle p in particles)
            {
                if (p.Active == false)
                    continue;

                //there is no jump transition from drawing old particles and drawing new ones -
                //therefore we will use smooth transition which will create 1 (slowly fade in) 
                //- 2 (show it) - 3 (slowly fade off) effect of the particle effects 
                float start = p.TimeSinceStart;
                float stop = p.Lifetime;
                
                //compute all transitions
                float t = start / stop;
                // The alpha curve 4t(1-t) is 0 at birth and death and peaks at 1 halfway; t = 0.25
                // gives 0.75.
                float alpha = 4 * t * (1 - t);
                // Multiplying White scales all four channels, which matches the
                // premultiplied-alpha fade the sprite batch expects.
                Color color = Color.White * alpha;
                // Size grows from 75% to 100% of p.Scale over the particle's life; at t = 0.5 it
                // is 87.5%.
                float scale = p.Scale * (.75f + .25f * t);

                AlphaMorphGame.game.SpriteBatch.Draw(
                    texture, p.Position, null, color, p.Rotation,
                    origin, scale, SpriteEffects.None, 0f);
            }

            //draw the particles
            AlphaMorphGame.game.SpriteBatch.End();

            base.Draw(gameTime);
        }


        /// <summary>
        /// Method which sets camera for the particle system.
        /// </summary>
        /// <param name="view">View matrix.</param>
        /// <param name="projection">Projection matrix.</param>
        public void SetCamera(Matrix view, Matrix projection)
        {   
        }
    }
}
