/*
 * Plays a start and a stop sound for a trampoline's build-up. It reads the
 * CreatureLimbNumberMatchTrigger, MoveablePlatform and RotatablePlatform found on this object in
 * Awake, and does nothing if any is missing. While the trigger is asleep and neither platform
 * moves, the start event fires once sleepToAwakeFrameRuntime becomes positive. The stop event
 * fires once it is back at 0. Both also require the trigger's first active-frame counter to exceed
 * thrillSamplePlayFrame.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class CreatureLimbTriggerTrampolineSoundEffect : AOIBehaviour
    {
        [NonSerialized]
        public CreatureLimbNumberMatchTrigger trigger;
        [NonSerialized]
        public MoveablePlatform move;
        [NonSerialized]
        public RotatablePlatform rotate;
        [NonSerialized]
        public CreatureLimbNumberMatchTriggerState stateRecord;
        [NonSerialized]
        public bool thrillSamplePlayTag = false;
        public string startThrillEventName = "";
        public string stopThrillEventName = "";

        [NonSerialized]
        public int thrillSamplePlayFrame = 68;
        void Awake()
        {
            trigger = this.GetComponent<CreatureLimbNumberMatchTrigger>();
            move = this.GetComponent<MoveablePlatform>();
            rotate = this.GetComponent<RotatablePlatform>();

        }

        void Update()
        {
            SoundFixedUpdate();
        }

        void SoundFixedUpdate()
        {
            if (!move)
                return;

            if (!rotate)
                return;

            if (!trigger)
                return;

            if (trigger.state == CreatureLimbNumberMatchTriggerState.SLEEP)
            {
                // thrillSamplePlayTag alternates the two events, so a start is never repeated
                // before its stop.
                if (!thrillSamplePlayTag)
                {
                    if (!move.isMoving && !rotate.isMoving &&
                            trigger.sleepToAwakeFrameRuntime > 0 && trigger.stateActiveFrames[0] > thrillSamplePlayFrame)
                    {
                        thrillSamplePlayTag = true;
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(startThrillEventName, this.gameObject);
                    }
                }
                else
                {
                    // Outside SLEEP nothing plays and the tag is kept. A pending stop waits until
                    // the trigger is asleep again with the platforms still.
                    if (!move.isMoving && !rotate.isMoving &&
                            trigger.sleepToAwakeFrameRuntime == 0 && trigger.stateActiveFrames[0] > thrillSamplePlayFrame)
                    {
                        thrillSamplePlayTag = false;
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopThrillEventName, this.gameObject);
                    }
                }
            }
            // Stored every frame, whichever state the trigger is in.
            stateRecord = trigger.state;
        }
    }
}
