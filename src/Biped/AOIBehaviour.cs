/*
 * Components that take part in area-of-interest culling. UpdateAOI records the new state through
 * the overridable DoAOIUpdate and turns the component's own Update on or off to match, but only
 * while AOIFlag is set.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class AOIBehaviour : MonoBehaviour
    {
        [NonSerialized]
        public bool dynamicAOI = false;

        [ReadOnly]
        public int sectionIndex = -1;
        [ReadOnly]
        public int uniqueID = -1;
        [ReadOnly]
        public bool AOIActive = true;

        [ReadOnly]
        public int aoiAttachTo = -1;

        public bool AOIFlag = true;

        /// <summary>
        /// When AOIFlag is false the call does nothing, so neither AOIActive nor enabled changes.
        /// </summary>
        public void UpdateAOI(bool flag)
        {
            if (AOIFlag)
            {
                DoAOIUpdate(flag);
                enabled = flag;
            }
        }

        public virtual void DoAOIUpdate(bool flag)
        {
            AOIActive = flag;
        }
    }
}
