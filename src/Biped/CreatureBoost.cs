/*
 * Stores a creature's boost state flags and its double-foot and single-foot impulse ratios as
 * inspector fields. Tick only calls the base component and changes none of them.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureBoost : CreatureComponent
    {
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_Boost; }
        }

        [Header("Runtime")]
        public bool lastLeftInBoost;
        public bool lastRightInBoost;
        
        public bool clearBoostDirVelocity = false;
        public bool impulseWhenInput = false;

        public float doubleFootImpulseRatio = 1;
        public float singleFootImpulseRatio = 1;

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
        }
    }
}
