/*
 * Plays a one-shot sound each time the Timeline on the same object enters the state where its
 * playRef is 2, and another when it leaves that state; Awake must fetch the Timeline before Update
 * runs.
 */
using UnityEngine;

namespace Biped
{
    public class GearOnWallEffect : MonoBehaviour
    {
        public Timeline gearTimeLine;

        public string runingSound;
        public string stopRuningSound;

        /// <summary>
        /// Records which side of the playRef == 2 test the previous frame was on, so each sound
        /// fires once per change rather than every frame.
        /// </summary>
        bool isSoundPlay = false;
        public void Update()
        {
            if (gearTimeLine.playRef == 2 && !isSoundPlay)
            {
                isSoundPlay = true;
                if (!string.IsNullOrEmpty(runingSound))
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(runingSound, gameObject);
                }
            }
            else if (gearTimeLine.playRef != 2 && isSoundPlay)
            {
                isSoundPlay = false;
                if (!string.IsNullOrEmpty(stopRuningSound))
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopRuningSound, gameObject);
                }
            }
        }

        public void Awake()
        {
            gearTimeLine = GetComponent<Timeline>();
        }
    }
}
