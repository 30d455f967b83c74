/*
 * Behavior tree condition that compares an integer from the current ECS world's simple key-value
 * store against a fixed value.
 */
using UnityEngine;
using DG.Tweening;
using Rewired;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Biped
{
    [TaskCategory("Biped Condition/SubLevel")]
    public class LevelKVValueCompare : Conditional
    {
        public string valueName;
        public int compareValue;
        public BipedCompareTag tag;
        public override TaskStatus OnUpdate()
        {
            int value;
            // A missing key fails outright instead of being compared as 0.
            if (ECS.Current.simpleKV.TryGetValue(valueName, out value))
                return CompareValue(value, compareValue, tag);

            return TaskStatus.Failure;
        }
        /// <summary>
        /// The tag picks the operator, with valueA on the left. LessEqualThan with 5 and 5
        /// succeeds, while LessThan with the same values fails. An unrecognized tag fails.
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
