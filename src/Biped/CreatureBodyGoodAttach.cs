/*
 * Holds tuning values for a creature's body-level attach behaviour, a few cached lookups, and a
 * link back to its CreatureGoodAttach owner. The constructor builds a raycast layer mask from four
 * named layers and resolves the index of the Ignore Raycast layer. It also collects the owner's
 * non-trigger colliders into attachRaycastIgnoreColliderList.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    /// <summary>
    /// 角色精致持拿组件，身体部分
    /// </summary>
    public class CreatureBodyGoodAttach
    {
        public CreatureGoodAttach attach;
        public LayerMask attachDistanceRaycastLayerMask;
        public int attachRaycastIgnoreLayer;
        public int attachIntentionFrame = 8;
        public float attachIntentionStickPullAccumulationThreshold = 0.2f;
        public float attachIntentionAngleThreshold = 150.0f;
        public float attachDistanceStep = 0.05f;
        public float attachDistanceRaycastDistance = 1.0f;
        public float attachDistanceOffset = 0.01f;
        public float attachRaycastOriginOffset = 0.05f;
        public List<Collider> attachRaycastIgnoreColliderList = new List<Collider>();
        public int attachSnapFrame = 12;
        public float attachSnapForceMagnitude = 60f;
        public float attachPullAntiGravityRatio = 0.8f;
        public float attachPullMaxForce = 40f;
        public float detachSpeedMultiplier = 1.25f;
        public float detachGravityOrthogonalSpeedMax = 12f;
        public float detachVerticalSpeedMax = 4f;
        public float attachVibrationLeftMotorIntensity = 0.5f;
        public float attachVibrationRightMotorIntensity = 1.0f;
        public int attachVibrationFrame = 12;
        public float stickAccumulationVibrationLeftMotorIntensityMax = 0.1f;
        public float stickAccumulationVibrationRightMotorIntensityMin = 0.1f;
        public float stickAccumulationVibrationRightMotorIntensityMax = 0.4f;
        public float stickBreakVibrationLeftMotorIntensity = 1.0f;
        public float stickBreakVibrationRightMotorIntensity = 1.0f;
        public int stickBreakVibrationFrame = 24;
        public float stickBreakImpulse = 8.0f;
        public float stickAccumulationVibrationLeftMotorIntensityMin;
        /// <summary>
        /// Read again on every access through the owner's goodMotion, so it follows any change to
        /// that reference.
        /// </summary>
        public CreatureBodyGoodMotion goodMotion => attach.goodMotion.body;
        public CreatureBodyGoodAttach(CreatureGoodAttach cGA)
        {
            this.attach = cGA;
            this.attachDistanceRaycastLayerMask = LayerMask.GetMask(new string[] { "Creature", "Item", "StaticScene", "DynamicScene" });
            // NameToLayer returns -1 when no layer has that name.
            this.attachRaycastIgnoreLayer = LayerMask.NameToLayer("Ignore Raycast");
            // GetComponentsInChildren includes the owner's own GameObject and, by default, only
            // active children; trigger colliders are left out of the list.
            foreach (Collider collider in attach.GetComponentsInChildren<Collider>())
            {
                if (!collider.isTrigger)
                {
                    this.attachRaycastIgnoreColliderList.Add(collider);
                }
            }
        }
    }
}
