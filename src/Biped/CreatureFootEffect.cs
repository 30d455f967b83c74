/*
 * Drives per-foot feedback for a two-limb creature: a projected decal and a dust particle system
 * under each foot, controller vibration on landing, and a boost particle effect between the feet.
 * Start builds two runtime entries per effect from the config assets, and entry i is always paired
 * with creature.limbs[i]. Update eases each runtime value toward a target chosen from that limb's
 * ground contact, and Tick runs the fixed-step dust pass. The runtime entries are value types kept
 * in arrays and updated in place through ref parameters. The vibration entries carry last frame's
 * contact and velocity, which landing detection depends on.
 */
using PelbeRa.Decals;
using UnityEngine;

namespace Biped
{
    public class CreatureFootEffect : CreatureComponent
    {
        /// <summary>
        /// Shared tuning assets; their prefabs and materials are instantiated per creature in
        /// Start, and their values are read again every frame.
        /// </summary>
        public CreatureFootDecalConfig decalConfig;
        public CreatureDustConfig dustConfig;
        public CreatureFootVibrationConfig vibrationConfig;

        /// <summary>
        /// Rebuilt by InitDecal with one entry per foot; because the entries are value types,
        /// changes are only kept when written through the array slot or a ref.
        /// </summary>
        [Header("Decal Runtime")] public CreatureFootDecalRuntime[] decals;
        
        [Header("Dust Runtime")] public CreatureDustRuntime[] dusts;
        
        /// <summary>
        /// Stores each foot's contact state and foot velocity from the previous frame so that
        /// UpdateLandVibration can compare them with the current contact.
        /// </summary>
        [Header("Vibration Runtime")] public CreatureVibrationLandRuntime[] vibrations;

        [Header("boost effect")] public GameObject boostEffectPrefab;
        /// <summary>
        /// Stays null when no prefab is assigned, and UpdateBoostEffect then returns early.
        /// </summary>
        [ReadOnly] public ParticleSystem boostEffect;
        /// <summary>
        /// Seconds of grace after both feet leave boost before the effect is marked inactive; it is
        /// reset to 0.5 each time boost starts.
        /// </summary>
        private float effectCoolDown = 0.5f;
        private bool lastInBoost = false;

        /// <summary>
        /// Every Init call parents new objects under creature.transform, so creature must already
        /// be set when Start runs.
        /// </summary>
        public void Start()
        {
            InitDecal();
            InitDust();
            InitVibration();
            InitBoostEffect();
        }
        
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_FootEffect; }
        }
        
        private void InitBoostEffect()
        {
            if (boostEffectPrefab)
                boostEffect = Instantiate(boostEffectPrefab, creature.transform)
                    .GetComponent<ParticleSystem>();
        }

        private void InitDecal()
        {
            // New struct slots are zeroed, so fields can be assigned directly on decals[0] and
            // decals[1] without constructing entries.
            decals = new CreatureFootDecalRuntime[2];
            decals[0].gameObject = Instantiate(decalConfig.leftDecalPrefab, creature.transform);
            decals[1].gameObject = Instantiate(decalConfig.rightDecalPrefab, creature.transform);
            for (int i = 0; i < 2; i++)
            {
                decals[i].renderer = decals[i].gameObject.GetComponent<ProjectionRenderer>();
                decals[i].scale = 0.5f;
                decals[i].targetScale = 0.5f;
                decals[i].color = Color.black;
                decals[i].targetColor = Color.black;
                // Zero current and target alpha keep both decals invisible until the first update
                // sets a real target.
                decals[i].alpha = 0.0f;
                decals[i].targetAlpha = 0.0f;
                decals[i].fluctuationTime = 0.0f;
                decals[i].alphaFluctuationAmplitude = 0.0f;
                decals[i].scaleFluctuationAmplitude = 0.0f;
            }
        }
        
        private void InitDust()
        {
            dusts = new CreatureDustRuntime[2];
            dusts[0].gameObject = Instantiate(dustConfig.dustPrefab, creature.transform);
            // Both feet share the same dust prefab; only the left and right decals use separate
            // prefabs.
            dusts[1].gameObject = Instantiate(dustConfig.dustPrefab, creature.transform);
            for (int i = 0; i < 2; i++)
            {
                dusts[i].particle =
                    dusts[i].gameObject.GetComponent<ParticleSystem>();
                // ParticleSystem modules are handle structs, so property writes to these stored
                // copies change the live particle system.
                dusts[i].particleShape = dusts[i].particle.shape;
                dusts[i].particleEmission = dusts[i].particle.emission;
                dusts[i].particleRenderer =
                    dusts[i].particle.GetComponent<ParticleSystemRenderer>();
                // Each foot gets its own material copy, so tinting one foot's dust leaves the
                // other foot and the config asset untouched.
                dusts[i].particleMat = Instantiate(dustConfig.skateMat);
                dusts[i].particleRenderer.sharedMaterial = dusts[i].particleMat;
                // The emitter box is flat, 0.1 high, with the config's x and y used as its width
                // and depth.
                dusts[i].particleShape.scale = new Vector3(dustConfig.particleScale.x, 0.1f,
                    dustConfig.particleScale.y);
                dusts[i].color = dusts[i].particleMat.GetColor("_Color");
                dusts[i].targetColor = dusts[i].color;
                dusts[i].velocity = Vector3.zero;
                dusts[i].emissionRate = 0.0f;
                dusts[i].targetEmissionRate = 0.0f;
                dusts[i].contactType = GroundCheckerContactType.NONE;
                dusts[i].velocity = Vector3.zero;
            }
        }
        
        private void InitVibration()
        {
            vibrations = new CreatureVibrationLandRuntime[2];
            for (int i = 0; i < 2; i++)
            {
                // With stored contact NONE and zero velocity, a foot already grounded on the first
                // frame counts as a landing; its downward speed is 0, so t clamps to 0 when
                // landSpeedMin is non-negative and the minimum intensities are used.
                vibrations[i].contactType = GroundCheckerContactType.NONE;
                vibrations[i].velocity = Vector3.zero;
            }
        }

        private void Update()
        {
            // Decals, skate dust and vibration run at frame rate here, while Tick handles the
            // fixed-step dust check.
            UpdateFootDecals();
            UpdateDusts();
            UpdateVibrations();
            UpdateBoostEffect();
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            FixedUpdateDusts();
        }
        
        /// <summary>
        /// The effect is latched: it starts on the first frame where either foot is in boost, and
        /// Play is only called on that rising edge. After both feet leave boost, frame time is
        /// subtracted from the 0.5 s cooldown, and the latch clears once it drops below zero, which
        /// takes about 30 frames at 60 fps.
        /// </summary>
        private void UpdateBoostEffect()
        {
            CreatureBoost boost = creature.GetComponent<CreatureBoost>();
            if (boost == null || boostEffect == null)
                return;

            if (!lastInBoost)
            {
                if (boost.lastLeftInBoost || boost.lastRightInBoost)
                {
                    lastInBoost = true;
                    effectCoolDown = 0.5f;
                    boostEffect.Play();
                }
            }
            
            if (lastInBoost)
            {
                if (!boost.lastLeftInBoost && !boost.lastRightInBoost)
                {
                    effectCoolDown -= Time.deltaTime;
                    if (effectCoolDown < 0)
                    {
                        lastInBoost = false;
                    }
                }
            }
            
            // Placed at the midpoint of the two foot rigidbodies and turned to face the ragdoll's
            // direction of travel.
            boostEffect.transform.position = (creature.ragdoll.leftFootPart.rigidbody
                .transform.position +
                                              creature.ragdoll.rightFootPart.rigidbody
                                                  .transform.position) * 0.5f;
            boostEffect.transform.forward = creature.localRagdoll.Velocity.normalized;
        }
        
        private void UpdateFootDecals()
        {
            for (int i = 0; i < 2; ++i)
            {
                // Limb i drives decal i, so creature.limbs and decals must use the same foot
                // order.
                CreatureLimb limb = creature.limbs[i];
                UpdateFootDecal(limb, ref decals[i]);
            }
        }

        /// <summary>
        /// A foot with no ground contact takes scale and alpha from how far its sphere sensor has
        /// moved relative to the sensor radius. For example, a radius of 0.5 and a moveSenseDist of
        /// 0.25 give t = 0.5, so the target scale lies midway between freeScaleMin and
        /// freeScaleMax, and the alpha comes from freeAlphaCurve at 0.5. A grounded foot uses the
        /// fixed attach values.
        /// </summary>
        private void UpdateFootDecal(CreatureLimb limb, ref CreatureFootDecalRuntime decal)
        {
            if (limb.groundChecker.contactType == GroundCheckerContactType.NONE)
            {
                float t = Mathf.Clamp01(limb.sphereSensor.moveSenseDist /
                                        limb.sphereSensor.radius);

                decal.targetScale = Mathf.Lerp(decalConfig.freeScaleMin,
                    decalConfig.freeScaleMax, t);
                decal.targetAlpha = limb.groundChecker.contactType ==
                                    GroundCheckerContactType.NONE ||
                                    limb.moveType !=
                                    default(CreatureLimbMoveType)
                    ? Mathf.Lerp(decalConfig.freeAlphaMin, decalConfig.freeAlphaMax,
                        decalConfig.freeAlphaCurve.Evaluate(t))
                    : 0.0f;
                decal.targetColor = decalConfig.freeColor;
            }
            else
            {
                decal.targetScale = decalConfig.attachScale;
                decal.targetAlpha = decalConfig.attachAlpha;
                decal.targetColor = decalConfig.attachColor;
            }

            // The phase wraps at the configured period, which must be non-zero. The alpha wobble
            // has the opposite sign to the scale wobble: with a period of 1 and a phase of 0.25
            // the sine is 1, so the decal is at its largest and its faintest.
            decal.fluctuationTime =
                (decal.fluctuationTime + Time.deltaTime) % decalConfig.fluctuationTime;
            decal.alphaFluctuationAmplitude = -decalConfig.alphaFluctuationAmplitude *
                                              Mathf.Sin(Mathf.PI * 2 * decal.fluctuationTime /
                                                        decalConfig.fluctuationTime);
            decal.scaleFluctuationAmplitude = decalConfig.scaleFluctuationAmplitude *
                                              Mathf.Sin(Mathf.PI * 2 * decal.fluctuationTime /
                                                        decalConfig.fluctuationTime);

            decal.scale = Step.CastFloat(decal.scale, decal.targetScale,
                decalConfig.stepScale);
            decal.alpha = Step.CastFloat(decal.alpha, decal.targetAlpha,
                decalConfig.stepAlpha);
            // With a fixed factor, Color.Lerp closes that fraction of the remaining gap each
            // frame, so how fast the color settles depends on the frame rate.
            decal.color = Color.Lerp(decal.color, decal.targetColor,
                decalConfig.lerpColor);
            // Alpha is floored at zero after the wobble is added, because the subtracted wobble
            // can push a faint decal below zero.
            decal.renderer.SetColor(0,
                new Color(decal.color.r, decal.color.g, decal.color.b,
                    Mathf.Max(0.0f, decal.alpha + decal.alphaFluctuationAmplitude)));
            // The z scale sets the projection depth and takes no wobble; x and y share the current
            // scale plus the wobble.
            decal.renderer.transform.localScale = new Vector3(
                decal.scale + decal.scaleFluctuationAmplitude,
                decal.scale + decal.scaleFluctuationAmplitude,
                decalConfig.projectionScale);
            decal.renderer.transform.position = limb.sphereSensor.transform.position +
                                                limb.sphereSensor.moveSenseOffset +
                                                limb.sphereSensor.moveSenseDir *
                                                decalConfig.projectionOffset;
            // The decal looks against the sense direction, with the sensor's forward as its up
            // axis.
            decal.renderer.transform.rotation = Quaternion.LookRotation(
                -limb.sphereSensor.moveSenseDir, limb.sphereSensor.transform.forward);
            decal.renderer.UpdateProperties();
        }
        
        private void UpdateDusts()
        {
            for (int i = 0; i < 2; ++i)
            {
                CreatureLimb limb = creature.limbs[i];
                UpdateSkateDust(limb, ref dusts[i]);
            }
        }

        private void FixedUpdateDusts()
        {
            for (int i = 0; i < 2; ++i)
            {
                CreatureLimb limb = creature.limbs[i];
                UpdateSenseDust(limb);
            }
        }

        private void UpdateSenseDust(CreatureLimb limb)
        {
            if (limb.groundChecker.contactType != GroundCheckerContactType.NONE)
                return;
            if (limb.groundChecker.contactHistoryTypes.Current !=
                GroundCheckerContactType.NONE)
                return;
            if (Vector3.Dot(-limb.groundChecker.contactNormal,
                    limb.footPart.prevPostion) < dustConfig.senseSpeedMin)
                return;
        }
        
        /// <summary>
        /// Only the horizontal speed of the foot counts. When grounded, a speed between
        /// skateSpeedMin and skateSpeedMax maps linearly onto the emission range: with min 1, max 5
        /// and a speed of 3, the target rate is midway between skateEmissionRateMin and
        /// skateEmissionRateMax.
        /// </summary>
        private void UpdateSkateDust(CreatureLimb limb, ref CreatureDustRuntime dust)
        {
            float groundSpeed = new Vector3(limb.footPart.velocity.x, 0.0f,
                limb.footPart.velocity.z).magnitude;
            if (limb.groundChecker.contactType != GroundCheckerContactType.NONE &&
                limb.groundChecker.contactCollider != null)
            {
                Renderer renderer =
                    limb.groundChecker.contactCollider.GetComponentInChildren<Renderer>();
                // If the ground has no renderer or its material lacks _Color, the previous target
                // color is kept.
                if (renderer != null && renderer.sharedMaterial.HasProperty("_Color"))
                {
                    dust.targetColor = renderer.sharedMaterial.GetColor("_Color");
                }

                dust.color = Color.Lerp(dust.color, dust.targetColor,
                    dustConfig.skateLerpColor);
                dust.velocity = limb.footRig.velocity;
                if (groundSpeed < dustConfig.skateSpeedMin)
                {
                    // A target of minus the range makes both ends of the emission curve zero: with
                    // a range of 2 and a rate of -2, the curve becomes max(0, -4) = 0 to -2 + 2 =
                    // 0.
                    dust.targetEmissionRate = -dustConfig.skateEmissionRateRange;
                }
                else
                {
                    dust.targetEmissionRate = Mathf.Lerp(dustConfig.skateEmissionRateMin,
                        dustConfig.skateEmissionRateMax,
                        Mathf.Clamp01((groundSpeed - dustConfig.skateSpeedMin) /
                                      (dustConfig.skateSpeedMax -
                                       dustConfig.skateSpeedMin)));
                }

                dust.emissionRate = Step.CastFloat(dust.emissionRate,
                    dust.targetEmissionRate, dustConfig.skateStepEmissionRate);
            }
            else
            {
                dust.targetEmissionRate = -dustConfig.skateEmissionRateRange;
                dust.emissionRate = Step.CastFloat(dust.emissionRate,
                    dust.targetEmissionRate, dustConfig.skateStepEmissionRate);
            }

            // This sharedMaterial is the per-foot copy made in InitDust, so the write does not
            // reach the config material.
            dust.particleRenderer.sharedMaterial.SetColor("_Color", dust.color);
            dust.particleEmission.rateOverTime = new ParticleSystem.MinMaxCurve(
                Mathf.Max(0.0f, dust.emissionRate - dustConfig.skateEmissionRateRange),
                dust.emissionRate + dustConfig.skateEmissionRateRange);
            // The emitter is lowered by half of particleScale.y along the foot rig's up axis.
            dust.particle.transform.position = limb.footRig.transform.position -
                                               limb.footRig.transform.up *
                                               dustConfig.particleScale.y * 0.5f;
            dust.particle.transform.rotation = limb.footRig.transform.rotation;
        }
        
        private void UpdateVibrations()
        {
            UpdateLandVibration();
        }
        
        private float UpdateSkateVibration(CreatureLimb limb)
        {
            if (limb.groundChecker.contactType == GroundCheckerContactType.NONE &&
                creature.runtimeState.motionMode == MotionMode.MM_TWO_LIMB)
            {
                float groundSpeed = new Vector3(limb.footRig.velocity.x, 0.0f,
                    limb.footRig.velocity.z).magnitude;
                return Mathf.Lerp(0.0f, vibrationConfig.skateRightMotorIntensity,
                    Mathf.Clamp01((groundSpeed - vibrationConfig.skateSpeedMin) /
                                  (vibrationConfig.skateSpeedMax -
                                   vibrationConfig.skateSpeedMin)));
            }

            return 0.0f;
        }

        /// <summary>
        /// Landing strength comes from the downward part of last frame's velocity. For example,
        /// with landSpeedMin 2, landSpeedMax 6 and a previous velocity y of -4, the speed is 4 and
        /// t is 0.5. Each motor keeps the stronger value across both feet.
        /// </summary>
        private void UpdateLandVibration()
        {
            bool landVibration = false;
            float landLeftStrength = 0.0f;
            float landRightStrength = 0.0f;

            for (int i = 0; i < 2; ++i)
            {
                // Vibration fires when the limb has contact now and was in the NONE state
                // on the previous frame, using that frame's stored velocity.
                if (creature.limbs[i].groundChecker.contactType != GroundCheckerContactType.NONE)
                {
                    if (vibrations[i].contactType != GroundCheckerContactType.NONE)
                        continue;
                    float groundSpeed =
                        Vector3.Dot(Vector3.down,
                            vibrations[i].velocity);
                    landVibration = true;
                    float t = Mathf.Clamp01((groundSpeed - vibrationConfig.landSpeedMin) /
                                            (vibrationConfig.landSpeedMax -
                                             vibrationConfig.landSpeedMin));
                    landLeftStrength = Mathf.Max(landLeftStrength,
                        Mathf.Lerp(vibrationConfig.landLeftMotorIntensityMin,
                            vibrationConfig.landLeftMotorIntensityMax, t));
                    landRightStrength = Mathf.Max(landRightStrength,
                        Mathf.Lerp(vibrationConfig.landRightMotorIntensityMin,
                            vibrationConfig.landRightMotorIntensityMax, t));
                }

                if (landVibration)
                {
                    creature.vibration.Vibrate(
                        vibrationConfig.landMotorFrame,
                        landLeftStrength,
                        vibrationConfig.landMotorFrame,
                        landRightStrength,
                        VibrationPriority.MEDIUM);
                }
            }

            // This must run after detection, because it overwrites the previous-frame state that
            // detection reads. Any contact is stored as BALANCE, since only whether it is NONE
            // matters.
            for (int i = 0; i < 2; ++i)
            {
                vibrations[i].velocity = creature.limbs[i].footRig.velocity;
                vibrations[i].contactType =
                    creature.limbs[i].groundChecker.contactType !=
                    GroundCheckerContactType.NONE
                        ? GroundCheckerContactType.BALANCE
                        : GroundCheckerContactType.NONE;
            }
        }
    }
}
