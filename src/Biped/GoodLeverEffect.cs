/*
 * Presents a GoodLever on each peer from its sync fields: it slides the handle model, vibrates the
 * controller of the creature holding the handle, and plays a sound when the gear changes. Each
 * Update runs animation, then vibration, then RecordUpdate, so the vibration checks compare the
 * current sync values with those recorded on the previous frame. RecordUpdate must stay last. It
 * needs a GoodLever on the same object and a Graphics/Handle/Model child path under it.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class GoodLeverEffect : MonoBehaviour
    {
        [NonSerialized, Header("Vibration")]
        public float accumulationVibrationIntensity = 0.2f;
        [NonSerialized] public int pullVibrationFrame = 18;
        [NonSerialized] public float breakVibrationLeftMotorIntensity = 1f;
        [NonSerialized] public float breakVibrationRightMotorIntensity = 1f;
        [NonSerialized] public int breakVibrationFrame = 18;
        
        [NonSerialized, Header("Handle")]
        public Vector3 handleModelActivatePosition = new Vector3(0f, -0.585f, 0.235f);
        [NonSerialized] public Vector3 handleModelDeactivatePosition = new Vector3(0f, -1.585f, 0.235f);
        [NonSerialized] public float handleModelPositionStep = 0.1f;
        
        [Header("Sound")]
        public string playGearChangeSound = "Play_obj_switch_toggle";
        
        [NonSerialized] public GoodLever goodLever;
        [NonSerialized] public Transform handleTrans;
        [NonSerialized] public bool supportTag;
        [NonSerialized] public bool breakHandleTagRecord;
        [NonSerialized] public int accumulationDirectionRecord;
        [NonSerialized] public int pullFrameCooldownTickRecord;
        [NonSerialized] public int gearIndexRecord;

        private void Awake()
        {
            goodLever = GetComponent<GoodLever>();
            handleTrans = goodLever.transform.Find("Graphics").Find("Handle").Find("Model");
            // Starting from the initial gear means no gear-change sound plays for the starting
            // position.
            gearIndexRecord = goodLever.startGearIndex;
        }

        private void Update()
        {
            AnimationUpdate();
            VibrationUpdate();
            RecordUpdate();
        }
        
        private void AnimationUpdate()
        {
            // handleAttachMat is only assigned in GoodLever.Init, so these guards skip the effect
            // until the lever is initialized.
            if (goodLever == null || goodLever.handleAttachMat == null || goodLever.supportPad == null)
            {
                return;
            }

            var targetPosition = Vector3.zero;
            if (goodLever.syncBreakHandleTag)
            {
                targetPosition =  handleModelActivatePosition;
            }
            else
            {
                if (goodLever.supportPad.attachMat.limbList.Count > 0)
                {
                    targetPosition =  handleModelActivatePosition;
                }
                else
                {
                    targetPosition =  handleModelDeactivatePosition;
                }
            }
            
            // The two handle positions are 1.0 apart in y, so at 0.1 per frame the model takes 10
            // frames to travel fully.
            handleTrans.localPosition = Vector3.MoveTowards(handleTrans.localPosition,
                targetPosition, handleModelPositionStep);
        }
        
        private void VibrationUpdate()
        {
            if (goodLever == null || goodLever.handleAttachMat == null)
            {
                return;
            }

            if (goodLever.syncBreakHandleTag)
            {
                // Break vibration fires only on the frame the synced break flag turns from false
                // to true.
                if (!breakHandleTagRecord && (goodLever.handleAttachMat.limbList.Count > 0))
                {
                    goodLever.handleAttachMat.limbList[0].creature.vibration.Vibrate(
                        breakVibrationFrame, breakVibrationLeftMotorIntensity, 
                        breakVibrationFrame, breakVibrationRightMotorIntensity, VibrationPriority.MEDIUM);
                }
            }
            else
            {
                // While accumulating, a 2-frame right-motor pulse is issued every frame, giving a
                // continuous light rumble.
                if (goodLever.syncAccumulationDirection != 0 && goodLever.handleAttachMat.limbList.Count > 0)
                {
                    goodLever.handleAttachMat.limbList[0].creature.vibration.Vibrate(
                        2, 0f, 2, accumulationVibrationIntensity, VibrationPriority.MEDIUM);
                }
                
                // A larger synced tick than last frame means a new gear shift.
                if (pullFrameCooldownTickRecord < goodLever.syncPullCooldownTick)
                {
                    if (goodLever.handleAttachMat.limbCount > 0)
                    {
                        goodLever.handleAttachMat.limbList[0].creature.vibration.Vibrate(
                            pullVibrationFrame, 1f, pullVibrationFrame, 1f, VibrationPriority.MEDIUM);
                    }
                }
            }
        }
        
        private void RecordUpdate()
        {
            if (goodLever == null || goodLever.handleAttachMat == null)
            {
                return;
            }

            // Any change of syncGearIndex plays the sound, whether it comes from the local tick or
            // from received state.
            if (gearIndexRecord != goodLever.syncGearIndex)
            {
                gearIndexRecord = goodLever.syncGearIndex;
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(playGearChangeSound, gameObject);
            }
            
            supportTag = goodLever.handleAttachMat.limbList.Count > 0;
            breakHandleTagRecord = goodLever.syncBreakHandleTag;
            accumulationDirectionRecord = goodLever.syncAccumulationDirection;
            pullFrameCooldownTickRecord = goodLever.syncPullCooldownTick;
        }
    }
}
