/*
 * Emits a missile's exhaust as fire particles. Update rotates the stored local offset by the
 * missile's rotation, adds it to the given position, and UpdateFire spawns particles at that
 * point, each moving along the rotated Backward axis. Draw only hands the camera's view and
 * projection to the particle system. The particle system is created in the constructor from the
 * shared game instance and its content manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary.Camera;
using AlphaMorph.Ships;
using AlphaMorph.ParticleSystem;
using AlphaMorph.WeaponSystem;

namespace AlphaMorph.ParticleSystem
{
    public class MissileThruster
    {
        //Physics
        Vector3 position;
        ParticleSystem fireParticles;

        //Offset
        Vector3 offset, originalOffset;

        ThrusterSystemSettings settings;
        public ThrusterSystemSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public MissileThruster(Vector3 offset)
        {
            originalOffset = offset;

            position = Vector3.Zero;

            fireParticles = new FireParticleSystem(AlphaMorphGame.game,
                                                                AlphaMorphGame.game.Content);

        }

        public void Update(GameTime gameTime, float thrustRequested, Quaternion rotation, Vector3 position)
        {
            //Produce the particle effects based on speed and direction
            offset = Vector3.Transform(originalOffset, rotation);

            UpdateFire(position + offset, rotation);
        }

        private void UpdateFire(Vector3 position, Quaternion rotation)
        {
            // Twenty particles are added on every Update call, so the emission rate follows the
            // frame rate, not elapsed time.
            for (int i = 0; i < 20; i++)
            {
                fireParticles.AddParticle(position, Vector3.Transform(Vector3.Backward, rotation));
            }
        }

        public void Draw(Camera camera)
        {
            fireParticles.SetCamera(camera.View, camera.Projection);
        }
    }
}
