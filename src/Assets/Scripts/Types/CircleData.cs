/*
 * Serializable record of one circle's X and Y position and size.
 */
using System;

namespace Assets.Scripts.Types
{
    [System.Serializable]
    public struct CircleData
    {
        public float X;
        public float Y;
        public float Size;
    }

}
