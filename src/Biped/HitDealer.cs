/*
 * Indexes, by receiver, the HitInfo records this dealer has sent. HitManager adds each record when
 * it is sent and removes it when it expires. infoDict is created in Start, so AddInfo called
 * before Start would throw.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class HitDealer : MonoBehaviour
    {
        public Dictionary<HitReceiver, List<HitInfo>> infoDict;

        private void Start()
        {
            OnStart();
        }
        private void OnStart()
        {
            infoDict = new Dictionary<HitReceiver, List<HitInfo>>();
        }

        public void AddInfo(HitInfo i)
        {
            if (!infoDict.ContainsKey(i.receiver))
            {
                infoDict[i.receiver] = new List<HitInfo>();
            }
            infoDict[i.receiver].Add(i);
        }

        /// <summary>
        /// Removing a record leaves its receiver's list in place, even when the list becomes empty.
        /// </summary>
        public void RemoveInfo(HitInfo i)
        {
            if (!infoDict.ContainsKey(i.receiver))
            {
                return;
            }
            infoDict[i.receiver].Remove(i);
        }
    }
}
