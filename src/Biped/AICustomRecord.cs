/*
 * Holds one shared map from string keys to integer values, which AI code can write into and Reset
 * empties.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class AICustomRecord : SimpleSingleton<AICustomRecord>
    {
        public Dictionary<string, int> simpleIntRecord = new Dictionary<string, int>();

        public void Reset()
        {
            simpleIntRecord.Clear();
        }
    }
}
