/*
 * Event data carrying an explosion's world position and integer power, both set once by the
 * constructor and only readable afterwards.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlphaMorph.Event
{
    public class ExplosionEventArgs : EventArgs
    {
        private Vector3 position;
        private int power;

        public Vector3 Position
        {
            get { return position; }
        }

        public int Power
        {
            get { return power; }
        }

        public ExplosionEventArgs(Vector3 position, int power)
        {
            this.position = position;
            this.power = power;
        }
    }
}
