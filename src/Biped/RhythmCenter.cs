/*
 * Draws the centre decal under the player on each render frame. A circle's colour, alpha and scale
 * show whether the first queued beat is a spin and how far it has turned. An indicator points from
 * the grounded foot to the free foot. Render reads controller.positionRuntime and directionUp, so
 * it relies on RhythmController.Render having updated them that frame. It also scans the
 * controller's beat list to find the active beat.
 */
using PelbeRa.Decals;
using UnityEngine;

namespace Biped
{
    public class RhythmCenter
    {
        // 모드
        public RhythmMode rhythm;
        public RhythmGroove groove { get { return rhythm.groove; } }
        [HideInInspector]
        public Creature player;

        // 런타임 컴포넌트
        public RhythmEffect rhythmEffect;
        public GameObject obj;
        public Transform trans;
        public ProjectionRenderer circleRenderer;
        public ProjectionRenderer indicatorRenderer;

        // 변수
        private RhythmController controller;
        protected Vector3 decalPosition = Vector3.zero;

        /// <summary>
        /// The GameObject must have child objects named "Circle Decal" and "Indicator Decal" with
        /// ProjectionRenderer components; otherwise Find returns null and the GetComponent call
        /// throws.
        /// </summary>
        public RhythmCenter(RhythmMode r, Creature p, GameObject o, RhythmController ctrl)
        {
            rhythm = r;
            player = p;
            controller = ctrl;
            rhythmEffect = r.GetComponent<RhythmEffect>();

            obj = o;
            trans = o.transform;
            circleRenderer = o.transform.Find("Circle Decal").GetComponent<ProjectionRenderer>();
            indicatorRenderer = o.transform.Find("Indicator Decal").GetComponent<ProjectionRenderer>();
        }

        private RhythmBeat lastQueuedBeat;
        public void Render()
        {
            Color circleFinalColor = rhythmEffect.centerColor;

            float scaleX = rhythmEffect.beatNormalRingEndRadius;
            float scaleY = rhythmEffect.beatNormalRingEndRadius;

            bool isShowIndicator = true;
            
            decalPosition = controller.positionRuntime;
            decalPosition.y = 1.0f;
            trans.position = decalPosition;

            RhythmBeat queuedBeat = null;
            // Takes the first beat in list order that is in QUEUE; later queued beats are ignored.
            for (int i = 0; i < controller.beatList.Count; ++i)
            {
                if (controller.beatList[i].state == RhythmBeatState.QUEUE && controller.beatList[i].state == RhythmBeatState.QUEUE)
                {
                    queuedBeat = controller.beatList[i];
                    break;
                }
            }

            float alpha = rhythmEffect.centerCircleAlpha;

            if (queuedBeat != null)
            {
                lastQueuedBeat = queuedBeat;
                if (queuedBeat.targetType == RhythmBeatTargetType.SPIN)
                {
                    alpha = rhythmEffect.centerSpinAlpha;

                    RhythmSpinBeat spinBeat = (RhythmSpinBeat)queuedBeat;

                    // The spin colour steps up with each multiple of spinAccumulateAngle turned.
                    // With a criteria of 90, 200 degrees is more than 180 and gives the good
                    // colour, and 300 degrees gives great.
                    float criteria = groove.spinAccumulateAngle;
                    float accumulatedAngle = spinBeat.spinAccumulatedAngle;

                    if (accumulatedAngle > 3.0f * criteria) circleFinalColor = rhythmEffect.beatSpinGreatColor;
                    else if (accumulatedAngle > 2.0f * criteria) circleFinalColor = rhythmEffect.beatSpinGoodColor;
                    else if (accumulatedAngle > 1.0f * criteria) circleFinalColor = rhythmEffect.beatSpinOkColor;
                    else circleFinalColor = rhythmEffect.beatSpinPoorColor;

                    scaleX = rhythmEffect.beatSpinRingEndScale;
                    scaleY = rhythmEffect.beatSpinRingEndScale;

                    isShowIndicator = false;
                }
            }
            else
            {
                if (lastQueuedBeat != null)
                    lastQueuedBeat = null;
            }

            circleFinalColor = new Color(circleFinalColor.r, circleFinalColor.g, circleFinalColor.b, alpha);

            // The scale eases toward its target on every render instead of snapping. For example,
            // from 1 toward 2 with a scaleLerp of 0.2 it reaches 1.2.
            float targetScale = Mathf.Lerp(circleRenderer.transform.localScale.x, scaleX, rhythmEffect.scaleLerp);

            trans.position = decalPosition;
            trans.up = controller.directionUp;

            circleRenderer.transform.localScale = new Vector3(targetScale, targetScale, rhythmEffect.decalHeight);
            circleRenderer.SetColor(0, Color.Lerp(circleRenderer.Properties[0].color, circleFinalColor, rhythmEffect.colorLerp));
            circleRenderer.UpdateProperties();

            // The indicator is kept 0.35 smaller than the circle so it sits inside it.
            indicatorRenderer.transform.localScale = new Vector3(targetScale - 0.35f, targetScale - 0.35f, rhythmEffect.decalHeight);

            // The indicator shows only when exactly one foot is landed; with both feet or neither,
            // its alpha is set to 0.
            bool isLeftGround = player.leftLimb.groundChecker.contactType == GroundCheckerContactType.LAND && player.rightLimb.groundChecker.contactType != GroundCheckerContactType.LAND;
            bool isRightGround = player.leftLimb.groundChecker.contactType != GroundCheckerContactType.LAND && player.rightLimb.groundChecker.contactType == GroundCheckerContactType.LAND;

            if (isShowIndicator && (isLeftGround || isRightGround))
            {
                CreatureLimb standLimb = isLeftGround ? player.leftLimb : player.rightLimb;
                CreatureLimb freeLimb = isLeftGround ? player.rightLimb : player.leftLimb;

                indicatorRenderer.SetColor(0, new Color(indicatorRenderer.Properties[0].color.r, indicatorRenderer.Properties[0].color.g, indicatorRenderer.Properties[0].color.b, 1.0f));

                Vector3 directionVector = freeLimb.legPart.transform.position - standLimb.legPart.transform.position;
                directionVector.y = 0.0f;
                directionVector = directionVector.normalized;

                // x, z 방향 벡터에서 각도 계산
                float angle = Mathf.Atan2(directionVector.x, directionVector.z) * Mathf.Rad2Deg;

                // 음수 각도를 양수로 변환 (0 ~ 360도 범위로)
                angle = (angle + 360.0f) % 360.0f;

                indicatorRenderer.transform.eulerAngles = new Vector3(indicatorRenderer.transform.eulerAngles.x, angle - 90.0f, indicatorRenderer.transform.eulerAngles.z);
            }
            else indicatorRenderer.SetColor(0, new Color(indicatorRenderer.Properties[0].color.r, indicatorRenderer.Properties[0].color.g, indicatorRenderer.Properties[0].color.b, 0.0f));

            indicatorRenderer.UpdateProperties();
        }
    }
}
