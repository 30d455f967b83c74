/*
 * Holds the sensing settings, the collider buffer and the four parallel target lists that
 * CreatureAim writes and reads. CreatureAim.Init constructs it and passes itself in as the back
 * reference.
 */
using SRF;
using UnityEngine;
using System.Collections.Generic;

namespace Biped {
    public class CreatureBodyAim {
        public CreatureAim aim;

        public LayerMask senseLayerMask;
        public int senseColliderCount = 0;
        public float senseRange = 12;
        public float senseVerticalGapMax = 2;
        public float senseVerticalGapMin = -4;
        /// <summary>
        /// The buffer's length caps how many colliders one sense query can report.
        /// </summary>
        public Collider[] senseColliders = new Collider[16];

        public List<CreatureAimTarget> targetList = new List<CreatureAimTarget>();
        public List<Vector3> targetHorizontalDirectionList = new List<Vector3>();
        public List<float> targetHorizontalDistanceList = new List<float>();
        public List<float> targetVerticalDistanceList = new List<float>();

        public CreatureBodyAim(CreatureAim cA) {
            aim = cA;
            // Sensing only considers colliders on the layer with this name.
            senseLayerMask = LayerMask.GetMask("DynamicScene");
        }
    }
}
