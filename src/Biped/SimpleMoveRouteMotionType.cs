namespace Biped
{
    using UnityEngine;

    public enum SimpleMoveRouteMotionType
    {
        /// <summary>
        /// NONSTOP is 0 and the default.
        /// </summary>
        NONSTOP,                    //No pause between route sections
        PERCYCLE,                   //pause at the end of a route.
        PERSEGMENT,                 //pause at the end of each setion.
    }
}
