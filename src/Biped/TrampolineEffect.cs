/*
 * Plays a trampoline's bounce. Each frame it compares the Trampoline's boostTick with the last
 * value seen; a change restarts a scale animation on the listed bones and plays the bounce sound.
 * The bounce and sound steps run before TickUpdate stores the new value, so both see each change
 * exactly once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class TrampolineEffect : MonoBehaviour
    {
        [Header("Animation")]

        public List<Transform> boneTransList = new List<Transform>();
        public float bounceTime = 1.0f;
        public float bounceScale = 0.2f;
        public float bounceScaleSnap = 0.002f;

        public AnimationCurve bounceCurve = new AnimationCurve();
        public float bounceLerp = 0.2f;

        [Header("Sound")]

        public GameObject bounceSampleObj;
        [System.NonSerialized]
        public string bounceSampleName = "Play_obj_tape_trampoline_2x2_bump";

        [System.NonSerialized]
        public Vector3 bounceBoneScaleBase = Vector3.zero;
        [System.NonSerialized]
        public Trampoline trampoline;
        [System.NonSerialized]
        public bool bounceScaleSnapTag;
        [System.NonSerialized]
        public float bounceScaleRuntime;
        [System.NonSerialized]
        public float bounceTimeRuntime;
        [System.NonSerialized]
        private int bounceTickRecord;


        private void Awake()
        {
            trampoline = GetComponent<Trampoline>();

            if (boneTransList.Count > 0)
            {
                // All bones share the first bone's scale as their base.
                bounceBoneScaleBase = boneTransList[0].localScale;
            }
        }

        private void Update()
        {
            BounceUpdate();
            SoundUpdate();
            TickUpdate();
        }

        private void BounceUpdate()
        {
            if (!trampoline)
            {
                return;
            }


            if (boneTransList.Count == 0)
            {
                return;
            }

            if (bounceTickRecord != trampoline.boostTick)
            {
                bounceTimeRuntime = 0;
                bounceScaleSnapTag = false;
            }

            // A finished, snapped bounce does nothing until the next boostTick change.
            if (bounceTimeRuntime >= bounceTime && bounceScaleSnapTag)
            {
                return;
            }




            // Eases 20% per frame toward bounceScale times the curve at normalized time; starting
            // from 0 with a target of 0.2, it reaches 0.04 and then 0.072.
            bounceScaleRuntime = Mathf.Lerp(bounceScaleRuntime, bounceScale * bounceCurve.Evaluate(Mathf.Clamp01(bounceTimeRuntime / bounceTime)), bounceLerp);
            bounceTimeRuntime += Time.deltaTime;

            // After the curve ends, the offset is cut to 0 once it falls below bounceScaleSnap.
            if (bounceTimeRuntime >= bounceTime && bounceScaleRuntime < bounceScaleSnap)
            {
                bounceScaleRuntime = 0;
                bounceScaleSnapTag = true;
            }

            for (int q = 0; q < boneTransList.Count; q++)
            {
                // Only the X scale bounces; Y and Z stay at the base.
                boneTransList[q].localScale = bounceBoneScaleBase + new Vector3(bounceScaleRuntime, 0, 0);
            }
        }

        private void SoundUpdate()
        {
            if (!trampoline || !bounceSampleObj)
            {
                return;
            }

            if (bounceTickRecord != trampoline.boostTick)
            {
                // Plays on each frame that sees a new boostTick, so a body staying on the
                // trampoline can replay it.
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(bounceSampleName, bounceSampleObj);
            }


        }

        private void TickUpdate()
        {
            if (!trampoline)
            {
                return;
            }

            if (bounceTickRecord != trampoline.boostTick)
            {
                bounceTickRecord = trampoline.boostTick;
            }
        }
    }
}
