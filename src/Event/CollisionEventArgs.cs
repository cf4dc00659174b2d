#region File Description
//-----------------------------------------------------------------------------
// CollisionEventArgs.cs
// 
// Contains the event arguments for collison detection. 
//-----------------------------------------------------------------------------
#endregion

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using AlphaMorph.Gameplay;
using AlphaMorph.Ships;
using AlphaMorph.WeaponSystem;

namespace AlphaMorph.Event
{
    /// <summary>
    /// Special EventArgs that contains information of collision between GameEntities.
    /// </summary>
    public class CollisionEventArgs : EventArgs
    {
        #region Fields
        /// <summary>
        /// Receiving entity of the collision.
        /// </summary>
        private DynamicGameEntity intoObject;
        private DynamicGameEntity fromObject;
        #endregion

        #region Properties
        /// <summary>
        /// DynamicGameEntity that is being collided into.
        /// </summary>
        public DynamicGameEntity IntoObject
        {
            get { return intoObject; }
        }

        /// <summary>
        /// DynamicGameEntity that is colliding.
        /// </summary>
        public DynamicGameEntity FromObject
        {
            get { return  fromObject; }
        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="intoObject">The DynamicGameEntity that is being collided into.</param>
        /// <param name="fromObject">The DynamicGameEntity that is colliding.</param>
        public CollisionEventArgs(DynamicGameEntity intoObject, DynamicGameEntity fromObject)
        {
            this.intoObject = intoObject;
            this.fromObject = fromObject;
        }
    }
}
