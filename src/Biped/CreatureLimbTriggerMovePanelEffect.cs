/*
 * Plays visual feedback for a moving panel. Each frame it records the MoveablePlatform's Ratio in
 * a short history. It fires startFx when the ratio leaves or reaches 0 and endFx when it leaves or
 * reaches 1. Each physics step it shakes a vibration display while the
 * CreatureLimbNumberMatchTrigger is asleep and counting toward waking.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class CreatureLimbTriggerMovePanelEffect : AOIBehaviour
    {
        public CreatureLimbNumberMatchTrigger trigger;
        public MoveablePlatform platform;

        public SimpleDisplayVibration displayVibration;

        public VFXTrigger startFx;
        public VFXTrigger endFx;

        public Color textSleepColor = Color.white;

        public Color textMatchColor = Color.white;

        public Color textConflictColor = Color.white;

        public float rumbleVolumeMin = 0.0f;

        public float rumbleVolumeMax = 1.0f;

        public float vibrateIntensityMin = 0.02f; // 0~3
        public float vibrateIntensityMax = 0.1f; // 0~3

        public float vibrationIntensityStep = 0.01f;

        [NonSerialized]
        public float vibrationIntensityRuntime = 0;

        //Consider Fx
        RecordHistoryProperty<float> platRatioHisotry = new RecordHistoryProperty<float>(10, 0f);

        public void Awake()
        {
            // The platform falls back to one on this object only; children are not searched.
            if (!platform)
            {
                platform = this.GetComponent<MoveablePlatform>();
            }
        }

        void Update()
        {
            StartEndUpdate();
        }

        void FixedUpdate()
        {
            VibrateFixedUpdate();
        }

        void StartEndUpdate()
        {
            if (platform)
            {
                platRatioHisotry.Value = platform.Ratio;
                // Start effect fires when either Prev or Current is at 0 (within 0.001) and they
                // differ by more than 0.001. For example, Prev 0 and Current 0.02 as the panel
                // sets off, or Prev 0.02 and Current 0 as it returns.
                if (platRatioHisotry.Prev <= 0.001f || platRatioHisotry.Current <= 0.001f)
                {
                    if (Mathf.Abs(platRatioHisotry.Current - platRatioHisotry.Prev) > 0.001f)
                    {
                        if (startFx)
                            startFx.PlayEffect();
                    } 
                }

                // Same test at the 1 end with a 0.999 threshold. For example, Prev 0.98 and a new
                // value of 1 fires endFx.
                if (platRatioHisotry.Value >= 0.999f || platRatioHisotry.Prev >= 0.999f)
                {
                    if (Mathf.Abs(platRatioHisotry.Value - platRatioHisotry.Prev) > 0.001f )
                    {
                        if (endFx)
                            endFx.PlayEffect();
                    }
                }
            }
        }
        void VibrateFixedUpdate()
        {
            if (!displayVibration)
                return;

            var vibrationRuntime = 0.0f;
            if (trigger.state == CreatureLimbNumberMatchTriggerState.SLEEP)
            {
                if (trigger.sleepToAwakeFrameRuntime > 0)
                {
                    // 45 of 60 sleep frames gives ratio 0.75, and with the defaults Lerp(0.02,
                    // 0.1, 0.75) = 0.08.
                    float sleepRatio = trigger.sleepToAwakeFrameRuntime / (float)trigger.sleepToAwakeFrame;
                    vibrationRuntime = Mathf.Lerp(vibrateIntensityMin, vibrateIntensityMax, sleepRatio);
                }
                else
                {
                    vibrationRuntime = 0.0f;
                }

            }
            else
            {
                vibrationRuntime = 0.0f;
            }

            // The shake rises and falls by at most vibrationIntensityStep per physics step.
            // Reaching 0.08 from 0 takes eight steps at the default 0.01.
            vibrationIntensityRuntime = Mathf.MoveTowards(vibrationIntensityRuntime, vibrationRuntime, vibrationIntensityStep);

            if (vibrationIntensityRuntime > 0.0f)
            {
                displayVibration.SetVibrationIntensity(vibrationIntensityRuntime);
                displayVibration.SetVibrationFrameCountdown(2);
            }
        }
    }
}
