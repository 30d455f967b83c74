/*
 * Drives the scale and sound feedback of a rolling rock from values synced onto its RollingRock
 * component. Update does nothing until the rock reports it is initialized, then runs the scale,
 * respawn, roll and bump steps before PostRecordUpdate. That order matters because the respawn
 * step compares the current state with the one recorded on the previous frame, and recording first
 * would hide every state change. The roll loop uses rollSampleEventPostTag so its start and stop
 * events are posted once per transition rather than every frame.
 */
using System;
using UnityEngine;

namespace Biped {
    public class RollingRockEffect : AOIBehaviour {
        [Header("Scale")]
        public Transform scaleTrans;

        [NonSerialized]
        public float scaleStep = 0.08f;

        [Header("Respawn Sound")]
        public GameObject respawnSampleObj;

        [NonSerialized]
        public string respawnSampleName = "Play_SFX_BigBall_Spawn";

        [Header("Roll Sound")]
        public GameObject rollSampleObj;

        /// <summary>
        /// An angular speed at or above this maps to an RTPC value of 1. Speeds at or below
        /// rollAngularSpeedSleepThreshold count as not rolling and stop the loop.
        /// </summary>
        public float rollAngularSpeedMaxThreshold = 0.5f;
        public float rollAngularSpeedSleepThreshold = 0.01f;

        [NonSerialized]
        public string rollStartSampleName = "Play_obj_rockball_roll_lp";

        [NonSerialized]
        public string rollStopSampleName = "Stop_obj_rockball_roll_lp";

        [NonSerialized]
        public string rollAngularSpeedRTPCName = "rockball_roll_speed";

        [Header("Bump Sound")]
        public GameObject bumpSampleObj;

        [NonSerialized]
        public string bumpSampleName = "Play_obj_rockball_roll_bump_board";

        [NonSerialized]
        public string bumpVelocityRTPCName = "Roller_Sealed_bumpdown_velocity";

        [NonSerialized]
        public int bumpSamplePlayFrameBase = 30;

        [NonSerialized]
        public int bumpSamplePlayFrameFlucturate = 15;

        /// <summary>
        /// This is the bump-tick gap required before the next bump sound, and it is rerolled after
        /// each play. Integer Random.Range excludes its upper bound, so with a base of 30 and a
        /// fluctuation of 15 the next gap is 15 to 44.
        /// </summary>
        [NonSerialized]
        public int bumpSamplePlayFrame = 30;

        [NonSerialized]
        public RollingRock rollingRock;

        /// <summary>
        /// Written only by PostRecordUpdate at the end of each initialized Update, and read by
        /// RespawnSoundUpdate on the following frame.
        /// </summary>
        [NonSerialized]
        private RollingRockState rollingRockStateRecord;

        [NonSerialized]
        public bool rollSampleEventPostTag;

        /// <summary>
        /// Holds the synced bump tick at which the last bump sound played.
        /// </summary>
        [NonSerialized]
        public int bumpSamplePlayTickRecord;

        /// <summary>
        /// Update calls IsInit on this reference without a null check, so a RollingRock must sit on
        /// the same GameObject.
        /// </summary>
        private void Awake() {
            rollingRock = GetComponent<RollingRock>();
        }

        private void Update() {
            if(!rollingRock.IsInit()) {
                return;
            }
            ScaleUpdate();
            RespawnSoundUpdate();
            RollSoundUpdate();
            BumpSoundUpdate();
            PostRecordUpdate();
        }

        /// <summary>
        /// Grows toward full size while ALIVE and shrinks toward zero in any other state, at most
        /// scaleStep per frame, so a rock from zero needs 13 frames at 0.08 to reach 1.
        /// </summary>
        private void ScaleUpdate() {
            if(!rollingRock) {
                return;
            }
            if(!scaleTrans) {
                return;
            }
            if(rollingRock.syncState == RollingRockState.ALIVE) {
                scaleTrans.localScale = Vector3.MoveTowards(scaleTrans.localScale, Vector3.one, scaleStep);
                return;
            }
            scaleTrans.localScale = Vector3.MoveTowards(scaleTrans.localScale, Vector3.zero, scaleStep);
        }

        private void RespawnSoundUpdate() {
            if(!rollingRock) {
                return;
            }
            if(!respawnSampleObj) {
                return;
            }
            // Plays once, on the frame the state becomes ALIVE, not every frame while it stays
            // ALIVE.
            if(rollingRockStateRecord != rollingRock.syncState) {
                if(rollingRock.syncState == RollingRockState.ALIVE) {
                    SoundManager.Instance.PlaySoundEffect(respawnSampleName, respawnSampleObj);
                }
            }
        }

        private void RollSoundUpdate() {
            if(!rollingRock || !rollSampleObj) {
                return;
            }
            if(rollingRock.syncRigAngularSpeed > rollAngularSpeedSleepThreshold) {
                // With a max threshold of 0.5, an angular speed of 0.25 gives 0.5, and any speed
                // of 0.5 or more gives 1.
                float angularRatio = Mathf.Clamp01(rollingRock.syncRigAngularSpeed / rollAngularSpeedMaxThreshold);
                SoundManager.Instance.SetSoundRTPC(rollAngularSpeedRTPCName, angularRatio, rollSampleObj);
                // The RTPC is refreshed every rolling frame, but the start event is posted only on
                // the first frame above the sleep threshold.
                if(!rollSampleEventPostTag) {
                    SoundManager.Instance.PlaySoundEffect(rollStartSampleName, rollSampleObj);
                    rollSampleEventPostTag = true;
                }
            }
            else {
                if(rollSampleEventPostTag) {
                    SoundManager.Instance.PlaySoundEffect(rollStopSampleName, rollSampleObj);
                    rollSampleEventPostTag = false;
                }
            }
        }

        private void BumpSoundUpdate() {
            if(!rollingRock || !bumpSampleObj) {
                return;
            }
            // A bump sound needs the tick to advance strictly more than the current gap. For
            // example, a last play at tick 100 with a gap of 30 waits for tick 131.
            if(rollingRock.syncBumpTick - bumpSamplePlayTickRecord > bumpSamplePlayFrame) {
                bumpSamplePlayFrame = bumpSamplePlayFrameBase + UnityEngine.Random.Range(-bumpSamplePlayFrameFlucturate, bumpSamplePlayFrameFlucturate);
                bumpSamplePlayTickRecord = rollingRock.syncBumpTick;
                SoundManager.GetInstance().PlaySoundEffect(bumpSampleName, bumpSampleObj);
            }
        }

        private void PostRecordUpdate() {
            rollingRockStateRecord = rollingRock.syncState;
        }
    }
}
