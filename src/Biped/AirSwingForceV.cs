/*
 * Holds tuning values and condition checks for a vertical push between the two creatures of an
 * air-swing pair. Awake caches the AirSwingZone and TriggerCollector on the same object. The
 * checks read the private creature and core fields, so those must be filled before either check
 * runs. isNeedSwigAirForce requires creature B to be airborne and the vertical gap between the
 * cores to lie within range. IsOtherPull asks whether creature A's sticks point toward A from B.
 */
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// 空中ブランコの上下の力
    /// </summary>
    public class AirSwingForceV : MonoBehaviour
    {
        #region パブリック変数

        // 力を加える距離の範囲
        public float addForceDistanceMin = 0.2f;
        /// <summary>
        /// With the minimum above, this bounds the vertical gap between the two cores that
        /// isNeedSwigAirForce accepts.
        /// </summary>
        public float addForceDistanceMax = 5.0f;

        // 牽引の限度
        public float tractionLimit = 0.5f;

        // 力の大きさを指定
        public float force = 8.0f;        
        #endregion

        #region ランタイム
        // 空中ブランコゾーンコンポーネント
        private AirSwingZone zone;
        // コライダーコレクター
        private TriggerCollector collector;
        /// <summary>
        /// Creature A is the upper creature and B the lower, matching the zone's ordering; the
        /// checks use their core rigidbodies.
        /// </summary>
        private Creature creatureA;
        private RagdollPart coreA;
        private Creature creatureB;
        private RagdollPart coreB;
        /// <summary>
        /// 初期化
        /// </summary>
        public void Awake()
        {
            zone = this.GetComponent<AirSwingZone>();
            collector = gameObject.GetComponent<TriggerCollector>();
        }
        /// <summary>
        /// 更新
        /// </summary>
        public void FixedUpdate()
        {

        }

        /// <summary>
        /// 力を加えるのが条件
        /// </summary>
        private bool isNeedSwigAirForce()
        {
            //0,プレイヤーは空中です。    
            if ( creatureB.GetComponent<CreatureStatus>().location != LocationStatus.AIR) 
            {
                // Any location other than AIR for creature B rules the force out.
                return false;
            }

        
            //1,２体キャラクターは近すぎるか遠すぎるでないなら力を加える
            if ( Mathf.Abs(coreA.rigidbody.position.y - coreB.rigidbody.position.y) < addForceDistanceMin || Mathf.Abs(coreA.rigidbody.position.y - coreB.rigidbody.position.y) > addForceDistanceMax )
            {
                // Both comparisons are strict, so gaps equal to a bound pass. With the defaults,
                // 0.1 and 6.0 are rejected and 2.0 is accepted.
                return false;
            }

            return true;
        }



        /// <summary>
        /// ベクトルが有効かどうか
        /// </summary>
        /// <returns></returns>
        private bool isNaN(Vector3 v)
        {
            // The result is true only when all three components are NaN; a vector with one or two
            // NaN components returns false.
            if ( float.IsNaN(v.x) && float.IsNaN(v.y) && float.IsNaN(v.z) )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// もう一人上方向に押し戻そうとするか
        /// 押し戻すなら空中ブランコは加速しない
        /// </summary>
        private bool IsOtherPull()
        {
            // Both stick vectors come from creature A, one from its left limb and one from its
            // right.
            Vector3 aCtrl = creatureA.GetComponent<CreatureGoodMotion>().leftLimb.inputStickCamVector;
            Vector3 bCtrl = creatureA.GetComponent<CreatureGoodMotion>().rightLimb.inputStickCamVector;
            // The check bails out only when both sticks are NaN; one valid stick is enough to
            // continue.
            if ( isNaN(aCtrl) && isNaN(bCtrl) )
            {
                return false;
            }
            // v points from B's core to A's core. A stick within 45 degrees of v counts as pulling
            // toward A.
            Vector3 v = (coreA.rigidbody.position - coreB.rigidbody.position);
            if ( Vector3.Angle(aCtrl, v) < 45.0f || Vector3.Angle(bCtrl, v) < 45.0f )
            {
                return true;
            }
            return false;
        }
        #endregion
    }

}
