/*
 * A component that holds a runtime list of default-attach limbs and two attach flags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class CreatureAttachable : MonoBehaviour
    {
        /// <summary>
        /// Not serialized, so it starts empty each run.
        /// </summary>
        [System.NonSerialized]
        public List<CreatureLimbDefaultAttach> limbList = new List<CreatureLimbDefaultAttach>();

        public bool stickTag = false;

        public bool alignPassiveTag = true;
    }
}
