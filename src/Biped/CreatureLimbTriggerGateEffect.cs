/*
 * Adds sound, particle and shake feedback to a gate built on a MoveablePlatform and an optional
 * DelaySwitch. While the platform is at rest and the switch is counting down, it loops a rumble
 * sound, shows the move particle and shakes the vibration display, with strength following a curve
 * over the countdown. Once the platform moves, the rumble stops, the particle stays on, and start
 * and end sounds mark each movement. FixedUpdate runs the four parts each physics step, and they
 * share only the platform and switch state.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class CreatureLimbTriggerGateEffect : AOIBehaviour
    {
        public MoveablePlatform move;

        public SimpleDisplayVibration displayVibration;
        public DelaySwitch delaySwitch;

        public GameObject moveParticle;

        public float vibrateIntensityBase = 0.1f; // 0~3
        /// <summary>
        /// Sampled with countdown progress from 0 to 1. A new, empty curve evaluates to 0, so it
        /// needs keys before any shake appears.
        /// </summary>
        public AnimationCurve vibrateIntensityCurve = new AnimationCurve();

        public float vibrationIntensityStep = 0.01f;

        [NonSerialized]
        public float vibrationIntensityRuntime = 0;

        [NonSerialized]
        public bool vibrationSoundPlayTag = false;// to ensure once play

        [NonSerialized]
        public uint vibrationSoundId = 0;// for stop

        public string vibrationSoundName = "";

        public bool breakSoundTag = false;

        public string breakSoundName = "";

        [NonSerialized]
        public bool breakSoundPlayTag = false;

        public bool moveSoundTag = true;

        public string moveStartSoundName = "";

        public string moveEndSoundName = "";

        [NonSerialized]
        public bool moveSoundPlayTag = false;

        /// <summary>
        /// Only when nothing was assigned in the inspector does this fall back to a
        /// MoveablePlatform on this object, then on its children.
        /// </summary>
        public void Awake()
        {
            if (!move)
            {
                move = this.GetComponent<MoveablePlatform>();
                if (!move)
                {
                    move = this.GetComponentInChildren<MoveablePlatform>();
                }
            }
        }

 
        void FixedUpdate()
        {
            RumbleSoundFixedUpdate();
            VibrateFixedUpdate();
            MoveSoundFixedUpdate();
            ParticleFixedUpdate();
        }

        void RumbleSoundFixedUpdate()
        {
            // The rumble starts at most once per countdown because the tag guards the play call.
            // It is stopped by its stored id once the countdown reaches 0, the platform starts
            // moving, or move is missing. If there is no delaySwitch, a resting platform leaves
            // the rumble untouched.
            if (move != null && !move.isMoving)
            {
                if (delaySwitch != null)
                {
                   
                    if (delaySwitch.delayFrameCountdownRuntime > 0)
                    { 
                        if (!vibrationSoundPlayTag)
                        {
                            vibrationSoundPlayTag = true;
                            vibrationSoundId = MonoSingleton<SoundManager>.Instance.PlaySoundEffect(vibrationSoundName, this.gameObject);
                        }
                    }
                    else
                    {
                        if (vibrationSoundPlayTag)
                        {
                            vibrationSoundPlayTag = false;
                            MonoSingleton<SoundManager>.Instance.StopPlayingID(vibrationSoundId);
                        }
                    }
                }
            }
            else
            {
                if (vibrationSoundPlayTag)
                {
                    vibrationSoundPlayTag = false;
                    MonoSingleton<SoundManager>.Instance.StopPlayingID(vibrationSoundId);
                }
            }
        }

        void BreakSoundFixedUpdate()
        {
            if (!breakSoundTag)
                return;

            if (move.isMoving && !breakSoundPlayTag)
            {
                moveSoundPlayTag = true;
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(breakSoundName, this.gameObject);
            }
        }

        void MoveSoundFixedUpdate()
        {
            if (!moveSoundTag || move == null)
                return;

            // Plays the start sound on the first step the platform moves and the end sound on the
            // first step it is back at rest. moveSoundPlayTag records which one was played last,
            // so each fires once per movement.
            if (move != null && !move.isMoving)
            {
                if (moveSoundPlayTag)
                {
                    moveSoundPlayTag = false;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(moveEndSoundName, this.gameObject);
                }
            }
            else
            {
                if (!moveSoundPlayTag)
                {
                    moveSoundPlayTag = true;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(moveStartSoundName, this.gameObject);
                }
            }
        }


        void ParticleFixedUpdate()
        {
            if(!move)
                return;

            if(!moveParticle)
                return;

            bool active = false;

            // The particle is on throughout the countdown and the whole movement, and off
            // otherwise. This includes a resting platform with no delaySwitch.
            if (!move.isMoving)
            {
                if (delaySwitch != null && delaySwitch.delayFrameCountdownRuntime > 0)
                {
                    active = true;
                }
            }
            else
            {
                active = true;
            }

            moveParticle.SetActive(active);
                
        }

        void VibrateFixedUpdate()
        {
            if (!displayVibration)
                return;

            if (!move)
                return;

            var vibrationRuntime = 0.0f;

            if (!move.isMoving)
            {
                if (delaySwitch != null)
                {
                    if (delaySwitch.delayFrameCountdownRuntime > 0)
                    {
                        // ratio grows from 0 to 1 as the countdown runs out. With delayFrame 60
                        // and 15 frames left, ratio = 1 - 15/60 = 0.75, and the target is
                        // vibrateIntensityBase times the curve's value at 0.75.
                        float ratio = 1.0f - delaySwitch.delayFrameCountdownRuntime / (float)delaySwitch.delayFrame;
                        vibrationRuntime = vibrateIntensityBase * vibrateIntensityCurve.Evaluate(ratio);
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
            }
            else
            {
                vibrationRuntime = 0.0f;
            }
          
            // Moves toward the target by at most vibrationIntensityStep per step. The shake
            // therefore fades over several steps after the countdown ends or movement starts,
            // rather than cutting off.
            vibrationIntensityRuntime = Mathf.MoveTowards(vibrationIntensityRuntime, vibrationRuntime, vibrationIntensityStep);

            if (vibrationIntensityRuntime > 0.0f)
            {
                displayVibration.SetVibrationIntensity(vibrationIntensityRuntime);
                // While the value is above zero, the display is refreshed every step with a short
                // countdown. At 0 nothing is sent.
                displayVibration.SetVibrationFrameCountdown(2);
            }
        }
    }
}
