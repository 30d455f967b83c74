/*
 * Drives sound and controller vibration for a DoubleLeashLever by reading its sync fields every
 * frame. Push distance sets a sound parameter and the vibration strength. A start sound plays when
 * pushing begins, and leaving PUSH triggers an end sound and a one-shot snap vibration on both
 * players. RecordUpdate runs last, so stateRecord still holds the previous frame's syncState while
 * the other steps compare against it.
 */
using UnityEngine;

namespace Biped
{
    public class DoubleLeashLeverEffect : AOIBehaviour
    {
        [Header("Sound")]
        [System.NonSerialized]
        public string pushAccumulationStartSound = "Play_obj_switch_rope_L";
        [System.NonSerialized]
        public string pushAccumulationStopSound = "Play_obj_switch_rope_L";
        [System.NonSerialized]
        public string pushAccumulationEndSound = "Play_SFX_Lever_Unlock";
        [System.NonSerialized]
        public string pushAccumulationRTPC = "Lever_Tensity";

        [Header("Vibration")]
        [System.NonSerialized]
        public float pushVibrationLeftMotorIntensityMin = 0f;
        [System.NonSerialized]
        public float pushVibrationLeftMotorIntensityMax = 0.1f;
        [System.NonSerialized]
        public float pushVibrationRightMotorIntensityMin = 0f;
        [System.NonSerialized]
        public float pushVibrationRightMotorIntensityMax = 0.25f;
        [System.NonSerialized]
        public float pushVibrationLeftMotorIntensity = 1f;
        [System.NonSerialized]
        public float pushVibrationRightMotorIntensity = 1f;
        [System.NonSerialized]
        public int pushVibrationFrame = 24;

        // Temporary
        [System.NonSerialized]
        public DoubleLeashLever lever;
        [System.NonSerialized]
        public DoubleLeashLeverState stateRecord;
        [System.NonSerialized]
        public bool pushAccumulationStartSoundPlayTag = false;

        // Logic
        private void Awake()
        {
            // Expects a DoubleLeashLever on the same GameObject; each step returns early when it
            // is missing.
            lever = GetComponent<DoubleLeashLever>();
        }

        private void Update()
        {
            // Sound
            PushSoundUpdate();

            // Vibration
            PushVibrationUpdate();
            SnapVibrationUpdate();

            // Record
            RecordUpdate();
        }

        private void PushSoundUpdate()
        {
            if (!lever)
            {
                return;
            }

            if (!lever.IsInit())
            {
                return;
            }

            if (lever.creatures == null)
            {
                return;
            }

            if (lever.syncState == DoubleLeashLeverState.PUSH)
            {
                // Example: syncPushDistance 0.35 out of 0.7 gives a ratio of 0.5.
                float ratio = Mathf.Clamp01(lever.syncPushDistance / lever.pushDistanceMax);

                SoundManager.Instance.SetSoundRTPC(pushAccumulationRTPC, ratio, lever.handleRig.gameObject);
                // The start sound plays the first time the ratio rises above 0; nothing here
                // clears the flag afterwards.
                if (ratio > 0f && !pushAccumulationStartSoundPlayTag)
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(pushAccumulationStartSound, lever.handleRig.gameObject);
                    pushAccumulationStartSoundPlayTag = true;
                }
            }
            else
            {
                // Fires when syncState is no longer PUSH and the previous frame's state was not
                // SNAP.
                if (stateRecord != DoubleLeashLeverState.SNAP)
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(pushAccumulationEndSound, lever.handleRig.gameObject);
                }
            }
        }

        private void PushVibrationUpdate()
        {
            if (!lever)
            {
                return;
            }

            if (!lever.IsInit())
            {
                return;
            }

            if (lever.creatures == null)
            {
                return;
            }

            // Vibrates only while the lever is moving forward, renewing 2-frame pulses every
            // frame; for example, a ratio of 0.5 gives left 0.05 and right 0.125.
            if (lever.syncState == DoubleLeashLeverState.PUSH &&
                lever.syncPushSpeed > 0f)
            {
                float ratio = Mathf.Clamp01(lever.syncPushDistance / lever.pushDistanceMax);
                float leftMotorIntensity = Mathf.Lerp(pushVibrationLeftMotorIntensityMin, pushVibrationLeftMotorIntensityMax, ratio);
                float rightMotorIntensity = Mathf.Lerp(pushVibrationRightMotorIntensityMin, pushVibrationRightMotorIntensityMax, ratio);

                for (int i = 0; i < lever.creatures.Length; i += 1)
                {
                    lever.creatures[i].vibration.Vibrate(2, leftMotorIntensity, 2, rightMotorIntensity, VibrationPriority.MEDIUM);
                }
            }
        }

        private void SnapVibrationUpdate()
        {
            if (!lever)
            {
                return;
            }

            if (lever.creatures == null)
            {
                return;
            }

            // Skips when the previous frame was already SNAP, so the 24-frame full-strength pulse
            // fires once when SNAP is entered.
            if (stateRecord == DoubleLeashLeverState.SNAP)
            {
                return;
            }

            if (lever.syncState == DoubleLeashLeverState.SNAP)
            {
                for (int i = 0; i < lever.creatures.Length; i += 1)
                {
                    lever.creatures[i].vibration.Vibrate(pushVibrationFrame, pushVibrationLeftMotorIntensity, pushVibrationFrame, pushVibrationRightMotorIntensity, VibrationPriority.MEDIUM);
                }
            }
        }

        private void RecordUpdate()
        {
            if (!lever)
            {
                return;
            }

            stateRecord = lever.syncState;
        }
    }
}
