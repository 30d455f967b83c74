/*
 * Invokes matchEvent on every physics step while each lever's gearIndex equals the status value at
 * the same position. Lists of different lengths never match, and two empty lists match on every
 * step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    public class LeverGroup : MonoBehaviour
    {
        public List<GoodLever> levers = new List<GoodLever>();
        public List<int> status = new List<int>();
        public UnityEvent matchEvent;

        private void FixedUpdate()
        {
            if (levers.Count == status.Count)
            {
                for (var i = 0; i < levers.Count; i++)
                {
                    if (levers[i].gearIndex != status[i])
                    {
                        return;
                    }
                }
                
                matchEvent?.Invoke();
            }
        }
    }
}
