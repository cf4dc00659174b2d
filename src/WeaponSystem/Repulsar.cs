/*
 * Runs an expanding ball of lightning centred on the ship that spawned it, growing from a starting
 * radius until it reaches a final radius and removes itself. The constructor sets size and
 * position, then builds the ball from the current radius. Each Update follows the ship, spins the
 * orientation, checks removal, grows the radius and passes the new position and radius to the
 * ball. All instances share one lightning descriptor, set once by the static constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlphaMorph.Ships;
using AlphaMorph.Event;

namespace AlphaMorph.WeaponSystem
{
    public class Repulsar : Gameplay.DynamicGameEntity
    {
        public Ships.Alpha Parent { get { return myShip; } }

        private float growSpeed;
        private float finalRadius; //radius is defined in gameEntity
        private float currentAlpha;

        private AlphaMorph.Ships.Alpha myShip;
        private GameLibrary.Lightning.BallLightning ball;

        private static GameLibrary.Lightning.LightningDescriptor ld;
        /// <summary>
        /// Runs once before first use: it triples the default bolt width, makes the bolts taper,
        /// and limits the topology to a single option shared by every instance.
        /// </summary>
        static Repulsar()
        {
            ld = GameLibrary.Lightning.LightningDescriptor.Default;
            ld.BaseWidth *= 3;
            ld.IsWidthDecreasing = true;
            ld.AnimationFramerate = 25;
            ld.Topology.Clear();
            ld.Topology.Add(GameLibrary.Lightning.LightningOption.AcCur);
        }

        //pass in the path to the model we use
        public Repulsar(string tag, string path, Vector3 location, float finalRadius, float startingRadius, float speed, int energy, float modelRadius, Ships.Alpha spawnedMe)
            : base(tag, energy, 0)
        {
            unscaledRadius = modelRadius;            
            this.finalRadius = finalRadius;
            this.radius = startingRadius;
            this.position = location;
            this.growSpeed = speed;
            this.myShip = spawnedMe;            


            Initialize(path);

            // Scale and bounding sphere must match the starting radius before the ball is created
            // from that same radius.
            SetScale();
            UpdateBoundingSphere();

            ball = Gameplay.GamePlayManager.Lightning.CreateBallLightning(position, radius, GameLibrary.Lightning.BallLightning.BoltCount.Fourteen, ld);
        }

        void Initialize(string pathName)
        {
            orientation = Quaternion.Identity;
            yawRotation = Quaternion.Identity;
            rollRotation = Quaternion.Identity;
            pitchRotation = Quaternion.Identity;
            yawDelta = Quaternion.CreateFromAxisAngle(Vector3.Up, .5f);
            pitchDelta = Quaternion.CreateFromAxisAngle(Vector3.Right, .25f);
            rollDelta = Quaternion.Identity;
            currentAlpha = 1.0f;
        }

        public override void Update(GameTime gameTime)
        {
            UpdatePosition();
            // Rotation steps are fixed per call rather than scaled by elapsed time: each Update
            // turns 0.5 rad about Up and 0.25 rad about Right.
            yawRotation = yawRotation * yawDelta;
            pitchRotation = pitchRotation * pitchDelta;
            rollRotation = rollRotation * rollDelta;
            orientation = yawRotation * pitchRotation * rollRotation;

            //update the radius so we can check for collisions
            CheckForRemoval();
            // Growth per second is finalRadius / growSpeed, so growSpeed is the seconds to grow
            // from zero to finalRadius; with finalRadius 200, growSpeed 2 and a 0.016 s frame,
            // radius grows by 1.6. The removal check runs before this growth, so removal happens
            // on the Update after radius reaches finalRadius.
            radius += (finalRadius * ((float)gameTime.ElapsedGameTime.TotalSeconds)) / growSpeed; //radius = speed * time
            SetScale();
            UpdateBoundingSphere();

            // Falls from 1 toward 0 as the ball grows; radius 150 of 200 gives 0.25.
            currentAlpha = (1.0f - (radius / finalRadius));

            ball.UpdateParameters(position, radius);
            ball.Update(gameTime);
        }

        /// <summary>
        /// updates our position to the shield owner
        /// </summary>
        void UpdatePosition()
        {
            position = myShip.Position;
        }

        void CheckForRemoval()
        {
            if (radius >= finalRadius)
            {
                AlphaMorph.Gameplay.GamePlayManager.RemoveDynamicGameEntity(this);
            }
        }

        public override void Draw(GameTime gameTime, GameLibrary.Camera.Camera camera, ref Model model, bool useLighting)
        {
            // Hides the ball from the parent's own cockpit camera, matched by camera position,
            // while every other camera still draws it.
            if (Parent.IsCockpitView && Parent.Camera.Position == camera.Position) return;

            ball.Draw(gameTime, Matrix.Identity, camera.View, camera.Projection);

            Globals.alphaMorph.RevertState();
        }
    }
}
