/*
 * Holds the tuning values and the per-tick working state that CreatureHit reads and writes while
 * it finds swing, bump and throw hits and turns them into blows and effect events. CreatureHit
 * builds one instance in its Init and owns it. The detection steps append to hitInfoList, and the
 * impulse step records cooldowns in the parallel blow lists. The effect fields are written during
 * the authority tick, copied into the sync fields, and read by CreatureHitEffect. Frame counts are
 * in ticks of TimeCounter.TickID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Each min/max speed pair is a range: a contact below the minimum is dropped, and from there
    /// the speed maps linearly onto a 0..1 strength that clamps at the maximum; e.g. a swing at 9
    /// gives (9 - 6) / (12 - 6) = 0.5.
    /// </summary>
    public class CreatureBodyHit
    {
        #region Param

        /// <summary>
        /// 撞击记录帧数
        /// </summary>
        public int hitRecordFrame = 60;

        /// <summary>
        /// 甩击距离最低阈值
        /// </summary>
        public float swingDistanceMin = 0.35f;

        /// <summary>
        /// 甩击距离最高阈值
        /// </summary>
        public float swingDistanceMax = 0.7f;

        /// <summary>
        /// 甩击速度最低阈值
        /// </summary>
        public float swingHitSpeedMin = 6f;

        /// <summary>
        /// 甩击速度最高阈值
        /// </summary>
        public float swingHitSpeedMax = 12f;

        /// <summary>
        /// 甩击角度阈值
        /// </summary>
        public float swingHitAngleMax = 60f;

        /// <summary>
        /// 甩击动作触发累计阈值
        /// </summary>
        public float swingHitIntensionStickShiftAccumulationThreshold = 0.16f;

        /// <summary>
        /// 碰撞速度最低阈值
        /// </summary>
        public float bumpHitSpeedMin = 3f;

        /// <summary>
        /// 碰撞速度最高阈值
        /// </summary>
        public float bumpHitSpeedMax = 6f;

        /// <summary>
        /// 碰撞角度阈值
        /// </summary>
        public float bumpHitAngleMax = 80f;

        /// <summary>
        /// 碰撞动作触发帧数最低阈值
        /// </summary>
        public int bumpHitIntensionFrameThresholdMin = 8;

        /// <summary>
        /// 碰撞动作触发帧数最高阈值
        /// </summary>
        public int bumpHitIntensionFrameThresholdMax = 16;

        #region Throw

        /// <summary>
        /// 投掷时间最低阈值
        /// </summary>
        public int throwFrameMin = 12;

        /// <summary>
        /// 投掷时间最高阈值
        /// </summary>
        public int throwFrameMax = 24;

        /// <summary>
        /// 投掷速度最低阈值
        /// </summary>
        public float throwHitSpeedMin = 4f;

        /// <summary>
        /// 投掷速度最高阈值
        /// </summary>
        public float throwHitSpeedMax = 8f;

        /// <summary>
        /// 投掷速度角度阈值
        /// </summary>
        public float throwHitAngleMax = 72f;

        #endregion

        #region Blow

        /// <summary>
        /// 击飞产生太多速度后考虑冷却
        /// </summary>
        public int blowCooldownFrame = 8;

        /// <summary>
        /// 击飞水平速度最低阈值
        /// </summary>
        public float blowGravityOrthogonalImpulseMin = 1.2f;

        /// <summary>
        /// 击飞水平速度最高阈值
        /// </summary>
        public float blowGravityOrthogonalImpulseMax = 6f;

        /// <summary>
        /// 击飞垂直速度最低阈值
        /// </summary>
        public float blowVerticalImpulseMin = 0.4f;

        /// <summary>
        /// 击飞垂直速度最高阈值
        /// </summary>
        public float blowVerticalImpulseMax = 2.4f;

        /// <summary>
        /// 击飞最大速度阈值
        /// </summary>
        public float blowMaxImpulse = 18f;

        /// <summary>
        /// 击飞反冲力比率
        /// </summary>
        public float blowRecoilRatio = 0.6f;

        /// <summary>
        /// 击飞碰撞忽略刚体列表
        /// </summary>
        public List<Rigidbody> blowIgnoreRigList = new List<Rigidbody>();

        /// <summary>
        /// 击飞碰撞忽略碰撞器列表
        /// </summary>
        public List<Collider> blowIgnoreColliderList = new List<Collider>();

        #endregion

        #region Effect

        /// <summary>
        /// 粒子效果播放帧数冷却。避免用力过猛，爽快感不足。
        /// </summary>
        public int particlePlayFrame = 12;

        /// <summary>
        /// NPC撞击音效播放帧数冷却。避免用力过猛，爽快感不足。
        /// </summary>
        public int npcHitSoundPlayFrame = 12;

        #endregion

        #endregion

        #region Body

        /// <summary>
        /// Owning component, set once by the constructor; its creature supplies the ragdoll parts
        /// and its GameObject the colliders gathered below.
        /// </summary>
        public CreatureHit hit;

        public int npcLayer;

        #endregion

        #region State

        #region Collision Collector

        /// <summary>
        /// Scratch list that the swing, bump and throw steps each clear and refill with the
        /// collectors to scan that tick.
        /// </summary>
        public List<CollisionCollector> collisionCollectorStoreList = new List<CollisionCollector>();

        #endregion

        #region Hit

        /// <summary>
        /// Hits from the last hitRecordFrame ticks, in detection order; only entries stamped with
        /// the current tick drive receivers and impulses, while older ones can still be chosen by
        /// the particle and NPC cooldown picks.
        /// </summary>
        public List<CreatureHitInfo> hitInfoList = new List<CreatureHitInfo>();

        #endregion

        #region Blow

        public List<Rigidbody> blowRigStoreList = new List<Rigidbody>();

        /// <summary>
        /// Parallel to blowReceiverList: index i holds the tick at which receiver i was blown, and
        /// both entries are removed together once blowCooldownFrame ticks have passed.
        /// </summary>
        public List<int> blowTickList = new List<int>();

        public List<CreatureHitReceiver> blowReceiverList = new List<CreatureHitReceiver>();

        #endregion

        #region Influence Outside

        #region Effect

        /// <summary>
        /// Tick at which the latest particle hit was chosen; the next one needs a hit stamped at
        /// least particlePlayFrame ticks later.
        /// </summary>
        public int particleHitPlayTick;

        public float particleHitRatio;

        public Vector3 particleHitPoint = Vector3.zero;

        public Vector3 particleHitDirection = Vector3.zero;

        public int npcHitSoundPlayTick;

        public uint npcHitEntityID;

        public int blowVibrationTick;

        public float blowVibrationRatio;

        #endregion

        #endregion

        #region Synchronization

        #region Effect

        /// <summary>
        /// The sync fields mirror the fields above, are copied only when the source tick is newer,
        /// and are the only ones CreatureHitEffect reads.
        /// </summary>
        public int syncParticleHitPlayTick;

        public float syncParticleHitRatio;

        public Vector3 syncParticleHitPoint = Vector3.zero;

        public Vector3 syncParticleHitDirection = Vector3.zero;

        public int syncNpcHitSoundPlayTick;

        public uint syncNpcHitEntityID;

        public int syncBlowVibrationTick;

        public float syncBlowVibrationRatio;

        #endregion

        #endregion

        #endregion

        #region Constructor

        public CreatureBodyHit(CreatureHit cH)
        {
            // body
            hit = cH;

            // blow ignore
            foreach (RagdollPart rp in hit.creature.localRagdoll.GetAllParts())
            {
                // These own parts head the list; HitPreprocessFixedUpdate trims it back to its
                // first five entries each tick before re-adding held rail rigidbodies.
                blowIgnoreRigList.Add(rp.rigidbody);
            }

            foreach (Collider col in hit.GetComponentsInChildren<Collider>())
            {
                // Trigger colliders are skipped, so only solid colliders on this object and its
                // children are kept.
                if (!col.isTrigger)
                {
                    blowIgnoreColliderList.Add(col);
                }
            }

            // npc
            npcLayer = LayerMask.NameToLayer("Creature");
        }

        #endregion
    }
}
