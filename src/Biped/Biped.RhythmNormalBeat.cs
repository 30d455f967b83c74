/*
 * Scores a normal rhythm beat from the player's foot contacts and facing angle, and draws its
 * ring. UpdateState runs a state machine. In SLEEP it instantiates the prefab once the current
 * frame (groove.startFrame) is countdownFrame frames before inputFrame, then moves to QUEUE. In
 * QUEUE it calls EvaluatScore every frame once the previous beat has left QUEUE. A graded beat
 * goes to VANISH, then to DESTRUCTION after framePostEvaluate frames, and in any other state its
 * object is destroyed when stateActiveFrames[3] equals 1. EvaluatScore also measures the lifted
 * foot's direction against the beat's sector and keeps the last three results for IsDegreeLegal.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace Biped
{
    public class RhythmNormalBeat : RhythmBeat
    {
        /// <summary>
        /// Set true for a full sector. For a partial sector it is recomputed only while a foot is
        /// lifted, otherwise it keeps its last value.
        /// </summary>
        bool degreeLegal = false;
        /// <summary>
        /// 1 when the measured angle sits at the sector's midpoint, 0 at either edge, and negative
        /// outside the sector.
        /// </summary>
        float degreeLegalPercent = 0;
        float degree = 0;
        /// <summary>
        /// Sliding window of the last three degreeLegal values as 0 or 1, shifted once per
        /// EvaluatScore call.
        /// </summary>
        int[] degreeLegalHistory = new int[3];
        public RhythmNormalBeat(RhythmMode r, int cI, int bI,RhythmBeatTargetType bTT, float bIT, float bCT, float bHT, int bSD,int bED) : base(r, cI, bI, bTT, bIT, bCT, bHT, bSD,bED) { }

        /// <summary>
        /// Passes if any of the last three recorded tests passed. The test made in the current
        /// EvaluatScore call is recorded only after grading, so it counts from the next call on.
        /// </summary>
        bool IsDegreeLegal()
        {
            int sum = 0;
            for (int i = 0; i < degreeLegalHistory.Length; i++)
            {
                sum += degreeLegalHistory[i];
            }
            if (sum > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only for a partial sector with rhythm.sectorIgnoreTap set, and only on the exact
        /// beat frame (diff 0).
        /// </summary>
        public bool IsSectorIgnoreTapAndInTime()
        {
            return rhythm.sectorIgnoreTap && Mathf.Abs(endDegree - startDegree) % 360 != 0 && groove.startFrame - inputFrame == 0;
        }
        /// <summary>
        /// Example: start 0 and end 360 gives 360 % 360 = 0, a full sector. Start 90 and end 270
        /// gives 180, a partial one.
        /// </summary>
        public bool IsFullSector()
        {
            return Mathf.Abs(endDegree - startDegree) % 360 == 0;
        }
        public virtual void EvaluatScore()
        {
            // diff is positive before the beat frame and negative after it.
            int diff = groove.startFrame - inputFrame;
            int absDiff = Mathf.Abs(diff);
            var leftChecker = controller.creature.leftLimb.groundChecker;
            var rightChecker = controller.creature.rightLimb.groundChecker;
            var leftLimbInput = controller.creature.leftLimb.input;
            var rightLimbInput = controller.creature.rightLimb.input;

            // More than frameOkTolerance frames early the beat is POOR at once. More than that
            // many frames late, this block sets nothing.
            if (diff >= -rhythm.groove.frameOkTolerance)
            {
                if (diff > rhythm.groove.frameOkTolerance)
                {
                    evaluationType = RhythmBeatEvaluationType.POOR;
                }
                else
                {
                    // One foot shows no contact now but contact in contactHistoryTypes.Current,
                    // its stick is idle, and the other foot has contact.
                    bool singleAtBeatInput = (leftChecker.contactType == GroundCheckerContactType.NONE &&
                        leftChecker.contactHistoryTypes.Current != GroundCheckerContactType.NONE &&
                        !leftLimbInput.info.StickIsActive &&
                        rightChecker.contactType != GroundCheckerContactType.NONE)
                        ||
                        (rightChecker.contactType == GroundCheckerContactType.NONE &&
                        rightChecker.contactHistoryTypes.Current != GroundCheckerContactType.NONE &&
                        !rightLimbInput.info.StickIsActive &&
                        leftChecker.contactType != GroundCheckerContactType.NONE);

                    // Both feet show no contact, at least one has contact in its history, and the
                    // two sticks are either both active or both idle.
                    bool doubleAtBeatInput = ((leftChecker.contactType == GroundCheckerContactType.NONE &&
                        leftChecker.contactHistoryTypes.Current != GroundCheckerContactType.NONE &&
                        rightChecker.contactType == GroundCheckerContactType.NONE)
                        ||
                        (rightChecker.contactType == GroundCheckerContactType.NONE &&
                        rightChecker.contactHistoryTypes.Current != GroundCheckerContactType.NONE &&
                        leftChecker.contactType == GroundCheckerContactType.NONE))
                        &&
                        ((leftLimbInput.info.StickIsActive && rightLimbInput.info.StickIsActive) ||
                        (!leftLimbInput.info.StickIsActive && !rightLimbInput.info.StickIsActive));

                    // One foot has contact now but none in its history, its own stick is active,
                    // and the other stick is idle.
                    bool singleAtBeatInputInTime = (leftChecker.contactType != GroundCheckerContactType.NONE &&
                        leftChecker.contactHistoryTypes.Current == GroundCheckerContactType.NONE &&
                        leftLimbInput.info.StickIsActive &&
                        !rightLimbInput.info.StickIsActive)
                        ||
                        (rightChecker.contactType != GroundCheckerContactType.NONE &&
                        rightChecker.contactHistoryTypes.Current == GroundCheckerContactType.NONE &&
                        rightLimbInput.info.StickIsActive &&
                        !leftLimbInput.info.StickIsActive);
                    
                    // A full sector needs one of the three foot patterns. A partial sector with
                    // sectorIgnoreTap is accepted on the beat frame alone.
                    if ((IsFullSector() &&
                        (singleAtBeatInput ||
                        doubleAtBeatInput ||
                        singleAtBeatInputInTime))
                        ||
                        IsSectorIgnoreTapAndInTime())
                    {
                        if (IsDegreeLegal())
                        {
                            // Example with great 2, good 5, ok 8: diff 1 gives GREAT (GOOD for a
                            // sector-ignore-tap beat), diff -4 gives GOOD, diff 7 gives POOR, diff
                            // 9 is POOR from the early check, and diff -9 sets nothing.
                            if (absDiff <= groove.frameGreatTolerance)
                            {
                                if (IsSectorIgnoreTapAndInTime())
                                {
                                    evaluationType = RhythmBeatEvaluationType.GOOD;
                                }
                                else
                                {
                                    evaluationType = RhythmBeatEvaluationType.GREAT;
                                }
                            }
                            else if (absDiff <= groove.frameGoodTolerance)
                            {
                                evaluationType = RhythmBeatEvaluationType.GOOD;
                            }
                            else
                            {
                                evaluationType = RhythmBeatEvaluationType.POOR;
                            }
                        }
                        else
                        {
                            evaluationType = RhythmBeatEvaluationType.POOR;
                            Debug.Log("Bad Angle | Degree:" + degree + " Start:" + startDegree + " End:" + endDegree);
                        }
                        //input type
                        if (singleAtBeatInput)
                        {
                            inputType = RhythmBeatInputType.SINGLEDOWN;
                        }
                    }
                }
            }

            // The angle test runs on every call, graded or not. A full sector is always legal.
            if (Mathf.Abs(endDegree - startDegree) % 360 != 0)
            {
                // The lifted foot's limb is taken as the legal one; with both feet lifted, the
                // right limb is.
                bool rightNoGround = rightChecker.contactType == GroundCheckerContactType.NONE;
                bool leftNoGround = leftChecker.contactType == GroundCheckerContactType.NONE;


                // With both feet grounded, degree, degreeLegal and degreeLegalPercent keep their
                // previous values.
                if (rightNoGround || leftNoGround)
                {

                    var legalLimb = rightNoGround ? controller.creature.rightLimb : controller.creature.leftLimb;
                    var illegalLimb = rightNoGround ? controller.creature.leftLimb : controller.creature.rightLimb;
                    // Horizontal direction from the other foot to the lifted one.
                    Vector3 limbDirection = legalLimb.legPart.transform.position -
                                            illegalLimb.legPart.transform.position;
                    limbDirection.y = 0;
                    limbDirection = limbDirection.normalized;
                    // Atan2(x, z) gives a heading from +Z toward +X in degrees. Adding 360 and
                    // taking % 360 maps it into 0..360, so -90 becomes 270.
                    degree = Mathf.Atan2(limbDirection.x, limbDirection.z) * Mathf.Rad2Deg;
                    degree = (degree + 360) % 360;

                    float min = Mathf.Min(startDegree, endDegree);
                    float max = Mathf.Max(startDegree, endDegree);
                    var incrementalDeg = 0;
                    var divisor = 0;
                    // A span over 180 is read as the short arc through 0, so legal angles lie
                    // outside min..max. Example: start 300, end 60 gives min 60 and max 300.
                    // Degree 20 is then legal, incrementalDeg = 60 + 360 - 300 = 120, divisor = 20
                    // + 360 - 300 = 80, and the percent is 1 - |0.667 - 0.5| / 0.5 ≈ 0.67.
                    if (max - min > 180)
                    {

                        degreeLegal = (degree > max  || degree < min);
                        incrementalDeg = (int)(min + 360 - max);
                        if (degree > max)
                        {
                            divisor = (int)(degree - max);
                        }
                        else
                        {
                            divisor = (int)(degree + 360 - max);
                        }
                    }
                    else
                    {
                        // Otherwise legal angles lie inside min..max. Example: start 90, end 180,
                        // degree 135 is legal, with incrementalDeg 90, divisor 45 and percent 1.
                        degreeLegal = !(degree > max  || degree < min);
                        incrementalDeg = (int)(max - min);
                        divisor = (int)(degree - min);
                    }
                    // The int casts drop fractions of a degree. Example: degree 200 in the 90..180
                    // sector gives divisor 110 and percent ≈ -0.44.
                    degreeLegalPercent = 1 - Mathf.Abs(divisor * 1f / incrementalDeg - 0.5f) / 0.5f;

                }
            }
            else
            {
                degreeLegal = true;
            }
            // The history shifts on every call, so three calls without a legal result empty it.
            degreeLegalHistory[0] = degreeLegalHistory[1];
            degreeLegalHistory[1] = degreeLegalHistory[2];
            degreeLegalHistory[2] = degreeLegal ? 1 : 0;
            // Any grade ends the beat. Points are added by grade, with POOR adding nothing, the
            // controller records the grade and index, and the state leaves QUEUE so feedback is
            // generated once.
            if (evaluationType != RhythmBeatEvaluationType.NONE)
            {
                if (evaluationType == RhythmBeatEvaluationType.GREAT)
                {
                    controller.startScore += groove.scoreGreat;
                }
                else if (evaluationType == RhythmBeatEvaluationType.GOOD)
                {
                    controller.startScore += groove.scoreGood;
                }
                else if (evaluationType == RhythmBeatEvaluationType.OK)
                {
                    controller.startScore += groove.scoreOk;
                }
                state = RhythmBeatState.VANISH;
                controller.beatEvaluation = evaluationType;
                controller.currentBeat = beatIndex;
                GenerateFeedback();
            }
        }
        public virtual void InitBeat()
        {
            // Each named child must exist in normalBeatPrefab. The evaluation circle gets a random
            // yaw from 0 to 359.
            obj = GameObject.Instantiate(rhythm.normalBeatPrefab, rhythm.transform);
            trans = obj.transform;
            ringRenderer = trans.Find("Ring Decal").GetComponent<PelbeRa.Decals.ProjectionRenderer>();
            evaluationSymbolRenderer = trans.Find("Evaluation Symbol Decal").GetComponent<PelbeRa.Decals.ProjectionRenderer>();
            evaluationCircleRenderer = trans.Find("Evaluation Circle Decal").GetComponent<PelbeRa.Decals.ProjectionRenderer>();
            evaluationCircleRenderer.transform.eulerAngles = new Vector3(evaluationCircleRenderer.transform.eulerAngles.x, UnityEngine.Random.Range(0, 360), 0);
        }
        public override void UpdateState()
        {
            base.UpdateState();
            if (state == RhythmBeatState.SLEEP)
            {
                if (groove.startFrame == inputFrame - countdownFrame)
                {
                    InitBeat();
                    state = RhythmBeatState.QUEUE;
                }
            }
            else if (state == RhythmBeatState.QUEUE)
            {
                // Beats are evaluated in order; this one waits while the previous beat is still in
                // QUEUE.
                if (beatIndex == 0 || controller.beatList[beatIndex - 1].state != RhythmBeatState.QUEUE)
                {
                    EvaluatScore();
                }
            }
            else if (state == RhythmBeatState.VANISH)
            {
                if (stateActiveFrames[2] > groove.framePostEvaluate)
                {
                    state = RhythmBeatState.DESTRUCTION;
                }
            }
            else if (stateActiveFrames[3] == 1)
            {
                GameObject.Destroy(this.obj);
            }
        }
        public virtual void RenderRing(int frame)
        {
            int diff = frame - inputFrame;
            int absDiff = Mathf.Abs(diff);
            // offset goes from 0 when countdownFrame frames remain to 1 on the beat frame and past
            // 1 afterwards, clamped only from below. Example: countdownFrame 60 with 15 frames
            // left gives diff -15 and offset 45/60 = 0.75.
            float offset = Mathf.Max(((float)(diff + countdownFrame)) / countdownFrame,0);
            decalPosition = controller.positionRuntime;
            decalPosition.y = 1f;
            Vector3 position = decalPosition;
            // The ring radius blends from the start radius toward the end radius as offset grows.
            float scaleValue = (1 - offset) * rhythmEffect.beatNormalRingStartRadius + offset * rhythmEffect.beatNormalRingEndRadius;
            Vector3 scale = new Vector3(scaleValue, scaleValue, rhythmEffect.decalHeight);
            float alpha = rhythmEffect.beatRingAlphaCurve.Evaluate(offset);
            Color color = rhythmEffect.beatNormalColor;
            // The ring color moves a fraction colorLerp toward the target on each render, easing
            // in over frames, while alpha comes straight from the curve.
            Color realColor = Color.Lerp(ringRenderer.Properties[0].color, color, rhythmEffect.colorLerp);
            realColor = new Color(realColor.r, realColor.g, realColor.b, alpha);
            trans.position = position;
            trans.up = controller.directionUp;
            ringRenderer.transform.localScale = scale;
            ringRenderer.SetColor(0, realColor);
            ringRenderer.SetFloat(1, scaleValue);
            ringRenderer.SetFloat(2, 4);
            ringRenderer.UpdateProperties();

        }
        public override void Render()
        {
            base.Render();
            if (state == RhythmBeatState.SLEEP)
            {
            }
            else if (state == RhythmBeatState.QUEUE)
            {
                // Only QUEUE draws, using the current frame.
                RenderRing(groove.startFrame);
            }
            else if (state == RhythmBeatState.VANISH)
            {
            }
        }
    }
}
