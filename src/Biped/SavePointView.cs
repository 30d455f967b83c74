/*
 * Drives a save point's visuals from the SavePointArea on the same object. Each frame Update
 * compares the area's Saved flag with the last value it saw, and acts only when the flag changes.
 * On a change to saved it sets the animator's "Save" bool, plays the particles and plays the save
 * sound; on a change back it stops them. Because lastSaveState starts false, an area that is
 * already saved when first updated fires the save effects once.
 */
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(SavePointArea))]
    public class SavePointView : AOIBehaviour
    {
        private SavePointArea savePointArea;
        public Animator animator;
        public ParticleSystem saveParticle;
        public string saveSound;
        /// <summary>
        /// Last Saved value seen by Update; without it the effects would restart every frame
        /// instead of once per change.
        /// </summary>
        private bool lastSaveState = false;

        private void Awake()
        {
            savePointArea = GetComponent<SavePointArea>();
            Logger.Assert(saveParticle  != null, "invalid save point view", this.gameObject);

        }

        void DoSaveAnim()
        {
            animator.SetBool("Save", true);
            saveParticle.Play(true);            
        }

        void DoUnSaveAnim()
        {
            animator.SetBool("Save", false);
            saveParticle.Stop(true);
        }

        public void Update()
        {
            // Missing references make every frame return early, so changes to Saved are not
            // recorded until both are assigned.
            if (animator == null || saveParticle == null)
                return;
            if (savePointArea.Saved != lastSaveState)
            {
                if (savePointArea.Saved)
                {
                    DoSaveAnim();
                    //play the save sound
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(saveSound, gameObject);
                }
                else
                {
                    DoUnSaveAnim();
                }
                // Recorded after the effects run, so the next change is measured from this frame's
                // value.
                lastSaveState = savePointArea.Saved;
            }
        }
    }
}
