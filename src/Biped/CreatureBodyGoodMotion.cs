/*
 * Holds the body-level tuning values and per-frame working state that creature motion code reads
 * and writes through a reference to its CreatureGoodMotion. The constructor needs that motion
 * first, because the rest of construction reads its creature. It then pushes the angular velocity
 * cap onto every part of the creature's local ragdoll and builds the stride raycast mask from two
 * scene layers. Last, it seeds all three alignment directions from the core part's forward vector.
 * Within this class only the constructor and the maxAngularVelocity setter act on these fields;
 * the rest are plain values.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureBodyGoodMotion
    {
        public CreatureGoodMotion motion;

        public Quaternion inputStickCamRotation = Quaternion.identity;

        public Vector3 contactVelocity = Vector3.zero;
        public float contactVelocityStep = 8f;
        public float contactVelocityMax = 64f;

        /// <summary>
        /// Starting cap of 800, written to the rigidbodies during construction. Unity reads
        /// Rigidbody.maxAngularVelocity in radians per second.
        /// </summary>
        private float _maxAngularVelocity = 800f;
        /// <summary>
        /// The getter returns the cached field, not a value read back from the rigidbodies.
        /// Assigning re-applies the cap to every local ragdoll part, so a part added to the ragdoll
        /// later keeps its own cap until the property is set again.
        /// </summary>
        public float maxAngularVelocity
        {
            get { return _maxAngularVelocity; }
            set { _maxAngularVelocity = value; SetMaxAngularVelocity(_maxAngularVelocity); }
        }

        /// <summary>
        /// Built with 3 and IDLE as arguments; the state property below reads and writes only
        /// through this object.
        /// </summary>
        public HistoryProperty<CreatureGoodMotionState> stateHistoryProperty = new HistoryProperty<CreatureGoodMotionState>(3, CreatureGoodMotionState.IDLE);
        public CreatureGoodMotionState state { get => stateHistoryProperty.Value; set => stateHistoryProperty.Value = value; }
        /// <summary>
        /// Three slots each, the same count passed to stateHistoryProperty.
        /// </summary>
        public int[] stateActivateFrames = new int[3];
        public int[] stateInactivateFrames = new int[3];

        /// <summary>
        /// A shift threshold of 0.9 goes with three decays; shift decays at 0.08, twice the 0.04
        /// used for pull and return.
        /// </summary>
        public float inputStickShiftAccumulationThreshold = 0.9f;
        public float inputStickShiftAccumulationDecay = 0.08f;
        public float inputStickPullAccumulationDecay = 0.04f;
        public float inputStickReturnAccumulationDecay = 0.04f;

        public int stateStepEnterFrame;
        public int stateSquatEnterFrame = 2;

        public int stateStepExitFrame;
        public int stateSquatExitFrame = 2;

        public float stateInactivateHeightGap = 1.6f;

        /// <summary>
        /// Landing on a skate surface uses 24 against the default 16, so skate gravity is 1.5 times
        /// the default.
        /// </summary>
        public float gravityLandDefault = 16f;
        public float gravityLandSkate = 24f;
        public float gravityAir = 12f;
        public float gravityAirMultiplier = 6f;
        public float gravityAirMultiplierDecayFrame = 12f;
        public float gravityAntiGravityRatio = 0.8f;

        public float liftPushForce;
        public float liftBaseRatioStep = 0.08f;
        public float liftMaxForce = 800f;
        public float liftBaseRatio = 1f;
        public Vector3 liftDirection = Vector3.up;

        /// <summary>
        /// The threshold 0.92 sits just under 1. The land decay base 0.01 is five times the air
        /// base 0.002.
        /// </summary>
        public float spinAccumulationThreshold = 0.92f;
        public float spinAccumulation;
        public float spinAccumulationIncrementBase = 0.1f;
        public float spinAccumulationLandDecayBase = 0.01f;
        public float spinAccumulationAirDecayBase = 0.002f;

        public float spinCoreAngularSpeed;
        public float spinCoreAngularSpeedOverForceMin = 16f;
        public float spinCoreAngularSpeedOverForceMax = 24f;

        public float spinForceMax = 24f;
        public Vector3 spinForce = Vector3.zero;

        public float alignTorqueForwardRatio;
        public LayerMask alignStrideRaycastLayerMask;
        public float alignStrideRatioMin;

        public int alignPartId;

        public float alignBaseRatio = 1f;
        public float alignBaseRatioStep = 0.08f;
        public Vector3 alignPartPosition = Vector3.zero;

        public Vector3 alignDirectionTarget = Vector3.forward;

        public Vector3 alignCoreDirection = Vector3.forward;
        public Vector3 alignLimbDirection = Vector3.forward;
        public float alignLegAngleRatio;
        public float alignDirectionLimbRotateAngle;
        public float alignDirectionCoreRotateAngle;

        public bool alignStrideRayCastHitTag;
        public RaycastHit alignStrideRayCastHit;
        public float alignStrideRatio;
        public float alignStrideRatioTarget = 1f;

        public float alignStrideRaycastDistance = 1f;
        public float alignStrideRatioMax = 1f;
        public float alignStrideRatioStep = 0.1f;

        public float alignStrideDistanceMin = 0.1f;
        public float alignStrideDistanceMax = 1f;

        public float alignDirectionSkateTurnAngleThreshold = 2f;
        public float alignDirectionStepExtendMax = 0.12f;

        /// <summary>
        /// Min/max pairs per mode; the skate range of 16 to 96 is both higher and wider than the
        /// default range of 6 to 24.
        /// </summary>
        public float alignDirectionCoreRotateAngleDefaultMin = 6f;
        public float alignDirectionCoreRotateAngleDefaultMax = 24f;
        public float alignDirectionCoreRotateAngleSkateMin = 16f;
        public float alignDirectionCoreRotateAngleSkateMax = 96f;

        public float alignLegStepSupportAngleBase = 36f;
        public float alignLegStepReachAngleDefaultBase = 90f;
        public float alignLegStepReachAngleSkateBase = 108f;
        public float alignLegStepAttachReachAngleBase = 108f;

        public float alignLegSquatFreeAngleBase = 80f;
        public float alignLegSquatAttachSupportAngleBase = 36f;
        public float alignLegSquatAttachReachAngleMinBase = 90f;
        public float alignLegSquatAttachReachAngleMaxBase = 120f;

        public float alignLegStepReachAngleRatioDefaultStep = 0.06f;
        public float alignLegStepReachAngleRatioSkateStep = 0.2f;
        public float alignLegSquatAngleRatioStep = 0.32f;

        /// <summary>
        /// Free prediction may start at 0.036, lower than the 0.064 for reach; both share the upper
        /// bound 0.096.
        /// </summary>
        public float alignHorizontalPredictTimeFreeMin = 0.036f;
        public float alignHorizontalPredictTimeReachMin = 0.064f;
        public float alignHorizontalPredictTimeMax = 0.096f;
        public float alignVerticalPredictTimeMin = 0.02f;
        public float alignVerticalPredictTimeMax = 0.05f;

        public float alignStringHorizontalPredictTime = 0.04f;
        public float alignStringVerticalPredictTime = 0.04f;

        public float alignStringHorizontalPredictTimeLerp;
        public float alignStringVerticalPredictTimeLerp;
        public float alignStringPredictTimeLerpUpStep = 0.02f;
        public float alignStringPredictTimeLerpDownStep = 0.06f;

        public float alignStringMultiplierLerp;
        public float alignStringMultiplierLerpStep = 0.1f;

        public float alignStringShiftAccumulationWeight = 1f;
        public float alignStringPullAccumulationWeight = 1f;
        public float alignStringReturnAccumulationWeight = 1f;

        /// <summary>
        /// The horizontal string multiplier spans 1 to 6.4; the Raw field beside it carries no
        /// bound of its own.
        /// </summary>
        public float alignHorizontalStringMultiplierMin = 1f;
        public float alignHorizontalStringMultiplierMax = 6.4f;
        public float alignHorizontalStringMultiplierRaw;

        public float alignHorizontalForceStringMultiplier = 1f;
        public float alignHorizontalForceStringDefaultBase = 96f;
        public float alignHorizontalForceStringSkateBase = 96f;

        public float alignVerticalForceStringMultiplier = 1f;
        public float alignVerticalForceStringDefaultBase = 320f;
        public float alignVerticalForceStringSkateBase = 320f;

        /// <summary>
        /// Each free cap of 480 is four times its limited cap of 120.
        /// </summary>
        public float alignHorizontalForceFreeMax = 480f;
        public float alignHorizontalForceLimitedMax = 120f;

        public float alignVerticalForceFreeMax = 480f;
        public float alignVerticalForceLimitedMax = 120f;

        public float alignTorqueStringMultiplier = 1f;
        public float alignTorqueStringBase = 16f;

        /// <summary>
        /// For torque the free cap of 4.8 is six times the limited 0.8.
        /// </summary>
        public float alignTorqueFreeMax = 4.8f;
        public float alignTorqueLimitedMax = 0.8f;

        public float alignTorqueFootReachFreeRatioMin = 0.24f;
        public float alignTorqueFootReachFreeRatioMax = 1f;
        public float alignTorqueFootReachAttachPullRatio = 0.08f;
        public float alignTorqueFootReachAttachFreeRatio = 0.48f;
        public float alignTorqueUpRatio = 1f;
        public float alignCoreAngleBase = 36f;

        public float alignHorizontalForceMax;
        public float alignVerticalForceMax;
        public float alignTorqueMax;

        public float alignHorizontalBalanceRatio;
        public float alignHorizontalBalanceRatioStep = 0.02f;

        public float alignVerticalBalanceRatio;

        public float accHHorizontalSpeedAttack = 1.2f;
        public float accHHorizontalSpeedSustain = 3.6f;
        public float accHHorizontalSpeedMax = 8f;

        public float accHLandMax = 24f;
        public float accHSkateLandMin = 6.4f;
        public float accHDefaultLandMin = 8f;
        public float accHAir = 2f;
        public float accHForceMax = 120f;

        public float accHValue;
        public float accHValueStep = 2f;
        public Vector3 accHVector = Vector3.zero;

        public float frictionSupportStatic = 0.6f;
        public float frictionSupportDynamic = 0.6f;
        public float frictionStep = 0.08f;

        /// <summary>
        /// Starts at -1, the same value given to pendingSyncStateInt.
        /// </summary>
        public HistoryProperty<int> syncStateIntHistoryProperty = new HistoryProperty<int>(3, -1);
        public int syncStateInt { get => syncStateIntHistoryProperty.Value; set => syncStateIntHistoryProperty.Value = value; }
        public int pendingSyncStateInt = -1;

        /// <summary>
        /// Assign motion first: the setter call and the forward lookup below both go through
        /// motion.creature, and an unset motion would throw there.
        /// </summary>
        public CreatureBodyGoodMotion(CreatureGoodMotion cGM)
        {
            motion = cGM;
            // This self-assignment runs the setter, so every local ragdoll rigidbody receives the
            // 800 cap at construction.
            maxAngularVelocity = _maxAngularVelocity;
            alignStrideRaycastLayerMask = LayerMask.GetMask(new string[] { "StaticScene", "DynamicScene" });

            // All three directions start equal, so target, core and limb directions agree on the
            // first frame.
            Vector3 coreForward = motion.creature.ragdoll.corePart.transform.forward;
            alignDirectionTarget = coreForward;
            alignCoreDirection = coreForward;
            alignLimbDirection = coreForward;
        }

        /// <summary>
        /// Walks localRagdoll, not the ragdoll whose core part the constructor reads, and sets the
        /// same cap on each part's rigidbody.
        /// </summary>
        void SetMaxAngularVelocity(float maxAngularVelocityValue)
        {
            Ragdoll localRagdoll = this.motion.creature.localRagdoll;
            RagdollPart[] localRagdollAllParts = localRagdoll.GetAllParts();

            foreach (RagdollPart part in localRagdollAllParts)
            {
                part.rigidbody.maxAngularVelocity = maxAngularVelocityValue;
            }
        }

    }
}
