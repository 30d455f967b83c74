/*
 * Drives the visuals and sounds of a color platform from the ColorVanishObject on the same object,
 * which holds the platform's state and color tag index. Awake caches that object, the effect
 * components under the Core and ProjectSensor children and an optional popchat instance, and Start
 * paints the blocks with the starting color. Each frame, once the vanish object reports IsInit,
 * the update steps compare its current state and tag index with the values recorded on the
 * previous frame. They fire scale fades, trembles, flashes, color changes and sounds only when a
 * value has changed. RecordUpdate runs last, so every earlier step sees the previous frame's
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class ColorPlatformEffect : MonoBehaviour
    {
        //-- basic
        [Header("Popchat")]
        public GameObject popchatPrefab;
        public Transform popchatAnchorTrans;
        /// <summary>
        /// Distance handed to CreatureRegister.IsNearestInDistance2D together with the rig position
        /// when deciding whether the popchat shows.
        /// </summary>
        [NonSerialized] public float popchatActivateDistance = 8f;

        //-- sound
        [Header("Sound")]
        [NonSerialized] public string sleepSampleName = "Play_obj_colorplatform_disappear";
        /// <summary>
        /// Event names passed to SoundManager.PlaySoundEffect: wake-up plays on entering APPEAR,
        /// sleep plays on entering VANISH, and color change plays on any tag index change.
        /// </summary>
        [NonSerialized] public string wakeUpSampleName = "Play_obj_colorplatform_appear";
        [NonSerialized] public string colorChangeSampleName = "Play_obj_colorplatform_highlight";

        //-- temp variable
        [NonSerialized] public ColorVanishObject vanishObject = null;
        /// <summary>
        /// Read only in Start for its startPlayerTagIndex; when it is absent the blocks keep
        /// whatever color they already had.
        /// </summary>
        [NonSerialized] public ColorPlatform colorPlatform = null;
        [NonSerialized] public List<SimpleDisplayScaleFade> projectSensorScaleFadeList = null;
        [NonSerialized] public List<SimpleDisplayScaleFade> blockScaleFadeList = null;
        [NonSerialized] public List<SimpleDisplayEmissionColorFlash> blockEmissionFlashList = null;
        [NonSerialized] public List<SimpleDisplayColorTransition> blockColorTransitionList = null;
        [NonSerialized] public List<SimpleDisplayScaleTremble> blockScaleTrembleList = null;
        [NonSerialized] public Animator popchatAnimator = null;
        /// <summary>
        /// Block colors indexed by player tag index, so 0 and 1 are the only valid indexes.
        /// </summary>
        public static Color[] COLORS = new Color[]{new Color(14f / 255f, 163f / 255f, 176f / 255f, 1f), new Color(210f / 255f, 86f / 255f, 109f / 255f, 1f)};


        //-- record
        [NonSerialized] public ColorVanishObjectState vanishObjectStateRecord;
        /// <summary>
        /// Together with vanishObjectStateRecord, holds the previous frame's values and is written
        /// only by RecordUpdate. Both start at 0, so a first updated frame with nonzero values
        /// counts as a change.
        /// </summary>
        [NonSerialized] public int playerTagIndexRecord;
        [NonSerialized] public bool popchatAppearTag = false;
        /// <summary>
        /// Starts at -1 so that the first PopchatUpdate sees a change unless CurTagIndex is -1.
        /// </summary>
        [NonSerialized] public int popchatPlayerTagIndex = -1;

        //-- init logic component
        private void Awake()
        {
            // Requires direct children named Core and ProjectSensor, because the results of
            // transform.Find are used without a null check.
            vanishObject = GetComponent<ColorVanishObject>();
            colorPlatform = GetComponent<ColorPlatform>();
            var core = transform.Find("Core");
            blockScaleFadeList = new List<SimpleDisplayScaleFade>(core.GetComponentsInChildren<SimpleDisplayScaleFade>());
            blockEmissionFlashList = new List<SimpleDisplayEmissionColorFlash>(core.GetComponentsInChildren<SimpleDisplayEmissionColorFlash>());
            blockColorTransitionList = new List<SimpleDisplayColorTransition>(core.GetComponentsInChildren<SimpleDisplayColorTransition>());
            blockScaleTrembleList = new List<SimpleDisplayScaleTremble>(core.GetComponentsInChildren<SimpleDisplayScaleTremble>());
            var projectSensor = transform.Find("ProjectSensor");
            projectSensorScaleFadeList = new List<SimpleDisplayScaleFade>(projectSensor.GetComponentsInChildren<SimpleDisplayScaleFade>());
            if(popchatPrefab && popchatAnchorTrans)
            {
                // The popchat is spawned at the anchor and parented to it, so it follows the
                // platform. Without both prefab and anchor, popchatAnimator stays null and
                // PopchatUpdate does nothing.
                var popchatObj = GameObject.Instantiate(popchatPrefab,popchatAnchorTrans.position,Quaternion.identity);
                popchatObj.transform.parent = popchatAnchorTrans;
                popchatAnimator = popchatObj.GetComponent<Animator>();
            }
        }

        private void Start()
        {
            if(colorPlatform)
            {
                foreach(var curTransition in blockColorTransitionList)
                {
                    // Clamp keeps an out-of-range start index usable: with two colors, 5 becomes 1
                    // and -1 becomes 0.
                    curTransition.SetColor(COLORS[Mathf.Clamp(colorPlatform.startPlayerTagIndex,0,COLORS.Length-1)]);
                }
            }
        }

        //-- frame update
        private void Update()
        {
            // No step runs and no record is taken until vanishObject.IsInit reports true.
            if(!vanishObject.IsInit())
            {
                return;
            }
            PopchatUpdate();
            SensorUpdate();
            ScaleUpdate();
            TrembleUpdate();
            FlashUpdate();
            ColorUpdate();
            SoundUpdate();
            // Must stay last: the steps above detect changes against these records, and refreshing
            // them earlier would hide every change.
            RecordUpdate();
        }

        //-- logic update
        private void PopchatUpdate()
        {
            if(!vanishObject)
            {
                return;
            }
            if(!popchatAnimator)
            {
                return;
            }

            // The popchat is wanted only while the platform is appearing or awake and a creature
            // qualifies through IsNearestInDistance2D.
            bool popchatAppear = false;
            if(vanishObject.state == ColorVanishObjectState.APPEAR || vanishObject.state == ColorVanishObjectState.AWAKE)
            {
                if(CreatureRegister.IsNearestInDistance2D(vanishObject.rig.position,popchatActivateDistance))
                {
                    popchatAppear = true;
                }
            }
            // Clips play only when the wanted visibility flips, so a running appear or disappear
            // clip is not restarted every frame.
            if(popchatAppearTag != popchatAppear)
            {
                if(popchatAppear)
                {
                    popchatAnimator.Play("colorplatformpopchat_appear");
                }
                else
                {
                    popchatAnimator.Play("colorplatformpopchat_disappear");
                }
                popchatAppearTag = popchatAppear;
            }

            // A tag change switches to the boy or girl clip. Any other index is only recorded and
            // leaves the current clip playing.
            int playerTagIndex = vanishObject.CurTagIndex;
            if(playerTagIndex != popchatPlayerTagIndex)
            {
                if(playerTagIndex == Creature.INDEX_TAG_PLAYER_BOY)
                {
                    popchatAnimator.Play("colorplatformpopchat_boy");
                }
                else if(playerTagIndex == Creature.INDEX_TAG_PLAYER_GIRL)
                {
                    popchatAnimator.Play("colorplatformpopchat_girl");
                }
                popchatPlayerTagIndex = playerTagIndex;

            }
        }
        private void SensorUpdate()
        {
            if(!vanishObject)
            {
                return;
            }

            // Indexes the effect list by the trigger count, so ProjectSensor must hold at least as
            // many scale fades as box colliders. Each fade shows while its trigger is enabled.
            for(int i = 0; i < vanishObject.projectSenseBoxTriggerList.Count; ++i)
            {
                if(vanishObject.projectSenseBoxTriggerList[i].enabled)
                {
                    projectSensorScaleFadeList[i].Appear();
                }
                else
                {
                    projectSensorScaleFadeList[i].Disappear();
                }
            }
        }
        /// <summary>
        /// Acts only on a state change. APPEAR, AWAKE, PREVANISH and PRECHALLENGE all show the
        /// blocks, so they stay visible through the warning before vanishing. Any other state, such
        /// as ASLEEP or VANISH, hides them.
        /// </summary>
        private void ScaleUpdate()
        {
            if(!vanishObject)
            {
                return;
            }
            if(blockScaleFadeList == null)
            {
                return;
            }

            if(vanishObjectStateRecord == vanishObject.state)
            {
                return;
            }
            if(vanishObject.state == ColorVanishObjectState.APPEAR || vanishObject.state == ColorVanishObjectState.AWAKE)
            {
                foreach(var curScaleFade in blockScaleFadeList)
                {
                    curScaleFade.Appear();
                }
            }
            else if(vanishObject.state == ColorVanishObjectState.PREVANISH || vanishObject.state == ColorVanishObjectState.PRECHALLENGE)
            {
                foreach(var curScaleFade in blockScaleFadeList)
                {
                    curScaleFade.Appear();
                }
            }
            else
            {
                foreach(var curScaleFade in blockScaleFadeList)
                {
                    curScaleFade.Disappear();
                }
            }
        }
        /// <summary>
        /// Tremble, flash, color and the color sound all fire in the same frame whenever
        /// CurTagIndex differs from the recorded index.
        /// </summary>
        private void TrembleUpdate()
        {
            if(!vanishObject)
            {
                return;
            }

            int curPlayerTagIndex = vanishObject.CurTagIndex;
            if(playerTagIndexRecord == curPlayerTagIndex)
            {
                return;
            }

            foreach(var curScaleTremble in blockScaleTrembleList)
            {
                curScaleTremble.Tremble();
            }
        }
        private void FlashUpdate()
        {
            if(!vanishObject)
            {
                return;
            }

            int curPlayerTagIndex = vanishObject.CurTagIndex;
            if(playerTagIndexRecord == curPlayerTagIndex)
            {
                return;
            }

            foreach(var curEmissionFlash in blockEmissionFlashList)
            {
                curEmissionFlash.Flash();
            }
        }
        private void ColorUpdate()
        {
            if(!vanishObject)
            {
                return;
            }
            int curPlayerTagIndex = vanishObject.CurTagIndex;
            if(playerTagIndexRecord == curPlayerTagIndex)
            {
                return;
            }

            foreach(var curColorTransition in blockColorTransitionList)
            {
                // CurTagIndex indexes the two-entry COLORS array directly here, so it must be 0 or
                // 1.
                curColorTransition.SetColor(COLORS[curPlayerTagIndex]);
            }
        }
        /// <summary>
        /// Sounds are attached to the rig's GameObject. Only transitions into APPEAR or VANISH make
        /// a sound, and a tag change in the same frame adds the color sound.
        /// </summary>
        private void SoundUpdate()
        {
            if(!vanishObject)
            {
                return;
            }
            if(vanishObjectStateRecord != vanishObject.state)
            {
                if(vanishObject.state == ColorVanishObjectState.APPEAR)
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(wakeUpSampleName,vanishObject.rig.gameObject);
                }
                else if(vanishObject.state == ColorVanishObjectState.VANISH)
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(sleepSampleName,vanishObject.rig.gameObject);
                }
            }
            int curPlayerTagIndex = vanishObject.CurTagIndex;
            if(playerTagIndexRecord != curPlayerTagIndex)
            {
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(colorChangeSampleName,vanishObject.rig.gameObject);
            }
        }
        private void RecordUpdate()
        {
            if(!vanishObject)
            {
                return;
            }

            playerTagIndexRecord = vanishObject.CurTagIndex;
            vanishObjectStateRecord = vanishObject.state;
        }

    }

}
