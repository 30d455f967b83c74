/*
 * Pushes the lower creature of an air-swing pair sideways, after removing any part of its
 * horizontal acceleration that lies along the upper creature's gravity-zone direction. Awake
 * caches the AirSwingZone on the same object. That zone supplies both creatures. GetNormal
 * refreshes the shared normal field, and AccelerationForceFixedUpdate reads that field.
 */
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// 空中ブランコの左右の力
    /// </summary>
    public class AirSwingForceH : MonoBehaviour
    {
        #region ランタイム
        private AirSwingZone zone;

        public void Awake()
        {
            zone = this.GetComponent<AirSwingZone>();
        }

        public void FixedUpdate()
        {
        }


        // 　法線
        Vector3 normal=Vector3.zero;

        Vector3 GetNormal()
        {
            normal = Vector3.zero;
            // A null gravity zone leaves normal at zero, so the caller skips the force. Otherwise
            // the zone's force direction is sampled at the origin.
            if ( zone.creatureA.gravityForceController.zone!=null ) //重力の零点なら法線なし
            {
                normal = zone.creatureA.gravityForceController.zone.CalculateForceDirection(Vector3.zero);
            }
            return normal;
        }

        void PushToWall()
        {
            if ( normal != Vector3.zero )
            {

            }
        }

        void AccelerationForceFixedUpdate()
        {
            // GetNormal must run here because it also refreshes the normal field used in the
            // projection below.
            if ( GetNormal() != Vector3.zero ) //重力の零点なら空中ブランコ無効
            {
                //　法線方向の成分を除く
                CreatureGoodMotion goodMotion = zone.creatureB.GetComponent<CreatureGoodMotion>();
                Vector3 acc = goodMotion.body.accHVector;
                // Subtracting (acc·n / |n|²)·n removes the component along n. For example,
                // n=(0,2,0) and acc=(1,3,0) give 6/4·n=(0,3,0), leaving (1,0,0).
                acc -= Vector3.Dot(acc, normal) / normal.sqrMagnitude * normal;
                zone.creatureB.GetComponent<CreatureGoodMotion>().body.accHVector = acc;
                foreach ( CreaturePartGoodMotion part in goodMotion.partList )
                {//全てのRagdollpartに力を加える。
                    // Each ragdoll part gets the direction scaled by accHValue times its own mass,
                    // capped at accHForceMax. With accHValue 10 and mass 2 that is 20, unless the
                    // cap is lower.
                    part.ragdoll.AddForce(goodMotion.body.accHVector * Mathf.Min(goodMotion.body.accHValue * part.ragdoll.rigidbody.mass, goodMotion.body.accHForceMax), ForceMode.Force);
                }
            }
        }
        #endregion
    }

}
