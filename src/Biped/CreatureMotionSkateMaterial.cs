/*
 * Component that tags a GameObject with a skate material type, declared as a bit mask over that
 * enum and defaulting to SQUAT.
 */
using UnityEngine;

namespace Biped {
    public class CreatureMotionSkateMaterial : MonoBehaviour{

        [BitMask(typeof(CreatureMotionSkateMaterialType))]
        public CreatureMotionSkateMaterialType type = CreatureMotionSkateMaterialType.SQUAT;
    }
}
