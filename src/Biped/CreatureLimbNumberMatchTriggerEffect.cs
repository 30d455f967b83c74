/*
 * Each physics step reads the public fields of a CreatureLimbNumberMatchTrigger and drives three
 * optional displays from them: a number showing validLimbCount, coloured by match, conflict or
 * none; a platform colour blended between the sleep and awake colours along the progress of the
 * current transition counter; and a vibration that grows as the SLEEP to AWAKE counter fills. It
 * only reads the trigger and never changes it. Each display is skipped when it is unassigned, but
 * the trigger itself is always read.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Biped
{
    public class CreatureLimbNumberMatchTriggerEffect : MonoBehaviour
    {
        public CreatureLimbNumberMatchTrigger trigger;

        // Display Text
        public SimpleDisplayText displayText;
        public Color textSleepColor = Color.white;
        public Color textMatchColor = Color.white;
        public Color textConflictColor = Color.white;

        // Display Platform
        public SimpleDisplayMeshRenderer displayPlatform;
        [NonSerialized]
        public float vibrationIntensityRuntime = 0;
        public Color platformSleepColor = Color.white;
        public Color platformAwakeColor = Color.white;
        public AnimationCurve platformSleepToAwakeColorCurve = new AnimationCurve();
        public AnimationCurve platformAwakeToSleepColorCurve = new AnimationCurve();

        // Display Vibration
        public SimpleDisplayVibration displayVibration;
        public float vibrateIntensityMin = 0.02f;
        public float vibrateIntensityMax = 0.1f;
        public float vibrationIntensityStep = 0.01f;

        private void FixedUpdate()
        {
            TextUpdate();
            PlatformUpdate();
            VibrateUpdate();
        }

        private void TextUpdate()
        {
            if (!displayText) return;
            // The number is compared as text so that the small pop plays only on the step the
            // shown number changes, not on every step.
            if (trigger.validLimbCount.ToString() != displayText.textMesh.text)
            {
                displayText.SetTextByNumber(trigger.validLimbCount);
                displayText.Pop(8, 1.08f);
            }
            // The colour follows the same priority as the trigger's status: a match first, then
            // conflict if any limbs are present, otherwise the sleep colour.
            if (trigger.IsLimbMatch)
            {
                displayText.SetColor(textMatchColor);
            }
            else if (trigger.validLimbCount > 0)
            {
                displayText.SetColor(textConflictColor);
            }
            else
            {
                displayText.SetColor(textSleepColor);
            }

            // This is true only during the first tick after the state with integer value 0 stops
            // being current, so the larger pop plays once per change.
            if (trigger.stateInactiveFrames[0] == 1)
            {
                displayText.Pop(12, 1.2f);
            }
        }

        private void PlatformUpdate()
        {
            if (!displayPlatform) return;
            float alpha = 0;
            if (trigger.state == CreatureLimbNumberMatchTriggerState.SLEEP)
            {
                // Progress is the counter divided by its target: 6 of 12 evaluates the curve at
                // 0.5, and the resulting alpha blends from the sleep colour toward the awake
                // colour.
                alpha = platformSleepToAwakeColorCurve.Evaluate((float)trigger.sleepToAwakeFrameRuntime / (float)trigger.sleepToAwakeFrame);
            }
            else
            {
                alpha = platformAwakeToSleepColorCurve.Evaluate((float)trigger.awakeToSleepFrameRuntime / (float)trigger.awakeToSleepFrame);
            }
            displayPlatform.SetColor(Color.Lerp(platformSleepColor, platformAwakeColor, alpha));

            if (trigger.stateInactiveFrames[0] == 1)
            {
                displayPlatform.Flash();
            }
        }

        private void VibrateUpdate()
        {
            if (!displayVibration) return;

            float vibrationIntensityTarget = 0;
            if (trigger.state == CreatureLimbNumberMatchTriggerState.SLEEP)
            {
                // Vibration builds only while a SLEEP to AWAKE countdown is running. With defaults
                // and 6 of 12 ticks done, the target is Lerp(0.02, 0.1, 0.5) = 0.06. Once AWAKE,
                // the target is 0.
                if (trigger.sleepToAwakeFrameRuntime > 0)
                {
                    float alpha = (float)trigger.sleepToAwakeFrameRuntime / (float)trigger.sleepToAwakeFrame;
                    vibrationIntensityTarget = Mathf.Lerp(vibrateIntensityMin, vibrateIntensityMax, alpha);
                }
                else
                {
                    vibrationIntensityTarget = 0;
                }
            }
            else
            {
                vibrationIntensityTarget = 0;
            }
            // The intensity moves toward the target by at most one step per physics step: going
            // from 0 to 0.06 with a step of 0.01 takes 6 steps. Once it reaches 0 the display is
            // no longer refreshed.
            vibrationIntensityRuntime = Mathf.MoveTowards(vibrationIntensityRuntime, vibrationIntensityTarget, vibrationIntensityStep);
            if(vibrationIntensityRuntime > 0)
            {
                displayVibration.SetVibrationIntensity(vibrationIntensityRuntime);
                displayVibration.SetVibrationFrameCountdown(2);
            }
        }
    }
}
