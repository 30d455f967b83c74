/*
 * Per-tick controller that turns a high-level state into the two analog sticks on CreatureAIInput.
 * Tick runs four passes in order. State logic fills stepAI or squatAI targets. The action pass
 * converts those targets into per-limb stick targets through CreatureDefaultMotion. The input pass
 * eases each stick toward its target and publishes the result. Last, per-state frame counters
 * update. Walk plans alternating strides, optionally along a navmesh path. Point places one foot
 * relative to the other. Spin drives the squat targets, and idle clears the step limb.
 */
using UnityEngine;

namespace Biped {
    public class CreatureSimpleAI : CreatureComponent {
        [System.NonSerialized] public CreatureAIInput aiInput;
        [System.NonSerialized] public CreatureInput input;
        [System.NonSerialized] public CreatureRagdoll ragdoll;
        [System.NonSerialized] public CreatureSkeleton skeleton;

        [System.NonSerialized] public CreatureDefaultMotion motion;

        [System.NonSerialized] public CreatureSimpleLimbAI leftLimb;
        [System.NonSerialized] public CreatureSimpleLimbAI rightLimb;
        [System.NonSerialized] public CreatureSimpleLimbAI[] limbs;
        [System.NonSerialized] public CreatureSimpleInputAI inputAI;
        [System.NonSerialized] public CreatureSimpleStepAI stepAI;
        [System.NonSerialized] public CreatureSimpleSquatAI squatAI;

        /// <summary>
        /// The state is stored in a HistoryProperty that keeps 3 entries and starts as IDLE.
        /// </summary>
        public CreatureSimpleAIState state { get { return stateProperty.Value; } set { stateProperty.Value = value; } }

        [System.NonSerialized] 
        public CreatureSimpleIdleAI idleAI = new CreatureSimpleIdleAI();
        [System.NonSerialized] 
        public CreatureSimpleWalkAI walkAI = new CreatureSimpleWalkAI();
        [System.NonSerialized] 
        public CreatureSimpleSlideAI slideAI = new CreatureSimpleSlideAI();
        [System.NonSerialized]
        public CreatureSimplePointAI pointAI = new CreatureSimplePointAI();
        [System.NonSerialized]
        public CreatureSimpleSpinAI spinAI = new CreatureSimpleSpinAI();

        /// <summary>
        /// When assigned, these two transforms are moved each tick to the walk destination and the
        /// current stride destination.
        /// </summary>
        public Transform testTrans = null;
        public Transform test2Trans = null;
        [System.NonSerialized] public UnityEngine.AI.NavMeshPath navPath = null;

        /// <summary>
        /// This flag gates only the frame counters in TimeFixedUpdate.
        /// </summary>
        [System.NonSerialized] private bool updateTag = true;

        [System.NonSerialized] 
        public HistoryProperty<CreatureSimpleAIState> stateProperty = new HistoryProperty<CreatureSimpleAIState>(3, CreatureSimpleAIState.IDLE);
        /// <summary>
        /// The counters are indexed by the integer value of state. Each has 5 slots, so a state
        /// value of 5 or more gets no counter.
        /// </summary>
        [System.NonSerialized] 
        public int[] stateActiveFrames = new int[5];
        [System.NonSerialized] 
        public int[] stateInactiveFrames = new int[5];

        private const float FLOAT_ERROR_COMPENSATION = 1E-3f;

        public override CreatureComponentType ComponentType {
            get {
                return CreatureComponentType.CCT_SimpleAI;
            }
        }

        public override void Init(EntityID entityID, int tickID) {
            base.Init(entityID, tickID);
            // An explicit cast of the ECS component, which throws if the component has another
            // type.
            aiInput = (CreatureAIInput)ECS.Current.GetEntityComponent(creature.entityID, EntityComponentType.ECT_CreatureAIInput);
            input = creature.input;
            ragdoll = creature.ragdoll;
            skeleton = creature.skeleton;

            motion = GetComponent<CreatureDefaultMotion>();

            // Limb 0 is left and limb 1 is right. That order fixes which limb feeds leftStick and
            // which feeds rightStick.
            leftLimb = new CreatureSimpleLimbAI(this, 0);
            rightLimb = new CreatureSimpleLimbAI(this, 1);
            limbs = new CreatureSimpleLimbAI[] { leftLimb, rightLimb };
            inputAI = new CreatureSimpleInputAI(this);
            stepAI = new CreatureSimpleStepAI(this);
            squatAI = new CreatureSimpleSquatAI(this);

            // Tick reads navPath's corners, so Init must run before the first Tick.
            navPath = new UnityEngine.AI.NavMeshPath();
        }

        #region Action
        protected void StepAIFixedUpdate() {
            // Only a valid limb index steps. Idle's LIMB_NUM or any other value zeroes both stick
            // targets.
            if (stepAI.stepLimbIndex >= 0 && stepAI.stepLimbIndex < CreatureGoodMotion.LIMB_NUM) {
                // The step is measured from the planted foot of the other limb, then flattened
                // before StepToStick converts it into a stick value.
                Vector3 stepDirectionVector = stepAI.stepDestination - limbs[1 - stepAI.stepLimbIndex].ragdoll.footPart.position;
                Vector2 stepInputStickTarget = Vector2.zero;
                motion.StepToStick(Vector3.ProjectOnPlane(stepDirectionVector, Vector3.up), out stepInputStickTarget);
                limbs[stepAI.stepLimbIndex].inputStickTarget = stepInputStickTarget;
                limbs[1 - stepAI.stepLimbIndex].inputStickTarget = Vector2.zero;
            }
            else {
                foreach (CreatureSimpleLimbAI cSLA in limbs) cSLA.inputStickTarget = Vector2.zero;
            }
        }

        protected void SquatAIFixedUpdate() {
            Vector3 directionVector = Vector3.ProjectOnPlane(squatAI.squatDestination - ragdoll.corePart.position, Vector3.up);
            // Starts from last tick's facing, normalized, and turns at most
            // squatFacingRotateAngleStep degrees (12 by default) toward the target. The maximum
            // magnitude of 0 keeps the result a unit direction.
            Vector3 directionFacingTarget = Vector3.RotateTowards(squatAI.squatFacingVector.normalized, squatAI.squatFacingDirectionTarget, squatAI.squatFacingRotateAngleStep * Mathf.Deg2Rad, 0.0f);
            // Reach is sin(squatAngle) times the leg length plus half the hip width. At 30 degrees
            // this is half the leg length plus half the hip width.
            float distance = Mathf.Sin(squatAI.squatAngle * Mathf.Deg2Rad) * skeleton.leftFootJointToLegJointGap.magnitude +
                0.5f * skeleton.leftLegJointToRightLegJointGap.magnitude;
            // If the squat destination is at the core, the flattened vector is zero and so is the
            // acceleration.
            Vector3 directionAcceleration = directionVector.normalized * squatAI.squatAccRatio;
            Vector3 directionFacing = directionFacingTarget * distance;
            Vector2 squatInputStickFacingTarget;
            Vector2 squatInputStickAccelerationTarget = Vector2.zero;
            motion.SquatToStick(directionFacing, directionAcceleration, out squatInputStickFacingTarget, out squatInputStickAccelerationTarget);
            // The scaled facing is stored so the next tick's rotation continues from it.
            squatAI.squatFacingVector = directionFacing;
            squatAI.squatAccelerationVector = directionAcceleration;
            // The left stick carries facing and the right stick carries acceleration.
            limbs[0].inputStickTarget = squatInputStickFacingTarget;
            limbs[1].inputStickTarget = squatInputStickAccelerationTarget;
        }
        #endregion

        #region Senario
        protected void InputAIFixedUpdate() {
            float stickDeltaStep;
            foreach(CreatureSimpleLimbAI cSLA in limbs) {
                // A stick returning to zero moves at 0.6 per tick and a tilting one at 0.2. Going
                // from 0 to (1,0) takes 5 ticks, and returning takes 2.
                stickDeltaStep = cSLA.inputStickTarget == Vector2.zero ? inputAI.stickReturnDeltaStep : inputAI.stickTiltDeltaStep;
                cSLA.inputStick = Vector3.MoveTowards(cSLA.inputStick, cSLA.inputStickTarget, stickDeltaStep);
            }
            aiInput.leftStick = limbs[0].inputStick;
            aiInput.rightStick = limbs[1].inputStick;
        }
        #endregion

        public override void Tick(int tickID) {
            // Draws each path segment plus a vertical marker at every corner except the last. An
            // empty path draws nothing.
            for (int i = 0; i < navPath.corners.Length - 1; i++) {
                Debug.DrawLine(navPath.corners[i], navPath.corners[i] + Vector3.up * 4f, Color.green);
                Debug.DrawLine(navPath.corners[i], navPath.corners[i + 1], Color.green);
            }
            if(testTrans) {
                testTrans.position = walkAI.walkDestination;
            }
            if(test2Trans) {
                test2Trans.position = walkAI.strideStepDestination;
            }
            // This order matters because each pass reads what the previous one wrote. The counters
            // run last so they count the state this tick ended in.
            StateAIFixedUpdate();
            ActionAIFixedUpdate();
            InputAIFixedUpdate();
            TimeFixedUpdate();
        }
        private void ActionAIFixedUpdate() {
            // Idle clears both sticks. Walk and point use a step, and every other state uses the
            // squat mapping.
            if (state == CreatureSimpleAIState.IDLE) {
                limbs[0].inputStickTarget = Vector2.zero;
                limbs[1].inputStickTarget = Vector2.zero;
            }
            else if(state == CreatureSimpleAIState.WALK || state == CreatureSimpleAIState.POINT) {
                StepAIFixedUpdate();
            }
            else {
                SquatAIFixedUpdate();
            }
        }
        private void TimeFixedUpdate() {
            if (updateTag == false) return;
            for (int i = 0; i < stateInactiveFrames.Length; i++) {
                // The current state's inactive count resets to 0 and its active count rises by 1,
                // while every other state does the opposite. After 3 ticks in one state, its
                // active count is 3 and the others' inactive counts have grown by 3.
                stateInactiveFrames[i] = (int)state == i ? 0 : stateInactiveFrames[i] + 1;
            }
            for (int i = 0; i < stateActiveFrames.Length; i++) {
                stateActiveFrames[i] = (int)state == i ? stateActiveFrames[i] + 1 : 0;
            }
        }

        private void StateAIFixedUpdate() {
            if (state == CreatureSimpleAIState.WALK) {
                AIWalkFixedUpdate();
            }
            else if(state == CreatureSimpleAIState.SLIDE) {
                AISlideFixedUpdate();
            }
            else if(state == CreatureSimpleAIState.POINT) {
                AIPointFixedUpdate();
            }
            else if(state == CreatureSimpleAIState.SPIN) {
                AISpinFixedUpdate();
            }
            else {
                AIIdleFixedUpdate();
            }
        }
        private void AIWalkFixedUpdate() {
            Vector3 corePosition;
            // Gets a predicted core position for the current stride limb. The returned flag is the
            // condition the navSafe arrival checks require.
            bool reachDropPredictionCoreTag = motion.GetReachDropPrediction(walkAI.strideStepLimbIndexRuntime, out corePosition);

            Vector3 nextCorePosition;
            // The other limb's prediction is used only after arrival, to test whether the creature
            // stays arrived.
            motion.GetReachDropPrediction(1 - walkAI.strideStepLimbIndexRuntime, out nextCorePosition);

            Vector3 walkDirectionVectorProjVertical = walkAI.walkDestination - corePosition;
            Vector3 walkDirectionVectorHorizontal = Vector3.ProjectOnPlane(walkDirectionVectorProjVertical, Vector3.up);
            Vector3 walkDirectionVectorVertical = Vector3.Project(walkDirectionVectorProjVertical, Vector3.up);

            Vector3 strideStepDirectionVectorProjVertical = walkAI.strideStepDestination - corePosition;
            Vector3 strideStepDirectionVectorHorizontal = Vector3.ProjectOnPlane(strideStepDirectionVectorProjVertical, Vector3.up);
            Vector3 strideStepDirectionVectorVertical = Vector3.Project(strideStepDirectionVectorProjVertical, Vector3.up);

            Vector3 walkDirectionVectorProjVerticalNext = walkAI.walkDestination - nextCorePosition;
            Vector3 walkDirectionVectorHorizontalNext = Vector3.ProjectOnPlane(walkDirectionVectorProjVerticalNext, Vector3.up);
            Vector3 walkDirectionVectorVerticalNext = Vector3.Project(walkDirectionVectorProjVerticalNext, Vector3.up);

            bool arrivalTag = false;
            // Before arrival, the walk can end only once the current stride was planned as the
            // final step. The stride limb must also match walkDestinationStepIndex, where LIMB_NUM
            // accepts either limb. Finally, the destination must be horizontally within range, and
            // the prediction flag must be true unless navSafeTag is off.
            if(walkAI.walkDestinationReachTag == false) {
                if(walkAI.strideStepDestinationReachTag == true) {
                    bool stepLimbMatchTag = false;
                    if(walkAI.walkDestinationStepIndex >= 0 && walkAI.walkDestinationStepIndex < CreatureGoodMotion.LIMB_NUM) {
                        if(walkAI.strideStepLimbIndexRuntime == walkAI.walkDestinationStepIndex) stepLimbMatchTag = true;
                    }
                    else if(walkAI.walkDestinationStepIndex == CreatureGoodMotion.LIMB_NUM) {
                        stepLimbMatchTag = true;
                    }
                    if (stepLimbMatchTag == true && (walkDirectionVectorHorizontal.magnitude < walkAI.walkDestinationRange && (walkAI.navSafeTag == false || (reachDropPredictionCoreTag == true)))) {
                        arrivalTag = true;
                    }
                }
            }
            else {
                // Once arrived, the walk stays arrived while the other limb's prediction is still
                // in range. That limb is the one made current by the flip on arrival.
                if(walkDirectionVectorHorizontalNext.magnitude < walkAI.walkDestinationRange && (walkAI.navSafeTag == false || (reachDropPredictionCoreTag == true))) {
                    arrivalTag = true;
                }
            }
            if(arrivalTag == false) {
                bool strideTag = false;
                // A new stride waits at least strideFrameMin ticks, or strideFrameMax when the
                // current stride is the final one. After that it starts when the stride point is
                // within range, or when strideFrameMax ticks pass regardless. With 12 and 48, a
                // stride reached at tick 8 re-plans at tick 12, and one never reached re-plans at
                // tick 48.
                ++walkAI.strideFrameRuntime;
                if (walkAI.strideFrameRuntime >= (walkAI.strideStepDestinationReachTag ? walkAI.strideFrameMax : walkAI.strideFrameMin)) {
                    if (strideStepDirectionVectorHorizontal.magnitude < walkAI.strideStepDestinationRange || walkAI.strideFrameRuntime >= walkAI.strideFrameMax) {
                        strideTag = true;
                    }
                }

                if (strideTag) {
                    bool navPathNormalTag = false;
                    Vector3 navDestination = limbs[1 - walkAI.strideStepLimbIndexRuntime].ragdoll.footPart.position;
                    if (walkAI.navPathTag == true) {
                        // The path runs from the predicted core position to the walk destination.
                        navPathNormalTag = UnityEngine.AI.NavMesh.CalculatePath(corePosition, walkAI.walkDestination, UnityEngine.AI.NavMesh.AllAreas, navPath);
                        if (navPathNormalTag && navPath.corners.Length > 1) {
                            // With two corners the next target is the end point itself.
                            if (navPath.corners.Length == 2) {
                                navDestination = navPath.corners[1];
                            }
                            else {
                                Vector3 cornerVector = navPath.corners[1] - corePosition;
                                Vector3 cornerVectorHorizontal = Vector3.ProjectOnPlane(cornerVector, Vector3.up);
                                Vector3 cornerVectorVertical = Vector3.Project(cornerVector, Vector3.up);
                                // If the first corner is within one maximum stride (about 0.47
                                // with the defaults), the plan skips to the following corner.
                                if (cornerVectorHorizontal.magnitude < walkAI.strideDistanceMax) {
                                    Debug.Log("CHANGE CORNER: " + Time.time.ToString());
                                    navDestination = navPath.corners[2];
                                }
                                else {
                                    navDestination = navPath.corners[1];
                                }
                            }
                        }
                        else {
                            // When no usable path exists, the target becomes the nearest navmesh
                            // point within 2 units of the core, or the core itself.
                            // navPathNormalTag stays false, so this stride cannot be the final
                            // step.
                            UnityEngine.AI.NavMeshHit navMeshHit;
                            if (UnityEngine.AI.NavMesh.SamplePosition(corePosition, out navMeshHit, 2.0f, UnityEngine.AI.NavMesh.AllAreas)) {
                                navDestination = navMeshHit.position;
                            }
                            else {
                                navDestination = corePosition;
                            }
                        }
                    }
                    else {
                        // Without navmesh pathing, the stride heads straight at the destination.
                        navPathNormalTag = true;
                        navDestination = walkAI.walkDestination;
                    }

                    Vector3 toNavDestinationVector = navDestination - corePosition;
                    Vector3 toNavDestinationVectorHorizontal = Vector3.ProjectOnPlane(toNavDestinationVector, Vector3.up);
                    Vector3 toNavDestinationVectorVertical = Vector3.Project(toNavDestinationVector, Vector3.up);
                    float toNavDestinationDistance = toNavDestinationVectorHorizontal.magnitude;
                    Vector3 toNavDestinationDirection = toNavDestinationVectorHorizontal.normalized;

                    bool isToNavDestinationStepTag = false;
                    // A stride is the final step when the target is within one maximum stride and
                    // the limb that will take it matches walkDestinationStepIndex. That limb is
                    // the opposite of the current one, because the limb flips below.
                    if (navPathNormalTag == true && toNavDestinationDistance < walkAI.strideDistanceMax) {
                        if(walkAI.walkDestinationStepIndex >= 0 && walkAI.walkDestinationStepIndex < CreatureGoodMotion.LIMB_NUM) {
                            if(1 - walkAI.strideStepLimbIndexRuntime == walkAI.walkDestinationStepIndex) {
                                isToNavDestinationStepTag = true;
                            }
                        }
                        else if(walkAI.walkDestinationStepIndex == CreatureGoodMotion.LIMB_NUM) {
                            isToNavDestinationStepTag = true;
                        }
                    }
                    Vector3 nextStrideStepDestination = Vector3.zero;
                    if(isToNavDestinationStepTag == true) {
                        nextStrideStepDestination = navDestination;
                    }
                    else {   
                        // dir is -1 when the current limb is 0 and +1 when it is 1.
                        float dir = -1.0f + 2.0f * (float)walkAI.strideStepLimbIndexRuntime;
                        // A target closer than strideDistanceMin, on a non-final step, produces a
                        // step back from the core, away from the target, by that minimum.
                        if (toNavDestinationDistance < walkAI.strideDistanceMin) {
                            nextStrideStepDestination = corePosition - walkAI.strideDistanceMin * toNavDestinationDirection;
                        }
                        else {
                            // Otherwise the step goes strideLength forward plus strideWidth
                            // sideways. For heading +z with current limb 0, Cross(up, heading) is
                            // +x and -dir is +1, so limb 1, which takes the step, lands to the +x
                            // side.
                            Vector3 toNavDestinationDirectionStep = Vector3.Cross(Vector3.up, toNavDestinationDirection).normalized * -dir;
                            nextStrideStepDestination = corePosition + walkAI.strideWidth * toNavDestinationDirectionStep + walkAI.strideLength * toNavDestinationDirection;
                        }
                    }

                    // The ray starts 0.5 above the planned point and reaches 4.5 down with the
                    // defaults. The hit and its flag are stored in walkAI, and the planned point
                    // is not changed here.
                    walkAI.navDestinationLandRaycastHitTag = Physics.Raycast(nextStrideStepDestination + Vector3.up * 0.5f, 
                        Vector3.down, out walkAI.navDestinationLandRaycastHit, 0.5f + walkAI.navDestinationLandRaycastDistance, 
                        walkAI.navDestinationLandRaycastMask.value, QueryTriggerInteraction.Ignore);

                    // Commits the stride: resets the frame counter, records whether it is the
                    // final step, stores the point and hands the step to the other limb.
                    walkAI.walkDestinationReachTag = false;
                    walkAI.strideFrameRuntime = 0;
                    walkAI.strideStepDestinationReachTag = isToNavDestinationStepTag;
                    walkAI.strideStepDestination = nextStrideStepDestination;
                    walkAI.strideStepLimbIndexRuntime = 1 - walkAI.strideStepLimbIndexRuntime;
                }
                else {
                    // Any tick that does not arrive marks the walk as not reached.
                    walkAI.walkDestinationReachTag = false;
                }
            }
            else if(walkAI.walkDestinationReachTag == false) {
                // On first arrival the walk is marked reached and the limb flips once. Later
                // arrival ticks leave both unchanged.
                walkAI.walkDestinationReachTag = true;
                walkAI.strideStepLimbIndexRuntime = 1 - walkAI.strideStepLimbIndexRuntime;
            }

            // The stride point and limb are handed to stepAI for the step pass in
            // ActionAIFixedUpdate.
            stepAI.stepDestination = walkAI.strideStepDestination;
            stepAI.stepLimbIndex = walkAI.strideStepLimbIndexRuntime;
        }
        
        private void AISlideFixedUpdate() {

        }

        private void AIPointFixedUpdate() {
            pointAI.pointDirection = pointAI.pointDirection.normalized;
            // The distance is kept within [pointDistMin, pointDistMax]. With the defaults, 0.7
            // stays 0.7.
            pointAI.pointDistRuntime = Mathf.Clamp(pointAI.pointDistRuntime, pointAI.pointDistMin, pointAI.pointDistMax);
            // The point is offset from the other limb's foot. With the default limb 0, the target
            // is 0.7 along +x from limb 1's foot.
            pointAI.pointDestination = limbs[1 - pointAI.pointLimbIndexRuntime].ragdoll.footPart.position + pointAI.pointDirection * pointAI.pointDistRuntime;
            stepAI.stepDestination = pointAI.pointDestination;
            stepAI.stepLimbIndex = pointAI.pointLimbIndexRuntime;
        }

        private void AISpinFixedUpdate() {
            spinAI.spinDirection = spinAI.spinDirection.normalized;
            spinAI.spinAngleRuntime = Mathf.Clamp(spinAI.spinAngleRuntime, spinAI.spinAngleMin, spinAI.spinAngleMax);
            // Holding the squat destination at the core and the acceleration ratio at 0 leaves
            // only the facing stick active.
            squatAI.squatDestination = ragdoll.corePart.position;
            squatAI.squatFacingDirectionTarget = spinAI.spinDirection;
            // The clamped spin angle becomes the squat angle and sets the facing reach. With the
            // defaults, 60 stays 60.
            squatAI.squatAccRatio = 0.0f;
            squatAI.squatAngle = spinAI.spinAngleRuntime;
        }

        private void AIIdleFixedUpdate() {
            // LIMB_NUM is outside the valid limb range, so a later step pass zeroes both sticks.
            stepAI.stepLimbIndex = CreatureGoodMotion.LIMB_NUM;
        }

        /// <summary>
        /// Passing false freezes every active and inactive frame counter at its current value.
        /// </summary>
        public void SetUpdateTag(bool b) {
            updateTag = b;
        }
    }
}
