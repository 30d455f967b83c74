/*
 * Feeds the limb count from the sibling CreatureLimbChecker into the base switch each tick. The
 * switch is on when that value meets condType against refValue. The creatureCount flag is rejected
 * at runtime: when it is set, Tick logs an error and skips the update.
 */
using System;
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(CreatureLimbChecker))]
    public class CreatureLimbCountSwitch : Switch
    {
        public bool creatureCount;
        public CondType condType;
        [NonSerialized]
        public CreatureLimbChecker checker;
        public override EntityComponentType ComponentType => EntityComponentType.ECT_CreatureLimbCountSwitch;

        /// <summary>
        /// Any other condType gives false. For example, CondLess with refValue 4 is on for counts
        /// below 4.
        /// </summary>
        public override bool IsOn
        {
            get
            {
                switch (condType)
                {
                    case CondType.CondEQ:
                        return value == refValue;
                    case CondType.CondLess:
                        return value < refValue;
                    case CondType.CondLessEq:
                        return value <= refValue;
                    case CondType.CondMore:
                        return value > refValue;
                    case CondType.CondMoreEq:
                        return value >= refValue;
                }
                return false;
            }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            checker = GetComponent<CreatureLimbChecker>();
        }
        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            if (creatureCount)
            {
                Logger.LogError("invalid creature count switch", this.gameObject);
                return;
            }
            ValueChanged(checker.limbCount);
            
        }
    }
}
