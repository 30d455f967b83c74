/*
 * Plays seesaw sounds each frame from values that GoodSeesaw computes on the authority or receives
 * from it. Once GoodSeesaw reports it is initialised, Update sets a spin RTPC from angular speed
 * and fires a bump sound when bumpCollisionEnterTick rises. It then drives each player's cliff
 * RTPC and start/stop events, and finally records the bump tick. That last step must follow the
 * bump check so that each rise plays only once.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class GoodSeesawEffect : AOIBehaviour
    {
        [NonSerialized]
        public GoodSeesaw goodSeesaw;
        
        [Header("Spin")]
        public GameObject spinSampleObj;
        public string spinSampleName = "Play_obj_SeesawPanel_x2_balance_lp";
        public string spinSampleAngularSpeedRTPCName = "SeesawPanel_angle_Speed";
        public float spinAngularSpeedThreshold = 1f;
        [NonSerialized]
        public bool spinSampleEventPostTag = false;
        
        [Header("Bump")]
        public GameObject bumpSampleObj;
        public string bumpSampleName = "Play_obj_SeesawPanel_x2_bumpdown";
        [NonSerialized]
        public int bumpCollisionEnterTickRecord = 0;
        
        [Header("Cliff")]
        public string creatureCliffyRTPCName = "Seesaw_Angle";
        [NonSerialized]
        public bool[] creatureCliffTriggerEventPostTags = new bool[2];
        
        public bool debugTag = false; 

        private void Awake()
        {
            goodSeesaw = GetComponent<GoodSeesaw>();
        }

        private void Update()
        {
            if (!goodSeesaw.IsInit())
            {
                return;
            }
            
            SpinSoundUpdate();
            BumpSoundUpdate();
            CreatureSoundUpdate();
            PostRecordUpdate();
        }

        private void SpinSoundUpdate()
        {
            if (!goodSeesaw || !spinSampleObj)
            {
                return;
            }
            // Angular speed divided by the threshold and clamped: 0.5 rad/s with a threshold of 1
            // gives 0.5, and anything at or above 1 gives 1.
            var progress = Mathf.Clamp01(goodSeesaw.rigAngularVelocityMag / spinAngularSpeedThreshold);
            MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC(spinSampleAngularSpeedRTPCName, progress, spinSampleObj);
            // The looping event is posted once; later frames only update its RTPC.
            if (!spinSampleEventPostTag)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(spinSampleName, spinSampleObj);
                spinSampleEventPostTag = true;
            }
        }
        
        private void BumpSoundUpdate()
        {
            if (!goodSeesaw || !bumpSampleObj)
            {
                return;
            }
            // Comparing with the value recorded in the previous frame plays one sound per
            // increase; a first frame that sees a nonzero tick also plays.
            if (bumpCollisionEnterTickRecord < goodSeesaw.bumpCollisionEnterTick)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(bumpSampleName, bumpSampleObj);
            }
        }
        
        /// <summary>
        /// For each player slot, sets the shared cliff ratio on the creature's core rig object and
        /// posts the start and stop events only on changes. creatureCliffTriggerEventPostTags
        /// remembers that a start was posted, so start fires once per stretch on the cliff and stop
        /// fires only after a start.
        /// </summary>
        private void CreatureSoundUpdate()
        {
            if (!goodSeesaw)
            {
                return;
            }

            if (goodSeesaw.creatureList == null)
            {
                return;
            }
            for (int i = 0; i < 2; i++)
            {
                if (goodSeesaw.creatureList[i] == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(creatureCliffyRTPCName))
                {
                    continue;
                }
                MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC(creatureCliffyRTPCName, goodSeesaw.creatureCliffRatio,goodSeesaw.creatureList[i].core.coreRig.gameObject);
                var landEff =  goodSeesaw.creatureList[i].GetCreatureComponent(CreatureComponentType.CCT_LandSoundEffect) as CreatureLandSoundEffect;
                if (landEff)
                {
                    if (goodSeesaw.creatureCliffTriggerStartTags[i])
                    {
                        if (!creatureCliffTriggerEventPostTags[i])
                        {
                            creatureCliffTriggerEventPostTags[i] = true;
                            landEff.PlaySoundEffectManual(landEff.materialSwitch_seesaw);
                        }
                    }
                    else if (goodSeesaw.creatureCliffTriggerEndTags[i] && creatureCliffTriggerEventPostTags[i])
                    {
                        creatureCliffTriggerEventPostTags[i] = false;
                        landEff.PlaySoundEffectManual(landEff.materialSwitch_seesaw_stop);
                    }
                }
            }
        }
        
        private void PostRecordUpdate()
        {
            bumpCollisionEnterTickRecord = goodSeesaw.bumpCollisionEnterTick;
        }
    }
}
