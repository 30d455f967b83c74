using System;
using UnityEngine;

namespace Biped
{
    public enum SimpleMoveRouteStructureType
    {
        /// <summary>
        /// LOOP is 0, so a route left unset loops.
        /// </summary>
        LOOP,           //S0 -> S1 -> S0
        ONEWAY,         //S0 -> S1 -> E1
        PINGPONG,       //S0 -> S1 -> E1 -> E0 -> S0        
    }

    /// <summary>
    /// Serializable so Unity saves segments with the route.
    /// </summary>
    [Serializable]
    public struct SimpleMoveRouteSegment
    {
        public int frame;
        public SimpleMoveTransform startTransform;          //replaced by ctrl pointer
        public SimpleMoveTransform endTransform;            //replaced by ctrl pointer
        public SimpleMoveTransition transition;

        /// <summary>
        /// Each tag controls its own channel, so a segment can translate without rotating or
        /// scaling.
        /// </summary>
        public bool translateTag;       //the flag marked whether this route section will be translated by curve
        public bool rotateTag;          //the flag marked whether this route section will be rotated by curve
        public bool scaleTag;           //the flag marked whether this route section will be scaled by curve
    }

}
