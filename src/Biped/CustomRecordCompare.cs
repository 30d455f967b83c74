/*
 * Behavior tree condition that compares an integer from the shared AI custom record against a
 * fixed value.
 */
using UnityEngine;
using DG.Tweening;
using Rewired;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Biped
{
    [TaskCategory("Biped Condition/CustomRecord")]
    public class CustomRecordCompare : Conditional
    {
        public string record;
        public int compareValue;
        public BipedCompareTag tag;
        public override TaskStatus OnUpdate()
        {
            int value = 0;
            // A record that is absent leaves value at 0, so it is compared as 0 rather than
            // failing.
            AICustomRecord.Instance.simpleIntRecord.TryGetValue(record, out value);
            return CompareValue(value, compareValue, tag);
        }
        /// <summary>
        /// Succeeds when valueA relates to valueB as tag says; for example, GreatThan with 3 and 2
        /// succeeds. Any other tag value fails.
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
