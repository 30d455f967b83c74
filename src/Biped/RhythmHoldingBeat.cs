/*
 * Draws a held beat. On init it instantiates the holding-beat prefab, turns its "Ring" child to
 * the midpoint of the arc between startDegree and endDegree, and stores an outward direction along
 * that midpoint. Each RenderRing call moves the root to the controller position and slides the
 * ring inward along that direction, and VanishRing then grows and fades the ring. The evaluation
 * overrides replace the circle with a sector texture.
 */
using DG.Tweening;
using PelbeRa.Decals;
using UnityEngine;
namespace Biped
{
    public class RhythmHoldingBeat : RhythmNormalBeat
    {
        Transform ringSide;
        Vector3 direction;
        MeshRenderer ringSideRender;
        float baseAlpha;
        public RhythmHoldingBeat(RhythmMode r, int cI, int bI, RhythmBeatTargetType bTT, float bIT, float bCT, float bHT, int bSD, int bED)
            : base(r, cI, bI, bTT, bIT, bCT, bHT, bSD, bED)
        {

        }

        public override void InitBeat()
        {
            obj = GameObject.Instantiate(rhythm.holdingBeatPrefab, rhythm.transform);
            this.trans = this.obj.transform;
            ringSide = trans.Find("Ring").transform;
            int minDegree = Mathf.Min(startDegree, endDegree);
            int maxDegree = Mathf.Max(startDegree, endDegree);
            int centerDepress = minDegree + (maxDegree - minDegree) / 2;

            // Arcs wider than 180 degrees are taken the short way across 0. For degrees 350 and
            // 10, minDegree becomes 370 and the midpoint becomes 360 instead of 180.
            if (maxDegree - minDegree > 180)
            {
                minDegree += 360;
                centerDepress = maxDegree + (minDegree - maxDegree) / 2;
            }

            ringSide.localEulerAngles = new Vector3(0f, (float)centerDepress, 0f);
            ringSideRender = ringSide.transform.GetComponentInChildren<MeshRenderer>();

            // The prefab's original alpha is captured once, so VanishRing fades from a fixed base
            // and does not compound on its own writes.
            baseAlpha = ringSideRender.material.GetColor("_TintColor").a;

            // Shifting by 90 makes the cos/-sin vector equal the forward axis turned by the ring's
            // yaw; for example, yaw 0 gives (0, 0, 1).
            centerDepress -= 90;

            direction = new Vector3(
                Mathf.Cos((float)centerDepress * Mathf.Deg2Rad),
                0f,
                -Mathf.Sin((float)centerDepress * Mathf.Deg2Rad)
                );

            evaluationSymbolRenderer = trans.Find("Evaluation Symbol Decal").GetComponent<ProjectionRenderer>();
            evaluationCircleRenderer = trans.Find("Evaluation Circle Decal").GetComponent<ProjectionRenderer>();

            evaluationCircleRenderer.transform.eulerAngles = new Vector3(evaluationCircleRenderer.transform.eulerAngles.x, centerDepress + 180, evaluationCircleRenderer.transform.eulerAngles.z);
        }

        public override void VanishRing()
        {
            base.VanishRing();

            float evaluationFrame = GetEvaluationFrame(this.evaluationType);
            // Progress is clamped at 1. Halfway through the evaluation frames the ring is at scale
            // 2.5 with alpha 0.15 of base, and at the end it reaches scale 4 and alpha 0.
            float progress0 = Mathf.Min(1f, stateActiveFrames[(int)RhythmBeatState.VANISH] / evaluationFrame);
            float scale = 1f + progress0 * 3f;
            ringSide.transform.localScale = new Vector3(scale, scale, scale);
            float alphaTemp = 1f - progress0;
            Color c = ringSideRender.material.GetColor("_TintColor");
            ringSideRender.material.SetColor("_TintColor", new Color(c.r, c.g, c.b, alphaTemp * baseAlpha * 0.3f));
        }

        public override float GetEvaluationCircleStartScale(RhythmBeatEvaluationType type)
        {
            return rhythmEffect.evaluationSectorStartScale;
        }

        public override float GetEvaluationCircleEndScale(RhythmBeatEvaluationType type)
        {
            return RhythmBeatEvaluationType.POOR == type ? 0 : rhythmEffect.evaluationSectorEndScale;
        }

        public override Texture2D GetEvaluationCircleTex(RhythmBeatEvaluationType type)
        {
            return RhythmBeatEvaluationType.POOR == type ? rhythmEffect.evaluationNullTex : rhythmEffect.evaluationSectorTex;
        }

        public override void RenderRing(int frame)
        {
            int frameGap = frame - this.inputFrame;
            // With default settings, countdownFrame 30 and 15 frames before inputFrame give 0.5,
            // so distance is 20 and scale is 3.5. The value is clamped only from below, so after
            // inputFrame it keeps moving past the end values.
            float countdown = Mathf.Max((float)(frameGap + this.countdownFrame) / (float)this.countdownFrame, 0f);
            Vector3 target = this.controller.positionRuntime;
            float distance = (1f - countdown) * rhythmEffect.beatHoldRingStartRadius + countdown * rhythmEffect.beatHoldRingEndRadius; 
            float scale = (1f - countdown) * rhythmEffect.beatHoldRingStartScale + countdown * rhythmEffect.beatHoldRingEndScale;

            trans.position = target;
            ringSide.transform.localPosition = direction * distance;
            ringSide.transform.localScale = new Vector3(scale, scale, scale);
        }
    }
}
