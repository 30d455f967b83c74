/*
 * Presents a single leash on each client from SimpleSingleLeash and SimpleRope state: it plays
 * sounds, stretches segment visuals, staggers scale fades and vibrates the owner's controller.
 * InitializeUpdate first maps each rope segment to a child graphic, and every other step returns
 * early until that succeeds. Connect sound and vibration fire on state changes, detected by
 * comparing leash.state with stateRecord, which RecordUpdate refreshes at the end of Update. The
 * swing sound runs only for the local player and drives a parameter that rises with tangential
 * swing speed and eases back to zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class SimpleSingleLeashEffect : MonoBehaviour
    {
        [Header("Sound")]
        [System.NonSerialized]
        public string connectSoundName = "Play_SFX_Rope_Extend";

        [Header("Swing Sound")]
        [System.NonSerialized]
        public string swingBoySound = "Play_Ono_Aku_Swing";
        [System.NonSerialized]
        public string swingGirlSound = "Play_Ono_Sila_Swing";
        [System.NonSerialized]
        public string swingSpeedRTPC = "Swing_Angle";
        [System.NonSerialized]
        public float swingSoundRandomThreshold = 0.25f;
        [System.NonSerialized]
        public float swingSoundDotThresholdMin = -1f;
        [System.NonSerialized]
        public float swingSoundDotThresholdMax = -0.9f;
        [System.NonSerialized]
        public float swingSoundExtendRatioThreshold = 0.98f;
        [System.NonSerialized]
        public float swingSoundCooldownTime = 1.2f;
        [System.NonSerialized]
        public float swingSoundSpeedThresholdMin = 4.8f;
        [System.NonSerialized]
        public float swingSoundSpeedThresholdMax = 7.2f;
        [System.NonSerialized]
        public float swingSoundSpeedRatioStep = 0.12f;

        /// <summary>
        /// Number of frames between successive fade elements starting; unlike the other tuning
        /// fields, this one is serialized.
        /// </summary>
        [Header("Scale")]
        public int scaleExecuteFrameInterval = 1;

        [Header("Vibration")]
        [System.NonSerialized]
        public float connectVibrationLeftMotorIntensity = 0.4f;
        [System.NonSerialized]
        public float connectVibrationRightMotorIntensity = 1f;
        [System.NonSerialized]
        public int connectVibrationFrame = 8;
        [System.NonSerialized]
        public float disconnectVibrationLeftMotorIntensity = 0.1f;
        [System.NonSerialized]
        public float disconnectVibrationRightMotorIntensity = 0.4f;
        [System.NonSerialized]
        public int disconnectVibrationFrame = 4;

        // Temporary
        [System.NonSerialized]
        public SimpleSingleLeash leash;
        [System.NonSerialized]
        public SimpleRope rope;
        [System.NonSerialized]
        public List<Transform> segmentTransList;
        [System.NonSerialized]
        public List<SimpleDisplayScaleFade> scaleFadeList;
        [System.NonSerialized]
        public bool initializeTag = false;
        [System.NonSerialized]
        public float swingSoundPlayTime = 0f;
        [System.NonSerialized]
        public float swingSoundSpeedRatio = 0f;
        /// <summary>
        /// Captured from Physics.gravity when the component is created, so later changes to gravity
        /// are not seen.
        /// </summary>
        [System.NonSerialized]
        public Vector3 gravityDirection = Physics.gravity.normalized;

        /// <summary>
        /// Because this starts as DISCONNECT, a leash that is already connected when initialization
        /// completes triggers the connect sound and vibration on that frame.
        /// </summary>
        [System.NonSerialized]
        public SimpleSingleLeashState stateRecord = SimpleSingleLeashState.DISCONNECT;

        // Logic
        private void Awake()
        {
            leash = GetComponent<SimpleSingleLeash>();
            rope = GetComponent<SimpleRope>();
            // Fade elements keep GetComponentsInChildren order, and ScaleUpdate staggers them by
            // that index.
            scaleFadeList = new List<SimpleDisplayScaleFade>(GetComponentsInChildren<SimpleDisplayScaleFade>());
        }

        private void Update()
        {
            InitializeUpdate();

            // Sound
            ConnectSoundUpdate();
            SwingSoundUpdate();

            // Segment
            SegmentUpdate();

            // Scale
            ScaleUpdate();

            // Vibration
            VibrationUpdate();

            // Record
            RecordUpdate();
        }

        /// <summary>
        /// Needs a rope with segments and a Graphics/SegmentGroup child holding "Segment (1)",
        /// "Segment (2)" and so on, each with a "Segment" child; numbering starts at 1 to match
        /// rope index 0. Without Graphics, the lookup is retried every frame.
        /// </summary>
        private void InitializeUpdate()
        {
            if (initializeTag)
            {
                return;
            }

            if (!rope)
            {
                return;
            }

            if (rope.segmentList.Count <= 0)
            {
                return;
            }

            Transform graphicsTrans = transform.Find("Graphics");
            if (graphicsTrans)
            {
                Transform segmentGroupTrans = graphicsTrans.Find("SegmentGroup");

                segmentTransList = new List<Transform>();
                for (int i = 0; i < rope.segmentList.Count; i += 1)
                {
                    segmentTransList.Add(segmentGroupTrans.Find("Segment (" + (i + 1).ToString() + ")").Find("Segment"));
                }

                initializeTag = true;
            }
        }

        private void ConnectSoundUpdate()
        {
            if (!initializeTag)
            {
                return;
            }

            if (leash.state == stateRecord)
            {
                return;
            }

            if (leash.state == SimpleSingleLeashState.CONNECT)
            {
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(connectSoundName, leash.info.connectPoint.gameObject);
            }
        }

        private void SwingSoundUpdate()
        {
            if (!initializeTag)
            {
                return;
            }

            // Only the local player's swings are voiced.
            if (!leash.info.creature.IsLocalPlayer)
            {
                return;
            }

            for (int i = 0; i < 1; i += 1)
            {
                SimpleSingleLeashPointEffect swingPoint = null;
                if (leash.info.connectPoint)
                {
                    swingPoint = leash.info.connectPoint.GetComponent<SimpleSingleLeashPointEffect>();
                }

                float ratio;
                // Requires a swing near full extension (ratio above 0.98), an actor gravity ratio
                // of at least 0.98, and a connect point whose effect has swingSoundTag set.
                if (leash.info.swingTag && leash.info.swingExtendRatio > swingSoundExtendRatioThreshold &&
                    leash.info.swingActorGravityRatio >= 0.98f &&
                    swingPoint && swingPoint.swingSoundTag)
                {
                    // Example: a tangential speed of 6.0 gives (6.0 − 4.8) / 2.4 = 0.5; any speed
                    // at or below 4.8 gives 0.
                    ratio = Mathf.Clamp01((Vector3.Dot(leash.info.swingVelocity, leash.info.swingTangentDirection) - swingSoundSpeedThresholdMin) /
                        (swingSoundSpeedThresholdMax - swingSoundSpeedThresholdMin));
                    // A sound is considered only after 1.2 s since the last attempt, and only
                    // while the tangent's dot with gravity lies strictly between -1 and -0.9.
                    if (TimeCounter.TotalTime - swingSoundPlayTime > swingSoundCooldownTime)
                    {
                        float dot = Vector3.Dot(leash.info.swingTangentDirection, gravityDirection);
                        if (dot > swingSoundDotThresholdMin &&
                            dot < swingSoundDotThresholdMax &&
                            ratio > 0f)
                        {
                            // Plays with a 25% chance; the cooldown restarts either way, so a
                            // missed roll also waits 1.2 s before the next attempt.
                            if (Random.value < swingSoundRandomThreshold)
                            {
                                string swingSound = leash.info.creature.playerGender == PlayerGender.PG_Boy ? swingBoySound : swingGirlSound;
                                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(swingSound, leash.info.creature.core.coreRig.gameObject);
                                swingSoundSpeedRatio = ratio;
                                swingSoundPlayTime = TimeCounter.TotalTime;
                            }
                            else
                            {
                                swingSoundSpeedRatio = ratio;
                                swingSoundPlayTime = TimeCounter.TotalTime;
                            }
                        }
                    }
                }
                else
                {
                    ratio = 0f;
                }

                // On an attempt the value jumps to ratio; otherwise it moves at most 0.12 per
                // frame toward ratio, so after a swing ends a value of 0.5 decays to 0 in five
                // frames.
                swingSoundSpeedRatio = Mathf.MoveTowards(
                    swingSoundSpeedRatio,
                    ratio,
                    swingSoundSpeedRatioStep);

                SoundManager.Instance.SetSoundRTPC(swingSpeedRTPC, swingSoundSpeedRatio, leash.info.creature.core.coreRig.gameObject);
            }
        }

        private void SegmentUpdate()
        {
            if (!initializeTag)
            {
                return;
            }

            for (int i = 0; i < segmentTransList.Count; i += 1)
            {
                // Each visual stretches to span the capsule plus its current gap, but never less
                // than the capsule's diameter. Example: height 0.2, gap 0.05 and radius 0.05 give
                // totalGap 0.25, a centre shift of 0.025 and a z scale of 1.5.
                float totalGap = Mathf.Max(rope.capsuleHeight + rope.segmentList[i].gap, rope.capsuleRadius * 2f);
                float centerDelta = rope.capsuleCenter + 0.5f * (totalGap - rope.capsuleHeight);

                segmentTransList[i].localPosition = new Vector3(0f, centerDelta, 0f);
                segmentTransList[i].localScale = new Vector3(0.5f, 0.5f, (1f + 2f * (totalGap - rope.capsuleHeight) / rope.capsuleHeight));
            }
        }

        private void ScaleUpdate()
        {
            if (!initializeTag)
            {
                return;
            }

            // Only SUSTAIN elements disappear and only SLEEP elements appear, so each element acts
            // once per state change.
            if (leash.state != SimpleSingleLeashState.CONNECT)
            {
                for (int i = 0; i < scaleFadeList.Count; i += 1)
                {
                    // Elements fade out in reverse order: with four elements and interval 1, index
                    // 3 disappears at 0 inactive frames and index 0 at 3.
                    if (leash.stateInactiveFrames[(int)SimpleSingleLeashState.CONNECT] >= ((scaleFadeList.Count - 1 - i) * scaleExecuteFrameInterval) &&
                        scaleFadeList[i].state == SimpleDisplayFadeState.SUSTAIN)
                    {
                        scaleFadeList[i].Disappear();
                    }
                }
            }
            else
            {
                for (int i = 0; i < scaleFadeList.Count; i += 1)
                {
                    // Elements fade in forward order: index i appears once the active frames reach
                    // i × interval.
                    if (leash.stateActiveFrames[(int)SimpleSingleLeashState.CONNECT] >= (i * scaleExecuteFrameInterval) &&
                        scaleFadeList[i].state == SimpleDisplayFadeState.SLEEP)
                    {
                        scaleFadeList[i].Appear();
                    }
                }
            }
        }

        private void VibrationUpdate()
        {
            if (!initializeTag)
            {
                return;
            }

            if (leash.state == stateRecord)
            {
                return;
            }

            // Only transitions into CONNECT or DISCONNECTING vibrate: a strong 8-frame pulse on
            // connect and a lighter 4-frame pulse on disconnecting.
            if (leash.state == SimpleSingleLeashState.CONNECT)
            {
                if (leash.info.creature.vibration)
                {
                    if (leash.info.creature.vibration)
                    {
                        leash.info.creature.vibration.Vibrate(connectVibrationFrame, connectVibrationLeftMotorIntensity, connectVibrationFrame, connectVibrationRightMotorIntensity, VibrationPriority.MEDIUM);
                    }
                }
            }
            else if (leash.state == SimpleSingleLeashState.DISCONNECTING)
            {
                if (leash.info.creature.vibration && leash.info.creature.vibration)
                {
                    leash.info.creature.vibration.Vibrate(disconnectVibrationFrame, disconnectVibrationLeftMotorIntensity, disconnectVibrationFrame, disconnectVibrationRightMotorIntensity, VibrationPriority.MEDIUM);
                }
            }
        }

        private void RecordUpdate()
        {
            if (!initializeTag)
            {
                return;
            }

            stateRecord = leash.state;
        }
    }
}
