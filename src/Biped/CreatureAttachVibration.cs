/*
 * Vibrates the controller when a hand grabs or lets go. Each Tick compares the left and right
 * limbs' attach syncStateInt with its previous value. A change from 0 to non-zero plays that
 * hand's attach settings, and a change to 0 plays its detach settings. Settings come from
 * virbrationParams, with index 0 for the left hand and 1 for the right. Init creates them, so Init
 * has to run before the first Tick.
 */
using Biped;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Biped
{
    /// <summary>
    /// 振动攀爬的组件
    /// </summary>
    public class CreatureAttachVibration : CreatureComponent
    {
        public override CreatureComponentType ComponentType { get { return CreatureComponentType.CCT_AttachViration; } }
        /// <summary>
        /// Both entries are null until Init fills them.
        /// </summary>
        public AttachVirbrationParam[] virbrationParams = new AttachVirbrationParam[2];   // 0左手 1右手
       
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id,tickID);
            virbrationParams[0]= new AttachVirbrationParam();
            virbrationParams[1]= new AttachVirbrationParam();
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            AttachVibrationFixedUpdate();
        }

        /// <summary>
        /// 攀爬palm振动
        /// </summary>
        void AttachVibrationFixedUpdate()
        {
            // Nothing happens while the value is unchanged. A switch between two non-zero values
            // matches neither branch and gives no vibration.
            if (creature.leftLimb.attach.syncStateInt != creature.leftLimb.attach.syncStateIntHistoryProperty.Prev)  //左手
            {
                if (creature.leftLimb.attach.syncStateInt != 0 && creature.leftLimb.attach.syncStateIntHistoryProperty.Prev == 0)
                {
                    OnLeftAttach();
                }
                else if (creature.leftLimb.attach.syncStateInt == 0)
                {
                    OnLeftDeattach();
                }
            }

            if (creature.rightLimb.attach.syncStateInt != creature.rightLimb.attach.syncStateIntHistoryProperty.Prev) //右手
            {
                if (creature.rightLimb.attach.syncStateInt != 0 && creature.rightLimb.attach.syncStateIntHistoryProperty.Prev == 0)
                {
                   OnRightAttach();
                }
                else if (creature.rightLimb.attach.syncStateInt == 0)
                {
                    OnRightDeattach();
                }
            }
        }

        void OnLeftAttach()
        {
            // The same frame count and intensity go to both motor slots of Vibrate, so one hand's
            // grab drives both motors at MEDIUM priority.
            creature.vibration.Vibrate(virbrationParams[0].attachMotorFrame, virbrationParams[0].attachVirbrationIntensity, virbrationParams[0].attachMotorFrame, virbrationParams[0].attachVirbrationIntensity,
            VibrationPriority.MEDIUM);
        }

        void OnRightAttach()
        {
            creature.vibration.Vibrate(virbrationParams[1].attachMotorFrame, virbrationParams[1].attachVirbrationIntensity, virbrationParams[1].attachMotorFrame, virbrationParams[1].attachVirbrationIntensity, VibrationPriority.MEDIUM);
        }

        void OnLeftDeattach()
        {
            creature.vibration.Vibrate(virbrationParams[0].deattachMotorFrame, virbrationParams[0].deattachVirbrationIntensity, virbrationParams[0].deattachMotorFrame, virbrationParams[0].deattachVirbrationIntensity, VibrationPriority.MEDIUM);
        }

        void OnRightDeattach()
        {
            creature.vibration.Vibrate(virbrationParams[1].deattachMotorFrame, virbrationParams[1].deattachVirbrationIntensity, virbrationParams[1].deattachMotorFrame, virbrationParams[1].deattachVirbrationIntensity, VibrationPriority.MEDIUM);
        }
    }
}
