/*
 * Drives the client-side presentation of a color block cluster: scale fades, sounds and a
 * world-space icon. Once the cluster is initialised, each Update compares the cluster's state and
 * its blocks' attach update ticks with values recorded on the previous frame. It fires effects on
 * any difference and only then stores the new values in RecordUpdate, so RecordUpdate must stay
 * last.
 */
using System;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class ColorBlockClusterEffect : AOIBehaviour
    {
        [Header("Sound")]
        [NonSerialized]
        public string sleepSampleName = "Play_obj_colorblock_disappear";
        [NonSerialized]
        public string wakeUpSampleName = "Play_obj_colorblock_appear";

        [Header("Area")]
        public CreatureCountChecker popChatAwakeChecker;

        [NonSerialized]
        public CreatureWorldSpaceIcon worldSpaceIcon;
        [NonSerialized]
        public ColorBlockCluster colorBlockCluster;
        [NonSerialized]
        public List<SimpleDisplayScaleFade> scaleFadeList;

        /// <summary>
        /// Cluster state as of the previous frame. Its default is the enum's zero value, so the
        /// first Update may see a change.
        /// </summary>
        [NonSerialized]
        public ColorBlockClusterState colorBlockStateRecord;
        /// <summary>
        /// Highest limbCountUpdateTick already reacted to; the icon trembles only when a newer tick
        /// appears.
        /// </summary>
        [NonSerialized]
        public int colorBlockAttachTickRecord;

        void Awake()
        {
            worldSpaceIcon = GetComponentInChildren<CreatureWorldSpaceIcon>();
            colorBlockCluster = GetComponent<ColorBlockCluster>();
            scaleFadeList = new List<SimpleDisplayScaleFade>(GetComponentsInChildren<SimpleDisplayScaleFade>());
        }

        void Update()
        {
            if(!colorBlockCluster.IsInit())
            {
                return;
            }

            ChatUpdate();
            ScaleUpdate();
            SoundUpdate();

            RecordUpdate();
        }

        void ScaleUpdate()
        {
            if (!colorBlockCluster || scaleFadeList == null)
            {
                return;
            }

            if (colorBlockStateRecord == colorBlockCluster.state)
            {
                return;
            }

            // PREVANISH still counts as visible, so the fade-out starts at VANISH, the same state
            // in which the cluster turns its colliders off.
            if (colorBlockCluster.state == ColorBlockClusterState.APPEAR || colorBlockCluster.state == ColorBlockClusterState.AWAKE || colorBlockCluster.state == ColorBlockClusterState.PREVANISH)
            {
                foreach(var scaleFade in scaleFadeList)
                {
                    scaleFade.Appear();
                }
            }
            else
            {
                foreach(var scaleFade in scaleFadeList)
                {
                    scaleFade.Disappear();
                }
            }
        }

        void ChatUpdate()
        {
            if (!worldSpaceIcon || !popChatAwakeChecker)
            {
                return;
            }

            // The icon is shown only while at least one creature is inside the checker area and
            // the cluster is appearing or awake; otherwise Sleep is called every frame.
            if (popChatAwakeChecker.creatureCount > 0 && (colorBlockCluster.state == ColorBlockClusterState.APPEAR || colorBlockCluster.state == ColorBlockClusterState.AWAKE))
            {
                worldSpaceIcon.Display();
            }
            else
            {
                worldSpaceIcon.Sleep();
            }

            // Newest limbCountUpdateTick among blocks that have at least one limb, or -1 when no
            // block is occupied. Example: record 40 with block ticks 42 and 45 makes the icon
            // tremble, and RecordUpdate then stores 45.
            int maxRecordTick = -1;
            foreach (var colorBlock in colorBlockCluster.colorBlockList)
            {
                if (colorBlock.attachMat && colorBlock.attachMat.limbCount > 0)
                {
                    if(colorBlock.attachMat.limbCountUpdateTick > maxRecordTick)
                    {
                        maxRecordTick = colorBlock.attachMat.limbCountUpdateTick;
                    }
                }
            }
            if(colorBlockAttachTickRecord < maxRecordTick)
            {
                worldSpaceIcon.Tremble();
            }
        }

        void SoundUpdate()
        {
            if (colorBlockStateRecord == colorBlockCluster.state)
            {
                return;
            }

            // The appear sound plays on entering APPEAR, and the disappear sound on entering
            // PREVANISH, preVanishFrame ticks before the colliders go away.
            if (colorBlockCluster.state == ColorBlockClusterState.APPEAR)
            {
                SoundManager.Instance.PlaySoundEffect(wakeUpSampleName, gameObject);
            }
            else if (colorBlockCluster.state == ColorBlockClusterState.PREVANISH)
            {
                SoundManager.Instance.PlaySoundEffect(sleepSampleName, gameObject);
            }
        }

        void RecordUpdate()
        {
            // Repeats ChatUpdate's scan so the record advances even when the icon or checker is
            // missing; the record only ever grows.
            int maxRecordTick = -1;
            foreach (var colorBlock in colorBlockCluster.colorBlockList)
            {
                if (colorBlock.attachMat && colorBlock.attachMat.limbCount > 0)
                {
                    if (colorBlock.attachMat.limbCountUpdateTick > maxRecordTick)
                    {
                        maxRecordTick = colorBlock.attachMat.limbCountUpdateTick;
                    }
                }
            }
            if (colorBlockAttachTickRecord < maxRecordTick)
            {
                colorBlockAttachTickRecord = maxRecordTick;
            }

            if(colorBlockStateRecord != colorBlockCluster.state)
            {
                colorBlockStateRecord = colorBlockCluster.state;
            }
        }
    }
}
