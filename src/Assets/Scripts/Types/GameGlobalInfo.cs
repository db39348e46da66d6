/*
 * Serializable per-match record holding a list of circles and a plane's start and stop
 * coordinates.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Types
{
    [System.Serializable]
    public struct GameGlobalInfo
    {
        public List<CircleData> CircleArray;
        public float PlaneStartLocX;
        public float PlaneStartLocY;
        public float PlaneStopLocX;
        public float PlaneStopLocY;
    }

}
