/*
 * Presents a fence as a door guarded by a robot, reacting to state changes of the Fence on the
 * same object. Update notices a new fence state and calls UpdateFace. UpdateFace closes the door
 * at once on DOWN, starts a timed opening on a DOWN-to-UP change, and sets the animator's Open
 * flag. When the timer runs out, the door and robot are hidden and a particle effect is shown,
 * while the robot animator is switched on after a random delay.
 */
using Biped;
using System;
using UnityEngine;

namespace Biped
{
    public class FenceRobotEffect : MonoBehaviour
    {
        [NonSerialized]
        public Fence fence = null;

        [NonSerialized]
        public FenceState fenceStateRecord = FenceState.DOWN;

        public float doorWidth = 2f;

        public float doorOpenAnimTime = 0.8f;

        public string playGateSoundEffectOn = "Play_obj_virtual_gate_on";

        public string playGateSoundEffectOff = "Play_obj_virtual_gate_off";

        /// <summary>
        /// Countdown in seconds for the opening, reset to doorOpenAnimTime each time an opening
        /// starts.
        /// </summary>
        private float doorOpenFadingTime = 0.8f;

        public Animator doorAnimator;

        public Animator robotAnimator;

        public Transform doorRoot;

        public Transform doorOpenEffect;

        /// <summary>
        /// True while an opening countdown is running; it is cleared when the countdown ends or the
        /// door closes.
        /// </summary>
        private bool doorOpenTag = false;

        private float robotAnimDelayTime;

        /// <summary>
        /// hasDown and hasUp hold the state seen on the previous UpdateFace call, so only real
        /// transitions start the opening or play the closing sound.
        /// </summary>
        private bool hasDown = false;

        private bool hasUp = false;

        void Awake()
        {
            this.fence = this.GetComponent<Fence>();
            this.fenceStateRecord = this.fence.startState;
            this.robotAnimator.enabled = false;
            // A random delay between 0 and the current clip's length; Update enables the animator
            // once the delay runs out.
            this.robotAnimDelayTime = UnityEngine.Random.Range(0f, this.robotAnimator.GetCurrentAnimatorStateInfo(0).length);
            var col = GetComponentInChildren<Collider>();
            // Only the x scale of the collider and the door root is set, so doorWidth widens the
            // door without changing its height or depth.
            col.transform.localScale = new Vector3(this.doorWidth, col.transform.localScale.y, col.transform.localScale.z);
            doorRoot.transform.localScale = new Vector3(this.doorWidth, doorRoot.localScale.y, doorRoot.localScale.z);
            this.doorOpenEffect.gameObject.SetActive(false);
            // Both flags are false at this point, so this first call neither starts an opening nor
            // plays the closing sound.
            this.UpdateFace();
        }

        void PlayDoorOpenAnim()
        {
            this.doorOpenTag = true;
            this.doorOpenFadingTime = this.doorOpenAnimTime;
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(playGateSoundEffectOn, gameObject);
        }

        void PlayDoorOpenAnimEnd()
        {
            this.doorOpenTag = false;
            this.doorAnimator.gameObject.SetActive(false);
            this.robotAnimator.transform.gameObject.SetActive(false);
            this.doorOpenEffect.transform.gameObject.SetActive(true);
            this.doorOpenEffect.GetComponentInChildren<ParticleSystem>().Play();
        }

        void PlayDoorCloseImm()
        {
            this.doorOpenTag = false;
            this.doorAnimator.gameObject.SetActive(true);
            this.robotAnimator.transform.gameObject.SetActive(true);
            this.doorOpenEffect.transform.gameObject.SetActive(false);
            this.doorOpenEffect.GetComponentInChildren<ParticleSystem>().Stop();
        }

        void UpdateFace()
        {
            if (this.fenceStateRecord == FenceState.DOWN)
            {//关门 上升 Open = false
                this.PlayDoorCloseImm();
            }
            
            if (this.hasDown && this.fenceStateRecord == FenceState.UP)
            {//开门 下降 Open = true
                this.PlayDoorOpenAnim();
            }




            if (this.fenceStateRecord == FenceState.UP)
            {
                this.doorAnimator.SetBool("Open", true);
            }
            else
            {
                this.doorAnimator.SetBool("Open", false);
                // The off sound plays only on an UP-to-DOWN change, since hasUp still holds the
                // previous state here.
                if (this.hasUp == true)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(this.playGateSoundEffectOff, gameObject);
                }
            }

            this.hasUp = this.fenceStateRecord == FenceState.UP;
            this.hasDown = this.fenceStateRecord == FenceState.DOWN;
        }

        void Update()
        {
            if (this.fenceStateRecord != this.fence.state)
            {
                this.fenceStateRecord = this.fence.state;
                this.UpdateFace();
            }

            this.robotAnimDelayTime -= Time.deltaTime;
            if (this.robotAnimDelayTime <= 0f && !this.robotAnimator.enabled)
            {
                this.robotAnimator.enabled = true;
            }

            if (this.doorOpenTag)
            {
                doorOpenFadingTime -= Time.deltaTime;
                // After doorOpenAnimTime seconds, the door is swapped for the particle effect.
                // PlayDoorCloseImm clears doorOpenTag, so a close during the countdown cancels it.
                if (this.doorOpenFadingTime <= 0f && this.doorAnimator.gameObject.activeInHierarchy)
                {
                    this.PlayDoorOpenAnimEnd();
                }
            }
        }
    }
}
