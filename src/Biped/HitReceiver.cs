/*
 * Applies hits that HitManager registers with this object. Each physics step it scans infoDict,
 * which groups records by dealer. Any record still at count 0, its first step, subtracts its
 * damage from health and adds its impulse at the hit point. Records stay in the dictionary until
 * HitManager removes them, so the count check keeps a lasting hit from applying more than once.
 * Health starts at maxHealth in Start; with tempAutoDestructTag set, reaching 0 destroys the
 * GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class HitReceiver : MonoBehaviour
    {
        [System.NonSerialized]
        public Rigidbody attachedRigidbody;

        [System.NonSerialized]
        public float health;
        public float maxHealth = 3f;

        [System.NonSerialized]
        public Dictionary<HitDealer, List<HitInfo>> infoDict;

        public bool tempAutoDestructTag;

        public void Start()
        {
            attachedRigidbody = GetComponent<Rigidbody>();
            infoDict = new Dictionary<HitDealer, List<HitInfo>>();
            health = maxHealth;
        }

        private void FixedUpdate()
        {
            HealthFixedUpdate();
            ImpulseFixedUpdate();
        }
        
        private void HealthFixedUpdate()
        {
            foreach (KeyValuePair<HitDealer, List<HitInfo>> iVal in infoDict)
            {
                foreach (HitInfo hI in iVal.Value)
                {
                    if (hI.lastingFrameRuntime == 0)
                    {
                        //체력 처리
                        health = Mathf.Max(health - hI.damage, 0f);
                    }
                }
            }

            // Destroy takes effect at the end of the frame, so the impulse pass below still runs
            // this step.
            if (health <= 0f && tempAutoDestructTag)
            {
                Destroy(gameObject);
            }
        }

        private void ImpulseFixedUpdate()
        {
            foreach (KeyValuePair<HitDealer, List<HitInfo>> iVal in infoDict)
            {
                foreach (HitInfo hI in iVal.Value)
                {
                    if (hI.lastingFrameRuntime == 0)
                    {
                        //충격량 처리
                        attachedRigidbody.AddForceAtPosition(hI.impulse * hI.direction, hI.point, ForceMode.Impulse);
                    }
                }
            }
        }

        private void OnAwake()
        {
            attachedRigidbody = GetComponent<Rigidbody>();
        }

        private void OnStart()
        {
            infoDict = new Dictionary<HitDealer, List<HitInfo>>();
            health = maxHealth;
        }
        
        public void AddInfo(HitInfo i)
        {
            // Before Start, infoDict is null and the hit is silently dropped here, though
            // HitManager still tracks it.
            if (infoDict == null || i == null)
            {
                return;
            }
            if (!infoDict.ContainsKey(i.dealer))
            {
                infoDict[i.dealer] = new List<HitInfo>();
            }
            infoDict[i.dealer].Add(i);
        }

        public void RemoveInfo(HitInfo i)
        {
            if (infoDict == null || i == null)
            {
                return;
            }
            if (!infoDict.ContainsKey(i.dealer))
            {
                return;
            }
            infoDict[i.dealer].Remove(i);
        }
    }
}
