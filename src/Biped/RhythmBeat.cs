/*
 * Holds one scheduled beat: its timing converted to fixed-step frames, its state, per-state frame
 * counters and the decals and feedback for its judgement. Subclasses run the state machine that
 * sets state and evaluationType. The controller calls UpdateState once per fixed tick and Render
 * once per frame, and it sets the controller field before either call. Render only draws in
 * VANISH, where VanishRing fades the ring and animates the judgement symbol and circle, using the
 * VANISH active-frame counter as the animation progress. GenerateFeedback turns evaluationType
 * into a combo change, a facial expression and a vibration.
 */
using PelbeRa.Decals;
using UnityEngine;

namespace Biped
{
    // ..::: 추상 클래스 :::..
    // RhythmBeat 클래스를 상속 받은 클래스들은 반드시 state 상태 머신을 구현해야 합니다. [RhythmDollarBeat.cs 참조]
    // state가 바뀌었을 때 동작할 함수들은 반드시 정의해줘야 합니다. [본 클래스에 정의할거면 virtual or abstract 키워드 추가]
    public abstract class RhythmBeat
    {
        // 모드
        public RhythmMode rhythm;
        public RhythmGroove groove { get { return rhythm.groove; } }
        // 데이터 컴포넌트
        public int clipIndex;
        public int beatIndex;
        public RhythmBeatTargetType targetType;
        public float inputTime;
        public float countdownTime;
        public int inputFrame;
        public int releaseFrame;
        public int countdownFrame;
        public float holdingTime;

        // 런타임 컴포넌트
        public GameObject obj;
        public Transform trans;
        public RhythmController controller;
        public RhythmEffect rhythmEffect;
        public ProjectionRenderer ringRenderer;

        // 상태 변수
        public HistoryProperty<RhythmBeatState> stateHistoryProperty = new HistoryProperty<RhythmBeatState>(3, RhythmBeatState.SLEEP);
        public RhythmBeatState state
        {
            get { return stateHistoryProperty.Value; }
            set { stateHistoryProperty.Value = value; }
        }

        /// <summary>
        /// Both arrays are indexed by the state's integer value, so they cover states 0 to 3;
        /// UpdateState keeps them current.
        /// </summary>
        public int[] stateActiveFrames = new int[4];
        public int[] stateInactiveFrames = new int[4];

        public int startDegree;
        public int endDegree;
        private int offsetFrame;

        // 비트 쌍에 대한 각각의 판정 결과
        public RhythmBeatInputType inputType = RhythmBeatInputType.NONE;

        public RhythmBeatEvaluationType evaluationType = RhythmBeatEvaluationType.NONE;
        public ProjectionRenderer evaluationSymbolRenderer;
        public ProjectionRenderer evaluationCircleRenderer;

        protected Vector3 decalPosition = Vector3.zero;

        /// <summary>
        /// Only timing and mode data are set here; controller, obj, trans and the decal renderers
        /// are filled in later. RhythmEffect must be a component on the mode's GameObject.
        /// </summary>
        public RhythmBeat(RhythmMode r, int cI, int bI, RhythmBeatTargetType bTT, float bIT, float bCT, float bHT, int bSD, int bED)
        {
            rhythm = r;
            rhythmEffect = r.GetComponent<RhythmEffect>();
            clipIndex = cI;
            beatIndex = bI;
            targetType = bTT;
            inputTime = bIT;
            countdownTime = bCT;
            holdingTime = bHT;
            startDegree = bSD;
            endDegree = bED;

            if (r.clipMode) // 클립 모드를 사용할 때에는..
            {
                RhythmClip clip = rhythm.clipList[clipIndex];
                // In clip mode, inputTime counts beats inside the clip. Example: a clip from 10 s
                // to 12 s with 4 beats, inputTime 1 and a 0.02 s step give Lerp(10, 12, 0.25) =
                // 10.5 s, which is frame 525. Mathf.Lerp clamps its t value, so beats past
                // beatCount land on endTime.
                inputFrame = Mathf.FloorToInt(Mathf.Lerp(clip.startTime, clip.endTime, inputTime / clip.beatCount) / Time.fixedDeltaTime);
                // The countdown is in beats as well, scaled by seconds per beat. With the clip
                // above and countdownTime 2: 2 * 2 / (4 * 0.02) = 50 frames.
                countdownFrame = Mathf.FloorToInt((countdownTime * ((clip.endTime - clip.startTime)) / (clip.beatCount * Time.fixedDeltaTime)));
                // holdingTime is measured in beats here, so the release lands that many beats after
                // the input.
                releaseFrame = Mathf.FloorToInt(Mathf.Lerp(clip.startTime, clip.endTime, (inputTime + holdingTime) / clip.beatCount) / Time.fixedDeltaTime);
            }
            else // 그렇지 않을 경우
            {
                // Outside clip mode the times are plain seconds. For example, 1.5 s at a 0.02 s
                // step gives frame 75.
                inputFrame = Mathf.FloorToInt(inputTime / Time.fixedDeltaTime);
                countdownFrame = Mathf.FloorToInt(countdownTime / Time.fixedDeltaTime);
                releaseFrame = Mathf.FloorToInt((inputTime + holdingTime) / Time.fixedDeltaTime);
            }

            inputFrame += offsetFrame;
            countdownFrame += offsetFrame;
            releaseFrame += offsetFrame;
        }

        /// <summary>
        /// The base version uses the same start scale for every judgement, and VanishRing grows or
        /// shrinks the circle from it.
        /// </summary>
        public virtual float GetEvaluationCircleStartScale(RhythmBeatEvaluationType type)
        {
            return rhythmEffect.evaluationCircleStartScale;
        }

        /// <summary>
        /// POOR and any type not listed, such as OK, end at scale 0, so the circle collapses.
        /// </summary>
        public virtual float GetEvaluationCircleEndScale(RhythmBeatEvaluationType type)
        {
            switch (type)
            {
                case RhythmBeatEvaluationType.POOR: return 0.0f;
                case RhythmBeatEvaluationType.GOOD: return rhythmEffect.evaluationGoodCircleEndScale;
                case RhythmBeatEvaluationType.GREAT: return rhythmEffect.evaluationGreatCircleEndScale;
            }

            return 0.0f;
        }

        /// <summary>
        /// OK and NONE return null, and VanishRing then leaves the circle's current texture in
        /// place.
        /// </summary>
        public virtual Texture2D GetEvaluationCircleTex(RhythmBeatEvaluationType type)
        {
            switch (type)
            {
                case RhythmBeatEvaluationType.POOR: return rhythmEffect.evaluationNullTex;
                case RhythmBeatEvaluationType.GOOD: return rhythmEffect.evaluationGoodCircleTex;
                case RhythmBeatEvaluationType.GREAT: return rhythmEffect.evaluationGreatCircleTex;
            }

            return null;
        }

        /// <summary>
        /// GREAT and every type not listed fall through to the great duration.
        /// </summary>
        public int GetEvaluationFrame(RhythmBeatEvaluationType type)
        {
            switch (type)
            {
                case RhythmBeatEvaluationType.POOR: return rhythmEffect.evaluationPoorFrame;
                case RhythmBeatEvaluationType.OK: return rhythmEffect.evaluationOkFrame;
                case RhythmBeatEvaluationType.GOOD: return rhythmEffect.evaluationGoodFrame;
            }

            return rhythmEffect.evaluationGreatFrame;
        }

        public virtual void VanishRing()
        {
            // The judgement decals follow the player's interpolated position, raised to a fixed
            // height of 1.
            decalPosition = controller.positionRuntime;
            decalPosition.y = 1.0f;

            Vector3 position = decalPosition;

            // 데칼 투명화
            if (ringRenderer != null)
            {
                // The new alpha comes from Step.CastFloat with the current alpha, 0 and
                // beatRingAlphaFade, while the RGB eases toward beatNormalColor by colorLerp on
                // each render.
                float fadedAlpha = Step.CastFloat(ringRenderer.Properties[0].color.a, 0.0f, rhythmEffect.beatRingAlphaFade);
                Color ringLerpedColor = Color.Lerp(ringRenderer.Properties[0].color, rhythmEffect.beatNormalColor, rhythmEffect.colorLerp);
                Color finalColor = new Color(ringLerpedColor.r, ringLerpedColor.g, ringLerpedColor.b, fadedAlpha);
                ringRenderer.SetColor(0, finalColor);
                ringRenderer.UpdateProperties();
            }


            // The symbol texture is picked only on the first VANISH render, so a later change to
            // evaluationType does not swap it. POOR gets the cross, GREAT the 300 symbol, GOOD the
            // 100 symbol, and anything else the 50 symbol.
            if(!symbolSetup)
            {
                symbolSetup = true;
                Texture2D symbol = null;
                if (evaluationType == RhythmBeatEvaluationType.POOR) symbol = rhythmEffect.evaluationCrossTex;
                else if (evaluationType == RhythmBeatEvaluationType.GREAT) symbol = rhythmEffect.evaluation300Tex;
                else if (evaluationType == RhythmBeatEvaluationType.GOOD) symbol = rhythmEffect.evaluation100Tex;
                else symbol = rhythmEffect.evaluation50Tex;
                evaluationSymbolRenderer.Projection.Forward[0].SetTexture("_MainTex", symbol);
            }

            // 중복되는 로직 줄이기
            float maxFrame = 0.0f;
            Color evaluationSymbolColor = Color.white;

            float scaleX = 0.0f;
            float scaleY = 0.0f;

            AnimationCurve scaleCurve, alphaCurve;

            Vector3 shakeValue = Vector3.zero;
            Texture2D circleSprite = null;

            // For POOR, scaleX equals scaleY, so the cross stays at evaluationCrossScale whatever
            // the scale curve returns.
            if (evaluationType == RhythmBeatEvaluationType.POOR)
            {
                maxFrame = rhythmEffect.evaluationPoorFrame;
                evaluationSymbolColor = rhythmEffect.evaluationPoorColor;

                scaleX = rhythmEffect.evaluationCrossScale;
                scaleY = rhythmEffect.evaluationCrossScale;
                scaleCurve = rhythmEffect.evaluationCrossScaleCurve;
                alphaCurve = rhythmEffect.evaluationCrossAlphaCurve;

                // For the first evaluationCrossShakeFrame VANISH frames, the cross jumps to a
                // random horizontal offset of fixed length on every render. After that, shakeValue
                // stays zero and the cross settles at the centre.
                if (stateActiveFrames[(int)RhythmBeatState.VANISH] < rhythmEffect.evaluationCrossShakeFrame)
                {
                    shakeValue = Random.onUnitSphere;
                    shakeValue = new Vector3(shakeValue.x, 0.0f, shakeValue.z);
                    shakeValue = shakeValue.normalized * rhythmEffect.evaluationCrossShakeIntensity;
                }

                circleSprite = GetEvaluationCircleTex(evaluationType);
            }
            else
            {
                // Score symbols grow or shrink from the start scale to the end scale along the
                // curve. LerpUnclamped lets curve values outside 0 to 1 overshoot.
                scaleX = rhythmEffect.evaluationScoreStartScale;
                scaleY = rhythmEffect.evaluationScoreEndScale;
                scaleCurve = rhythmEffect.evaluationScoreScaleCurve;
                alphaCurve = rhythmEffect.evaluationScoreAlphaCurve;

                if (evaluationType == RhythmBeatEvaluationType.OK) // 50점
                {
                    maxFrame = rhythmEffect.evaluationOkFrame;
                    evaluationSymbolColor = rhythmEffect.evaluationOkColor;
                    circleSprite = GetEvaluationCircleTex(evaluationType);
                }
                else if (evaluationType == RhythmBeatEvaluationType.GOOD) // 100점
                {
                    maxFrame = rhythmEffect.evaluationGoodFrame;
                    evaluationSymbolColor = rhythmEffect.evaluationGoodColor;
                    circleSprite = GetEvaluationCircleTex(evaluationType);
                }
                else // 300점
                {
                    maxFrame = rhythmEffect.evaluationGreatFrame;
                    evaluationSymbolColor = rhythmEffect.evaluationGreatColor;
                    circleSprite = GetEvaluationCircleTex(evaluationType);
                }
            }

            // Normalized progress through the judgement animation. For example, 15 VANISH frames
            // with a maxFrame of 30 give 0.5. Past maxFrame the value goes above 1 and the curves
            // are sampled beyond their end.
            float frame = ((float)stateActiveFrames[(int)RhythmBeatState.VANISH]) / maxFrame;
            Color lerpedColor = Color.Lerp(evaluationSymbolRenderer.Properties[0].color, evaluationSymbolColor, rhythmEffect.colorLerp);
            float evaluationSprAlpha = alphaCurve.Evaluate(frame);
            float evaluationSprScale = Mathf.LerpUnclamped(scaleX, scaleY, scaleCurve.Evaluate(frame));
            Color evaluationSprFinalColor = new Color(lerpedColor.r, lerpedColor.g, lerpedColor.b, evaluationSprAlpha);

            // POOR hides the circle entirely, and only the cross is shown.
            float evaluationCirFinalAlpha = evaluationType == RhythmBeatEvaluationType.POOR ? 0.0f : rhythmEffect.evaluationCircleAlphaCurve.Evaluate(frame);
            float evaluationCirScale = Mathf.LerpUnclamped(GetEvaluationCircleStartScale(evaluationType), GetEvaluationCircleEndScale(evaluationType), rhythmEffect.evaluationCircleScaleCurve.Evaluate(frame));
            Color evaluationCirFinalColor = new Color(lerpedColor.r, lerpedColor.g, lerpedColor.b, evaluationCirFinalAlpha);

            // The symbol and circle are positioned and scaled in local space, so moving trans
            // carries them along. Each scale's z is the decal projection depth.
            trans.position = position;

            evaluationSymbolRenderer.transform.localPosition = shakeValue;
            evaluationSymbolRenderer.transform.localScale = new Vector3(evaluationSprScale, evaluationSprScale, rhythmEffect.decalHeight);
            evaluationSymbolRenderer.SetColor(0, evaluationSprFinalColor);
            evaluationSymbolRenderer.UpdateProperties();

            evaluationCircleRenderer.transform.localScale = new Vector3(evaluationCirScale, evaluationCirScale, rhythmEffect.decalHeight);
            evaluationCircleRenderer.SetColor(0, evaluationCirFinalColor);
            evaluationCircleRenderer.UpdateProperties();
            if (circleSprite != null)
                evaluationCircleRenderer.Projection.Forward[0].SetTexture("_MainTex", circleSprite);
        }

        /// <summary>
        /// In the base class SLEEP and QUEUE draw nothing; subclasses can override this to add
        /// drawing for those states.
        /// </summary>
        public virtual void Render()
        {
            switch (state)
            {
                case RhythmBeatState.SLEEP: break;
                case RhythmBeatState.QUEUE: break;
                case RhythmBeatState.VANISH:
                    VanishRing();
                    break;
            }
        }

        public virtual void GenerateFeedback()
        {
            // The expression component may be missing, so it is null-checked before each use.
            CreatureExpression expressionComponent = (controller.creature.GetCreatureComponent(CreatureComponentType.CCT_Expression) as CreatureExpression);

            // POOR resets the combo and shows a sad face. Every other type adds to the combo, and
            // all but GOOD also show a happy face.
            if (evaluationType == RhythmBeatEvaluationType.POOR)
            {
                controller.Combo(false);
                if (expressionComponent) expressionComponent.SetExpression(CreatureExpression.ExpressionType.Express_Sad, 1.0f, false, true);
            }
            else
            {
                controller.Combo(true);
                if (evaluationType != RhythmBeatEvaluationType.GOOD)
                    if (expressionComponent) expressionComponent.SetExpression(CreatureExpression.ExpressionType.Express_Happy, 1.0f, false, true);
            }

            // 스핀일 경우 약 진동
            if (Mathf.Abs(endDegree - startDegree) % 360 != 0)
            {
                // A beat counts as a spin when its start and end angles differ by something other
                // than a multiple of 360. For example, 0 to 180 is a spin, while 0 to 360 or 0 to
                // 0 is a plain input. In the spin branch, every judgement except POOR uses the OK
                // vibration. POOR passes its intensity as the second argument and 0 as the fourth,
                // while the others do the reverse.
                if (evaluationType == RhythmBeatEvaluationType.POOR) controller.creature.vibration.Vibrate(rhythmEffect.poorVibrationFrame, rhythmEffect.poorVibrationIntensity, rhythmEffect.poorVibrationFrame, 0.0f, VibrationPriority.MEDIUM);
                else controller.creature.vibration.Vibrate(rhythmEffect.okVibrationFrame, 0.0f, rhythmEffect.okVibrationFrame, rhythmEffect.okVibrationIntensity, VibrationPriority.MEDIUM);
            }
            // 리듬 입력일 경우 강 진동
            else
            {
                // Plain inputs scale the vibration by judgement: OK, then GOOD, and GREAT or any
                // other type uses the great settings.
                if (evaluationType == RhythmBeatEvaluationType.POOR) controller.creature.vibration.Vibrate(rhythmEffect.poorVibrationFrame, rhythmEffect.poorVibrationIntensity, rhythmEffect.poorVibrationFrame, 0.0f, VibrationPriority.MEDIUM);
                else if (evaluationType == RhythmBeatEvaluationType.OK) controller.creature.vibration.Vibrate(rhythmEffect.okVibrationFrame, 0.0f, rhythmEffect.okVibrationFrame, rhythmEffect.okVibrationIntensity, VibrationPriority.MEDIUM);
                else if (evaluationType == RhythmBeatEvaluationType.GOOD) controller.creature.vibration.Vibrate(rhythmEffect.goodVibrationFrame, 0.0f, rhythmEffect.goodVibrationFrame, rhythmEffect.goodVibrationIntensity, VibrationPriority.MEDIUM);
                else controller.creature.vibration.Vibrate(rhythmEffect.greatVibrationFrame, 0.0f, rhythmEffect.greatVibrationFrame, rhythmEffect.greatVibrationIntensity, VibrationPriority.MEDIUM);
            }
        }

        private bool symbolSetup = false;

        /// <summary>
        /// Call this once per fixed tick after the state has been set. The current state's active
        /// counter increases by one and its inactive counter resets to 0, while every other state
        /// does the reverse. For example, after three ticks in VANISH, stateActiveFrames[VANISH] is
        /// 3 and the other states' active counters are 0.
        /// </summary>
        public virtual void UpdateState()
        {
            // 비활성화 상태
            for (int i = 0; i < stateInactiveFrames.Length; ++i)
                stateInactiveFrames[i] = ((int)state == i) ? 0 : stateInactiveFrames[i] + 1;

            // 활성화 상태
            for (int i = 0; i < stateActiveFrames.Length; ++i)
                stateActiveFrames[i] = ((int)state == i) ? stateActiveFrames[i] + 1 : 0;
        }
    }
}
