/*
 * Empty data holder for the slide state, created as a field of CreatureSimpleAI.
 */
using UnityEngine;

namespace Biped {
    public class CreatureSimpleSlideAI {
        public CreatureSimpleSlideAI() { }
    }
}
