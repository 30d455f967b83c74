/*
 * Plays start and stop sounds for a moving platform and, while the move sound is on, feeds the
 * platform's speed into a sound parameter.
 */
using UnityEngine;

namespace Biped
{
    public class StonePlatformMoveEffect : AOIBehaviour
    {
        public string startMoveSampleName = "Play_StonePlatform_Start";
        public string stopMoveSampleName = "Play_StonePlatform_Stop";

        public string moveSpeedRTPCName = "StonePlatform";
        public float moveSpeedMin = 0.02f;
        public float moveSpeedMax = 0.5f;

        [System.NonSerialized]
        public float moveSpeedRTPCStep = 0.16f;

        [System.NonSerialized]
        public Rigidbody rig;
        [System.NonSerialized]
        public MoveablePlatform move;
        [System.NonSerialized]
        public bool moveSoundPlayTag;

        [System.NonSerialized]
        public float moveSpeedRTPCValue;

        void Awake()
        {
            rig = GetComponent<Rigidbody>();
            move = GetComponent<MoveablePlatform>();
        }

        void Update()
        {
            SoundUpdate();
        }

        void SoundUpdate()
        {
            if (!move)
            {
                return;
            }
            if (!rig)
            {
                return;
            }

            // Start fires once Ratio exceeds 0.001 and stop once it falls to zero or below, so
            // each plays once per movement.
            if (!moveSoundPlayTag)
            {
                if (move.Ratio > 0.001f)
                {
                    SoundManager.Instance.PlaySoundEffect(startMoveSampleName, this.gameObject);
                    moveSoundPlayTag = true;
                }
            }
            else
            {
                if (move.Ratio <= 0)
                {
                    SoundManager.Instance.PlaySoundEffect(stopMoveSampleName, this.gameObject);
                    moveSoundPlayTag = false;
                }
            }

            // Normalises the speed between moveSpeedMin and moveSpeedMax and moves the value by at
            // most moveSpeedRTPCStep per frame; a speed of 0.26 gives (0.26 − 0.02) / 0.48 = 0.5.
            // With the sound off the target is 0, and the value decays without being sent.
            this.moveSpeedRTPCValue = Mathf.MoveTowards(this.moveSpeedRTPCValue,
                moveSoundPlayTag ? 
                    Mathf.Clamp01((rig.velocity.magnitude - moveSpeedMin) / (moveSpeedMax - moveSpeedMin))
                : 0,
                moveSpeedRTPCStep);
            if (moveSoundPlayTag)
            {
                SoundManager.Instance.SetSoundRTPC(moveSpeedRTPCName, this.moveSpeedRTPCValue);
            }
        }
    }
}
