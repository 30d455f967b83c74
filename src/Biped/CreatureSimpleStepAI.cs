/*
 * Step target shared by walk, point and idle: a limb index and a world destination.
 */
using UnityEngine;

namespace Biped {
    public class CreatureSimpleStepAI {
        public CreatureSimpleAI ai;

        public int stepLimbIndex = 0;
        public Vector3 stepDestination = Vector3.zero;

        public CreatureSimpleStepAI(CreatureSimpleAI cAI) {
            ai = cAI;
        }
    }
}
