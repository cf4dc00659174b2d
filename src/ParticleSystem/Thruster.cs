/*
 * Emits fire particles behind a ship's thruster pods. Each update rotates every pod's location by
 * the ship's rotation and adds it to the ship's position, then feeds particles into one shared
 * fire particle system. Draw hands that system the camera matrices.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlphaMorph.Ships;
using AlphaMorph.WeaponSystem;
using Microsoft.Xna.Framework.Content;
using GameLibrary.Camera;

namespace AlphaMorph.ParticleSystem
{
    public class Thruster
    {

        private Vector3 position;
        private ParticleSystem fireParticles;
        Random random;
        private Vector3 offset;
        
       
        private ThrusterSystemSettings settings;

        public ThrusterSystemSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }
        public Thruster(ThrusterSystemSettings settings)
        {
            this.settings = settings;
            position = Vector3.Zero;
            fireParticles = new FireParticleSystem(AlphaMorphGame.game, AlphaMorphGame.game.Content);
            random = new Random();            
        }

        public void Update(GameTime gameTime, float thrustRequested, 
                           Quaternion rotation, Vector3 position, bool thrusting)
        {
            // Both branches can run in one call. With 2 pods, particleCount 3 and both conditions
            // true, this adds 2×3 + 2×2×3 = 18 particles.
            if (thrustRequested > 0)
            {
                foreach (Pod pod in settings.pods)
                {
                    offset = Vector3.Transform(pod.Location, rotation);
                    UpdateFire(position + offset, rotation);
                }
            }
            if (thrusting)
            {
                foreach (Pod pod in settings.pods)
                {
                    offset = Vector3.Transform(pod.Location, rotation);
                    // A negated quaternion is the same rotation, so each pod gets two batches
                    // pointing the same way.
                    UpdateFire(position + offset, -rotation);                    
                    UpdateFire(position + offset, rotation);
                }
            }
        }

        private void UpdateFire(Vector3 position, Quaternion rotation)
        {
            for (int i = 0; i < settings.particleCount; i++)
            {
                // Every particle in a batch gets the same velocity: Backward turned by the
                // rotation.
                fireParticles.AddParticle(position, Vector3.Transform(Vector3.Backward, rotation));
            }
        }
        

        public void Draw(Camera camera)
        {
            // Only sets the view and projection; nothing is rendered here.
            fireParticles.SetCamera(camera.View, camera.Projection);
        }
    }
}
