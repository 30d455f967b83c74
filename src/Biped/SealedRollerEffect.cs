/*
 * Drives sound and cover animation for a SealedRoller on every peer, reading only the roller's
 * synced fields on each rendered frame. Update waits until the roller is initialised. It then
 * eases each cover transform toward an angle derived from how long its cover has been open or
 * closed, drives the spin or roll loop from angular speed, and plays bump sounds as contactTick
 * advances. It also plays open or close sounds when cover states change, and finally records those
 * states for the next frame's comparison.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    public class SealedRollerEffect : AOIBehaviour
    {
        [Header("Spin Sound")]
        public GameObject spinSampleObj;
        [NonSerialized]
        public string spinStartSampleName = "Play_obj_roller_sealed_cycle_lp";
        [NonSerialized]
        public string spinStopSampleName = "Stop_obj_roller_sealed_cycle_lp";
        [NonSerialized]
        public string spinAngularSpeedRTPCName = "Roller_Broken_angle_speed";
        
        /// <summary>
        /// Angular speed that maps to the top of the spin RTPC range. The loop starts above the
        /// sleep threshold and stops at or below it.
        /// </summary>
        public float spinAngularSpeedMaxThreshold = 1f;
        public float spinAngularSpeedSleepThreshold = 0.02f;
        
        [Header("Bump Sound")]
        public GameObject bumpSampleObj;
        [NonSerialized]
        public string bumpSampleName = "Play_obj_roller_sealed_bumpdown";
        [NonSerialized]
        public string bumpVelocityRTPCName = "Roller_Sealed_bumpdown_velocity";
        /// <summary>
        /// The bump interval is base plus a random offset. Unity's integer Random.Range excludes
        /// the upper bound, so 30 and 15 give 15 to 44 ticks.
        /// </summary>
        [NonSerialized]
        public int bumpSamplePlayFrameBase = 30;
        [NonSerialized]
        public int bumpSamplePlayFrameFlucturate = 15;
        
        public float bumpVelocityMaxThreshold = 4.0f;
        
        [Header("Roll Sound")]
        public GameObject rollSampleObj;
        [NonSerialized]
        public string rollStartSampleName = "Play_obj_roller_sealed_roll_vibration_lp";
        [NonSerialized]
        public string rollStopSampleName = "Stop_obj_roller_sealed_roll_vibration_lp";
        [NonSerialized]
        public string rollAngularSpeedRTPCName = "Roller_Sealed_roll_speed";
        
        public float rollAngularSpeedMaxThreshold = 4f;
        public float rollAngularSpeedSleepThreshold = 0.02f;
        
        [NonSerialized]
        public string coverOpenSampleName = "Play_obj_roller_sealed_cover_open";
        [NonSerialized]
        public string coverCloseSampleName = "Play_obj_roller_sealed_cover_close";
        [Header("Cover Sound")]
        public GameObject[] coverSampleObjs = null;
        
        [Header("Cover")]
        public List<Transform> coverTransList = new List<Transform>();
        /// <summary>
        /// Closed angle about local Z. The open end of the sweep is coverAngle plus
        /// coverAngleExtend, which is 270 to 510 with these values.
        /// </summary>
        public float coverAngle = 270f;
        public float coverAngleExtend = 240f;
        /// <summary>
        /// Fraction of the remaining gap closed on each rendered frame, so the smoothing speed
        /// depends on frame rate.
        /// </summary>
        public float coverAngleLerp = 0.2f;
        public float coverOpenTime = 1f;
        public AnimationCurve coverOpenCurve = new AnimationCurve();
        public float coverCloseTime = 1f;
        public AnimationCurve coverCloseCurve = new AnimationCurve();

        /// <summary>
        /// Smoothed angle and last seen state per cover transform; Awake builds both with one entry
        /// per transform.
        /// </summary>
        [NonSerialized] public List<float> coverAngleList = new List<float>();
        [NonSerialized] public List<SealedRollerCoverState> coverStateRecordList = new List<SealedRollerCoverState>();
        [NonSerialized] public SealedRoller sealedRoller;
        [NonSerialized] public bool spinSampleEventPostTag;
        [NonSerialized] public bool rollSampleEventPostTag;
        /// <summary>
        /// A new bump sound needs contactTick to pass the tick recorded at the last bump by more
        /// than this interval.
        /// </summary>
        [NonSerialized] public int bumpSamplePlayFrame = 30;
        [NonSerialized] public int bumpSamplePlayTickRecord = 0;
        
        private void Awake()
        {
            this.sealedRoller = GetComponent<SealedRoller>();

            foreach (var cover in this.coverTransList)
            {
                this.coverAngleList.Add(this.coverAngle);
                this.coverStateRecordList.Add(SealedRollerCoverState.CLOSE);
            }

            // Any spin object assigned in the Inspector is replaced by the first child Rigidbody's
            // object.
            this.spinSampleObj = GetComponentInChildren<Rigidbody>().gameObject;

            this.bumpSamplePlayFrame = this.bumpSamplePlayFrameBase + 
                UnityEngine.Random.Range(-bumpSamplePlayFrameFlucturate, bumpSamplePlayFrameFlucturate);
        }

        private void Update()
        {
            if (!this.sealedRoller.IsInit()) { return; }

            AngleUpdate();

            RotateSoundUpdate();

            BumpSoundUpdate();
            
            // CoverSoundUpdate must run before PostRecordUpdate. It compares against last frame's
            // record, so recording first would hide every change.
            CoverSoundUpdate();

            PostRecordUpdate();
        }

        private void AngleUpdate()
        {
            if (!this.sealedRoller) { return; }
            if (this.coverTransList == null) { return; }
            // Covers are matched by index, so nothing animates unless both lists have the same
            // length.
            if (this.coverTransList.Count != this.sealedRoller.coverList.Count) { return; }
            
            for (int i = 0; i < this.sealedRoller.coverList.Count; i++)
            {
                if (this.coverTransList[i])
                {
                    var cover = this.sealedRoller.coverList[i];

                    float targetA = 0f;
                    if (cover.state == SealedRollerCoverState.OPEN)
                    {
                        // Seconds spent in the current cover state. With a fixed step of 0.02 and
                        // 25 frames open, p is 0.5, so the open curve is sampled at 0.5 for a
                        // coverOpenTime of 1. The close branch uses the same endpoints and relies
                        // on its own curve to move back.
                        float p = TimeCounter.FixedDeltaTime * cover.stateActiveFrames[(int)SealedRollerCoverState.OPEN];
                        targetA = Mathf.Lerp(this.coverAngle, this.coverAngle + this.coverAngleExtend, this.coverOpenCurve.Evaluate(Mathf.Clamp01(p / this.coverOpenTime)));
                    }
                    else
                    {
                        float p = TimeCounter.FixedDeltaTime * cover.stateActiveFrames[(int)SealedRollerCoverState.CLOSE];
                        targetA = Mathf.Lerp(this.coverAngle, this.coverAngle + this.coverAngleExtend, this.coverCloseCurve.Evaluate(Mathf.Clamp01(p / this.coverCloseTime)));
                        
                    }
                    this.coverAngleList[i] = Mathf.Lerp(this.coverAngleList[i], targetA, this.coverAngleLerp);
                    // Cover 0 faces yaw 90 and cover 1 faces yaw -90; the smoothed angle turns
                    // each about its local Z.
                    this.coverTransList[i].localRotation = Quaternion.Euler(180f, 90f - i * 180f, this.coverAngleList[i]);
                }
            }
        }

        private void RotateSoundUpdate()
        {
            if (!this.sealedRoller) { return; }
            if (!this.spinSampleObj) { return; }
            
            switch (this.sealedRoller.state)
            {
                case SealedRollerState.CONNECTED:
                    // A connected roller uses the spin loop and any other state uses the roll
                    // loop; both set their RTPC on spinSampleObj. Example: speed 0.5 gives 0.5 on
                    // the spin scale (max 1) but 0.125 on the roll scale (max 4).
                    if (sealedRoller.rigAngularVelocityMag > this.spinAngularSpeedSleepThreshold)
                    {
                        float rtpc = Mathf.Clamp01(this.sealedRoller.rigAngularVelocityMag / this.spinAngularSpeedMaxThreshold);
                        MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC(this.spinAngularSpeedRTPCName, rtpc, this.spinSampleObj);
                        // The post tag ensures start and stop events post once per crossing of the
                        // sleep threshold.
                        if (!this.spinSampleEventPostTag)
                        {
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(this.spinStartSampleName, this.spinSampleObj);
                            this.spinSampleEventPostTag = true;
                        }
                    }
                    else
                    {
                        if (this.spinSampleEventPostTag)
                        {
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(this.spinStopSampleName, this.spinSampleObj);
                            this.spinSampleEventPostTag = false;
                        }
                    }
                    break;
                default:
                    if (sealedRoller.rigAngularVelocityMag > this.rollAngularSpeedSleepThreshold)
                    {
                        float rtpc = Mathf.Clamp01(this.sealedRoller.rigAngularVelocityMag / this.rollAngularSpeedMaxThreshold);
                        MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC(this.rollAngularSpeedRTPCName, rtpc, this.spinSampleObj);
                        
                        if (!this.rollSampleEventPostTag)
                        {
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(this.rollStartSampleName, this.spinSampleObj);
                            this.rollSampleEventPostTag = true;
                        }
                    }
                    else
                    {
                        if (this.rollSampleEventPostTag)
                        {
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(this.rollStopSampleName, this.spinSampleObj);
                            this.rollSampleEventPostTag = false;
                        }
                    }
                    break;
            }
        }

        private void BumpSoundUpdate()
        {
            if (!this.sealedRoller || !this.bumpSampleObj) { return; }

            // Bumps sound only while the roll loop runs. Example: with a record of 100 and an
            // interval of 30, contactTick 131 plays and becomes the new record, while 130 would
            // not.
            if (this.rollSampleEventPostTag && sealedRoller.contactTick - this.bumpSamplePlayTickRecord > this.bumpSamplePlayFrame)
            {
                this.bumpSamplePlayFrame = this.bumpSamplePlayFrameBase + 
                    UnityEngine.Random.Range(-bumpSamplePlayFrameFlucturate, bumpSamplePlayFrameFlucturate);
                
                this.bumpSamplePlayTickRecord = sealedRoller.contactTick;

                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(bumpSampleName, this.bumpSampleObj);
            }
        }
        
        private void CoverSoundUpdate()
        {
            // Exactly two sound objects are required. Covers are indexed by the record list, so
            // coverList must hold at least as many entries.
            if (coverSampleObjs == null || coverSampleObjs.Length != 2) { return; }
            
            for (int i = 0; i < this.coverStateRecordList.Count; i++)
            {
                if (this.coverStateRecordList[i] != this.sealedRoller.coverList[i].state)
                {
                    if (this.sealedRoller.coverList[i].state == SealedRollerCoverState.OPEN)
                    {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(this.coverOpenSampleName, this.coverSampleObjs[i]);
                    }
                    else
                    {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(this.coverCloseSampleName, this.coverSampleObjs[i]);
                    }
                }
            }
        }

        private void PostRecordUpdate()
        {
            for (int i = 0; i < this.coverStateRecordList.Count; i++)
            {
                this.coverStateRecordList[i] = this.sealedRoller.coverList[i].state;
            }
        }
    }
}
