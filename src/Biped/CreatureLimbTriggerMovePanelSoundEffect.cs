/*
 * Plays sound events for a GamePlatform. Each frame it compares the platform's Ratio with its
 * recorded previous value. It fires a start event when the ratio leaves or reaches 0 and an end
 * event when it leaves or reaches 1, skipping events with empty names. Each physics step it keeps
 * a forward or a backward movement sound in step with isMoving and moveDirection. Two play tags
 * record which direction sound is running, so each start event is paired with one stop event,
 * including across a direction change.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class CreatureLimbTriggerMovePanelSoundEffect : AOIBehaviour
    {
        public CreatureLimbNumberMatchTrigger trigger;
        public GamePlatform platform;

        public string startForwardDirectionEventName = "";
        public string stopForwardDirectionEventName = "";
        [NonSerialized]
        public bool moveForwardSoundPlayTag = false;

        public string startBackwardDirectionEventName = "";
        public string stopBackwardDirectionEventName = "";
        [NonSerialized]
        public bool moveBackwardSoundPlayTag = false;

        public string startSoundEv = "";
        public string endSoundEv = "";

        //Consider Sound
        RecordHistoryProperty<float> platRatioHisotry = new RecordHistoryProperty<float>(10, 0f);

        public void Awake()
        {
        }

        void StartEndUpdate()
        {
            if (platform)
            {
                platRatioHisotry.Value = platform.Ratio;
                // Fires when either the previous or the current ratio is within 0.001 of 0 and
                // they differ by more than 0.001. For example, 0 then 0.05 as the platform
                // departs, or 0.05 then 0 as it arrives.
                if (platRatioHisotry.Prev <= 0.001f || platRatioHisotry.Current <= 0.001f)
                {
                    if (Mathf.Abs(platRatioHisotry.Current - platRatioHisotry.Prev) > 0.001f && !string.IsNullOrEmpty(startSoundEv))
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(startSoundEv, this.gameObject);
                    }
                }

                // The same test at the 1 end: 0.97 then 1, or 1 then 0.97, fires endSoundEv.
                if (platRatioHisotry.Value >= 0.999f || platRatioHisotry.Prev >= 0.999f)
                {
                    if (Mathf.Abs(platRatioHisotry.Value - platRatioHisotry.Prev) > 0.001f && !string.IsNullOrEmpty(endSoundEv) )
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(endSoundEv, this.gameObject);
                    }
                }
            }
        }
        void Update()
        {
            StartEndUpdate();
        }

        void FixedUpdate()
        {
            SoundFixedUpdate();
        }

        void SoundFixedUpdate()
        {
            if (platform == null)
                return;

            var moving = platform.isMoving;
            var direction = platform.moveDirection;

            // Only direction 1 counts as forward; any other value, such as -1 or 0, is treated as
            // backward.
            if (moving)
            {
                if (direction == 1)
                {
                    if (!moveForwardSoundPlayTag)
                    {
                        moveForwardSoundPlayTag = true;
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(startForwardDirectionEventName, this.gameObject);
                    }

                    // On a switch from backward to forward, the forward start and the backward
                    // stop are both sent in the same step.
                    if (moveBackwardSoundPlayTag)
                    {
                        moveBackwardSoundPlayTag = false;
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopBackwardDirectionEventName, this.gameObject);
                    }
                }
                else
                {
                    // The mirror case: a switch to backward stops the forward sound before
                    // starting the backward one.
                    if (moveForwardSoundPlayTag)
                    {
                        moveForwardSoundPlayTag = false;
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopForwardDirectionEventName, this.gameObject);
                    }

                    if (!moveBackwardSoundPlayTag)
                    {
                        moveBackwardSoundPlayTag = true;
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(startBackwardDirectionEventName, this.gameObject);
                    }
                }
            }
            else
            {
                // At rest, each direction sound still marked as playing gets one stop event. Later
                // idle steps send nothing because the tags are cleared.
                if (moveForwardSoundPlayTag)
                {
                    moveForwardSoundPlayTag = false;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopForwardDirectionEventName, this.gameObject);
                }

                if (moveBackwardSoundPlayTag)
                {
                    moveBackwardSoundPlayTag = false;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopBackwardDirectionEventName, this.gameObject);
                }
            }
        }
    }
}
