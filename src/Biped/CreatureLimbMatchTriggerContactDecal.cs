/*
 * A projected decal is drawn under each limb listed in the trigger's validLimbList; it grows and
 * fades in while the limb stays valid and shrinks and fades out after the limb leaves. FixedUpdate
 * first marks which tracked limbs are still valid, creating a decal instance and a pooled runtime
 * record for each new limb. It then discards records that have been invalid for more than
 * activateFrame consecutive steps. Each Update casts a ray down from the foot, blended between its
 * previous and current physics positions, and eases each record's scale, alpha and color toward
 * targets chosen by its contact flag. A sine wobble is added before the values are pushed to the
 * renderer. All of these steps share runtimeInfoList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelbeRa.Decals;

namespace Biped
{
    public class CreatureLimbMatchTriggerContactDecal : AOIBehaviour
    {
        public Color contactActivateColor = Color.yellow;
        public Color contactInactivateColor = Color.yellow;
        public float contactActivateScale = 0.5f;
        public float contactInactivateScale = 1.0f;
        public float contactActivateAlpha = 0.5f;
        public float contactInactivateAlpha;
        public Vector3 contactDirection = Vector3.up;
        public float contactRaycastDistance = 0.5f;
        public LayerMask contactRaycastLayerMask;
        public GameObject decalPrefab;
        public int fluctuationFrame = 240;
        public float scaleFluctuationAmplitude = 0.1f;
        public float alphaFluctuationAmplitude = 0.1f;
        public int activateFrame = 2;
        public float projectionScale = 0.5f;
        public float projectionOffset = 0.1f;
        public float contactActivateAlphaStep = 0.02f;
        public float contactInactivateAlphaStep = 0.05f;
        public float contactActivateScaleStep = 0.04f;
        public float contactInactivateScaleStep = 0.02f;
        public float colorLerp = 0.1f;
        public float rotationLerp = 0.32f;

        [System.NonSerialized]
        public List<CreatureLimbMatchTriggerContactDecalRuntimeInfo> runtimeInfoList = new List<CreatureLimbMatchTriggerContactDecalRuntimeInfo>();
        [System.NonSerialized]
        public CreatureLimbNumberMatchTrigger trigger;
        [System.NonSerialized]
        public Transform parentTrans;

        private void Awake()
        {
            // The trigger must be on this same GameObject; FixedUpdate reads its validLimbList
            // without a null check.
            trigger = GetComponent<CreatureLimbNumberMatchTrigger>();
        }

        private void FixedUpdate()
        {
            ContactFixedUpdate();
            InfoFixedUpdate();
        }

        public void Update()
        {
            RaycastUpdate(TimeCounter.MixValue);
            EffectFixedUpdate();
        }

        private void Start()
        {
            // Creates a root-level object that parents every decal instance this component spawns.
            parentTrans = new GameObject("ContactDecal").transform;
        }

        /// <summary>
        /// A single static pool shared by every instance; its factory builds a fresh record, one
        /// callback clears it through Init and the other does nothing.
        /// </summary>
        static SimplePool<CreatureLimbMatchTriggerContactDecalRuntimeInfo> poolInfo = new SimplePool<CreatureLimbMatchTriggerContactDecalRuntimeInfo>(Generate, InitCreatureLimbMatch, ResetCreatureLimbMatch);

        private static CreatureLimbMatchTriggerContactDecalRuntimeInfo Generate()
        {
            return new CreatureLimbMatchTriggerContactDecalRuntimeInfo();
        }

        private static void InitCreatureLimbMatch(CreatureLimbMatchTriggerContactDecalRuntimeInfo info)
        {
            info.Init();
        }

        private static void ResetCreatureLimbMatch(CreatureLimbMatchTriggerContactDecalRuntimeInfo info)
        {

        }

        private void ContactFixedUpdate()
        {
            // Every flag is cleared first, so a record whose limb is absent this step ends up with
            // contactTag false.
            foreach (var info in this.runtimeInfoList)
            {
                info.contactTag = false;
            }
            foreach (var limb in this.trigger.validLimbList)
            {
                CreatureLimbMatchTriggerContactDecalRuntimeInfo info = null;
                // Linear search by limb reference keeps at most one record per limb.
                foreach (var tmpInfo in this.runtimeInfoList)
                {
                    if (tmpInfo.limb == limb)
                    {
                        info = tmpInfo;
                        break;
                    }
                }
                if (info == null)
                {
                    // New decals start from the inactive scale, color and alpha so that they
                    // animate toward the active values.
                    var tmpObj = GameObject.Instantiate(this.decalPrefab, this.parentTrans);
                    info = poolInfo.Get();
                    info.renderer = tmpObj.GetComponent<ProjectionRenderer>();
                    info.limb = limb;
                    // These starting values are set after Get because Init zeroes them.
                    info.scale = this.contactInactivateScale;
                    info.color = this.contactInactivateColor;
                    info.alpha = this.contactInactivateAlpha;
                    this.runtimeInfoList.Add(info);
                }
                info.contactTag = true;
            }

            // The two counters track consecutive steps in and out of contact; each resets the
            // other, and InfoFixedUpdate reads contactInactivateFrame.
            foreach (var info in runtimeInfoList)
            {
                if (info.contactTag)
                {
                    info.contactActivateFrame++;
                    info.contactInactivateFrame = 0;
                }
                else
                {
                    info.contactActivateFrame = 0;
                    info.contactInactivateFrame++;
                }
            }
        }

        /// <summary>
        /// Same downward cast as RaycastUpdate, but from the current foot position only.
        /// </summary>
        void RaycastFixedUpdate()
        {
            foreach (var info in this.runtimeInfoList)
            {
                // The ray starts 0.5 above the foot along contactDirection and is 0.5 longer than
                // contactRaycastDistance. Example: a distance of 0.5 casts 1.0 long, from 0.5
                // above the foot to 0.5 below it. Trigger colliders are ignored.
                if (Physics.Raycast(info.limb.footPart.position + 0.5f * this.contactDirection, -this.contactDirection, out RaycastHit hitInfo, this.contactRaycastDistance + 0.5f, this.contactRaycastLayerMask, QueryTriggerInteraction.Ignore))
                {
                    info.raycastHitTag = true;
                    info.raycastHit = hitInfo;
                }
                else
                {
                    info.raycastHitTag = false;
                }
            }
        }

        void RaycastUpdate(float mix)
        {
            foreach (var info in this.runtimeInfoList)
            {
                // Blending prevPostion toward position by the frame's mix keeps the decal moving
                // smoothly between physics steps.
                if (Physics.Raycast(Vector3.Lerp(info.limb.footPart.prevPostion, info.limb.footPart.position, mix) + 0.5f * this.contactDirection, -this.contactDirection, out RaycastHit hitInfo, this.contactRaycastDistance + 0.5f, this.contactRaycastLayerMask, QueryTriggerInteraction.Ignore))
                {
                    info.raycastHitTag = true;
                    info.raycastHit = hitInfo;
                }
                else
                {
                    info.raycastHitTag = false;
                }
            }
        }

        /// <summary>
        /// Runs from Update, so the step sizes and colorLerp apply per rendered frame, not per
        /// physics step.
        /// </summary>
        void EffectFixedUpdate()
        {
            foreach (var info in this.runtimeInfoList)
            {
                float tmpAlphaStep = 0;
                float tmpScaleStep = 0;

                if (info.contactTag)
                {
                    info.targetScale = this.contactActivateScale;
                    info.targetAlpha = this.contactActivateAlpha;
                    info.targetColor = this.contactActivateColor;
                    tmpAlphaStep = this.contactActivateAlphaStep;
                    tmpScaleStep = this.contactActivateScaleStep;
                }
                else
                {
                    info.targetScale = this.contactInactivateScale;
                    info.targetAlpha = this.contactInactivateAlpha;
                    info.targetColor = this.contactInactivateColor;
                    tmpAlphaStep = this.contactInactivateAlphaStep;
                    tmpScaleStep = this.contactInactivateScaleStep;
                }

                // Without a hit, the decal keeps its last position and rotation.
                if (info.raycastHitTag)
                {
                    // Lifted by projectionOffset along contactDirection, off the surface that was
                    // hit.
                    info.renderer.transform.position = info.raycastHit.point + this.projectionOffset * this.contactDirection;

                    Vector3 forward = -this.contactDirection;
                    // With the default contactDirection of up, forward is straight down, so this
                    // cross product is zero and the fallback gives right = +X and up = +Z.
                    Vector3 right = Vector3.Cross(Vector3.up, forward).normalized;
                    if (right == Vector3.zero)
                    {
                        right = Vector3.right;
                    }
                    Vector3 up = Vector3.Cross(forward, right).normalized;
                    info.renderer.transform.rotation = Quaternion.LookRotation(forward, up);
                }

                // Cycles 0 to fluctuationFrame-1; with 240, one full sine period takes 240 calls.
                // fluctuationFrame must be positive, because zero makes this modulo throw.
                info.fluctuationFrame = (info.fluctuationFrame + 1) % this.fluctuationFrame;
                float v = (float)info.fluctuationFrame / (float)this.fluctuationFrame;
                // Both offsets only subtract, ranging from -amplitude to 0, in opposite phase.
                // Example: amplitude 0.1 at v = 0.25 gives alpha -0.1 and scale 0.
                info.alphaFluctuationAmplitude = 0.5f * this.alphaFluctuationAmplitude * (-1 - Mathf.Sin(2 * Mathf.PI * v));
                info.scaleFluctuationAmplitude = 0.5f * this.scaleFluctuationAmplitude * (-1 + Mathf.Sin(2 * Mathf.PI * v));

                // Scale and alpha move by fixed steps: going from 1.0 to 0.5 at 0.04 per frame
                // takes 13 frames. Color instead closes a fixed fraction of the remaining gap each
                // frame.
                info.scale = Mathf.MoveTowards(info.scale, info.targetScale, tmpScaleStep);
                info.alpha = Mathf.MoveTowards(info.alpha, info.targetAlpha, tmpAlphaStep);
                info.color = Color.Lerp(info.color, info.targetColor, this.colorLerp);

                // Alpha is clamped at zero after the wobble is added.
                info.renderer.SetColor(0, new Color(info.color.r, info.color.g, info.color.b, Mathf.Max(0, info.alpha + info.alphaFluctuationAmplitude)));
                // The z scale is the projection depth and does not wobble.
                info.renderer.transform.localScale = new Vector3(info.scale + info.scaleFluctuationAmplitude, info.scale + info.scaleFluctuationAmplitude, this.projectionScale);

                info.renderer.UpdateProperties();
            }
        }

        private void InfoFixedUpdate()
        {
            // Iterating backwards keeps RemoveAt from skipping entries. With activateFrame 2, a
            // record is removed on its third consecutive step without contact, and its decal
            // object is destroyed before the record returns to the pool.
            for (int i = runtimeInfoList.Count - 1; i >= 0; --i)
            {
                if (runtimeInfoList[i].contactInactivateFrame > this.activateFrame)
                {
                    GameObject.Destroy(runtimeInfoList[i].renderer.gameObject);
                    poolInfo.Release(runtimeInfoList[i]);
                    runtimeInfoList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Per-limb state for one decal: the contact flags and counters written in FixedUpdate and the
    /// animated values written each frame.
    /// </summary>
    public class CreatureLimbMatchTriggerContactDecalRuntimeInfo
    {
        public ProjectionRenderer renderer;
        public CreatureLimb limb;
        public bool contactTag;
        public int contactActivateFrame;
        public int contactInactivateFrame;

        public bool raycastHitTag;
        public RaycastHit raycastHit;

        public float scale;
        public float targetScale;
        public Color color = Color.white;
        public Color targetColor = Color.white;
        public float alpha;
        public float targetAlpha;

        public int fluctuationFrame;
        public float scaleFluctuationAmplitude;
        public float alphaFluctuationAmplitude;

        /// <summary>
        /// Clears every field, including renderer and limb, so a reused record carries nothing from
        /// its previous limb.
        /// </summary>
        public void Init()
        {
            renderer = null;
            limb = null;
            contactTag = false;
            contactActivateFrame = 0;
            contactInactivateFrame = 0;
            raycastHitTag = false;
            raycastHit = new RaycastHit();
            scale = 0;
            targetScale = 0;
            color = Color.white;
            targetColor = Color.white;
            alpha = 0;
            targetAlpha = 0;
            fluctuationFrame = 0;
            scaleFluctuationAmplitude = 0;
            alphaFluctuationAmplitude = 0;
        }
    }
}
