/*
 * Plays sounds and scale fades for changes in a ColorVanishObject's state. SoundUpdate and
 * ScaleUpdate compare vanishObject.state with the state recorded on the previous frame, and
 * RecordUpdate stores the new state last. Each effect therefore fires once per change, not every
 * frame.
 */
using System;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class ColorClusterEffect : AOIBehaviour
    {
        [Header("Sound")]
        [NonSerialized]
        public string sleepSampleName = "Play_obj_colorblock_disappear";
        [NonSerialized]
        public string wakeUpSampleName = "Play_obj_colorblock_appear";

        [NonSerialized]
        public ColorVanishObject vanishObject;
        [NonSerialized]
        public List<SimpleDisplayScaleFade> scaleFadeList;

        /// <summary>
        /// Previous frame's state. Its default is the enum's zero value, so the first frame may see
        /// a change.
        /// </summary>
        [NonSerialized]
        public ColorVanishObjectState vanishObjectStateRecord;

        void Awake()
        {
            vanishObject = GetComponent<ColorVanishObject>();
            scaleFadeList = new List<SimpleDisplayScaleFade>(GetComponentsInChildren<SimpleDisplayScaleFade>());
        }

        void Update()
        {
            SoundUpdate();
            ScaleUpdate();

            RecordUpdate();
        }

        void SoundUpdate()
        {
            if (vanishObjectStateRecord == vanishObject.state)
            {
                return;
            }

            // The appear sound plays on entering APPEAR and the disappear sound on entering
            // VANISH; ColorBlockClusterEffect plays its disappear sound at PREVANISH instead.
            if (vanishObject.state == ColorVanishObjectState.APPEAR)
            {
                SoundManager.Instance.PlaySoundEffect(wakeUpSampleName, gameObject);
            }
            else if (vanishObject.state == ColorVanishObjectState.VANISH)
            {
                SoundManager.Instance.PlaySoundEffect(sleepSampleName, gameObject);
            }
        }

        void ScaleUpdate()
        {
            if (!vanishObject || scaleFadeList == null)
            {
                return;
            }

            if (vanishObjectStateRecord == vanishObject.state)
            {
                return;
            }

            // PREVANISH still counts as visible; every other state fades the parts out.
            if (vanishObject.state == ColorVanishObjectState.APPEAR || vanishObject.state == ColorVanishObjectState.AWAKE || vanishObject.state == ColorVanishObjectState.PREVANISH)
            {
                foreach (var scaleFade in scaleFadeList)
                {
                    scaleFade.Appear();
                }
            }
            else
            {
                foreach (var scaleFade in scaleFadeList)
                {
                    scaleFade.Disappear();
                }
            }
        }

        void RecordUpdate()
        {
            if(!vanishObject)
            {
                return;
            }

            vanishObjectStateRecord = vanishObject.state;
        }
    }
}
