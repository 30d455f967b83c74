/*
 * Plays the lock sound on the dock in each frame where the dock's syncPortedCount has risen above
 * the count recorded in the previous frame; a falling count plays nothing. SoundUpdate must run
 * before RecordUpdate. The record starts at 0, so a dock that already has 1 boat plays the sound
 * once in its first frame.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class NiceBoatDockEffect : MonoBehaviour
    {
        [Header("Sound")]
        public string portLockSound = "Play_obj_boat_lock";
        [NonSerialized]
        public NiceBoatDock dock;
        [NonSerialized]
        public int portedCountRecord;

        void Awake()
        {
            dock = GetComponent<NiceBoatDock>();
        }

        void Update()
        {
            SoundUpdate();
            RecordUpdate();
        }

        void SoundUpdate()
        {
            if (!dock)
            {
                return;
            }
            if(portedCountRecord < dock.syncPortedCount)
            {
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(portLockSound, dock.gameObject);
            }
        }

        void RecordUpdate()
        {
            if (!dock)
            {
                return;
            }
            portedCountRecord = dock.syncPortedCount;
        }
    }
}
