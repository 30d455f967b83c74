/*
 * Drives a trampoline's displays from a CreatureLimbNumberMatchTrigger. One decal shows the
 * required limb count from Awake. Another shows the current valid count, coloured for a match, a
 * conflict or no limbs. A vibration display shakes while the trigger is asleep and counting toward
 * waking. Unlike physics-step effects, both updates run in Update, once per rendered frame. The
 * trigger is used without a null check, so it must be assigned.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class CreatureLimbTriggerTrampolineEffect : AOIBehaviour
    {
        public CreatureLimbNumberMatchTrigger trigger;

        public SimpleMoveObject move;

        public SimpleDisplayNumberDecal displayRequirementNumber;
        public SimpleDisplayNumberDecal displayCountNumber;

        public SimpleDisplayVibration displayVibration;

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
        void Awake()
        {
            this.OnAwake();
        }

        void OnAwake()
        {
            if (displayRequirementNumber)
            {
                displayRequirementNumber.SetNumber(trigger.limbMatchRequirement);
                displayRequirementNumber.SetColor(this.textMatchColor);
            }

        }

        /// <summary>
        /// Both parts run per rendered frame, so the vibration easing by vibrationIntensityStep
        /// depends on frame rate.
        /// </summary>
        void Update()
        {
            NumberFixedUpdate();
            VibrateFixedUpdate();
        }

        void NumberFixedUpdate()
        {
            if (!displayCountNumber)
                return;

            // The count is rewritten and given a small pop only when it differs from the trigger's
            // previous recorded count.
            if(trigger.validLimbCount != trigger.validLimbCountHistoryProperty.Prev)
            {
                displayCountNumber.SetNumber(trigger.validLimbCount);
                displayCountNumber.Pop(8, 1.08f);

            }

            // Colour priority: a match wins, then any valid limbs mean a conflict, and zero limbs
            // means the sleep colour.
            if(trigger.IsLimbMatch)
            {
                displayCountNumber.SetColor(textMatchColor);
            }
            else if(trigger.validLimbCount > 0)
            {
                displayCountNumber.SetColor(textConflictColor);
            }
            else
            {
                displayCountNumber.SetColor(textSleepColor);
            }
          
            // A medium pop plays once, on the frame the trigger's first inactive-frame counter
            // equals 1.
            if (trigger.stateInactiveFrames[0] == 1)
            {
                displayCountNumber.Pop(12, 1.2f);
            }
        }

        void VibrateFixedUpdate()
        {
            if (!displayVibration)
                return;

            var vibrationRuntime = 0.0f;
            if(trigger.state == CreatureLimbNumberMatchTriggerState.SLEEP)
            {
                if(trigger.sleepToAwakeFrameRuntime > 0)
                {
                    // sleepToAwakeFrameRuntime over sleepToAwakeFrame gives the progress. For
                    // example, 12 of 48 is 0.25, which gives Lerp(0.02, 0.1, 0.25) = 0.04 with the
                    // defaults.
                    float sleepRatio = trigger.sleepToAwakeFrameRuntime / (float)trigger.sleepToAwakeFrame;
                    vibrationRuntime =  Mathf.Lerp(vibrateIntensityMin, vibrateIntensityMax, sleepRatio);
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

            // Moves by at most vibrationIntensityStep per frame. The shake fades gradually once
            // the target drops to 0.
            vibrationIntensityRuntime = Mathf.MoveTowards(vibrationIntensityRuntime, vibrationRuntime, vibrationIntensityStep);

            if (vibrationIntensityRuntime > 0.0f)
            {
                displayVibration.SetVibrationIntensity(vibrationIntensityRuntime);
                displayVibration.SetVibrationFrameCountdown(2);
            }
        }
    }
}
