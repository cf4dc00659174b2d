/*
 * Event data carrying a position and a power value; both are set once in the constructor and
 * exposed only through read-only properties, so handlers cannot change them.
 */
using System;
using AlphaMorph.WeaponSystem;
using Microsoft.Xna.Framework;
using GameLibrary;

namespace AlphaMorph.Event
{
    public class EnergyArgs : EventArgs
    {
        private Vector3 position;
        private float power;

        public Vector3 Position
        {
            get { return position; }
        }

        public float Power
        {
            get { return power; }
        }

        public EnergyArgs(Vector3 position, float power)
        {
            this.position = position;
            this.power = power;
        }
    }
}
