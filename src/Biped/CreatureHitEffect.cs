/*
 * Plays the feedback for hits published by the CreatureHit on the same object: a particle burst,
 * an NPC hit sound and controller vibration. Each Update compares the sync tick fields in hit.body
 * with the tick this component last played for that channel. When the sync tick is newer, it fires
 * once and stores that tick. The ratio carried with each event scales particle sizes and counts
 * and the motor intensities.
 */
using UnityEngine;

namespace Biped
{
	public class CreatureHitEffect : MonoBehaviour
    {

        #region Component

        [System.NonSerialized]
        public CreatureHit hit;

        [System.NonSerialized]
        public VFXTrigger vfxTrigger;

        /// <summary>
        /// Last syncBlowVibrationTick acted on; a vibration plays only when the sync tick rises
        /// above it.
        /// </summary>
        [System.NonSerialized]
        public int blowVibrationPlayTick;

        #endregion

        #region Param

        #region Particle

        [System.NonSerialized, Header("Particle Effect")]
        public float smokeStartSizeMinMin = .01f;

        [System.NonSerialized]
        public float smokeStartSizeMinMax = .05f;

        [System.NonSerialized]
        public float smokeStartSizeMaxMin = .02f;

        [System.NonSerialized]
        public float smokeStartSizeMaxMax = .08f;

        [System.NonSerialized]
        public int smokeMaxParticleMin = 3;

        [System.NonSerialized]
        public int smokeMaxParticleMax = 10;

        [System.NonSerialized]
        public float explosionStartSizeMin = 0.2f;

        [System.NonSerialized]
        public float explosionStartSizeMax = 0.7f;

        #endregion

        #region SFX

        [System.NonSerialized, Header("NPC Sound Effect")]
        public string npcHitSoundSampleName = "Play_Ono_NPC_Hit";

        #endregion

        #region Vibration

        [System.NonSerialized, Header("Vibration Effect")]
        public float blowVibrationLeftMotorIntensity = .2f;

        [System.NonSerialized]
        public float blowVibrationRightMotorIntensity = 1f;

        [System.NonSerialized]
        public int blowVibrationFrame = 8;

        #endregion

        #endregion

        #region State

        #region Particle

        [System.NonSerialized]
        public int particlePlayTick;

        #endregion

        #region SFX

        [System.NonSerialized]
        public int npcHitSoundPlayTick;

        #endregion

        #endregion

        #region Awake

        /// <summary>
        /// Both are looked up on this same GameObject; the updates return early when hit is
        /// missing, and particles also return early when vfxTrigger is missing.
        /// </summary>
        private void Awake()
        {
            // find creature
            hit = GetComponent<CreatureHit>();

            // find vfx trigger
            vfxTrigger = GetComponent<VFXTrigger>();
        }

        #endregion

        #region Tick

        private void Update()
        {
            ParticleUpdate();
            NPCSoundUpdate();
            VibrationUpdate();
            RecordUpdate();
        }

        #endregion

        #region Particle

        /// <summary>
        /// 粒子效果更新
        /// </summary>
        private void ParticleUpdate()
        {
            // Nothing plays until CreatureHit has a non-negative initTickID and an initialized
            // creature, because hit.body is created in its Init.
            if (!hit) return;
            if (hit.initTickID < 0) return;
            if (!vfxTrigger) return;
            if (!hit.creature) return;
            if (!hit.creature.IsInit()) return;

            if (particlePlayTick < hit.body.syncParticleHitPlayTick)
            {
                float ratio = hit.body.syncParticleHitRatio;
                Vector3 point = hit.body.syncParticleHitPoint;
                Quaternion rotation = Quaternion.LookRotation(hit.body.syncParticleHitDirection);

                GameObject go = vfxTrigger.PlayEffect(point, rotation);
                // The spawned effect's first child holds the smoke system at child 0 and the spark
                // system at child 1; e.g. ratio 0.5 gives smoke start size 0.03..0.05 with at most
                // 7 particles and spark size 0.45.
                var eSmoke = go.transform.GetChild(0).GetChild(0).GetComponent<ParticleSystem>().main;
                eSmoke.startSize = new ParticleSystem.MinMaxCurve(Mathf.Lerp(smokeStartSizeMinMin, smokeStartSizeMinMax, ratio), Mathf.Lerp(smokeStartSizeMaxMin, smokeStartSizeMaxMax, ratio));
                eSmoke.maxParticles = Mathf.CeilToInt(Mathf.Lerp(smokeMaxParticleMin, smokeMaxParticleMax, ratio));

                var eSpark = go.transform.GetChild(0).GetChild(1).GetComponent<ParticleSystem>().main;
                eSpark.startSize = new ParticleSystem.MinMaxCurve(Mathf.Lerp(explosionStartSizeMin, explosionStartSizeMax, ratio));

                // Stored after playing so the same event is not replayed on later frames.
                particlePlayTick = hit.body.syncParticleHitPlayTick;
            }
        }

        #endregion

        #region SFX

        /// <summary>
        /// NPC音效更新
        /// </summary>
        private void NPCSoundUpdate()
        {
            if (!hit) return;
            if (hit.initTickID < 0) return;
            if (!hit.creature) return;
            if (!hit.creature.IsInit()) return;

            if (npcHitSoundPlayTick < hit.body.syncNpcHitSoundPlayTick)
            {
                // An id of 0 plays nothing, yet the tick is still stored below, so the event is
                // consumed.
                if (hit.body.syncNpcHitEntityID > 0)
                {
                    EntityID entityID = new EntityID() { id = hit.body.syncNpcHitEntityID };
                    Creature creature = ECS.Current.GetEntityComponent(entityID, EntityComponentType.ECT_Creature) as Creature;
                    if (creature)
                    {
                        if (creature.IsNPC)
                        {
                            // The sound plays on the first collider of the creature's core ragdoll
                            // part, and only when the looked-up creature is an NPC.
                            GameObject go = creature.ragdoll.corePart.colliderList[0].gameObject;
                            MonoSingleton<SoundManager>.Instance.PlaySoundEffect(npcHitSoundSampleName, go);
                        }
                    }
                }

                npcHitSoundPlayTick = hit.body.syncNpcHitSoundPlayTick;
            }
        }

        #endregion

        #region Vibration

        /// <summary>
        /// 碰撞震动更新
        /// </summary>
        private void VibrationUpdate()
        {
            if (!hit) return;
            if (hit.initTickID < 0) return;
            if (!hit.creature) return;
            if (!hit.creature.IsInit()) return;

            // 震动
            if(blowVibrationPlayTick < hit.body.syncBlowVibrationTick)
            {
                if (hit.creature && hit.creature.vibration)
                {
                    // Both motors run for blowVibrationFrame with intensity scaled by the ratio,
                    // e.g. 0.5 gives 0.1 left and 0.5 right.
                    hit.creature.vibration.Vibrate(blowVibrationFrame, blowVibrationLeftMotorIntensity * hit.body.syncBlowVibrationRatio, blowVibrationFrame, blowVibrationRightMotorIntensity * hit.body.syncBlowVibrationRatio, VibrationPriority.MEDIUM);
                }

                // Stored even without a vibration component, so the event is consumed either way.
                blowVibrationPlayTick = hit.body.syncBlowVibrationTick;
            }
        }

        #endregion

        #region Record

        private void RecordUpdate()
        {

        }

        #endregion
    }
}
