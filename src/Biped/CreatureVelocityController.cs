/*
 * Supplies the horizontal speed cap for a creature, chosen in priority order: an override value
 * while its frame counter runs, else the land/wall cap on the ground, else an air cap. In the air
 * the cap grows with how fast the core spins about the world up axis. GetMaxVelH reads
 * runtimeState.inAir, so it relies on that flag being up to date.
 */
using UnityEngine;
using Rewired;
using Photon.Realtime;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using Biped.Ak;

namespace Biped
{
    public class CreatureVelocityController : CreatureComponent
    {
        #region Inspector
        /// <summary>
        /// Land wall 最大的水平速度;
        /// </summary>
        public float maxLandWallVelH = 24;
        /// <summary>
        /// Air下的基础最大速度
        /// </summary>
        public float maxAirVelH = 24;
        /// <summary>
        /// 在Air下附加在基础最大速度上的值
        /// </summary>
        public float maxAirVelHExtendValue = 24;
        /// <summary>
        /// 在Air下，推功更大的速度值
        /// </summary>
        public float maxAirVelHExtendAngularVelocity = 10;
        /// <summary>
        /// Land Wall 当速度比上线速度还大时的阻尼
        /// </summary>
        public float maxVelHLandWallDrag = 0.05f;
        /// <summary>
        /// Air 当速度比上线速度还大时的阻尼
        /// </summary>
        public float maxVelHAirDrag = 0.05f;
        /// <summary>
        /// 离心最大垂直速度
        /// </summary>
        public float maxVelocityVertical = 100;
        /// <summary>
        /// 离心最大垂直速度阻尼
        /// </summary>
        public float maxVelocityVerticalDrag = 0.2f;
        #endregion

        #region Runtime
        public float MaxLandWallVelocity { get { return maxLandWallVelH; } }
        public float MaxAirVelocity { get { return maxAirVelH; } }
        public float MaxAirVelocityExtendValue { get { return maxAirVelHExtendValue; } }
        public float MaxVelocityVertical { get { return maxVelocityVertical; } }
        [Header("Runtime")]
        public float maxVelHOverrideValue;
        /// <summary>
        /// Counts down once per GetMaxVelH call. A value of 3 yields the override for two calls and
        /// then normal caps.
        /// </summary>
        public int maxVelHOverrideFrame;
        public float MaxVelocityOverrideValue { get { return maxVelHOverrideValue; } }
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_VelocityController; }
        }
        #endregion

        public override void Tick(int tickID)
        {
            bool powered = creature.SelfControl;
        }

        public float GetMaxVelH(Creature creature)
        {
            var velH = 0.0f;
            var inAir =  creature.runtimeState.inAir;
            {
                // The decrement happens before the check and is clamped at zero, so the counter
                // never goes negative.
                maxVelHOverrideFrame = Mathf.Max(maxVelHOverrideFrame - 1, 0);
                if (maxVelHOverrideFrame > 0)
                {
                    velH = MaxVelocityOverrideValue;
                }
                else if (!inAir)
                {
                    //<---- 地面走动
                    velH = MaxLandWallVelocity;
                }
                else
                {
                    //<---- 空中根据角动量扩展移动速度
                    var extendValue = Mathf.Lerp(0.0f, MaxAirVelocityExtendValue, Mathf.Clamp01(Mathf.Abs(Vector3.Dot(creature.localRagdoll.GetPart(Creature.ID_CORE).angularVelocity, Vector3.up)) / maxAirVelHExtendAngularVelocity));
                    velH = MaxAirVelocity + extendValue;
                }
                
            }
            return velH;
        }
    }
}
