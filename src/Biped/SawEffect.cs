/*
 * Plays saw sounds on any peer by reading the synced Saw each frame and comparing it with values
 * stored at the end of the previous frame. While the saw stays grabbed across two frames, it
 * derives a drop speed from the change in accumulated distance over elapsed time. It feeds the
 * normalised speed to an RTPC and posts a push or pull sound when sawing starts or the recorded
 * direction flips. RecordUpdate must run last in Update so the next frame measures against this
 * one.
 */
using System;
using UnityEngine;

namespace Biped {
    public class SawEffect : MonoBehaviour {
        [Header("Sound")]
        public string sawDropPushSound = "Play_obj_saw_push";
        public string sawDropPullSound = "Play_obj_saw_pull";
        public string sawDropStopSound = "Play_obj_saw_stop";
        public string sawDropSpeedRatioRTPC = "Saw_speed";
        public float sawDropSpeedMin = 0.2f;
        public float sawDropSpeedMax = 1;

        [Header("Vibration")]
        [NonSerialized]
        public int accumulationVibrationFrame = 4;

        [NonSerialized]
        public float accumulationVibrationLeftMotorIntensity = 0.4f;

        [NonSerialized]
        public float accumulationVibrationRightMotorIntensity = 0.4f;

        [NonSerialized]
        public float accumulationDistanceThresholdMin = 0.01f;

        [NonSerialized]
        public float accumulationDistanceThresholdMax = 0.048f;

        [NonSerialized]
        public int dropVibrationFrame = 15;

        [NonSerialized]
        public float dropVibrationLeftMotorIntensity = 1f;

        [NonSerialized]
        public float dropVibrationRightMotorIntensity = 1f;

        [NonSerialized]
        public Saw saw;

        [NonSerialized]
        public SawState stateRecord;

        [NonSerialized]
        public int dropDirectionRecord; 

        [NonSerialized]
        public float dropAccumulationDistanceRecord;

        [NonSerialized]
        public bool dropSoundTag;

        [NonSerialized]
        public float timeRecord;

        private void Awake() {
            // The saw may be missing, so both update steps return early on a null saw.
            this.saw = base.GetComponent<Saw>();
        }

        private void Update() {
            AccumulationVibrationUpdate();
            SoundUpdate();
            RecordUpdate();
        }

        private void AccumulationVibrationUpdate() {
        }

        private void SoundUpdate() {
            if(!saw) {
                return;
            }
            if(this.saw.state == SawState.GRAB && this.stateRecord == SawState.GRAB) {
                // For example, a distance rising from 1.00 to 1.02 over 0.02 s gives a speed of
                // 1.0 and a ratio of 1. A speed of 0.6 gives (0.6 − 0.2) / 0.8 = 0.5.
                float time = TimeCounter.TotalTime - this.timeRecord;
                float dropSpeed = (this.saw.dropAccumulationDistance - this.dropAccumulationDistanceRecord) / time;
                float speedRatio = Mathf.Clamp01((dropSpeed - sawDropSpeedMin) / (sawDropSpeedMax - sawDropSpeedMin));
                // Speeds at or below sawDropSpeedMin only clear the tag, so the next stroke above
                // that speed posts a fresh push or pull sound.
                if(dropSpeed > sawDropSpeedMin) {
                    MonoSingleton<SoundManager>.Instance.SetSoundRTPC(sawDropSpeedRatioRTPC, speedRatio, this.saw.handleRig.gameObject);
                    if(!dropSoundTag) {
                        // A positive recorded direction selects the pull sound, and zero or
                        // negative selects push.
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(saw.sawDirectionRecord > 0 ? sawDropPullSound : sawDropPushSound, this.saw.handleRig.gameObject);
                        dropSoundTag = true;
                    }
                    else {
                        // A reversal mid-stroke posts the sound for the new direction without
                        // resetting the tag.
                        if(saw.sawDirectionRecord != dropDirectionRecord) {
                            MonoSingleton<SoundManager>.Instance.PlaySoundEffect(saw.sawDirectionRecord > 0 ? sawDropPullSound : sawDropPushSound, this.saw.handleRig.gameObject);
                        }
                    }
                }
                else {
                    if(dropSoundTag) {
                        dropSoundTag = false;
                    }
                }
            }
        }

        private void RecordUpdate() {
            if(!saw) {
                return;
            }
            this.stateRecord = this.saw.state;
            this.dropDirectionRecord = this.saw.sawDirectionRecord;
            this.dropAccumulationDistanceRecord = this.saw.dropAccumulationDistance;
            this.timeRecord = TimeCounter.TotalTime;
        }
    }
}
