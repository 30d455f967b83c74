/*
 * Drives a door's displays from a CreatureLimbNumberMatchTrigger. One decal shows the required
 * limb count, set once in Awake. Another shows the current valid limb count, coloured for a match,
 * a conflict or no limbs. A vibration display shakes while the trigger is asleep and counting
 * toward waking. Both updates run every physics step, and each is skipped when its display is
 * unassigned. The trigger itself is used without a check, so it must be assigned.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class CreatureLimbTriggerDoorEffect : MonoBehaviour
    {
        public CreatureLimbNumberMatchTrigger trigger;

        public SimpleMoveObject move;

        public SimpleDisplayNumberDecal displayRequirementNumber;

        public SimpleDisplayNumberDecal displayCountNumber;

        public SimpleDisplayVibration displayVibration;

        public Color textSleepColor = Color.white;

        public Color textMatchColor = Color.white;

        public Color textConflictColor = Color.white;

        [Header("SoundEvent")]
        public string startVibration;
        public float rumbleVolumeMin = 0.0f;
        public float rumbleVolumeMax = 1.0f;

        private uint vibrationEventID = 0;

        public float vibrateIntensityMin = 0.02f; // 0~3
        public float vibrateIntensityMax = 0.1f; // 0~3
        public float vibrationIntensityStep = 0.01f;

        /// <summary>
        /// Smoothed intensity actually sent to the vibration display. It moves toward each step's
        /// target by at most vibrationIntensityStep.
        /// </summary>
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

        void FixedUpdate()
        {
            NumberFixedUpdate();
            VibrateFixedUpdate();
        }

        void NumberFixedUpdate()
        {
            if (!displayCountNumber)
                return;

            // The number is rewritten and popped only on a step where the count differs from the
            // trigger's previous recorded value.
            if(trigger.validLimbCount != trigger.validLimbCountHistoryProperty.Prev)
            {
                displayCountNumber.SetNumber(trigger.validLimbCount);
                displayCountNumber.Pop(8, 1.08f);

            }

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
          
            // A larger pop fires only on the step when the trigger's first inactive-frame counter
            // equals exactly 1, so it does not repeat while that counter keeps growing.
            if (trigger.stateInactiveFrames[0] == 1)
            {
                displayCountNumber.Pop(24, 1.5f);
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
                    // The target grows with sleepToAwakeFrameRuntime. For example, 30 of 60 frames
                    // gives ratio 0.5, and Lerp(0.02, 0.1, 0.5) = 0.06 with the defaults. Lerp
                    // clamps ratios above 1.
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

            // With the default step of 0.01, rising from 0 to 0.06 takes six steps. Falling back
            // to 0 after the trigger wakes is just as gradual.
            vibrationIntensityRuntime = Mathf.MoveTowards(vibrationIntensityRuntime, vibrationRuntime, vibrationIntensityStep);

            if (vibrationIntensityRuntime > 0.0f)
            {
                displayVibration.SetVibrationIntensity(vibrationIntensityRuntime);
                // Intensity and a short countdown are renewed every step while the value is above
                // zero. At 0 nothing is sent, and the display is left to run out its last
                // countdown.
                displayVibration.SetVibrationFrameCountdown(2);
            }
        }
    }
}
