/*
 * Turns a SparepartGenerator's state into door animations, wood sounds, saw particles and
 * controller rumble. Each frame, Update calls AnimUpdate and then SawEffectUpdate. AnimUpdate
 * compares the state of one followed anchor with the state it saw last, and fires animator
 * triggers and sound events only when that state changes. SawEffectUpdate watches the generator's
 * sawing flag, starting or stopping particles when it flips. prevState, curSawAnchor and
 * sawingHistory carry values from one frame to the next.
 */
using UnityEngine;

namespace Biped
{
    public class SparepartGeneratorEffect : AOIBehaviour
    {
        public Animator animator;

        public SparepartGenerator generator;

        /// <summary>
        /// Starts at the enum's default value, so on the first frame a trigger fires only if the
        /// followed anchor is in some other state.
        /// </summary>
        private SparepartAnchorState prevState;

        [ReadOnly]
        public SparepartAnchorState curState;

        private int prevSawAnchor;

        /// <summary>
        /// Index into generator.anchorList of the followed anchor. It starts at 0 and changes only
        /// when Close fires, so it can lag behind sawAnchorIndex until the followed anchor's own
        /// state changes.
        /// </summary>
        private int curSawAnchor;

        public VFXTrigger sawFX;

        public bool generateParticleTag = true;

        public string woodMoveSoundEv = "Play_SFX_Wood_Supplier";
        public string woodStopSoundEv = "Play_SFX_Wood_Sucker_Close";

        /// <summary>
        /// Not serialized, so these initializer values always apply and inspector edits are not
        /// kept.
        /// </summary>
        [System.NonSerialized]
        public int accumulationVibrationFrame = 4;
        [System.NonSerialized]
        public float accumulationVibrationLeftMotorIntensity = 0.4f;
        [System.NonSerialized]
        public float accumulationVibrationRightMotorIntensity = 0.4f;
        private HistoryProperty<bool> sawingHistory = new HistoryProperty<bool>(3, false);

        public void Awake()
        {
            // Replaces any inspector-assigned sawFX with the VFXTrigger on this GameObject. If
            // there is none, the sawFX checks below skip the particle calls.
            sawFX = GetComponent<VFXTrigger>();
        }

        /// <summary>
        /// Runs on every peer from the synced generator state and fires animator triggers only when
        /// the followed anchor's state changes.
        /// </summary>
        public void AnimUpdate()
        {
            // Without anchors the index below would be out of range. Returning here also leaves
            // prevState untouched.
            if (this.generator.anchorList.Count == 0)
            {
                return;
            }
            this.curState = this.generator.anchorList[curSawAnchor].state;

            if (this.prevState != this.curState)
            {
                // On assemble or anchor rotation the door closes and the effect switches to
                // following the new saw anchor.
                if (this.generator.isSparepartAssembleing || curSawAnchor != this.generator.sawAnchorIndex)
                {
                    animator.SetTrigger("Close");

                    this.prevSawAnchor = curSawAnchor;
                    this.curSawAnchor = this.generator.sawAnchorIndex;
                }
                else
                {
                    // Example: the followed anchor goes SAW to LOAD, so only Move and the move
                    // sound fire, and the door is not reopened.
                    if (this.curState == SparepartAnchorState.LOAD && this.prevState == SparepartAnchorState.SAW)
                    {
                        animator.SetTrigger("Move");
                        if (!string.IsNullOrEmpty(woodMoveSoundEv))
                        {
                            SoundManager.Instance.PlaySoundEffect(woodMoveSoundEv, gameObject);
                        }
                    }
                    else if (curState == SparepartAnchorState.SAW)
                    {
                        // Any change into SAW stops the wood, whatever state came before.
                        animator.SetTrigger("Stop");
                        if (!string.IsNullOrEmpty(woodStopSoundEv))
                        {
                            SoundManager.Instance.PlaySoundEffect(woodStopSoundEv, gameObject);
                        }
                    }
                    else if (this.curState == SparepartAnchorState.LOAD)
                    {
                        // Reached on entering LOAD from any state other than SAW. Move is added if
                        // the sparepart is already moving.
                        this.animator.SetTrigger("Open");

                        if (this.generator.isSparepartMoving())
                        {
                            this.animator.SetTrigger("Move");
                            if (!string.IsNullOrEmpty(woodMoveSoundEv))
                            {
                                SoundManager.Instance.PlaySoundEffect(woodMoveSoundEv, gameObject);
                            }
                        }
                    }
                }
                // Recorded after the checks above, so they still see the state it changed from.
                this.prevState = this.curState;
            }
        }

        public void Update()
        {
            AnimUpdate();
            SawEffectUpdate();
        }

        public void SawEffectUpdate()
        {
            // Stored before the check so that Prev holds last frame's value; particles start and
            // stop only on the edges, while vibration repeats every frame.
            sawingHistory.Value = generator.isSawIng;
            if (generator.isSawIng)
            {
                // Rumbles only the controller of the local player holding the saw.
                if (generator.saw.sawCreature && generator.saw.sawCreature.IsLocalPlayer)
                {
                    // Called every frame while sawing, with the same frame count for both motors,
                    // so the rumble lasts as long as the sawing.
                    generator.saw.sawCreature.vibration.Vibrate(accumulationVibrationFrame, accumulationVibrationLeftMotorIntensity, accumulationVibrationFrame, accumulationVibrationRightMotorIntensity, VibrationPriority.MEDIUM);
                }
                if (!sawingHistory.Prev)
                {
                    if (sawFX && generateParticleTag)
                    {
                        sawFX.PlayEffect();
                    }
                }
            }
            else
            {
                // Falling edge: the effect stops once, on the first frame after sawing ends.
                if (sawingHistory.Prev)
                {
                    if (sawFX && generateParticleTag)
                    {
                        sawFX.StopEffect();
                    }
                }
            }
        }
    }
}
