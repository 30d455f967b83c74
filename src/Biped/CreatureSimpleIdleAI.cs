/*
 * Empty data holder for the idle state, created as a field of CreatureSimpleAI.
 */
using UnityEngine;

namespace Biped {
    public class CreatureSimpleIdleAI {
        public CreatureSimpleIdleAI() { }
    }
}
