/*
 * Behavior tree condition that compares one of the sub-level system's custom integer values
 * against a fixed value. It fails whenever the world, the system or the value is missing.
 */
using UnityEngine;
using DG.Tweening;
using Rewired;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Biped
{
    [TaskCategory("Biped Condition/SubLevel")]
    public class SubLevelCustomValueCompare : Conditional
    {
        public SubLevelCustomValue valueType;
        public int compareValue;
        public BipedCompareTag tag;
        public override TaskStatus OnUpdate()
        {

            // With no current ECS world there are no sub-level values to read, so the task fails.
            if (ECS.Current != null)
            {
                int value;
                // The system is fetched from ECS.Current on every update rather than cached, so a
                // change of world is picked up.
                SubLevelSystem system = (SubLevelSystem)ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem);
                if (system != null && system.customValues.TryGetValue(valueType, out value))
                    return CompareValue(value, compareValue, tag);
            }
            return TaskStatus.Failure;
        }

        /// <summary>
        /// valueA is the stored value and valueB the configured one. Equal with 2 and 2 succeeds,
        /// and GreatEqualThan with 1 and 2 fails. An unrecognized tag fails.
        /// </summary>
        public TaskStatus CompareValue(int valueA, int valueB, BipedCompareTag tag)
        {
            bool result = false;
            switch (tag)
            {
                case BipedCompareTag.GreatThan:
                    result = valueA > valueB;
                    break;
                case BipedCompareTag.GreatEqualThan:
                    result = valueA >= valueB;
                    break;
                case BipedCompareTag.LessThan:
                    result = valueA < valueB;
                    break;
                case BipedCompareTag.LessEqualThan:
                    result = valueA <= valueB;
                    break;
                case BipedCompareTag.Equal:
                    result = valueA == valueB;
                    break;
                default:
                    break;
            }
            if (result)
                return TaskStatus.Success;
            return TaskStatus.Failure;
        }
    }
}
