/*
 * Drives the tape's visuals, controller rumble and sounds each rendered frame, using the GoodTape
 * on the same object and without changing its simulation. Update runs the base, bone, vibration
 * and sound steps first and RecordUpdate last. Vibration and sound detect sticking, release and
 * break by comparing the tape's current flags with the values recorded on the frame before. The
 * base follows the tape's single rigidbody and shrinks away after a break. The bone is pushed out
 * by the stretch offset, wobbles with progress and tilts toward the stretch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class GoodTapeEffect : AOIBehaviour
    {
        [Header("Reference")]
        public Transform boneTrans;
        public Transform baseTrans;
        /// <summary>
        /// Found in Awake on the same GameObject and read by every step.
        /// </summary>
        [NonSerialized] public GoodTape goodTape;
        
        [Header("Sound")]
        public string breakSampleName = "Play_obj_tape_single_break";
        public string releaseSampleName = "Play_obj_tape_single_release";
        public string stretchSampleName = "Play_obj_tape_single_stretch";

        [Header("Rotation")]
        public float extendAngle = 45f;

        [Header("Fluctuation")]
        public float extendFluctuation = 0.024f;
        public float extendFluctuationRate = 0.04f;
        
        /// <summary>
        /// Flags and creature list written by the previous frame's RecordUpdate.
        /// </summary>
        [NonSerialized] public bool breakTagRecord;
        [NonSerialized] public bool stickAccumulationTagRecord;
        [NonSerialized] public List<Creature> stickCreatureListRecord;
        [NonSerialized] public List<CreatureLimb> stickCreatureLimbListRecord;
        /// <summary>
        /// Rumble ranges interpolated by progress while sticking. The break values set the longer
        /// pulse given on release.
        /// </summary>
        [NonSerialized] public float stickAccumulationVibrationLeftMotorIntensityMax = 0.1f;
        [Header("Vibration")]
        [NonSerialized] public float stickAccumulationVibrationLeftMotorIntensityMin = 0f;
        [NonSerialized] public float stickAccumulationVibrationRightMotorIntensityMin = 0.1f;
        [NonSerialized] public float stickAccumulationVibrationRightMotorIntensityMax = 0.4f;
        [NonSerialized] public float breakVibrationLeftMotorIntensity = 1f;
        [NonSerialized] public float breakVibrationRightMotorIntensity = 1f;
        [NonSerialized] public int breakVibrationFrame = 24;
        
        [Header("Scale")]
        public float breakShrinkStep = 0.12f;

        /// <summary>
        /// Bone pose captured in Awake relative to the base.
        /// </summary>
        [NonSerialized] public Vector3 boneBasePosition = Vector3.zero;
        [NonSerialized] public Quaternion boneBaseRotation = Quaternion.identity;
        
        private void Awake()
        {
            goodTape = GetComponent<GoodTape>();

            // baseTrans must also be set here, because the rotation is taken relative to it.
            if (boneTrans)
            {
                boneBasePosition = boneTrans.localPosition;
                boneBaseRotation = Quaternion.Inverse(baseTrans.rotation) * boneTrans.rotation;
            }

            stickAccumulationTagRecord = false;
            stickCreatureListRecord = new List<Creature>();
            stickCreatureLimbListRecord = new List<CreatureLimb>();
        }

        /// <summary>
        /// RecordUpdate must stay last. If it ran earlier, every edge test would compare a value
        /// with itself.
        /// </summary>
        void Update()
        {
            BaseUpdate();
            BoneUpdate();
            VibrationUpdate();
            SoundUpdate();
            RecordUpdate();
        }

        private void BoneUpdate()
        {
            if (!goodTape || !boneTrans)
            {
                return;
            }

            float progressFactor = Mathf.Clamp01((float)goodTape.stickAccumulationFrameRuntime / goodTape.stickAccumulationBreakFrame);
            // One sine cycle per extendFluctuationRate (0.04) of progress. That is 25 cycles over
            // a full fill, or one cycle every 3.2 ticks with the default 80-tick break frame.
            float waveIndex = Mathf.Sin(2 * Mathf.PI * ((progressFactor / extendFluctuationRate) % 1));
            // The rest position, rotated with the base, plus the stretch offset.
            Vector3 targetPosition = this.baseTrans.position + this.baseTrans.TransformDirection(boneBasePosition) + goodTape.stickAccumulationJointShiftRuntime;
            // The wobble adds up to extendFluctuation (2.4%) of the stretch offset.
            boneTrans.position = targetPosition + goodTape.stickAccumulationJointShiftRuntime * extendFluctuation * waveIndex;
            
            Vector3 horizontalShift = Vector3.ProjectOnPlane(goodTape.stickAccumulationJointShiftRuntime, goodTape.extendDir);
            Vector3 verticalShift = Vector3.Project(goodTape.stickAccumulationJointShiftRuntime, goodTape.extendDir);
            float horizontalTightness = horizontalShift.magnitude / goodTape.extendHorizontalLength;
            float verticalTightness = verticalShift.magnitude / goodTape.extendVerticalLength;
            // Only the vertical part drives the tilt. For example, 0.1 of vertical stretch over
            // 0.15, times 1.5, reaches 1, which gives the full extendAngle of 45°.
            float totalTightness = verticalTightness * 1.5f;
            // The axis is perpendicular to both extendDir and the stretch, so the bone leans
            // toward the stretch. The tilt is applied in world space, ahead of the base rotation.
            Quaternion tiltRotation = Quaternion.AngleAxis(extendAngle * Mathf.Min(totalTightness, 1), Vector3.Cross(goodTape.extendDir, goodTape.stickAccumulationJointShiftRuntime).normalized);
            
            boneTrans.rotation = tiltRotation * this.baseTrans.rotation * boneBaseRotation;
        }

        private void BaseUpdate()
        {
            if (!goodTape || !baseTrans)
            {
                return;
            }

            // Copies the pose only when the tape has exactly one rigidbody.
            if (goodTape.rigList.Count == 1)
            {
                baseTrans.position = goodTape.rigList[0].position;
                baseTrans.rotation = goodTape.rigList[0].rotation;
            }

            // After a break the base shrinks. Otherwise its scale is reset to 1 if it is below 1,
            // for example when received state clears the break id.
            if (goodTape.breakTriggerIdx > 0)
            { 
                if (baseTrans.localScale.x > 0)
                {
                    baseTrans.localScale = Vector3.MoveTowards(baseTrans.localScale, Vector3.zero, breakShrinkStep);
                }
            }
            else if (baseTrans.localScale.x < 1)
            {
                baseTrans.localScale = new Vector3(1, 1, 1);
            }
        }

        private void VibrationUpdate()
        {
            // While sticking, each creature gets a short rumble every frame with intensity set by
            // progress. At progress 0.5 the left motor gets 0.05 and the right motor 0.25.
            if (stickAccumulationTagRecord)
            {
                foreach (var creature in stickCreatureListRecord)
                {
                    float progressFactor = (float)goodTape.stickAccumulationFrameRuntime / goodTape.stickAccumulationBreakFrame;
                    float leftMotorIntensity = Mathf.Lerp(stickAccumulationVibrationLeftMotorIntensityMin, stickAccumulationVibrationLeftMotorIntensityMax, progressFactor);
                    float rightMotorIntensity = Mathf.Lerp(stickAccumulationVibrationRightMotorIntensityMin, stickAccumulationVibrationRightMotorIntensityMax, progressFactor);
                    creature.vibration.Vibrate(2, leftMotorIntensity, 2, rightMotorIntensity, VibrationPriority.MEDIUM);
                }
            }

            // On the release frame, each creature gets a 24-length pulse at full intensity.
            if (stickAccumulationTagRecord && !goodTape.stickAccumulationTag)
            {
                foreach (var creature in stickCreatureListRecord)
                {       
                    creature.vibration.Vibrate(breakVibrationFrame, breakVibrationLeftMotorIntensity, breakVibrationFrame, breakVibrationRightMotorIntensity, VibrationPriority.MEDIUM);
                }
            }
        }

        private void SoundUpdate()
        {
            // While the tape is whole, the stretch sound plays when sticking starts and the
            // release sound when it stops.
            if (goodTape.breakTriggerIdx == 0)
            {
                if (!stickAccumulationTagRecord && goodTape.stickAccumulationTag)
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(this.stretchSampleName, base.gameObject);
                }

                if (stickAccumulationTagRecord && !goodTape.stickAccumulationTag)
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(this.releaseSampleName, base.gameObject);
                }
            }
            else
            {
                // The break sound plays once, on the first frame the break is seen.
                if (!breakTagRecord)
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(this.breakSampleName, base.gameObject);
                }
            }
        }

        private void RecordUpdate()
        {
            breakTagRecord = goodTape.breakTriggerIdx != 0;
            stickAccumulationTagRecord = goodTape.stickAccumulationTag;
        
            // The creature list is rebuilt each frame without duplicates, so a creature with two
            // limbs on the tape is rumbled only once.
            stickCreatureListRecord.Clear();
            foreach (var attach in goodTape.attachLimbList)
            {
                var limb = attach.attach.creature.limbs[attach.limbIndex];
                if (!stickCreatureListRecord.Contains(limb.creature))
                {
                    stickCreatureListRecord.Add(limb.creature);
                }
                if (!stickCreatureLimbListRecord.Contains(limb))
                {
                    stickCreatureLimbListRecord.Add(limb);
                }
            }
        }
    }
}
