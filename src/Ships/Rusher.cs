/*
 * A ship that targets the nearest Alpha when it is initialized and then steers toward it. Update
 * picks one path per frame. A shattered ship runs only the base update. Otherwise the shield is
 * updated at the ship's position, and then a stunned ship processes its stun, a ship with a target
 * moves toward it, and a ship without one runs the base update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AlphaMorph.Event;
using AlphaMorph.WeaponSystem;
using AlphaMorph.ParticleSystem;
using GameLibrary.Audio;
using GameLibrary;
using AlphaMorph.Gameplay;

namespace AlphaMorph.Ships
{
    public class Rusher : Ship, IShatterable, ISelectable
    {
        public Rusher(Vector3 position, Vector3 velocity, Quaternion orientation, ShipSettings shipSettings, float modelRadius)
            : base(shipSettings.Tag, position, velocity, orientation, shipSettings, modelRadius)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            AcquireTarget();
        }

        public override void Update(GameTime gameTime)
        {
            if (IsShattered)
            {
                base.Update(gameTime);
                return;
            }

            shieldSystem.Update(gameTime, position);
            if (stunned)
            {
                ProcessStunEffect(gameTime);
            }
            else if (target != null)
            {
                MoveTowardTargetDGE(gameTime);
            }
            else
            {
                base.Update(gameTime);
            }
            
        }


        /// <summary>
        /// Linear search for the closest Alpha. It returns false, leaving target unchanged, when
        /// the list is empty. Because the search starts at a distance of 10000, Alphas that far or
        /// farther never replace index 0, so the first one is chosen when all are out of range.
        /// </summary>
        private bool AcquireTarget()
        {
            List<Alpha> alphas = GamePlayManager.GetAlphas();
            if (alphas.Count == 0)
            {
                return false;
            }


            int closestAlpha = 0;
            float distance = 10000;
            for (int i = 0; i < alphas.Count; i++)
            {

                Vector3 vectortocheck = position - alphas[i].Position;
                if (vectortocheck.Length() < distance)
                {
                    distance = (position - alphas[i].Position).Length();
                    closestAlpha = i;
                }
            }
            target = alphas[closestAlpha];
            return true;
        }
    }
}
