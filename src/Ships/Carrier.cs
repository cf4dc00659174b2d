using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLibrary;
using GameLibrary.Camera;
using AlphaMorph.Gameplay;
using AlphaMorph.WeaponSystem;
using AlphaMorph.ParticleSystem;
using AlphaMorph.Properties;

namespace AlphaMorph.Ships
{
    /// <summary>
    /// a ship that deploys waves of Juggernauts.  it hangs very still 
    /// in space
    /// </summary>
    public class Carrier : Ship, IBoss
    {
        /// <summary>
        /// the amount by which this object decreases in alpha per update after its energy has been depleted
        /// </summary>
        const float VANISH = 0.004f;

        /// <summary>
        /// reference to an EnemyManager that this Carrier will use
        /// to spawn Carriercrafts
        /// </summary>
        private EnemyShipManager carrierShipManager;

        /// <summary>
        /// Gives other code access to the manager that spawns this Carrier's waves; the manager is
        /// created once in the constructor and never replaced.
        /// </summary>
        public EnemyShipManager EnemyShipManager
        {
            get { return carrierShipManager; }
        }

        /// <summary>
        /// each Carrier has four weapons
        /// </summary>        
        private Microsoft.Xna.Framework.BoundingSphere[] extraBoundingSpheres;

        public Microsoft.Xna.Framework.BoundingSphere[] ExtraBoundingSpheres
        {
            get { return extraBoundingSpheres; }
        }
        
        /// <summary>
        /// this object's translucency--as its energy declines, the amount of
        /// its transparency increases
        /// </summary>
        private float alpha = 1;

        /// <summary>
        /// two special launch points used for deploying Carriercrafts
        /// </summary>
        private Microsoft.Xna.Framework.Vector3 oneEnd,  theOtherEnd;
        
        /// <summary>
        /// general constructor for the Carrier--it needs information from the GamePlayManager
        /// and the StageParameters to know what it's supposed to do and what it can be affected
        /// by
        /// </summary>    
        public Carrier(string tag, Microsoft.Xna.Framework.Vector3 position,
                  Microsoft.Xna.Framework.Vector3 velocity, Microsoft.Xna.Framework.Quaternion orientation,
                  ShipSettings shipSettings, float modelRadius, GamePlayManager gamePlayManager)
            : base(tag, position, velocity, orientation, shipSettings, modelRadius)
        {
            // The manager is flagged as having a Carrier and Juggernauts and is handed this
            // Carrier before any launch points are added.
            carrierShipManager = new EnemyShipManager(gamePlayManager,
                                                      gamePlayManager.StageParameters, true);
            carrierShipManager.CarrierCreated = true;
            carrierShipManager.JuggernautCreated = true;
            carrierShipManager.Carrier = this;

            //create points for deploying jugs from 
            oneEnd = position + Microsoft.Xna.Framework.Vector3.Transform(Microsoft.Xna.Framework.Vector3.Up,
                                                                           orientation) * shipSettings.Radius;
            // Launch points sit one ship radius along the local up and down axes. For example, at
            // the origin with no rotation and a radius of 100 they are (0,100,0) and (0,-100,0).
            // They are computed once here and never move afterwards.
            theOtherEnd = position + Microsoft.Xna.Framework.Vector3.Transform(Microsoft.Xna.Framework.Vector3.Down,
                                                                           orientation) * shipSettings.Radius;
            //add the launch points for use by the ShipManager
            carrierShipManager.LaunchPoints.Add(oneEnd);
            carrierShipManager.LaunchPoints.Add(theOtherEnd);

            // Four spheres; the count 4 must match the loops here and in IsCollidedWith.
            extraBoundingSpheres = new Microsoft.Xna.Framework.BoundingSphere[4];

            for (int weaponCount = 0; weaponCount < 4; weaponCount++)
            {   
                //for the collision detection algorithms                
                extraBoundingSpheres[weaponCount] = new Microsoft.Xna.Framework.BoundingSphere();
            }

            //a somewhat unnecessary initialization                        
            UpdateBoundingSphere();
        }

        /// <summary>
        /// updates itself with the passed time
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Once energy reaches zero, alpha drops 0.004 each update. From 1 it takes about 250
            // updates to reach zero and be tombstoned. Waves keep updating while it fades.
            if (energy <= 0)  //if its energy is depleted, make the Carrier disappear slowly
            {
                alpha -= VANISH;
                this.tombstoned = (alpha <= 0 ? true : false);
            }

            //its orientation is fixed
            this.orientation = Microsoft.Xna.Framework.Quaternion.CreateFromAxisAngle(Microsoft.Xna.Framework.Vector3.Right, MathHelper.PiOver2); 
            // Orientation is rebuilt every update, so any rotation applied elsewhere is
            // overwritten. Quaternion products don't commute, so swapping the two factors gives a
            // different pose.
            this.orientation *= Microsoft.Xna.Framework.Quaternion.CreateFromAxisAngle(Microsoft.Xna.Framework.Vector3.Up, MathHelper.PiOver2);
            
            //update the Carrier's ManagementSystem
            carrierShipManager.Update(gameTime);
        }

        /// <summary>
        /// draws this object taking as arguments time and the camera used
        /// for viewing.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="passedCamera"></param>
        /// <param name="model"></param>
        /// <param name="useLighting"></param>
        public override void Draw(GameTime gameTime, Camera passedCamera, ref Model model, bool useLighting)
        {
            // Scale, then rotate, then translate; another order would rotate or scale the
            // translation.
            Matrix worldMatrix = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(orientation) *
                                 Matrix.CreateTranslation(this.position);

            // Depth and blend states are set on every draw so settings left by earlier drawing
            // don't carry over. Alpha blending lets the carrier fade out as its alpha drops.
            Globals.alphaMorph.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            Globals.alphaMorph.GraphicsDevice.BlendState = BlendState.AlphaBlend;

            // Draw the model.
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Every effect is cast to BasicEffect; a mesh with another effect type throws
                // InvalidCastException.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Lighting is only ever switched on here; passing false leaves whatever
                    // lighting the effect already had.
                    if (useLighting)
                        effect.EnableDefaultLighting();

                    effect.Alpha = alpha;
                    effect.World = worldMatrix;
                    effect.View = passedCamera.View;
                    effect.Projection = passedCamera.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// used to show the bounding volumes in debug mode
        /// </summary>
        /// <param name="camera"></param>
        protected override void DrawBoundingVolumes(Camera camera)
        {            
        }

        
        
        /// <summary>
        /// updates the bounding spheres for the Carrier
        /// </summary>
        protected override void UpdateBoundingSphere()
        {
            //for collision detection
            boundingSphere.Center = position;
            // The main sphere is 40% of the radius; with a radius of 100 it is 40 and each extra
            // sphere is about 15.4.
            boundingSphere.Radius = radius / 2.5f;


            // Spheres 0 and 1 sit 85% of the way toward each launch point, and 2 and 3 halfway.
            // The launch points stay where the constructor put them.
            extraBoundingSpheres[0].Center = position + (oneEnd - position) * 0.85f;
            extraBoundingSpheres[0].Radius = radius / 6.5f;

            extraBoundingSpheres[1].Center = position + (theOtherEnd - position) * 0.85f;
            extraBoundingSpheres[1].Radius = radius / 6.5f;

            extraBoundingSpheres[2].Center = position + (oneEnd - position) * 0.5f;
            extraBoundingSpheres[2].Radius = radius / 6.5f;

            extraBoundingSpheres[3].Center = position + (theOtherEnd - position) * 0.5f;
            extraBoundingSpheres[3].Radius = radius / 6.5f;
        }

        /// <summary>
        /// determines whether this object has collided with another
        /// </summary>
        /// <param name="intoObject"></param>
        /// <returns></returns>
        public override bool IsCollidedWith(DynamicGameEntity intoObject)
        {
            // Skips all sphere tests when no check is needed.
            if (!IsCollisionCheckWarranted(intoObject))
                return false;

            if (base.IsCollidedWith(intoObject))
                return true;


            // Any of the four extra spheres counts as a hit; they are only as current as the last
            // UpdateBoundingSphere call.
            for (int weaponCount = 0; weaponCount < 4; weaponCount++)
            {
                //for the spheres used to represent weapons, check for collisions
                if (extraBoundingSpheres[weaponCount].Intersects(intoObject.BoundingSphere))
                    return true;
            }
            return false;
        }
    }
}
