/*
 * Keeps a bounded integer that can be raised, lowered or returned to its start value, plus a
 * sequence number that changes only when the value does. The three mutators are marked for switch
 * synchronization. Increment and Decrement clamp count to minCount..maxCount, while Init and Reset
 * set it to startCount without clamping.
 */
using UnityEngine;

namespace Biped
{
    [SwitchSynchronizeClass]
    public class Counter : EntityLogicComponent
    {
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_Counter; } }
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            count = startCount;
        }
        [SwitchSynchronizeMethod]
        public void Increment(int targetIncrementCount)
        {
            // Example: count 2, maxCount 3 and Increment(5) give 3 and bump countChangeSeq. A
            // second call leaves count and the sequence unchanged, so watching the sequence shows
            // real changes.
            int newTimerCount = Mathf.Clamp(count + targetIncrementCount, minCount, maxCount);
            if (count != newTimerCount)
            {
                count = newTimerCount;
                countChangeSeq++;
            }
        }
        [SwitchSynchronizeMethod]
        public void Decrement(int targetDecrementCount)
        {
            int newTimerCount = Mathf.Clamp(count - targetDecrementCount, minCount, maxCount);
            if (count != newTimerCount)
            {
                count = newTimerCount;
                countChangeSeq++;
            }
        }
        [SwitchSynchronizeMethod]
        public void Reset()
        {
            int newTimerCount = startCount;
            if (count != newTimerCount)
            {
                count = newTimerCount;
                countChangeSeq++;
            }
        }

        [Header("Basic")]
        public int startCount;
        public int minCount;
        public int maxCount = 3;

        [System.NonSerialized]
        public int count = 0;
        [System.NonSerialized]
        public int countChangeSeq = 0;
    }
}
