/*
 * Plays a hit sound on the creature's first rigidbody for recorded hits that are strong enough. It
 * reads the CreatureHitReceiver's hit list every frame and skips hits from ticks it has already
 * seen. Sounds are spaced at least hitSoundPlayInterval apart in TimeCounter.TotalTime.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class CreatureHitReceiverEffect : MonoBehaviour
    {
        [NonSerialized]
        public CreatureHitReceiver hitReceiver;
        [NonSerialized]
        public float hitSoundPlayTime;

        [Header("Hit Sound")]
        public float hitBlowRatioThreshold = 0.6f;
        public string hitSoundSampleName = "";
        [NonSerialized]
        public float hitSoundPlayInterval = 0.4f;

        /// <summary>
        /// The last tick already scanned; it starts at the tick current when the component is
        /// created.
        /// </summary>
        [NonSerialized]
        public int tickRecord = TimeCounter.TickID;

        void Awake()
        {
            hitReceiver = GetComponent<CreatureHitReceiver>();
        }
        void Update()
        {
            HitSoundUpdate();
            // The record update runs after the sound check, so the next frame only considers hits
            // from later ticks.
            RecordUpdate();
        }

        private void HitSoundUpdate()
        {
            if (!hitReceiver)
            {
                return;
            }
            // With a 0.4 interval, a sound played at TotalTime 10.0 blocks further sounds until
            // 10.4.
            if (TimeCounter.TotalTime - hitSoundPlayTime < hitSoundPlayInterval)
            {
                return;
            }
            for (int i = 0; i < hitReceiver.infoList.Count; i++)
            {
                if (hitReceiver.infoList[i].tick <= tickRecord)
                {
                    continue;
                }
                if (hitReceiver.infoList[i].ratio < hitBlowRatioThreshold)
                {
                    continue;
                }

                // With no rigidbody there is nothing to attach the sound to, so the hit is
                // skipped.
                if (hitReceiver.rigList.Count == 0)
                {
                    continue;
                }
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(hitSoundSampleName, hitReceiver.rigList[0].gameObject);
                hitSoundPlayTime = TimeCounter.TotalTime;
            }
        }
        private void RecordUpdate()
        {
            if (!hitReceiver)
            {
                return;
            }

            tickRecord = TimeCounter.TickID;
        }
    }
}
