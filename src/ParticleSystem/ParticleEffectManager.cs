/*
 * Turns explosion events into 2D particle bursts for each player's view. The constructor looks up
 * the event manager from the game's services, subscribes to its Explosion event, and creates one
 * shared explosion particle system that the game drives through Update and Draw. Each explosion
 * adds one burst per player, placed where it lands in that player's viewport.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using AlphaMorph.Event;
using AlphaMorph.Gameplay;

namespace AlphaMorph.ParticleSystem
{
    public class ParticleEffectManager
    {
        IEventManager eventManager;
        ExplosionParticleSystem explosionParticleSystem;

        public ParticleEffectManager()
        {
            // Must run before RegisterEvents, which subscribes through eventManager and would hit
            // a null reference otherwise.
            Initialize();
            RegisterEvents();
            explosionParticleSystem = new ExplosionParticleSystem(AlphaMorphGame.game, 10);
            explosionParticleSystem.Initialize();
        }

        void Initialize()
        {
            eventManager = Globals.alphaMorph.Services.GetService(typeof(IEventManager)) as IEventManager;
        }

        void RegisterEvents()
        {
            eventManager.Explosion += OnExplosion;
        }

        public static void AddParticles(ParticleSystem system)
        {
        }

        public void Update(GameTime gameTime)
        {
            explosionParticleSystem.Update(gameTime);
        }

        public void Draw(GameTime gameTime, Player player, bool isCloseRange)
        {
            explosionParticleSystem.Draw(gameTime,isCloseRange);
        }

        public void OnExplosion(object sender, ExplosionEventArgs e)
        {
            // since we need to convert from 3d coords to 2d
            // all players use the same 2d space as different
            // screen sizes may result in things not drawing on the
            // screen
            foreach (Player player in Globals.alphaMorph.GameStateManager.GamePlayManager.Players)
            {
                Viewport viewport = player.PlayerViewport;
                // Uses an identity world matrix, so only the projected X and Y in this player's
                // viewport are kept below and depth is dropped.
                Vector3 convertedLocation = viewport.Project(e.Position, player.Camera.Projection, player.Camera.View, Matrix.Identity);
                float distance = Vector3.Distance(player.Camera.Position, e.Position);
                // Close range means the explosion is no farther from the camera than the player's
                // own ship.
                bool isCloseRange = (distance <= Vector3.Distance(player.Camera.Position, player.PlayerShip.Position));

                ExplosionParticleSystem.ExplosionParameters param = new ExplosionParticleSystem.ExplosionParameters(300, 400, 1.5f, isCloseRange);
                // Beyond 1000 units a much smaller parameter set replaces the default; for
                // example, an explosion 1500 units away gets 5 and 10 instead of 300 and 400.
                if (distance > 1000)
                {
                    param = new ExplosionParticleSystem.ExplosionParameters(5, 10, 0.5f, isCloseRange);
                }
                explosionParticleSystem.AddParticle(new Vector2(convertedLocation.X,
                                convertedLocation.Y), param);
            }
        }
    }
}
