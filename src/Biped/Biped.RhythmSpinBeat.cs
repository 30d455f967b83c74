/*
 * Scores a spin beat by how far the character's core turns about the vertical during the
 * countdown, then launches the ragdoll against gravity. UpdateState moves SLEEP to QUEUE when the
 * countdown begins and pushes the spin camera. In QUEUE, once the previous beat has left QUEUE, it
 * adds each counted frame's turn to spinAccumulatedAngle. On the beat frame it grades that total,
 * applies the impulse and moves to VANISH. Render draws the ring, spin, spiral and score decals
 * from the same total, and adds 20 points and a vibration per newly reached level. Leaving VANISH
 * pops the camera unless another spin beat is near.
 */
using System;
using UnityEngine;
using DG.Tweening;
using PelbeRa.Decals;

namespace Biped
{
    public class RhythmSpinBeat : RhythmBeat
    {
        public ProjectionRenderer spinRenderer;
        public ProjectionRenderer spiralRenderer;
        public ProjectionRenderer spinScoreRenderer;
        /// <summary>
        /// Whether the last QUEUE frame counted as a turn; it is copied from the same-named local
        /// in UpdateState.
        /// </summary>
        public bool spinTag = false;
        /// <summary>
        /// Core's flattened facing from the previous QUEUE frame. It is zero before the first
        /// frame, so that frame adds no angle.
        /// </summary>
        public Vector3 spinDir = Vector3.zero;
        /// <summary>
        /// Angle added on the last counted frame, or 0. Render rotates the spiral by it every
        /// frame.
        /// </summary>
        public float spinIncrementAngle;
        public float spinAccumulatedAngle;
        /// <summary>
        /// Highest whole multiple of groove.spinAccumulateAngle reached so far, so Render awards
        /// each level once.
        /// </summary>
        public int spinAccumulateLevel = 0;
        public int spinAccumulateFrameCountdown = 0;
        /// <summary>
        /// Previous frame's turn direction as 1 or -1, or 0 if no direction was available. A frame
        /// counts only when it turns the same way, so after a reversal, or on the frame after
        /// spinDir was zero, one frame passes before angles accumulate again.
        /// </summary>
        public int spinIncrementAngleSign = 1;
        public RhythmSpinBeat(RhythmMode r, int cI, int bI, RhythmBeatTargetType bTT, float bIT, float bCT, float bHT, int bSD, int bED) 
            : base(r, cI, bI, bTT, bIT, bCT, bHT, bSD, bED) { }
        public void InitBeat()
        {
            // Each named child must exist in spinBeatPrefab. The evaluation circle gets a random
            // yaw from 0 to 359.
            obj = GameObject.Instantiate(rhythm.spinBeatPrefab, rhythm.transform);
            trans = obj.transform;
            ringRenderer = trans.Find("Ring Decal").GetComponent<ProjectionRenderer>();
            evaluationSymbolRenderer = trans.Find("Evaluation Symbol Decal").GetComponent<ProjectionRenderer>();
            evaluationCircleRenderer = trans.Find("Evaluation Circle Decal").GetComponent<ProjectionRenderer>();
            evaluationCircleRenderer.transform.eulerAngles = new Vector3(evaluationCircleRenderer.transform.eulerAngles.x, UnityEngine.Random.Range(0, 360), 0);
            spinRenderer = trans.Find("Spin Decal").GetComponent<ProjectionRenderer>();
            spiralRenderer = trans.Find("Spiral Decal").GetComponent<ProjectionRenderer>();
            spinScoreRenderer = trans.Find("Evaluation Spin Score Decal").GetComponent<ProjectionRenderer>();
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
                    // Balanced by the Pop when the beat leaves VANISH.
                    rhythm.spinCameraControl.Push();
                }
            }
            else if (state == RhythmBeatState.QUEUE)
            {
                // Beats are evaluated in order; this one waits while the previous beat is still in
                // QUEUE.
                if (beatIndex == 0 ||
                    controller.beatList[beatIndex - 1].state != RhythmBeatState.QUEUE)
                {
                    int diff = groove.startFrame - inputFrame;
                    int absDiff = Mathf.Abs(diff);

                    // This local shadows the field, which is set from it below.
                    bool spinTag = false;
                    // A core facing straight up or down normalizes to zero, which skips this
                    // frame's angle.
                    Vector3 currentDir = new Vector3(controller.creature.ragdoll.corePart.transform.forward.x, 0, controller.creature.ragdoll.corePart.transform.forward.z).normalized;

                    int spinSign = 0;
                    float spinAngle = 0;
                    if (currentDir != Vector3.zero && spinDir != Vector3.zero)
                    {
                        // The sign of the cross product's vertical component gives the turn
                        // direction since last frame; exactly 0 counts as -1.
                        spinSign = Vector3.Cross(currentDir, spinDir).y > 0 ? 1 : -1;
                        spinAngle = Vector3.Angle(spinDir, currentDir);
                        if (spinSign == spinIncrementAngleSign)
                        {
                            // Frames turning by no more than groove.spinIncrementAngle add
                            // nothing, so slow turning does not accumulate.
                            if (spinAngle > groove.spinIncrementAngle)
                            {
                                spinTag = true;
                            }
                        }
                    }

                    if (spinTag)
                    {
                        this.spinTag = true;
                        // Example: threshold 5 and same-direction turns of 8, 8 and 4 degrees on
                        // successive frames add 16. The 4-degree frame resets spinIncrementAngle
                        // to 0.
                        spinAccumulatedAngle += spinAngle;
                        spinIncrementAngle = spinAngle;
                        spinIncrementAngleSign = spinSign;
                        spinDir = currentDir;
                    }
                    else
                    {
                        this.spinTag = false;
                        spinIncrementAngle = 0;
                        spinIncrementAngleSign = spinSign;
                        spinDir = currentDir;
                    }

                    // The grade is taken only on the exact beat frame. Example with
                    // spinAccumulateAngle 360: 800 accumulated exceeds 720 and gives GOOD, above
                    // 1080 gives GREAT, and 360 or less gives POOR.
                    if (diff == 0)
                    {
                        if (spinAccumulatedAngle > 3 * groove.spinAccumulateAngle)
                        {
                            evaluationType = RhythmBeatEvaluationType.GREAT;
                        }
                        else if (spinAccumulatedAngle > 2 * groove.spinAccumulateAngle)
                        {
                            evaluationType = RhythmBeatEvaluationType.GOOD;
                        }
                        else if (spinAccumulatedAngle > groove.spinAccumulateAngle)
                        {
                            evaluationType = RhythmBeatEvaluationType.GOOD;
                        }
                        else
                        {
                            evaluationType = RhythmBeatEvaluationType.POOR;
                        }
                    }

                    if (evaluationType != RhythmBeatEvaluationType.NONE)
                    {
                        inputType = RhythmBeatInputType.DOUBLEUP;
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
                        }
                        controller.beatEvaluation = evaluationType;
                        controller.currentBeat = beatIndex;
                        // The impulse points opposite the gravity force direction, scaled by
                        // groove.spinImpulse.
                        Vector3 impulse = groove.spinImpulse * -controller.creature.gravityForceController.forceDirection.normalized;
                        // Each body part keeps only its spin about world up and its horizontal
                        // velocity, then receives the same impulse, so the vertical motion of all
                        // parts is replaced by the launch.
                        controller.creature.core.corePart.rigidbody.angularVelocity = Vector3.Project(controller.creature.core.corePart.rigidbody.angularVelocity, Vector3.up);
                        controller.creature.ragdoll.corePart.rigidbody.velocity = Vector3.ProjectOnPlane(controller.creature.ragdoll.corePart.rigidbody.velocity, Vector3.up) + impulse;

                        // Covers limbs 0 and 1, each with leg and foot parts.
                        for (int i = 0; i < 2; i++)
                        {
                            controller.creature.limbs[i].ragdoll.legPart.rigidbody.angularVelocity = Vector3.Project(controller.creature.limbs[i].ragdoll.legPart.rigidbody.angularVelocity, Vector3.up);
                            controller.creature.limbs[i].ragdoll.legPart.rigidbody.velocity = Vector3.ProjectOnPlane(controller.creature.limbs[i].ragdoll.legPart.rigidbody.velocity, Vector3.up) + impulse;
                            controller.creature.limbs[i].ragdoll.footPart.rigidbody.angularVelocity = Vector3.Project(controller.creature.limbs[i].ragdoll.footPart.rigidbody.angularVelocity, Vector3.up);
                            controller.creature.limbs[i].ragdoll.footPart.rigidbody.velocity = Vector3.ProjectOnPlane(controller.creature.limbs[i].ragdoll.footPart.rigidbody.velocity, Vector3.up) + impulse;
                        }
                        GenerateFeedback();
                        Debug.Log(controller.creature.ragdoll.corePart.rigidbody.velocity);
                        state = RhythmBeatState.VANISH;
                    }
                }
            }
            else if (state == RhythmBeatState.VANISH)
            {
                if (stateActiveFrames[2] > groove.framePostEvaluate)
                {
                    state = RhythmBeatState.DESTRUCTION;
                    // The camera is popped when the next spin beat time is above 600 or negative;
                    // a spin beat within 0..600 keeps it pushed.
                    int next = controller.GetNextBeatTime(beatIndex, RhythmBeatTargetType.SPIN);
                    if (next > 600 || next < 0)
                    {
                        rhythm.spinCameraControl.Pop();
                    }
                }
            }
            else if (stateActiveFrames[3] == 1)
            {
                GameObject.Destroy(this.obj);
            }
        }
        public override void Render()
        {
            base.Render();
            if (state == RhythmBeatState.SLEEP)
            {
            }
            else if (state == RhythmBeatState.QUEUE)
            {
                int diff = groove.startFrame - inputFrame;
                int absDiff = Mathf.Abs(diff);
                // offset goes from 0 at countdown start to 1 on the beat frame. Example:
                // countdownFrame 40 with 10 frames left gives diff -10 and offset 30/40 = 0.75.
                float offset = Mathf.Max(((float)(diff + countdownFrame)) / countdownFrame, 0);
                Vector3 position = new Vector3(controller.positionRuntime.x, 1f, controller.positionRuntime.z);
                float outerRingScaleRuntime = (1 - offset) * rhythmEffect.beatSpinRingStartScale + offset * rhythmEffect.beatSpinRingEndScale;
                float alpha = rhythmEffect.beatRingAlphaCurve.Evaluate(offset);

                // Ring colors use the grading thresholds, but between one and two multiples the
                // ring shows the Ok color while grading gives GOOD.
                Color beatColor = rhythmEffect.beatSpinPoorColor;
                if (spinAccumulatedAngle > 3 * groove.spinAccumulateAngle)
                {
                    beatColor = rhythmEffect.beatSpinGreatColor;
                }
                else if (spinAccumulatedAngle > 2 * groove.spinAccumulateAngle)
                {
                    beatColor = rhythmEffect.beatSpinGoodColor;
                }
                else if (spinAccumulatedAngle > groove.spinAccumulateAngle)
                {
                    beatColor = rhythmEffect.beatSpinOkColor;
                }
                else
                {
                    beatColor = rhythmEffect.beatSpinPoorColor;
                }
                Color realColor = Color.Lerp(ringRenderer.Properties[0].color, beatColor, rhythmEffect.colorLerp);
                realColor = new Color(realColor.r, realColor.g, realColor.b, alpha);

                //spin score level
                int currentLevel = Mathf.FloorToInt(spinAccumulatedAngle / groove.spinAccumulateAngle);
                // Each newly reached whole multiple adds 20 to startScore from Render, restarts
                // the score-pop countdown and vibrates. A jump of several levels in one frame adds
                // 20 once. Example: spinAccumulateAngle 360 and 750 accumulated gives level
                // floor(2.08) = 2.
                if (currentLevel > spinAccumulateLevel)
                {
                    spinAccumulateLevel = currentLevel;

                    spinAccumulateFrameCountdown = rhythmEffect.evaluationSpinScoreFrameCountdown;
                    controller.startScore += 20;

                    controller.creature.vibration.Vibrate(0, 0, rhythmEffect.spinVibrationFrame, rhythmEffect.spinVibrationIntensity, VibrationPriority.MEDIUM);
                }

                if (spinAccumulateFrameCountdown > 0)
                {
                    spinAccumulateFrameCountdown--;
                }

                //spin render
                Color currentColor = rhythmEffect.beatSpinPoorColor;
                Color currentSpinScoreColor = rhythmEffect.evaluationPoorColor;

                if (spinAccumulatedAngle > 3 * groove.spinAccumulateAngle)
                {
                    currentColor = rhythmEffect.beatSpinGreatColor;
                    currentSpinScoreColor = rhythmEffect.evaluationGreatColor;
                }
                else if (spinAccumulatedAngle > 2 * groove.spinAccumulateAngle)
                {
                    currentColor = rhythmEffect.beatSpinGoodColor;
                    currentSpinScoreColor = rhythmEffect.evaluationGoodColor;
                }
                else if (spinAccumulatedAngle > groove.spinAccumulateAngle)
                {
                    currentColor = rhythmEffect.beatSpinOkColor;
                    currentSpinScoreColor = rhythmEffect.evaluationOkColor;
                }
                else
                {
                    currentColor = rhythmEffect.beatSpinPoorColor;
                    currentSpinScoreColor = rhythmEffect.evaluationPoorColor;
                }
                // Progress toward the next level, driving the spin decal's alpha and scale.
                // Example: 750 with 360 gives 30/360 ≈ 0.083.
                float angle = (spinAccumulatedAngle % groove.spinAccumulateAngle) / groove.spinAccumulateAngle;
                float spinAlpha = rhythmEffect.spinAlphaCurve.Evaluate(angle);

                float spinScale = Mathf.Lerp(rhythmEffect.spinStartScale, rhythmEffect.spinEndScale, angle);
                Color runtimeSpinColor = Color.Lerp(spinRenderer.Properties[0].color, currentColor, rhythmEffect.colorLerp);
                runtimeSpinColor = new Color(runtimeSpinColor.r, runtimeSpinColor.g, runtimeSpinColor.b, spinAlpha);

                float spiralAlphaRuntime = Step.CastFloat(spiralRenderer.Properties[0].color.a, rhythmEffect.spiralAlpha, rhythmEffect.spiralAlphaFade);
                Color runtimeSpiralColor = Color.Lerp(spiralRenderer.Properties[0].color, currentColor, rhythmEffect.colorLerp);
                runtimeSpiralColor = new Color(runtimeSpiralColor.r, runtimeSpiralColor.g, runtimeSpiralColor.b, spiralAlphaRuntime);

                // Frames since the last level-up as a 0..1 fraction. Example: with a countdown of
                // 30, the level-up frame decrements to 29, giving 1/30; once the countdown reaches
                // 0 the fraction stays at 1.
                float spinScoreFrameCountdown = rhythmEffect.evaluationSpinScoreFrameCountdown - spinAccumulateFrameCountdown;
                float spinScoreFrameLerp = spinScoreFrameCountdown / rhythmEffect.evaluationSpinScoreFrameCountdown;

                float spinScoreAlpha = rhythmEffect.evaluationSpinScoreAlphaCurve.Evaluate(spinScoreFrameLerp);
                // Alpha and scale ease toward the curve values by their lerp factors each frame
                // rather than jumping.
                float ultimateSpinScoreAlpha = Mathf.Lerp(spinScoreRenderer.Properties[0].color.a, spinScoreAlpha, rhythmEffect.evaluationSpinScoreAlphaLerp);

                float spinScoreScale = Mathf.Lerp(rhythmEffect.evaluationScoreStartScale, rhythmEffect.evaluationScoreEndScale, rhythmEffect.evaluationSpinScoreScaleCurve.Evaluate(spinScoreFrameLerp));
                float ultimateSpinScoreScale = Mathf.Lerp(spinScoreRenderer.transform.localScale.x, spinScoreScale, rhythmEffect.evaluationSpinScoreScaleLerp);

                Color runtimeSpinScoreColor = Color.Lerp(spinScoreRenderer.Properties[0].color, currentSpinScoreColor, rhythmEffect.colorLerp);
                runtimeSpinScoreColor = new Color(runtimeSpinScoreColor.r, runtimeSpinScoreColor.g, runtimeSpinScoreColor.b, ultimateSpinScoreAlpha);

                //renderer
                trans.position = position;
                trans.up = controller.directionUp;

                ringRenderer.transform.localScale = new Vector3(outerRingScaleRuntime, outerRingScaleRuntime, rhythmEffect.decalHeight);
                ringRenderer.SetColor(0, realColor);
                ringRenderer.SetFloat(1, outerRingScaleRuntime);
                ringRenderer.SetFloat(2, controller.center.circleRenderer.transform.localScale.x);
                ringRenderer.UpdateProperties();

                spinRenderer.transform.localScale = new Vector3(spinScale, spinScale, rhythmEffect.decalHeight);
                spinRenderer.SetColor(0, runtimeSpinColor);
                spinRenderer.UpdateProperties();

                // The spiral turns by the last counted frame's angle in that frame's direction,
                // and stops when a frame is not counted.
                spiralRenderer.transform.localEulerAngles += Vector3.up * spinIncrementAngle * spinIncrementAngleSign;

                spiralRenderer.transform.localScale = controller.center.circleRenderer.transform.localScale;
                spiralRenderer.SetColor(0, runtimeSpiralColor);
                spiralRenderer.UpdateProperties();

                spinScoreRenderer.transform.localScale = new Vector3(ultimateSpinScoreScale, ultimateSpinScoreScale, rhythmEffect.decalHeight);
                // The score decal always shows evaluation20Tex, matching the 20 points given per
                // level.
                spinScoreRenderer.Projection.Forward[0].SetTexture("_MainTex",rhythmEffect.evaluation20Tex);
                spinScoreRenderer.SetColor(0, runtimeSpinScoreColor);
                spinScoreRenderer.UpdateProperties();
            }
            else if (state == RhythmBeatState.VANISH)
            {
                // VANISH fades the spin, spiral and score decals; the ring is not updated in this
                // state.
                float outerSpinAlpha = Step.CastFloat(spinRenderer.Properties[0].color.a, 0, rhythmEffect.spinAlphaFade);
                Color vanishOuterSpinColor = spinRenderer.Properties[0].color;
                vanishOuterSpinColor = new Color(spinRenderer.Properties[0].color.r, spinRenderer.Properties[0].color.g, spinRenderer.Properties[0].color.b, outerSpinAlpha);
                //fade spiral
                float innerSpinAlpha = Step.CastFloat(spiralRenderer.Properties[0].color.a, 0, rhythmEffect.spiralAlphaFade);
                Color vanishInnerSpinColor = spiralRenderer.Properties[0].color;
                vanishInnerSpinColor = new Color(vanishInnerSpinColor.r, vanishInnerSpinColor.g, vanishInnerSpinColor.b, innerSpinAlpha);
                //fade spin score
                float spinScoreAlpha = Step.CastFloat(spinScoreRenderer.Properties[0].color.a, 0, rhythmEffect.evaluationSpinScoreFade);
                Color vanishSpinScoreColor = spinScoreRenderer.Properties[0].color;
                vanishSpinScoreColor = new Color(vanishSpinScoreColor.r, vanishSpinScoreColor.g, vanishSpinScoreColor.b, spinScoreAlpha);
                //set
                spinRenderer.SetColor(0, vanishOuterSpinColor);
                spinRenderer.UpdateProperties();
                spiralRenderer.SetColor(0, vanishInnerSpinColor);
                spiralRenderer.UpdateProperties();
                spinScoreRenderer.SetColor(0, vanishSpinScoreColor);
                spinScoreRenderer.UpdateProperties();
            }
        }
    }
}
