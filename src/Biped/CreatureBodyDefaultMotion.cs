/*
 * Holds the tuning values and running state for a creature's body motion: angular velocity cap,
 * lift ratios, alignment forces and strides, stick deltas, balance multipliers, horizontal
 * acceleration limits and selected limb indices. Most fields are plain public values that this
 * class neither reads nor clamps. The constructor stores the owning motion, pushes the angular
 * velocity cap to every part of the local ragdoll, and then seeds both alignment directions from
 * the core part's forward. Assigning maxAngularVelocity pushes the new cap to all parts again.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureBodyDefaultMotion {

        #region Sub
        public CreatureDefaultMotion motion;
        #endregion

        #region Source
        /// <summary>
        /// Assigning this property writes the new cap to every rigidbody straight away. Writing the
        /// backing field directly would only change the stored number, and the parts would keep
        /// their old limit.
        /// </summary>
        public float maxAngularVelocity {
            get {
                return _maxAngularVelocity;
            }
            set {
                _maxAngularVelocity = value;
                SetMaxAngularVelocity(_maxAngularVelocity);
            }
        }
        /// <summary>
        /// The 800 default reaches the rigidbodies only through the SetMaxAngularVelocity call in
        /// the constructor.
        /// </summary>
        float _maxAngularVelocity = 800.0f;

        public Vector3 liftDir = Vector3.up;

        public float liftCoreAntiGravityRatio = 1.0f;

        public float liftLegReachAntiGravityRatio = 1.0f;
        public float liftLegSupportAntiGravityRatio = 1.0f;

        public float liftFootReachAntiGravityRatio = 1.0f;
        public float liftFootSupportAntiGravityRatio = 1.0f;

        public float liftAttachAntiGravityRatio = 1.0f;

        public float liftBodyForceMax = 320;
        public float liftAttachForceMax = 320;

        public float alignPredictTime = 0.05f;
        public float alignMaxHorizontalForceBase = 320;
        public float alignMaxVerticalForceBase = 320;
        public float alignMaxHorizontalForce = 320;
        public float alignMaxVerticalForce = 320;
        public float alignMaxTorqueBase = 160;

        /// <summary>
        /// Current angle, with a min/max pair beside it; nothing in this class keeps it inside
        /// 8..32.
        /// </summary>
        public float alignDirectionRotateAngle;
        public float alignDirectionRotateAngleMin = 8;
        public float alignDirectionRotateAngleMax = 32;

        public float alignDirectionAngleGap;
        public float alignDirectionAngleGapRatio;

        /// <summary>
        /// This initializer runs for each new instance before the constructor body does.
        /// </summary>
        public LayerMask alignStrideLayerMask = LayerMask.GetMask("Default", "StaticScene", "DynamicScene");

        /// <summary>
        /// Min and max bound the ratio, but clamping into that range is left to the code that
        /// writes it.
        /// </summary>
        public float alignStrideRatio = 1.0f;
        public float alignStrideRatioMin;
        public float alignStrideRatioMax = 1.0f;

        public int alignPartId;
        public float alignStrideDistance;
        public float alignStrideDistanceMin = 0.1f;
        public float alignStrideDistanceMax = 1.0f;

        /// <summary>
        /// Multiplier range 1.0 to 2.4, with a step of 40 beside it. No code in this class applies
        /// them.
        /// </summary>
        public float alignForceStringMultiplierMin = 1.0f;
        public float alignForceStringMultiplierMax = 2.4f;
        public float alignForceStringStep = 40;

        public float alignHoritontalForceStringBase = 1.0f;
        public float alignVerticalForceStringBase = 1.0f;
        public float alignTorqueStringBase = 1.0f;

        public float alignHorizontalForceStringTarget = 1.0f;
        public float alignVerticalForceStringTarget = 1.0f;
        public float alignHorizontalForceString = 1.0f;
        public float alignVerticalForceString = 1.0f;
        public float alignTorqueString = 1.0f;

        public Vector3 alignFaceDirection = Vector3.forward;
        public Vector3 alignTargetDirection = Vector3.forward;

        public float alignLegReachAngleBase = 90;
        public float alignLegSupportAngleBase = 45;
        public float alignLegLandAngle = 30;
        public float alignLegAngleRatioThreshold = 0.5f;
        public float alignLegAngleMultiplierMax = 1.0f;
        public float alignLegAngleMultiplierMin = 0.2f;
        public float alignLegAngleMultiplier = 1.0f;

        public float alignCoreAngularSpeedMin = 360;
        public float alignCoreAngularSpeedMax = 800;

        public float alignStickDeltaMin = 0.02f;
        public float alignStickDeltaMax = 0.32f;

        public float alignStickMagDeltaMin = 0.02f;
        public float alignStickMagDeltaMax = 0.32f;
        /// <summary>
        /// This threshold is negative, unlike the positive min/max deltas above it.
        /// </summary>
        public float alignStickMagDeltaActivateThreshold = -0.025f;


        public float alignBalanceLandAngleMin = 4;
        public float alignBalanceLandAngleMax = 24;

        /// <summary>
        /// The targets and current multipliers all start at 1, and this class never moves one
        /// toward the other.
        /// </summary>
        public float balanceForceMultiplierStep = 0.1f;
        public float balanceForceHorizontalMultiplierTarget = 1.0f;
        public float balanceForceVerticalMultiplierTarget = 1.0f;
        public float balanceForceHorizontalMuptiplier = 1.0f;
        public float balanceForceVerticalMultiplier = 1.0f;

        public Vector3 balanceForce = Vector3.zero;

        public float accHBodyForceMax = 120;
        public float accHAttachForceMax = 120;

        public Vector3 accHVector = Vector3.zero;
        public float accHAttached;
        public float accHLand;
        public float accHAir;

        public bool partAttachedTag;
        #endregion

        #region Presentation
        public float frictionFootReach = 1.0f;
        public float frictionFootSupport = 1.0f;

        /// <summary>
        /// Every limb index starts at -1, which lies outside any valid array index.
        /// </summary>
        public int faceLimbIndex = -1;
        public int supportLimbIndex = -1;
        public int reachLimbIndex = -1;
        public int accLimbIndex = -1;
        #endregion

        #region Method

        #region Init
        /// <summary>
        /// The motion reference is assigned first because SetMaxAngularVelocity reads
        /// motion.creature. A null argument therefore throws before any part is touched. The cap is
        /// applied through localRagdoll, while the directions are read from ragdoll.corePart, so
        /// both must exist at construction.
        /// </summary>
        public CreatureBodyDefaultMotion(CreatureDefaultMotion creatureDefaultMotion) {
            motion = creatureDefaultMotion;
            SetMaxAngularVelocity(_maxAngularVelocity);
            alignFaceDirection = motion.creature.ragdoll.corePart.transform.forward;
            alignTargetDirection = motion.creature.ragdoll.corePart.transform.forward;
        }
        #endregion

        #region set
        /// <summary>
        /// Only the parts returned by GetAllParts at call time get the cap; any part added later
        /// keeps its own limit until this runs again.
        /// </summary>
        public void SetMaxAngularVelocity(float maxAngularVelocityValue) {
            foreach (RagdollPart ragdollPart in motion.creature.localRagdoll.GetAllParts()) {
                ragdollPart.rigidbody.maxAngularVelocity = maxAngularVelocityValue;
            }
        }
        #endregion
        #endregion
    }
}
