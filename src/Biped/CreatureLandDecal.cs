/*
 * Places one projected decal under each of the creature's two feet and updates it every tick, on
 * server and client alike. Init appends a catch-all config built from the inspector fields, then
 * creates a container and a runtime record for each foot. Each tick reads the foot's ground
 * contact or downward raycast into that record and looks up a config by surface material. It then
 * eases scale, alpha and color toward their targets with a small periodic pulse, and rebuilds the
 * decal object when the material changes. Finally it projects the decal onto the surface along the
 * contact normal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class CreatureLandDecal : CreatureComponent
    {
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_LandDecal; }
        }

        public GameObject decalPrefab;
        public Color freeColor = Color.yellow;
        public float freeScaleMin = 0.5f;
        public float freeScaleMax = 1.0f;
        public AnimationCurve freeScaleCurve = new AnimationCurve();
        public float freeAlphaMin = 0.0f;
        public float freeAlphaMax = 0.5f;
        public AnimationCurve freeAlphaCurve = new AnimationCurve();
        /// <summary>
        /// Raycast distances mapped to ratio 0 and 1; with the defaults, a distance of 0.15 gives
        /// (0.15 − 0.05) / 0.2 = 0.5.
        /// </summary>
        public float landDistanceMin = 0.05f;
        public float landDistanceMax = 0.25f;
        /// <summary>
        /// Length, in ticks, of one pulse cycle; it is used as a modulus and a divisor, so keep it
        /// above zero.
        /// </summary>
        public int fluctuationFrame = 240;
        public float scaleFluctuationAmplitude = 0.1f;
        public float alphaFluctuationAmplitude = 0.1f;
        /// <summary>
        /// Ticks a foot must stay off the ground before a free-style decal becomes visible.
        /// </summary>
        public int activateFrame = 60;
        public float projectionScale = 0.5f;
        public float projectionOffset = 0.1f;
        public float alphaStep = 0.05f;
        public float scaleStep = 0.05f;
        public float colorLerp = 0.1f;

        public List<PhysicDecalConfig> decalConfig = new List<PhysicDecalConfig>();

        /// <summary>
        /// One record per foot, with the index matching limbIndex.
        /// </summary>
        [NonSerialized] private CreatureLandDecalRuntimeInfo[] runtimeInfos;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            // Appended after any configs set in the inspector. Lookup returns the first ALL or
            // matching entry, so specific configs listed earlier win and this one catches the
            // rest; the lookup therefore never returns null after Init.
            PhysicDecalConfig decal0 = new PhysicDecalConfig();
            decal0.landTag = false;
            decal0.state = BipedMaterialState.ALL;
            decal0.decalPrefab = decalPrefab;
            decal0.freeColor = freeColor;
            decalConfig.Add(decal0);

            Transform decalContainer = new GameObject("LandDecal").transform;
            decalContainer.parent = transform;
            runtimeInfos = new CreatureLandDecalRuntimeInfo[2];
            for (int i = 0; i < 2; ++i)
            {
                var runtime = new CreatureLandDecalRuntimeInfo();
                runtime.parentTrans = decalContainer;
                runtime.limbIndex = i;
                runtimeInfos[i] = runtime;
            }
        }

        public override void Tick(int tickID)
        {
            // Both branches run the same update.
            if (gameAuthority)
                ServerTick();
            else
                ClientTick();
        }

        private void ServerTick()
        {
            FootDecalFixedUpdate();
        }

        private void ClientTick()
        {
            FootDecalFixedUpdate();
        }

        private void FootDecalFixedUpdate()
        {
            if (!enabled)
                return;

            foreach (CreatureLandDecalRuntimeInfo runtime in runtimeInfos)
            {
                CreatureLimb limb = creature.limbs[runtime.limbIndex];
                // Off the ground, the decal previews the landing spot from the downward raycast.
                if (limb.groundChecker.contactType != External.CollisionMask.Type.FullBipedGround)
                {
                    runtime.landTag = false;
                    // Counts up while airborne, capped at activateFrame.
                    runtime.activateFrame = Mathf.Min(runtime.activateFrame + 1, activateFrame);
                    if (creature.landRaycast != null && creature.landRaycast.limbs[limb.limbIndex].landRayCastHitTag)
                    {
                        // The material comes from the hit collider's shared physics material.
                        runtime.materialState = PhyMatConfig.Instance.Query(creature.landRaycast.limbs[limb.limbIndex].landRaycastHit.collider.sharedMaterial);
                        runtime.landRaycastHitTag = true;
                        runtime.landDistance = creature.landRaycast.limbs[limb.limbIndex].landRaycastHit.distance;
                        runtime.landDirection = creature.landRaycast.limbs[limb.limbIndex].landRaycastHit.normal;
                        runtime.landDistanceRatio = Mathf.Clamp01((runtime.landDistance - landDistanceMin) / (landDistanceMax - landDistanceMin));
                    }
                    else
                    {
                        // No hit gives a full-size ratio, zero distance and a world-up direction.
                        runtime.materialState = BipedMaterialState.ALL;
                        runtime.landRaycastHitTag = false;
                        runtime.landDistance = 0.0f;
                        runtime.landDistanceRatio = 1.0f;
                        runtime.landDirection = Vector3.up;
                    }
                }
                else if (limb.groundChecker.contactHistoryTypes.Prev != External.CollisionMask.Type.FullBipedGround)
                {
                    runtime.materialState = limb.groundChecker.contactBipedMaterialState;
                    runtime.activateFrame = 0;
                    runtime.landTag = true;
                    runtime.landRaycastHitTag = false;
                    runtime.landDistance = 0.0f;
                    runtime.landDistanceRatio = 0.0f;
                    runtime.landDirection = limb.groundChecker.contactNormal;
                }
                else
                {
                    runtime.materialState = limb.groundChecker.contactBipedMaterialState;
                    runtime.landTag = true;
                    runtime.landDirection = limb.groundChecker.contactNormal;
                }

                PhysicDecalConfig config = GetPhysicDecalConfig(runtime.materialState);
                if (config != null)
                {
                    // Example with defaults: at frame 60 of 240, delta is 0.25 and sin is 1, so
                    // the alpha offset is 0.5 × 0.1 × (−2) = −0.1 and the scale offset is 0. Both
                    // offsets stay between −amplitude and 0, in opposite phase.
                    runtime.fluctuationFrame = (runtime.fluctuationFrame + 1) % fluctuationFrame;
                    float fluctuationDelta = (float)runtime.fluctuationFrame / fluctuationFrame;
                    runtime.alphaFluctuationAmplitude = 0.5f * alphaFluctuationAmplitude * (-1.0f - Mathf.Sin(2 * Mathf.PI * fluctuationDelta));
                    runtime.scaleFluctuationAmplitude = 0.5f * scaleFluctuationAmplitude * (-1.0f + Mathf.Sin(2 * Mathf.PI * fluctuationDelta));

                    if (!config.landTag)
                    {
                        // Closer ground gives a smaller decal; alpha stays 0 until the foot has
                        // been airborne for activateFrame ticks.
                        runtime.targetScale = Mathf.Lerp(freeScaleMin, freeScaleMax, runtime.landDistanceRatio);
                        runtime.targetAlpha = (runtime.activateFrame >= activateFrame) ? Mathf.Lerp(freeAlphaMin, freeAlphaMax, freeAlphaCurve.Evaluate(runtime.landDistanceRatio)) : 0.0f;
                        runtime.targetColor = config.freeColor;
                        // Grounded decals snap to their targets; airborne ones move at most
                        // scaleStep or alphaStep per tick.
                        runtime.scale = runtime.landTag ? runtime.targetScale : Mathf.MoveTowards(runtime.scale, runtime.targetScale, scaleStep);
                        runtime.alpha = runtime.landTag ? runtime.targetAlpha : Mathf.MoveTowards(runtime.alpha, runtime.targetAlpha, alphaStep);
                        runtime.color = Color.Lerp(runtime.color, runtime.targetColor, colorLerp);
                    }
                    else
                    {
                        runtime.targetScale = freeScaleMax;
                        bool leftTag = limb.creature.input.LeftStick.sqrMagnitude > 0.0f;
                        bool rightTag = limb.creature.input.RightStick.sqrMagnitude > 0.0f;
                        // Greyed out when exactly one stick is in use and it is the stick for this
                        // foot.
                        bool grayOut = !(leftTag && rightTag) && (limb == limb.creature.leftLimb ? leftTag : rightTag);
                        runtime.targetAlpha = (runtime.landTag && !grayOut) ? 1.0f : 0.0f;
                        runtime.targetColor = config.freeColor;
                        runtime.scale = runtime.targetScale;
                        runtime.alpha = runtime.targetAlpha;
                        runtime.color = Color.Lerp(runtime.color, runtime.targetColor, colorLerp);
                    }

                    // Recreated when the material changes so each state uses its config's prefab;
                    // the old instance is destroyed first.
                    if (runtime.renderer == null || runtime.materialState != runtime.prevState)
                    {
                        if (runtime.renderer)
                            GameObject.Destroy(runtime.renderer.gameObject);
                        runtime.prevState = runtime.materialState;
                        GameObject copy = GameObject.Instantiate(config.decalPrefab, runtime.parentTrans);
                        runtime.renderer = copy.GetComponent<PelbeRa.Decals.ProjectionRenderer>();
                    }
                    // LookRotation needs a nonzero direction.
                    if (runtime.renderer != null && runtime.landDirection != Vector3.zero)
                    {
                        // The pulse can push alpha below zero, so it is clamped.
                        runtime.renderer.SetColor(0, new Color(runtime.color.r, runtime.color.g, runtime.color.b, Mathf.Max(0.0f, runtime.alpha + runtime.alphaFluctuationAmplitude)));
                        runtime.renderer.transform.localScale = new Vector3(
                            runtime.scale + runtime.scaleFluctuationAmplitude,
                            runtime.scale + runtime.scaleFluctuationAmplitude,
                            projectionScale);
                        // Steps back along the normal by the measured distance, then forward by
                        // projectionOffset; a distance of 0.2 and an offset of 0.1 put the decal
                        // 0.1 behind the foot along the normal.
                        runtime.renderer.transform.position = limb.footPart.position + runtime.landDirection * (-runtime.landDistance + projectionOffset);
                        // Projects against the surface normal and uses the foot's forward,
                        // flattened onto the surface, as up, so the decal turns with the foot.
                        runtime.renderer.transform.rotation = Quaternion.LookRotation(
                            -runtime.landDirection,
                            Vector3.ProjectOnPlane(limb.footPart.transform.forward, runtime.landDirection).normalized);
                        runtime.renderer.UpdateProperties();
                    }
                }

            }
        }

        /// <summary>
        /// Returns the first entry whose state is ALL or equals the given state, so list order
        /// decides priority.
        /// </summary>
        private PhysicDecalConfig GetPhysicDecalConfig(BipedMaterialState state)
        {
            for (int i = 0; i < decalConfig.Count; ++i)
            {
                if (decalConfig[i].state == BipedMaterialState.ALL)
                    return decalConfig[i];
                else if (state == decalConfig[i].state)
                    return decalConfig[i];
            }
            return null;
        }
    }

    /// <summary>
    /// landTag selects the grounded-contact style instead of the distance-driven free style;
    /// freeColor is the target color in both.
    /// </summary>
    [Serializable]
    public class PhysicDecalConfig
    {
        public BipedMaterialState state;
        public GameObject decalPrefab;
        public bool landTag;
        public Color freeColor = Color.yellow;
    }
}
