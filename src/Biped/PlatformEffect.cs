/*
 * Plays presentation feedback for a GamePlatform once per frame. SoundUpdate turns the platform's
 * isMoving and moveDirection into start and stop sound events, with one flag per direction so each
 * start fires once and is later matched by a stop. StartEndEffect follows the platform's Ratio
 * from frame to frame and fires start effects when the ratio leaves or reaches about zero, and end
 * effects when it leaves or reaches about one. Awake falls back to a GamePlatform on the same
 * object when none is assigned.
 */
using Biped;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    public class PlatformEffect : AOIBehaviour
    {
        public GamePlatform platform;
        /// <summary>
        /// Set only at runtime by SoundUpdate: true while a forward or backward start sound has
        /// been played and its stop is still due.
        /// </summary>
        [System.NonSerialized]
        public bool moveForwardSoundPlayTag;
        [System.NonSerialized]
        public bool moveBackwardSoundPlayTag;

        public string startForwardDirectionEventName = "";
        public string stopForwardDirectionEventName = "";

        public string startBackwardDirectionEventName = "";
        public string stopBackwardDirectionEventName = "";

        /// <summary>
        /// Per-frame history of the platform ratio; Prev is the previous frame's ratio and is used
        /// to detect crossing the end thresholds.
        /// </summary>
        RecordHistoryProperty<float> platRatioHisotry = new RecordHistoryProperty<float>(10, 0);

        public UnityEvent onStart;
        public UnityEvent onEnd;

        public VFXTrigger startFx;
        public VFXTrigger endFx;
        public string startSoundEv;
        public string endSoundEv;

        public void Awake()
        {
            if (!platform)
            {
                // Used only when nothing was assigned in the inspector.
                platform = GetComponent<GamePlatform>();
            }
        }

        // Update is called once per frame
        public void Update()
        {
            // Sounds are updated before start and end effects within the same frame.
            SoundUpdate();
            StartEndEffect();
        }

        public void StartEndEffect()
        {
            if (platform)
            {
                platRatioHisotry.Value = platform.Ratio;

                // The start branch fires when either frame is at or below 0.001 and the ratio
                // changed by more than 0.001. Going from 0 to 0.05 fires it, and so does returning
                // from 0.05 to 0, so leaving and reaching the start both count.
                if (platRatioHisotry.Prev <= 1e-3f || platRatioHisotry.Current <= 1e-3f)
                {
                    if (Mathf.Abs(platRatioHisotry.Current - platRatioHisotry.Prev) > 1e-3f)
                    {
                        if (startFx)
                        {
                            startFx.PlayEffect();
                        }

                        if (onStart != null)
                        {
                            onStart.Invoke();
                        }

                        if (!string.IsNullOrEmpty(startSoundEv))
                        {
                            SoundManager.Instance.PlaySoundEffect(startSoundEv, gameObject);
                        }
                    }
                }

                // The end threshold is checked the same way, so going from 0.95 to 1 or from 1
                // back to 0.95 both fire. Here onEnd runs before the effect, while the start
                // branch plays its effect before onStart.
                if (platRatioHisotry.Value >= 0.999f || platRatioHisotry.Prev >= 0.999f)
                {
                    if (Mathf.Abs(platRatioHisotry.Value - platRatioHisotry.Prev) > 1e-3f)
                    {
                        if (onEnd != null)
                        {
                            onEnd.Invoke();
                        }

                        if (endFx)
                        {
                            endFx.PlayEffect();
                        }

                        if (!string.IsNullOrEmpty(endSoundEv))
                        {
                            SoundManager.Instance.PlaySoundEffect(endSoundEv, gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only transitions emit events. While motion continues in one direction, the flags stay
        /// set and nothing is played again.
        /// </summary>
        void SoundUpdate()
        {
            if (platform == null)
            {
                return;
            }

            var isMoving = platform.isMoving;
            var direction = platform.moveDirection;
            if (isMoving)
            {
                // Forward motion starts the forward sound once and stops a backward sound left
                // over from a direction change.
                if (direction == 1)
                {
                    if (!moveForwardSoundPlayTag)
                    {
                        moveForwardSoundPlayTag = true;
                        SoundManager.Instance.PlaySoundEffect(startForwardDirectionEventName, gameObject);
                    }

                    if (moveBackwardSoundPlayTag)
                    {
                        moveBackwardSoundPlayTag = false;
                        SoundManager.Instance.PlaySoundEffect(stopBackwardDirectionEventName, gameObject);
                    }
                }
                else
                {
                    // Any other direction while moving, in practice -1, is treated as backward and
                    // mirrors the forward branch.
                    if (moveForwardSoundPlayTag)
                    {
                        moveForwardSoundPlayTag = false;
                        SoundManager.Instance.PlaySoundEffect(stopForwardDirectionEventName, gameObject);
                    }

                    if (!moveBackwardSoundPlayTag)
                    {
                        moveBackwardSoundPlayTag = true;
                        SoundManager.Instance.PlaySoundEffect(startBackwardDirectionEventName, gameObject);
                    }
                }
            }
            else
            {
                // When the platform stops, whichever direction sound is flagged gets its stop
                // event.
                if (moveForwardSoundPlayTag)
                {
                    moveForwardSoundPlayTag = false;
                    SoundManager.Instance.PlaySoundEffect(stopForwardDirectionEventName, gameObject);
                }

                if (moveBackwardSoundPlayTag)
                {
                    moveBackwardSoundPlayTag = false;
                    SoundManager.Instance.PlaySoundEffect(stopBackwardDirectionEventName, gameObject);
                }
            }

        }
    }
}
