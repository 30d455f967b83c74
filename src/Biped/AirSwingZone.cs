/*
 * Finds two distinct creatures among the colliders in this trigger zone and orders them so that A
 * is the higher one by core position. Init caches the TriggerCollector that CreaturePairFetch
 * reads, so Init must run before any fetch. A successful fetch fills the creature, status and core
 * fields, which other swing components read through this zone. HasSwing then reports whether the
 * lower creature is swinging.
 */
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// 空中ブランコ,システム区間
    /// </summary>
    public class AirSwingZone : MonoBehaviour
    {
        #region パブリック変数

        // スイングのオフセット
        public float swingOffSet = 0.5f;

        // ブレーキ因子
        public float brakeFactor = 0.99f;

        // 下降速度の開始値
        public float downVelocitybegin = 0.1f;

        // スイングの高さの範囲
        public float swingHeightMin = 1.0f;
        public float swingHeightMax = 5.0f;
        #endregion

        #region ランタイム

        // コライダーセット器
        private TriggerCollector collector;

        // キャラクターA資源
        [System.NonSerialized]
        public Creature creatureA;
        [System.NonSerialized]
        public CreatureStatus statusA;
        [System.NonSerialized]
        public RagdollPart coreA;

        // キャラクターB資源
        [System.NonSerialized]
        public Creature creatureB;
        [System.NonSerialized]
        public CreatureStatus statusB;
        [System.NonSerialized]
        public RagdollPart coreB;

        // システムから呼び出し
        public void Init(EntityID id, int tickID)
        {
            // CreaturePairFetch iterates this collector's current trigger list, so it fails if
            // this component is absent.
            collector = gameObject.GetComponent<TriggerCollector>();

        }
        // システムから呼び出し
        public void Tick(int tickID)
        {
        }




        public bool HasSwing
        {
            get
            {
                // Unity's bool conversion makes this false when creatureB is null or destroyed.
                // Otherwise it reports statusB's swing flag as set by the last successful fetch.
                return creatureB && statusB.isSwing;
            }
        }


        /// <summary>
        /// キャラクターのペアを収集（上側をAとする）
        /// </summary>
        public bool CreaturePairFetch()
        {
            // Both creatures are cleared so that a fetch with fewer than two distinct creatures
            // returns false. The status and core fields keep their earlier values.
            creatureA = null;
            creatureB = null;
            foreach(TriggerCollector.TriggerColliderData d in collector.currentTriggerInfoList)
            {
                Collider c = d.triggerCol.GetComponent<Collider>();
                // A collider with no Creature parent yields null. A null in the first slot is
                // overwritten by the next entry.
                Creature cr = c.GetComponentInParent<Creature>();
                // The first creature seen becomes A. B is the first later entry that differs from
                // A, so several colliders of one creature count once, and any third creature is
                // ignored.
                if(creatureA==null)
                {
                    creatureA = cr;
                }
                else if(creatureB==null&&cr!=creatureA)
                {
                    creatureB = cr;
                }
            }
            // Unity's implicit bool treats null and destroyed objects alike here.
            if(!creatureA||!creatureB)
            {
                return false;
            }
            coreA = creatureA.localRagdoll.GetPart(Creature.ID_CORE);
            coreB = creatureB.localRagdoll.GetPart(Creature.ID_CORE);
            // Swap so A is the higher one. For example, core heights A=1 and B=3 swap to A=3.
            // Equal heights keep the list order.
            if ( coreA.rigidbody.position.y < coreB.rigidbody.position.y )
            {
                Creature tmp = creatureA;
                creatureA = creatureB;
                creatureB = tmp;
                RagdollPart tmpCore = coreA;
                coreA = coreB;
                coreB = tmpCore;
            }
            statusA = creatureA.GetComponent<CreatureStatus>();
            statusB = creatureB.GetComponent<CreatureStatus>();
            return true;
        }

        #endregion
    }
}
