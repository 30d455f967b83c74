using System.Collections.Generic;
using Biped;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    [Fact]
    public void CounterSwitchComparesTheCountWithEachCondition()
    {
        var go = new GameObject("counter");
        var counter = go.AddComponent<Counter>();
        var sw = go.AddComponent<CounterSwitch>();
        sw.counter = counter;
        // With the reference at 2, the counts 1, 2 and 3 fall below it, on it and above it, so
        // each condition meets every side of the comparison.
        sw.referenceCount = 2;
        // Expected matchTag for counts 1, 2 and 3.
        var expected = new Dictionary<CondType, bool[]>
        {
            [CondType.CondEQ] = new[] { false, true, false },
            [CondType.CondLess] = new[] { true, false, false },
            [CondType.CondLessEq] = new[] { true, true, false },
            [CondType.CondMore] = new[] { false, false, true },
            [CondType.CondMoreEq] = new[] { false, true, true },
        };
        foreach (var pair in expected)
        {
            sw.conditionType = pair.Key;
            for (int count = 1; count <= 3; count++)
            {
                counter.count = count;
                // No frame runs between setting the count and reading matchTag, so matchTag must
                // follow the count without waiting for an update.
                Assert.Equal(pair.Value[count - 1], sw.matchTag);
            }
        }
    }
}
