/*
 * Drives a physics-based two-limbed creature by adding up forces and torques on five ragdoll parts
 * each tick and applying them at the end. On the authority side, Tick runs a fixed pipeline: stick
 * input and limb activity, then the body state machine (idle, left or right step, squat), contact
 * velocity and skate surfaces, gravity, foot friction, anti-gravity lift, alignment of ragdoll
 * parts toward a posed skeleton, and stick-driven acceleration; finally it stores the state for
 * syncing. Stages pass data through fields on body, core, the limb objects and each part's
 * sumForce and sumTorque, so later stages depend on values written earlier in the same tick. Other
 * instances only copy the synced state integer. NPCs recompute most stages on a tick interval, but
 * the stored forces are still applied every tick.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Biped
{
    public class CreatureGoodMotion : CreatureMotion
    {
        public const int LIMB_NUM = Creature.COUNT_LIMB;
        public override CreatureComponentType ComponentType => CreatureComponentType.CCT_GoodMotion;

        [Header("Basic")]
        public bool enableTag = true;

        /// <summary>
        /// These fields are NonSerialized, so the initializers here are the values used; Init
        /// copies one of the two interval fields into optimizationCalculationIntervalFrame
        /// depending on player type.
        /// </summary>
        [NonSerialized, Header("Optimization")] public int optimizationCalculationIntervalFrameForPlayer = 1;
        [NonSerialized] public int optimizationCalculationIntervalFrameForNPC = 4;
        /// <summary>
        /// Read from Physics.gravity when the component instance is created. Only
        /// GravityMagnitudeFixedUpdate reads this field, where it compares it to the gravity
        /// controller's current direction; the other methods declare a local of the same name taken
        /// from the controller.
        /// </summary>
        [NonSerialized] public Vector3 gravityDirection = Physics.gravity.normalized;
        /// <summary>
        /// Number of ticks between full recomputations. GetOptimizationCalculationIgnoreTag uses it
        /// as a modulus, and FrictionCalculationFixedUpdate multiplies its friction step by it, so
        /// the average friction change per elapsed tick is the same whatever the interval.
        /// </summary>
        [NonSerialized] public int optimizationCalculationIntervalFrame = 1;

        [NonSerialized] public CreatureInput input;
        [NonSerialized] public CreatureRagdoll ragdoll;
        [NonSerialized] public CreatureSkeleton skeleton;
        [NonSerialized] public CreatureStatus status;
        [NonSerialized] public CreatureGoodAttach goodAttach;
        [NonSerialized] public ForceController gravityForceController;
        [NonSerialized] public CameraConfig cameraConfig;
        /// <summary>
        /// Init fills this from ragdoll and skeleton parts 0 to 4, so it holds five entries;
        /// partList[0] receives the main anti-gravity lift ratio.
        /// </summary>
        [NonSerialized] public List<CreaturePartGoodMotion> partList;
        [NonSerialized] public CreatureBodyGoodMotion body;
        [NonSerialized] public CreatureCoreGoodMotion core;
        [NonSerialized] public CreatureLimbGoodMotion leftLimb;
        [NonSerialized] public CreatureLimbGoodMotion rightLimb;
        /// <summary>
        /// Index 0 is the left limb and index 1 the right. Step-state code indexes this array by
        /// the body state value, so STEPLEFT and STEPRIGHT double as limb indices.
        /// </summary>
        [NonSerialized] public CreatureLimbGoodMotion[] limbs;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            input = creature.input;
            ragdoll = creature.ragdoll;
            skeleton = creature.skeleton;
            status = creature.creatureStatus;
            goodAttach = creature.attach;
            gravityForceController = creature.gravityForceController;
            // The camera config is looked up globally; later code reads cameras[0] only after
            // checking that the list is non-empty.
            cameraConfig = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
            partList = new List<CreaturePartGoodMotion>();
            // Each ragdoll part is paired with the skeleton part of the same index, so one
            // CreaturePartGoodMotion carries both the physical body and its posed target. Having
            // five parts is also what makes the 0.2 share in AlignBalanceFixedUpdate add up to
            // exactly one full correction.
            for (int i = 0; i < 5; i++)
            {
                partList.Add(new CreaturePartGoodMotion(this, ragdoll.GetPart(i), skeleton.GetPart(i)));
            }

            // The body, core and limb objects are created after partList is filled, and each
            // receives this component.
            body = new CreatureBodyGoodMotion(this);
            core = new CreatureCoreGoodMotion(this);
            leftLimb = new CreatureLimbGoodMotion(this, 0);
            rightLimb = new CreatureLimbGoodMotion(this, 1);
            limbs = new[] { leftLimb, rightLimb };
            // Pins each part's center of mass to its rigidbody origin, replacing the value Unity
            // derives from the colliders.
            foreach (var p in partList)
            {
                p.ragdoll.rigidbody.centerOfMass = Vector3.zero;
            }

            // NPCs recompute on the coarser NPC interval; every other player type uses the player
            // interval.
            if (creature.playerType == PlayerType.PT_NPC)
            {
                optimizationCalculationIntervalFrame = optimizationCalculationIntervalFrameForNPC;
            }
            else
            {
                optimizationCalculationIntervalFrame = optimizationCalculationIntervalFrameForPlayer;
            }
        }

        public override void Tick(int tickID)
        {
            // The authority runs the full force pipeline; any other instance only mirrors the
            // synced state integer.
            if (gameAuthority)
            {
                ServerTick();
            }
            else
            {
                ClientTick();
            }
        }

        private void ServerTick()
        {
            if (!enableTag)
            {
                return;
            }

            // The stages run in a fixed order, and each reads values the earlier ones wrote this
            // tick: limbs before state, state before contact and gravity. SumFixedUpdate comes
            // after every stage that adds to sumForce or sumTorque, because it applies those sums
            // and then clears them.
            LimbFixedUpdate();
            StateFixedUpdate();
            ContactFixedUpdate();
            GravityFixedUpdate();
            FrictionFixedUpdate();
            LiftFixedUpdate();
            AlignFixedUpdate();
            AccelerationFixedUpdate();
            SumFixedUpdate();
            // Runs after SumFixedUpdate, so the stored integer is the state used for this tick's
            // forces.
            SyncFixedUpdate();
        }

        private void ClientTick()
        {
            ClientSyncFixedUpdate();
        }

        private void ClientSyncFixedUpdate()
        {
            if (!enableTag)
            {
                return;
            }

            // Clients never run the state machine: body.state is not updated here, only
            // syncStateInt.
            if (body.pendingSyncStateInt != body.syncStateInt)
            {
                body.syncStateInt = body.pendingSyncStateInt;
            }
        }

        private void LimbFixedUpdate()
        {
            // Input is read before limb state, so StickIsActive and the per-limb deltas are
            // current. The counters update last, so they count the state just chosen.
            LimbInputFixedUpdate();
            LimbStateFixedUpdate();
            LimbTimeFixedUpdate();
        }

        private void StateFixedUpdate()
        {
            // The body counters update after the transition, so stateActivateFrames include the
            // current tick's state.
            StateTypeFixedUpdate();
            StateTimeFixedUpdate();
        }

        private void ContactFixedUpdate()
        {
            ContactVelocityFixedUpdate();
            ContactSkateFixedUpdate();
        }

        private void GravityFixedUpdate()
        {
            GravityCenterFixedUpdate();
            GravityMagnitudeFixedUpdate();
        }

        private void SpinFixedUpdate()
        {
        }

        private void FrictionFixedUpdate()
        {
            // Per-foot friction values are eased first and then written into the foot material, so
            // the colliders see this tick's values.
            FrictionCalculationFixedUpdate();
            FrictionStepFixedUpdate();
        }

        private void LiftFixedUpdate()
        {
            // Ratios are chosen, turned into forces, then added to the parts. Only the last step
            // runs on ticks the optimization skips, so NPCs re-apply the last computed lift on
            // those ticks.
            LiftRatioFixedUpdate();
            LiftCalculationFixedUpdate();
            LiftForceFixedUpdate();
        }

        private void AlignFixedUpdate()
        {
            // The order matters. The direction feeds the rotations. The rotations and the anchor
            // position pose the skeleton. The posed skeleton feeds the stride raycast and the
            // spring forces. The balance stage needs the spring forces already computed for every
            // part.
            AlignRatioFixedUpdate();
            AlignDirectionFixedUpdate();
            AlignRotationFixedUpdate();
            AlignPartFixedUpdate();
            AlignSkeletonFixedUpdate();
            AlignStrideFixedUpdate();
            AlignStringFixedUpdate();
            AlignForceFixedUpdate();
            AlignBalanceFixedUpdate();
        }

        private void AccelerationFixedUpdate()
        {
            // The acceleration magnitude is computed before it is applied; the force stage runs
            // every tick using the last computed values.
            AccelerationCalculationFixedUpdate();
            AccelerationForceFixedUpdate();
        }

        private void SumFixedUpdate()
        {
            SumForceFixedUpdate();
        }

        private void SyncFixedUpdate()
        {
            // The enum is stored as its integer value.
            body.syncStateInt = (int)body.state;
        }

        private void LimbInputFixedUpdate()
        {
            // For NPCs this stage runs only on ticks allowed by the interval, so the stick deltas
            // below span any skipped ticks.
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            // body.inputStickCamRotation
            if (gravityForceController.zone && cameraConfig.cameras.Count > 0)
            {
                // Inside a gravity zone, the stick frame is built from the first camera and the
                // zone's gravity. The rotation's forward is gravity down, and its up is the
                // flattened camera right turned a quarter turn around gravity. Its right axis
                // therefore works out to the camera right flattened onto the plane normal to
                // gravity. Stick x maps to that flattened right, and stick y to the horizontal
                // forward.
                var pivot = cameraConfig.cameras[0].thisCamera.transform;
                var pivotRight = pivot.right;
                var pivotUp = pivot.up;
                var pivotForward = pivot.forward;
                var down = gravityForceController.forceDirection.normalized;
                var horizontalRight = Vector3.ProjectOnPlane(pivotRight, down).normalized;
                var horizontalForward = Vector3.Cross(down, horizontalRight).normalized;
                var rotation = Quaternion.LookRotation(down, horizontalForward);
                body.inputStickCamRotation = rotation;
            }
            else
            {
                // The zone branch above runs only when a camera exists; this branch
                // falls back to identity when there is no camera.
                if (cameraConfig.cameras.Count > 0)
                {
                    // Outside a zone, the camera supplies a precomputed default rotation.
                    body.inputStickCamRotation = cameraConfig.cameras[0].inputDefaultCameraRotation;
                }
                else
                {
                    body.inputStickCamRotation = Quaternion.identity;
                }
            }

            // limb
            for (var i = 0; i < 2; i++)
            {
                var limb = limbs[i];
                // stick
                var lastInputStick = limb.inputStick;
                // The previous values are read before being overwritten, so the deltas below
                // measure change since the last computed tick.
                var lastInputStickMag = limb.inputStickMag;
                limb.inputStick = limb.input[0].stick;
                limb.inputStickMag = limb.input[0].stickMag;
                // Maps stick magnitude from the 0.02..1 range onto 0..1, with a small dead zone.
                // For example, magnitude 0.51 gives (0.51 - 0.02) / 0.98 = 0.5, and anything at or
                // below 0.02 gives 0.
                limb.inputStickRatio = Mathf.Clamp01((limb.input[0].stickMag - 0.02f) / 0.98f);
                limb.inputStickDelta = limb.input[0].stick - lastInputStick;
                limb.inputStickMagDelta = limb.input[0].stickMag - lastInputStickMag;
                var lastInputStickMagMin = Mathf.Min(limb.input[0].stickMag, lastInputStickMag);
                // Stick sweep counts only while both this and the previous magnitude exceed the
                // threshold, so a stick passing through the centre does not register as a shift.
                var inputStickShiftAccumulationDelta = lastInputStickMagMin > body.inputStickShiftAccumulationThreshold ? limb.inputStickDelta.magnitude : 0f;
                // Each accumulator gains its per-tick input minus a decay and is clamped to 0..1.
                // For example, a stick delta of 0.1 with a decay of 0.02 raises shift by 0.08 per
                // tick; a still stick drains it by the decay until it reaches 0.
                limb.inputStickShiftAccumulation = Mathf.Clamp01(limb.inputStickShiftAccumulation + (inputStickShiftAccumulationDelta - body.inputStickShiftAccumulationDecay));
                // Pull grows when the stick magnitude increases and return grows when it
                // decreases; both decay the same way as shift.
                limb.inputStickPullAccumulation = Mathf.Clamp01(limb.inputStickPullAccumulation + (Mathf.Max(limb.inputStickMagDelta, 0f) - body.inputStickPullAccumulationDecay));
                limb.inputStickReturnAccumulation = Mathf.Clamp01(limb.inputStickReturnAccumulation + (Mathf.Max(-limb.inputStickMagDelta, 0f) - body.inputStickReturnAccumulationDecay));
                // The stick is treated as (x, y, 0) in the camera rotation's frame, which turns it
                // into a world-space vector whose length is the raw stick magnitude.
                limb.inputStickCamVector = body.inputStickCamRotation * new Vector3(limb.input[0].stick.x, limb.input[0].stick.y, 0);
                limb.inputStickCamDirection = limb.inputStickCamVector.normalized;
                limb.inputStickCamMagnitude = limb.inputStickCamVector.magnitude;
            }
        }

        private void LimbStateFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            var gravityDirection = gravityForceController.forceDirection;
            for (var i = 0; i < 2; i++)
            {
                var limb = limbs[i];
                var otherLimb = limbs[1 - i];
                var limbFootHeightDot = Vector3.Dot(limb.ragdoll.footPart.position, -gravityDirection);
                var otherLimbFootHeightDot = Vector3.Dot(otherLimb.ragdoll.footPart.position, -gravityDirection);

                // A limb switches between ACTIVE and INACTIVE purely from its first input's
                // StickIsActive on each computed tick; the counters in LimbTimeFixedUpdate provide
                // the delay the body state machine needs.
                if (limb.state == CreatureLimbGoodMotionState.ACTIVE)
                {
                    if (!limb.input[0].StickIsActive)
                    {
                        limb.state = CreatureLimbGoodMotionState.INACTIVE;
                    }
                }
                else
                {
                    if (limb.input[0].StickIsActive)
                    {
                        limb.state = CreatureLimbGoodMotionState.ACTIVE;
                    }
                }
            }
        }

        private void LimbTimeFixedUpdate()
        {
            // This stage is not gated by the optimization check, so the counters advance every
            // tick and the frame thresholds in StateTypeFixedUpdate are measured in ticks even for
            // NPCs.
            for (var i = 0; i < 2; i++)
            {
                var limb = limbs[i];
                for (var j = 0; j < limb.stateActivateFrames.Length; j++)
                {
                    // stateActivateFrames[j] counts consecutive ticks spent in state j and resets
                    // to 0 otherwise; stateInactivateFrames[j] does the reverse. A limb that has
                    // been in state 1 for three ticks reads activate [0, 3] and has inactivate[1]
                    // at 0.
                    limb.stateActivateFrames[j] = (int)limb.state == j ? limb.stateActivateFrames[j] + 1 : 0;
                }

                for (var j = 0; j < limb.stateInactivateFrames.Length; j++)
                {
                    limb.stateInactivateFrames[j] = (int)limb.state == j ? 0 : limb.stateInactivateFrames[j] + 1;
                }
            }
        }

        private void StateTypeFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            // lastState holds the state before this tick's transition; in the step branch it also
            // serves as the stepping limb's index.
            var lastState = (int)body.state;
            // Transitions are checked in priority order within each branch, and at most one
            // applies per tick.
            if (body.state == CreatureGoodMotionState.IDLE)
            {
                // From idle, a squat needs both limbs to have held state 1 for longer than
                // stateSquatEnterFrame. A step starts on one side when that limb has held state 1
                // past stateStepEnterFrame while the other limb is INACTIVE.
                if (Mathf.Min(leftLimb.stateActivateFrames[1], rightLimb.stateActivateFrames[1]) > body.stateSquatEnterFrame)
                {
                    body.state = CreatureGoodMotionState.SQUAT;
                }
                else if (leftLimb.stateActivateFrames[1] > body.stateStepEnterFrame && rightLimb.state == CreatureLimbGoodMotionState.INACTIVE)
                {
                    body.state = CreatureGoodMotionState.STEPLEFT;
                }
                else if (leftLimb.state == CreatureLimbGoodMotionState.INACTIVE && rightLimb.stateActivateFrames[1] > body.stateStepEnterFrame)
                {
                    body.state = CreatureGoodMotionState.STEPRIGHT;
                }
            }
            else if (body.state == CreatureGoodMotionState.SQUAT)
            {
                // From squat, a step starts when one limb is ACTIVE and the other has stayed in
                // state 0 past stateStepEnterFrame. Squat returns to idle only when both limbs
                // have stayed in state 0 past stateSquatExitFrame.
                if (leftLimb.state == CreatureLimbGoodMotionState.ACTIVE && rightLimb.stateActivateFrames[0] > body.stateStepEnterFrame)
                {
                    body.state = CreatureGoodMotionState.STEPLEFT;
                }
                else if (leftLimb.stateActivateFrames[0] > body.stateStepEnterFrame && rightLimb.state == CreatureLimbGoodMotionState.ACTIVE)
                {
                    body.state = CreatureGoodMotionState.STEPRIGHT;
                }
                else if (Mathf.Min(leftLimb.stateActivateFrames[0], rightLimb.stateActivateFrames[0]) > body.stateSquatExitFrame)
                {
                    body.state = CreatureGoodMotionState.IDLE;
                }
            }
            else
            {
                // Any other state is handled as a step. Squat takes precedence. Next comes
                // switching sides, when the stepping limb goes INACTIVE and the other has been in
                // state 1 long enough, so STEPLEFT becomes STEPRIGHT. Last comes a return to idle,
                // once both limbs have been in state 0 past stateStepExitFrame.
                if (Mathf.Min(leftLimb.stateActivateFrames[1], rightLimb.stateActivateFrames[1]) > body.stateSquatEnterFrame)
                {
                    body.state = CreatureGoodMotionState.SQUAT;
                }
                else if (limbs[lastState].state == CreatureLimbGoodMotionState.INACTIVE && limbs[1 - lastState].stateActivateFrames[1] > body.stateStepEnterFrame)
                {
                    // 1 - lastState turns 0 into 1 and 1 into 0, which relies on the step states
                    // having the same values as the limb indices.
                    body.state = (CreatureGoodMotionState)(1 - lastState);
                }
                else if (Mathf.Min(leftLimb.stateActivateFrames[0], rightLimb.stateActivateFrames[0]) > body.stateStepExitFrame)
                {
                    body.state = CreatureGoodMotionState.IDLE;
                }
            }
        }

        private void StateTimeFixedUpdate()
        {
            // Uses the same counting scheme as the limb counters, applied to body states; a state
            // value outside 0..Length-1 matches no slot.
            for (var i = 0; i < body.stateActivateFrames.Length; i++)
            {
                body.stateActivateFrames[i] = (int)body.state == i ? body.stateActivateFrames[i] + 1 : 0;
            }

            for (var i = 0; i < body.stateInactivateFrames.Length; i++)
            {
                body.stateInactivateFrames[i] = (int)body.state == i ? 0 : body.stateInactivateFrames[i] + 1;
            }
        }

        private void ContactVelocityFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            // A grounded limb whose index equals the body state, that is the stepping limb, is
            // left out of the average, so only the feet bearing weight set the contact frame.
            var lastState = (int)body.state;
            var anchorCount = 0;
            var contactVelocityVector = Vector3.zero;
            var contactVelocityMagVector = Vector3.zero;
            for (var i = 0; i < 2; i++)
            {
                var limb = limbs[i];
                limb.contactVelocity = Vector3.zero;
                // A supporting attachment uses the velocity of the attached rigidbody at the joint
                // anchor, taken in world space and clamped to contactVelocityMax; an attachment
                // without a rigidbody adds nothing.
                if (limb.attach.state == CreatureLimbAttachState.SUPPORT)
                {
                    if (limb.attach.attachJoint)
                    {
                        var attachRig = limb.attach.attachJoint.GetComponent<Rigidbody>();
                        if (attachRig)
                        {
                            limb.contactVelocity = Vector3.ClampMagnitude(attachRig.GetPointVelocity(attachRig.transform.localToWorldMatrix.MultiplyPoint(limb.attach.attachJoint.anchor)), body.contactVelocityMax);
                            anchorCount += 1;
                            contactVelocityVector += limb.contactVelocity;
                        }
                    }
                }
                else
                {
                    if (limb.groundChecker.contactType == GroundCheckerContactType.GROUND)
                    {
                        // The grounded limb's contact velocity is stored even when it is the
                        // stepping limb; it is only left out of the average.
                        limb.contactVelocity = Vector3.ClampMagnitude(limb.groundChecker.contactVelocity, body.contactVelocityMax);
                        if (lastState != i)
                        {
                            anchorCount += 1;
                            contactVelocityVector += limb.contactVelocity;
                        }
                    }
                }
            }

            // Averages over the anchors: feet on surfaces moving at (2,0,0) and (0,0,0) give
            // (1,0,0). With no anchors the sum stays zero.
            if (anchorCount > 0)
            {
                contactVelocityVector /= anchorCount;
            }

            var direction = contactVelocityVector.normalized;
            var mag = contactVelocityVector.magnitude;
            // Only the magnitude is eased, by at most contactVelocityStep per tick, while the
            // direction snaps to the new average. When the target is zero, the old direction is
            // kept, so the vector shrinks along it. Easing from zero toward (1,0,0) with a step of
            // 0.25 gives (0.25,0,0).
            body.contactVelocity = Mathf.MoveTowards(body.contactVelocity.magnitude, mag, body.contactVelocityStep) * (mag > 0 ? direction : body.contactVelocity.normalized);
        }

        private void ContactSkateFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            // The skate tag and material are cleared first, so a limb that is off the ground or on
            // an unmapped collider reports no skate material.
            var state = (int)body.state;
            for (var i = 0; i < 2; i++)
            {
                var limb = limbs[i];
                limb.contactSkateTag = false;
                limb.contactSkateMat = null;
                var tag = false;
                if (limb.groundChecker.contactType == GroundCheckerContactType.GROUND)
                {
                    if (limb.groundChecker.contactCollider != null)
                    {
                        var col = limb.groundChecker.contactCollider;
                        CreatureMotionSkateMaterial mat = null;
                        if (col)
                        {
                            // Skate materials come from a global collider lookup; the material's
                            // type flags decide, for each group of body states, whether this
                            // contact counts as skating.
                            PhysicsGlobalContext.Instance.ColliderSkateMap.TryGetValue(col, out mat);
                            if (mat)
                            {
                                // States below STEPLEFT test the IDLE flag, step states test the
                                // STEP flag, and SQUAT or above tests the SQUAT flag.
                                if (state < (int)CreatureGoodMotionState.STEPLEFT)
                                {
                                    tag = (mat.type & CreatureMotionSkateMaterialType.IDLE) != 0;
                                }
                                else if (state < (int)CreatureGoodMotionState.SQUAT)
                                {
                                    tag = (mat.type & CreatureMotionSkateMaterialType.STEP) != 0;
                                }
                                else
                                {
                                    tag = (mat.type & CreatureMotionSkateMaterialType.SQUAT) != 0;
                                }

                                limb.contactSkateMat = mat;
                            }
                            else
                            {
                                // A ground collider with no skate material still counts as skating
                                // in SQUAT. contactSkateMat stays null, though, so later checks
                                // for an IDLE-flagged material do not match it.
                                if (state == (int)CreatureGoodMotionState.SQUAT)
                                {
                                    tag = true;
                                }
                            }
                        }
                    }
                }

                limb.contactSkateTag = tag;
            }
        }

        private void GravityCenterFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            // Runs only on a tick where the state differs from the previous recorded state, so the
            // ignore list set here persists until the next transition.
            if (body.stateHistoryProperty.Prev == body.state)
            {
                return;
            }

            var state = (int)body.state;
            gravityForceController.ignoreRigList.Clear();
            // For a step state whose support limb is in recent contact, the stepping limb's leg
            // and foot rigidbodies and the core rigidbody go on the gravity controller's ignore
            // list; every other transition handled here leaves the list empty.
            if (state >= 0 && state < 2)
            {
                // contactTypeInactiveFrames[0] being below 2 is the contact test used throughout
                // this class.
                if (limbs[1 - state].groundChecker.contactTypeInactiveFrames[0] < 2)
                {
                    gravityForceController.ignoreRigList.Add(limbs[state].legPart.ragdoll.rigidbody);
                    gravityForceController.ignoreRigList.Add(limbs[state].footPart.ragdoll.rigidbody);
                    gravityForceController.ignoreRigList.Add(limbs[state].legPart.ragdoll.rigidbody);
                    gravityForceController.ignoreRigList.Add(core.corePart.ragdoll.rigidbody);
                }
            }
        }

        private void GravityMagnitudeFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }
            
            // gravity.air
            if (creature.InArea(AreaType.WIND))
            {
                // Wind areas use air gravity directly, with no multiplier.
                gravityForceController.forceMagnitude = body.gravityAir;
            }
            else
            {
                // gravity.land
                if (leftLimb.groundChecker.contactTypeInactiveFrames[0] < 2 || rightLimb.groundChecker.contactTypeInactiveFrames[0] < 2)
                {
                    // If either foot is skating on a material flagged IDLE, the skate gravity is
                    // used; otherwise the grounded default applies.
                    if (leftLimb.contactSkateTag && leftLimb.contactSkateMat && (leftLimb.contactSkateMat.type & CreatureMotionSkateMaterialType.IDLE) != 0 || rightLimb.contactSkateTag && rightLimb.contactSkateMat && (rightLimb.contactSkateMat.type & CreatureMotionSkateMaterialType.IDLE) != 0)
                    {
                        gravityForceController.forceMagnitude = body.gravityLandSkate;
                    }
                    else
                    {
                        gravityForceController.forceMagnitude = body.gravityLandDefault;
                    }
                }
                else
                {
                    // Airborne gravity is gravityAir times a multiplier that moves from
                    // gravityAirMultiplier toward 1 by the larger of t and dot. For unit
                    // directions, dot is 0 while the controller matches the default gravity
                    // direction and 1 once they are perpendicular or further apart. For t, with
                    // gravityAirMultiplierDecayFrame 30, zoneSwitchTick 100 and TickID 115, t is
                    // (115 - 100) / 30 = 0.5.
                    var t = Mathf.Clamp01((Mathf.Max(TimeCounter.TickID, body.gravityAirMultiplierDecayFrame) - gravityForceController.zoneSwitchTick) / (float)body.gravityAirMultiplierDecayFrame);
                    var dot = Mathf.Clamp01(1f - Vector3.Dot(gravityDirection, gravityForceController.forceDirection));
                    var mul = Mathf.Lerp(body.gravityAirMultiplier, 1, Mathf.Max(t, dot));
                    gravityForceController.forceMagnitude = body.gravityAir * mul;
                }
            }
        }

        private void GravityAttachFixedUpdate()
        {
        }

        private void FrictionCalculationFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            // The eased friction moves by frictionStep times the interval on each computed tick,
            // so an NPC that computes every fourth tick moves four steps at once.
            var frictionStepCalculation = body.frictionStep * optimizationCalculationIntervalFrame;
            var state = (int)body.state;
            // In the idle group, each foot eases toward the support friction, or toward 0 when it
            // is skating or has no contact.
            if (state < (int)CreatureGoodMotionState.STEPLEFT)
            {
                for (var i = 0; i < 2; i++)
                {
                    var limb = limbs[i];
                    limb.footPart.frictionStatic = Mathf.MoveTowards(limb.footPart.frictionStatic, (limb.contactSkateTag || limb.groundChecker.contactType == GroundCheckerContactType.NONE) ? 0f : body.frictionSupportStatic, frictionStepCalculation);
                    limb.footPart.frictionDynamic = Mathf.MoveTowards(limb.footPart.frictionDynamic, (limb.contactSkateTag || limb.groundChecker.contactType == GroundCheckerContactType.NONE) ? 0f : body.frictionSupportDynamic, frictionStepCalculation);
                }
            }
            else if (state < (int)CreatureGoodMotionState.SQUAT)
            {
                // In a step, the stepping foot's friction moves toward 0 by the unscaled
                // frictionStep, and the support foot behaves as in idle with the scaled step.
                var limb = limbs[state];
                var otherLimb = limbs[1 - state];
                limb.footPart.frictionStatic = Mathf.MoveTowards(limb.footPart.frictionStatic, 0f, body.frictionStep);
                limb.footPart.frictionDynamic = Mathf.MoveTowards(limb.footPart.frictionDynamic, 0f, body.frictionStep);
                otherLimb.footPart.frictionStatic = Mathf.MoveTowards(otherLimb.footPart.frictionStatic, (otherLimb.contactSkateTag || otherLimb.groundChecker.contactType == GroundCheckerContactType.NONE) ? 0f : body.frictionSupportStatic, frictionStepCalculation);
                otherLimb.footPart.frictionDynamic = Mathf.MoveTowards(otherLimb.footPart.frictionDynamic, (otherLimb.contactSkateTag || otherLimb.groundChecker.contactType == GroundCheckerContactType.NONE) ? 0f : body.frictionSupportDynamic, frictionStepCalculation);
            }
            else
            {
                // Squat-group states ease both feet toward zero friction.
                for (var i = 0; i < 2; i++)
                {
                    var limb = limbs[i];
                    limb.footPart.frictionStatic = Mathf.MoveTowards(limb.footPart.frictionStatic, 0f, frictionStepCalculation);
                    limb.footPart.frictionDynamic = Mathf.MoveTowards(limb.footPart.frictionDynamic, 0f, frictionStepCalculation);
                }
            }
        }

        private void FrictionStepFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            // Writes the eased values into each foot's own material and assigns that material to
            // every non-null collider of the foot; a foot without physicalMat leaves its colliders
            // unchanged.
            for (var i = 0; i < 2; i++)
            {
                if (limbs[i].footPart.physicalMat)
                {
                    limbs[i].footPart.physicalMat.staticFriction = limbs[i].footPart.frictionStatic;
                    limbs[i].footPart.physicalMat.dynamicFriction = limbs[i].footPart.frictionDynamic;
                    foreach (var col in limbs[i].footPart.ragdoll.colliderList)
                    {
                        if (col)
                        {
                            col.material = limbs[i].footPart.physicalMat;
                        }
                    }
                }
            }
        }

        private void LiftRatioFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            // The base ratio rises by liftBaseRatioStep per computed tick while the status is
            // normal and drops to 0 at once otherwise, so lift fades back in after recovery but
            // cuts out instantly.
            if (status.isNormal)
            {
                body.liftBaseRatio = Mathf.MoveTowards(body.liftBaseRatio, 1f, body.liftBaseRatioStep);
            }
            else
            {
                body.liftBaseRatio = 0f;
            }

            // All ratios are cleared on each computed tick; any part not assigned below gets no
            // lift and no balance share.
            foreach (var p in partList)
            {
                p.liftAntiGravityRatio = 0f;
                p.liftBalanceRatio = 0f;
            }

            var state = (int)body.state;
            // True when either foot is skating on a material flagged IDLE; when foot contact is
            // uneven, it raises part 0's anti-gravity ratio from 3 to 5.
            var leftLimbSkateIdleContactTag = (leftLimb.contactSkateTag && leftLimb.contactSkateMat && (leftLimb.contactSkateMat.type & CreatureMotionSkateMaterialType.IDLE) != 0) || (rightLimb.contactSkateTag && rightLimb.contactSkateMat && (rightLimb.contactSkateMat.type & CreatureMotionSkateMaterialType.IDLE) != 0);
            var leftLimbContactTag = leftLimb.groundChecker.contactTypeInactiveFrames[0] < 2;
            var rightLimbContactTag = rightLimb.groundChecker.contactTypeInactiveFrames[0] < 2;
            // In every branch the two foot balance ratios add up to 1, which
            // LiftCalculationFixedUpdate relies on. With both feet in the same contact state they
            // share evenly; otherwise the grounded foot takes 0.25 and the other foot 0.75.
            if (state < (int)CreatureGoodMotionState.STEPLEFT)
            {
                if (leftLimbContactTag == rightLimbContactTag)
                {
                    partList[0].liftAntiGravityRatio = 3f;
                    limbs[0].footPart.liftBalanceRatio = 0.5f;
                    limbs[1].footPart.liftBalanceRatio = 0.5f;
                }
                else
                {
                    partList[0].liftAntiGravityRatio = leftLimbSkateIdleContactTag ? 5 : 3f;
                    limbs[0].footPart.liftBalanceRatio = leftLimbContactTag ? 0.25f : 0.75f;
                    limbs[1].footPart.liftBalanceRatio = rightLimbContactTag ? 0.25f : 0.75f;
                }
            }
            else if (state < (int)CreatureGoodMotionState.SQUAT)
            {
                // A stepping limb held by a support attachment gets the idle-style lift. Otherwise
                // part 0, the stepping leg and foot, and the support leg get anti-gravity ratio 1,
                // or 1.25 when the support foot skates, and the support foot alone takes the whole
                // balance share.
                if (limbs[state].attach.state == CreatureLimbAttachState.SUPPORT)
                {
                    partList[0].liftAntiGravityRatio = 3f;
                    limbs[0].footPart.liftBalanceRatio = 0.5f;
                    limbs[1].footPart.liftBalanceRatio = 0.5f;
                }
                else
                {
                    if (!limbs[1 - state].contactSkateTag)
                    {
                        partList[0].liftAntiGravityRatio = 1f;
                        limbs[state].legPart.liftAntiGravityRatio = 1f;
                        limbs[state].footPart.liftAntiGravityRatio = 1f;
                        limbs[1 - state].legPart.liftAntiGravityRatio = 1f;
                        limbs[1 - state].footPart.liftBalanceRatio = 1f;
                    }
                    else
                    {
                        partList[0].liftAntiGravityRatio = 1.25f;
                        limbs[state].legPart.liftAntiGravityRatio = 1.25f;
                        limbs[state].footPart.liftAntiGravityRatio = 1.25f;
                        limbs[1 - state].legPart.liftAntiGravityRatio = 1.25f;
                        limbs[1 - state].footPart.liftBalanceRatio = 1f;
                    }
                }
            }
            else
            {
                if (leftLimbContactTag == rightLimbContactTag)
                {
                    partList[0].liftAntiGravityRatio = 3f;
                    limbs[0].footPart.liftBalanceRatio = 0.5f;
                    limbs[1].footPart.liftBalanceRatio = 0.5f;
                }
                else
                {
                    partList[0].liftAntiGravityRatio = leftLimbSkateIdleContactTag ? 5 : 3f;
                    limbs[0].footPart.liftBalanceRatio = leftLimbContactTag ? 0.25f : 0.75f;
                    limbs[1].footPart.liftBalanceRatio = rightLimbContactTag ? 0.25f : 0.75f;
                }
            }
        }

        private void LiftCalculationFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            var gravityDirection = gravityForceController.forceDirection;
            var gravityMag = gravityForceController.forceMagnitude;
            var liftForceSum = 0f;
            foreach (var p in partList)
            {
                // Each part's lift is its weight times its ratio, capped at liftMaxForce. A part
                // of mass 10, with gravity magnitude 9.81 and ratio 3, gets 294.3 unless the cap
                // is lower.
                var v = Mathf.Clamp(gravityMag * p.ragdoll.rigidbody.mass * p.liftAntiGravityRatio, 0f, body.liftMaxForce);
                p.liftForce = v * -gravityDirection;
                liftForceSum += v;
            }

            // Balance pushes each part along gravity by the summed lift times its share. Because
            // the shares add up to 1, the net lift is zero: the lifted parts are raised while the
            // feet are pressed down. With 294.3 summed and shares of 0.5, each foot receives
            // 147.15 along gravity.
            foreach (var p in partList)
            {
                var v = -liftForceSum * p.liftBalanceRatio;
                p.liftBalanceForce = v * -gravityDirection;
            }
        }

        private void LiftForceFixedUpdate()
        {
            var gravityDirection = gravityForceController.forceDirection;
            foreach (var p in partList)
            {
                // Not gated by the optimization check, so on skipped ticks the last computed lift
                // is added again. liftBaseRatio scales lift and balance together, so they keep
                // cancelling while it ramps.
                p.sumForce += (p.liftForce + p.liftBalanceForce) * body.liftBaseRatio;
            }
        }

        private void LiftPushFixedUpdate()
        {
        }

        private void AlignRatioFixedUpdate()
        {
            // Uses the same ramp as the lift ratio; it scales the spring forces, torques and
            // balance forces computed later.
            if (status.isNormal)
            {
                body.alignBaseRatio = Mathf.MoveTowards(body.alignBaseRatio, 1f, body.alignBaseRatioStep);
            }
            else
            {
                body.alignBaseRatio = 0f;
            }
        }

        private void AlignDirectionFixedUpdate()
        {
            var state = (int)body.state;
            var downDirection = gravityForceController.forceDirection;
            var downMag = gravityForceController.forceMagnitude;
            var alignDirectionTarget = Vector3.zero;
            var inputAccumulation = 0f;
            var contactSkateTag = false;
            if (state < (int)CreatureGoodMotionState.STEPLEFT)
            {
                // The idle group faces perpendicular to the line from the left foot to the right
                // foot, flattened against gravity.
                alignDirectionTarget = Vector3.Cross(Vector3.ProjectOnPlane(rightLimb.footPart.ragdoll.position - leftLimb.footPart.ragdoll.position, downDirection), -downDirection).normalized;
            }
            else if (state < (int)CreatureGoodMotionState.SQUAT)
            {
                var limb = limbs[state];
                if (limb.inputStickCamVector != Vector3.zero)
                {
                    // In a step, the camera-space stick direction is turned 90 degrees about up:
                    // +90 for state 0 and -90 for state 1, since 2 * state - 1 is -1 or +1. It is
                    // then pushed sideways by up to alignDirectionStepExtendMax as pull
                    // accumulation grows. A zero stick keeps the previous target.
                    var inputAlignDirection = Quaternion.AngleAxis(-(2 * state - 1) * 90f, -downDirection) * limb.inputStickCamDirection;
                    var extend = Vector3.Cross(inputAlignDirection, downDirection).normalized * body.alignDirectionStepExtendMax * (2 * state - 1) * limb.inputStickPullAccumulation;
                    alignDirectionTarget = (inputAlignDirection + extend).normalized;
                }
                else
                {
                    alignDirectionTarget = body.alignDirectionTarget;
                }

                inputAccumulation = limb.inputStickShiftAccumulation;
                contactSkateTag = limbs[1 - state].contactSkateTag;
            }
            else
            {
                if (leftLimb.inputStickCamVector != Vector3.zero && rightLimb.inputStickCamVector != Vector3.zero)
                {
                    // This value is the angle in degrees between the two sticks. Sticks within
                    // alignDirectionSkateTurnAngleThreshold face along their sum; a wider spread
                    // uses the sum of each stick turned a quarter turn, in opposite directions for
                    // the two limbs.
                    var dot = Vector3.Angle(limbs[0].inputStickCamVector, limbs[1].inputStickCamVector);
                    if (dot <= body.alignDirectionSkateTurnAngleThreshold)
                    {
                        alignDirectionTarget = (leftLimb.inputStickCamVector + rightLimb.inputStickCamVector).normalized;
                    }
                    else
                    {
                        var pullInput = Vector3.zero;
                        for (var i = 0; i < 2; i++)
                        {
                            pullInput += Quaternion.AngleAxis(-(2 * i - 1) * 90f, -downDirection) * limbs[i].inputStickCamVector;
                        }

                        alignDirectionTarget = pullInput.normalized;
                    }
                }
                else
                {
                    alignDirectionTarget = body.alignDirectionTarget;
                }

                inputAccumulation = Mathf.Max(leftLimb.inputStickShiftAccumulation, rightLimb.inputStickShiftAccumulation);
                contactSkateTag = leftLimb.contactSkateTag && rightLimb.contactSkateTag;
            }

            body.alignDirectionTarget = Vector3.ProjectOnPlane(alignDirectionTarget, downDirection).normalized;
            // The limb direction follows the target immediately, while the core turns toward it by
            // at most alignDirectionCoreRotateAngle degrees per tick.
            body.alignDirectionLimbRotateAngle = Mathf.Infinity;
            body.alignLimbDirection = body.alignDirectionTarget;
            // The core turn rate rises with input shift accumulation, from the minimum to the
            // maximum, with separate limits when skating. With min 2, max 10 and accumulation 0.5,
            // the core turns at most 6 degrees per tick. Idle-group states always use the default
            // minimum.
            body.alignDirectionCoreRotateAngle = contactSkateTag ? Mathf.Lerp(body.alignDirectionCoreRotateAngleSkateMin, body.alignDirectionCoreRotateAngleSkateMax, inputAccumulation) : Mathf.Lerp(body.alignDirectionCoreRotateAngleDefaultMin, body.alignDirectionCoreRotateAngleDefaultMax, inputAccumulation);
            body.alignCoreDirection = Vector3.ProjectOnPlane(Vector3.RotateTowards(body.alignCoreDirection, body.alignDirectionTarget, body.alignDirectionCoreRotateAngle * Mathf.Deg2Rad, 0f), downDirection).normalized;
        }

        private void AlignPartFixedUpdate()
        {
            var state = (int)body.state;
            var downDirection = gravityForceController.forceDirection;
            if (state < (int)CreatureGoodMotionState.STEPLEFT)
            {
                // In the idle group, the anchor resets to 0 only when both feet are grounded or
                // support-attached; otherwise the anchor chosen during the last step stays.
                if (leftLimb.groundChecker.contactType == GroundCheckerContactType.GROUND || leftLimb.attach.state == CreatureLimbAttachState.SUPPORT)
                {
                    if (rightLimb.groundChecker.contactType == GroundCheckerContactType.GROUND || rightLimb.attach.state == CreatureLimbAttachState.SUPPORT)
                    {
                        body.alignPartId = 0;
                    }
                }

                if (body.alignPartId == 0)
                {
                    // For a unit gravity direction, projecting onto the plane and adding back the
                    // height along up rebuilds the core position exactly, so the anchor sits at
                    // the core.
                    body.alignPartPosition = Vector3.ProjectOnPlane(core.corePart.ragdoll.position, -downDirection) + Vector3.Dot(core.corePart.ragdoll.position, -downDirection) * -downDirection;
                }
                else
                {
                    // A foot anchor keeps that part's horizontal position but takes the height of
                    // the lower foot, measured along up.
                    body.alignPartPosition = Vector3.ProjectOnPlane(ragdoll.GetPart(body.alignPartId).position, -downDirection) + Mathf.Min(Vector3.Dot(leftLimb.ragdoll.footPart.position, -downDirection), Vector3.Dot(rightLimb.ragdoll.footPart.position, -downDirection)) * -downDirection;
                }
            }
            else if (state < (int)CreatureGoodMotionState.SQUAT)
            {
                // During a step, the support foot, given by ID_FEET at the other limb's index,
                // anchors the skeleton. It sits at its real position when grounded or supported,
                // and otherwise at the lower foot's height.
                body.alignPartId = Creature.ID_FEET[1 - state];
                if (limbs[1 - state].groundChecker.contactType == GroundCheckerContactType.GROUND || limbs[1 - state].attach.state == CreatureLimbAttachState.SUPPORT)
                {
                    body.alignPartPosition = Vector3.ProjectOnPlane(limbs[1 - state].ragdoll.footPart.position, -downDirection) + Vector3.Project(limbs[1 - state].ragdoll.footPart.position, -downDirection);
                }
                else
                {
                    body.alignPartPosition = Vector3.ProjectOnPlane(limbs[1 - state].ragdoll.footPart.position, -downDirection) + Mathf.Min(Vector3.Dot(leftLimb.ragdoll.footPart.position, -downDirection), Vector3.Dot(rightLimb.ragdoll.footPart.position, -downDirection)) * -downDirection;
                }
            }
            else
            {
                body.alignPartId = 0;
                body.alignPartPosition = Vector3.ProjectOnPlane(core.corePart.ragdoll.position, -downDirection) + Vector3.Dot(core.corePart.ragdoll.position, -downDirection) * -downDirection;
            }
        }

        private void AlignRotationFixedUpdate()
        {
            var state = (int)body.state;
            var downDirection = gravityForceController.forceDirection;
            // Forward is perpendicular to the foot-to-foot line, as in the idle alignment
            // direction, and feeds the idle and free leg rotations.
            var alignForwardDirection = Vector3.Cross(Vector3.ProjectOnPlane(rightLimb.footPart.ragdoll.position - leftLimb.footPart.ragdoll.position, downDirection), -downDirection).normalized;
            // A state change restarts the leg angle ratio at 0, so a new step or squat swings in
            // from neutral.
            if (body.state != body.stateHistoryProperty.Prev)
            {
                body.alignLegAngleRatio = 0f;
            }

            if (state < (int)CreatureGoodMotionState.STEPLEFT)
            {
                for (var i = 0; i < 2; i++)
                {
                    // Each idle leg is rotated to match its current foot-to-leg joint direction,
                    // and each foot is set upright against gravity; degenerate vectors fall back
                    // to identity.
                    var footToLivJointGap = ragdoll.GetFootJointToLegJointGap(i);
                    var boneUp = footToLivJointGap.normalized;
                    var boneLeft = Vector3.Cross(alignForwardDirection, boneUp);
                    var boneFront = boneLeft.normalized;
                    var bonelRotation = Quaternion.identity;
                    if (boneUp != Vector3.zero && boneFront != Vector3.zero)
                    {
                        bonelRotation = Quaternion.LookRotation(boneFront, boneUp);
                    }

                    var footRotation = Quaternion.identity;
                    if (downDirection != Vector3.zero && boneFront != Vector3.zero)
                    {
                        footRotation = Quaternion.LookRotation(boneFront, -downDirection);
                    }

                    limbs[i].legPart.alignRotation = bonelRotation;
                    limbs[i].footPart.alignRotation = footRotation;
                }

                var coreDirection = body.alignCoreDirection;
                core.alignCoreAngle = 0f;
                // The core faces alignCoreDirection upright, with no lean.
                core.corePart.alignRotation = Quaternion.LookRotation(coreDirection, -downDirection);
            }
            else if (state < (int)CreatureGoodMotionState.SQUAT)
            {
                // forwardLimbMul is -1 for state 0 and +1 for state 1, which mirrors every lean
                // angle between the two sides.
                var forwardLimbMul = 2 * state - 1;
                float forwardLimbLegAngleRatio = 0;
                // While the stepping stick is being released and the support stick is not, the leg
                // ratio is held. Otherwise it moves toward the stepping stick ratio, at a rate
                // that depends on whether the support foot skates.
                if (limbs[state].inputStickReturnAccumulation > 0 && limbs[1 - state].inputStickReturnAccumulation <= 0)
                {
                    forwardLimbLegAngleRatio = body.alignLegAngleRatio;
                }
                else
                {
                    forwardLimbLegAngleRatio = Mathf.MoveTowards(body.alignLegAngleRatio, limbs[state].inputStickRatio, limbs[1 - state].contactSkateTag ? body.alignLegStepReachAngleRatioSkateStep : body.alignLegStepReachAngleRatioDefaultStep);
                }

                var coreAngle = body.alignCoreAngleBase * forwardLimbMul;
                // The stepping leg's lean base is picked from the attach-reach, skate and default
                // bases. The support leg leans the opposite way using its own base, and both
                // angles are scaled by the leg ratio.
                var forwardLimbAngle = (limbs[state].attach.state == CreatureLimbAttachState.REACH ? body.alignLegStepAttachReachAngleBase : limbs[1 - state].contactSkateTag ? body.alignLegStepReachAngleSkateBase : body.alignLegStepReachAngleDefaultBase) * forwardLimbLegAngleRatio * forwardLimbMul;
                var backwardLimbAngle = body.alignLegStepSupportAngleBase * forwardLimbLegAngleRatio * -forwardLimbMul;
                // Unless the stepping limb is support-attached, the core and legs lean about the
                // shared core and limb directions, while the support foot stays upright.
                if (limbs[state].attach.state != CreatureLimbAttachState.SUPPORT)
                {
                    var coreReachDirection = body.alignCoreDirection;
                    var coreReachForward = Quaternion.AngleAxis(coreAngle, body.alignCoreDirection) * -downDirection;
                    var coreReachRotation = Quaternion.LookRotation(coreReachDirection, coreReachForward);
                    var forwardLimReachForward = Quaternion.AngleAxis(forwardLimbAngle, body.alignLimbDirection) * -downDirection;
                    var forwardLimbReachDirection = body.alignLimbDirection;
                    var forwardLimbReachRotation = Quaternion.LookRotation(forwardLimbReachDirection, forwardLimReachForward);
                    var backwardLimbReachForward = Quaternion.AngleAxis(backwardLimbAngle, body.alignLimbDirection) * -downDirection;
                    var backwardLimbReachDirection = body.alignLimbDirection;
                    var backwardLimbReachRotation = Quaternion.LookRotation(backwardLimbReachDirection, backwardLimbReachForward);
                    var backwardLimbFootSupportRotation = Quaternion.LookRotation(backwardLimbReachDirection, -downDirection);
                    body.alignLegAngleRatio = forwardLimbLegAngleRatio;
                    core.alignCoreAngle = coreAngle;
                    limbs[state].alignLegAngle = forwardLimbAngle;
                    limbs[state].alignFootAngle = forwardLimbAngle;
                    limbs[1 - state].alignLegAngle = backwardLimbAngle;
                    limbs[1 - state].alignFootAngle = 0f;
                    core.corePart.alignRotation = coreReachRotation;
                    limbs[state].legPart.alignRotation = forwardLimbReachRotation;
                    limbs[state].footPart.alignRotation = forwardLimbReachRotation;
                    limbs[1 - state].legPart.alignRotation = backwardLimbReachRotation;
                    limbs[1 - state].footPart.alignRotation = backwardLimbFootSupportRotation;
                }
                else
                {
                    // When the stepping limb is support-attached, the rotations follow the real
                    // foot-to-leg joint directions against the foot-line forward, using identity
                    // wherever a cross product vanishes.
                    var coreFreeDirectoin = Vector3.Cross(alignForwardDirection, -downDirection).normalized;
                    var coreFreeForward = Quaternion.AngleAxis(coreAngle, coreFreeDirectoin) * -downDirection;
                    var coreFreeRotation = coreFreeDirectoin == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(coreFreeDirectoin, coreFreeForward);
                    var forwardLimbFreeDirectionVector = ragdoll.GetFootJointToLegJointGap(state);
                    var forwardLimbFreeUp = forwardLimbFreeDirectionVector.normalized;
                    var forwardLimbFreeRightVector = Vector3.Cross(alignForwardDirection, forwardLimbFreeUp);
                    var forwardLimbFreeRight = forwardLimbFreeRightVector.normalized;
                    var forwardLimbFreeRotation = forwardLimbFreeRight == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forwardLimbFreeRight, forwardLimbFreeUp);
                    var backwardLimbFreeDirectionVector = ragdoll.GetFootJointToLegJointGap(1 - state);
                    var backwardLimbFreeUp = backwardLimbFreeDirectionVector.normalized;
                    var backwardLimbFreeRightVector = Vector3.Cross(alignForwardDirection, backwardLimbFreeUp);
                    var backwardLimbFreeRight = backwardLimbFreeRightVector.normalized;
                    var backwardLimbFreeRotation = backwardLimbFreeRight == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(backwardLimbFreeRight, backwardLimbFreeUp);
                    var backwardLimbSupportRotation = backwardLimbFreeRight == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(backwardLimbFreeRight, -downDirection);
                    body.alignLegAngleRatio = forwardLimbLegAngleRatio;
                    core.alignCoreAngle = coreAngle;
                    limbs[state].alignLegAngle = forwardLimbAngle;
                    limbs[state].alignFootAngle = forwardLimbAngle;
                    limbs[1 - state].alignLegAngle = backwardLimbAngle;
                    limbs[1 - state].alignFootAngle = 0f;
                    core.corePart.alignRotation = coreFreeRotation;
                    limbs[state].legPart.alignRotation = forwardLimbFreeRotation;
                    limbs[state].footPart.alignRotation = forwardLimbFreeRotation;
                    limbs[1 - state].legPart.alignRotation = backwardLimbFreeRotation;
                    limbs[1 - state].footPart.alignRotation = backwardLimbSupportRotation;
                }
            }
            else
            {
                // Squat picks the first limb whose attachment is in REACH, checking left before
                // right.
                var reachLimbState = -1;
                for (var i = 0; i < 2; i++)
                {
                    if (limbs[i].attach.state == CreatureLimbAttachState.REACH)
                    {
                        reachLimbState = i;
                        break;
                    }
                }

                if (reachLimbState < 0)
                {
                    float alignLegAngleRatio = 0;
                    // The target scales the larger stick ratio by how opposed the sticks are.
                    // clamp01(-0.5 * dot + 0.5) is 1 for opposite unit sticks, 0.5 for
                    // perpendicular ones and 0 for matching ones, so full sticks pushed apart
                    // spread the legs fully.
                    alignLegAngleRatio = Mathf.MoveTowards(body.alignLegAngleRatio, Mathf.Max(limbs[0].inputStickRatio, limbs[1].inputStickRatio) * Mathf.Clamp01(-0.5f * Vector2.Dot(limbs[0].inputStick, limbs[1].inputStick) + 0.5f), body.alignLegSquatAngleRatioStep);
                    body.alignLegAngleRatio = alignLegAngleRatio;
                    core.alignCoreAngle = 0f;
                    core.corePart.alignRotation = Quaternion.LookRotation(body.alignCoreDirection, -downDirection);
                    for (var i = 0; i < 2; i++)
                    {
                        // The legs lean by equal and opposite angles (left -1, right +1 times the
                        // base), while the feet stay upright.
                        var limbFreeAngle = body.alignLegSquatFreeAngleBase * alignLegAngleRatio * (2 * i - 1);
                        var limbFreeForward = Quaternion.AngleAxis(limbFreeAngle, body.alignLimbDirection) * -downDirection;
                        var limbFreeDirection = body.alignLimbDirection;
                        var limbFreeRotation = Quaternion.LookRotation(limbFreeDirection, limbFreeForward);
                        var limbSupportRotation = Quaternion.LookRotation(limbFreeDirection, -downDirection);
                        limbs[i].alignLegAngle = limbFreeAngle;
                        limbs[i].alignFootAngle = 0f;
                        limbs[i].legPart.alignRotation = limbFreeRotation;
                        limbs[i].footPart.alignRotation = limbSupportRotation;
                    }
                }
                else
                {
                    // With one limb reaching, its lean is lerped between the min and max bases by
                    // the ratio, and the squatting limb leans the opposite way; the sign of the
                    // core lean follows the reaching limb.
                    var reachLimbStateMul = 2 * reachLimbState - 1;
                    var squatLimbLegAngleRatio = Mathf.MoveTowards(body.alignLegAngleRatio, Mathf.Max(limbs[0].inputStickRatio, limbs[1].inputStickRatio) * Mathf.Clamp01(-0.5f * Vector2.Dot(limbs[0].inputStick, limbs[1].inputStick) + 0.5f), body.alignLegSquatAngleRatioStep);
                    var coreAngle = body.alignCoreAngleBase * reachLimbStateMul;
                    var coreReachDirection = body.alignCoreDirection;
                    var coreReachForward = Quaternion.AngleAxis(coreAngle, body.alignCoreDirection) * -downDirection;
                    var coreReachRotation = Quaternion.LookRotation(coreReachDirection, coreReachForward);
                    var reachLimbAngle = Mathf.Lerp(body.alignLegSquatAttachReachAngleMinBase, body.alignLegSquatAttachReachAngleMaxBase, squatLimbLegAngleRatio) * reachLimbStateMul;
                    var reachLimbForward = Quaternion.AngleAxis(reachLimbAngle, body.alignLimbDirection) * -downDirection;
                    var reachLimbDirection = body.alignLimbDirection;
                    var reachLimbRotation = Quaternion.LookRotation(reachLimbDirection, reachLimbForward);
                    var squatLimbAngle = body.alignLegSquatAttachSupportAngleBase * squatLimbLegAngleRatio * -reachLimbStateMul;
                    var squatLimbForward = Quaternion.AngleAxis(squatLimbAngle, body.alignLimbDirection) * -downDirection;
                    var squatLimbDirection = body.alignLimbDirection;
                    var squatLimbRotation = Quaternion.LookRotation(squatLimbDirection, squatLimbForward);
                    var squatLimbSupportRotation = Quaternion.LookRotation(squatLimbDirection, -downDirection);
                    body.alignLegAngleRatio = squatLimbLegAngleRatio;
                    core.alignCoreAngle = coreAngle;
                    limbs[reachLimbState].alignLegAngle = reachLimbAngle;
                    limbs[reachLimbState].alignFootAngle = reachLimbAngle;
                    limbs[1 - reachLimbState].alignLegAngle = squatLimbAngle;
                    limbs[1 - reachLimbState].alignFootAngle = 0f;
                    core.corePart.alignRotation = coreReachRotation;
                    limbs[reachLimbState].legPart.alignRotation = reachLimbRotation;
                    limbs[reachLimbState].footPart.alignRotation = reachLimbRotation;
                    limbs[1 - reachLimbState].legPart.alignRotation = squatLimbRotation;
                    limbs[1 - reachLimbState].footPart.alignRotation = squatLimbSupportRotation;
                }
            }
        }

        private void AlignSkeletonFixedUpdate()
        {
            // Rotations are copied to every skeleton part before anchoring, so the joint alignment
            // calls below work from the updated rotations.
            foreach (var p in partList)
            {
                p.skeleton.transformInfo.rotation = p.alignRotation;
            }

            // The anchor part is placed in the local skeleton, and joints are then aligned from
            // it. From anchor 0, each leg is aligned and then its foot. From part 2, the left foot
            // and then the left leg are aligned by their connected side, followed by the right leg
            // and foot. Part 4 mirrors this. Any other anchor id sets only the position.
            skeleton.localSkeleton.GetPart(body.alignPartId).transformInfo.position = body.alignPartPosition;
            if (body.alignPartId == 0)
            {
                skeleton.localSkeleton.AlignJointPart(leftLimb.legPart.skeleton.joint);
                skeleton.localSkeleton.AlignJointPart(leftLimb.footPart.skeleton.joint);
                skeleton.localSkeleton.AlignJointPart(rightLimb.legPart.skeleton.joint);
                skeleton.localSkeleton.AlignJointPart(rightLimb.footPart.skeleton.joint);
            }
            else if (body.alignPartId == 2)
            {
                skeleton.localSkeleton.AlignJointConnectedPart(leftLimb.footPart.skeleton.joint);
                skeleton.localSkeleton.AlignJointConnectedPart(leftLimb.legPart.skeleton.joint);
                skeleton.localSkeleton.AlignJointPart(rightLimb.legPart.skeleton.joint);
                skeleton.localSkeleton.AlignJointPart(rightLimb.footPart.skeleton.joint);
            }
            else if (body.alignPartId == 4)
            {
                skeleton.localSkeleton.AlignJointConnectedPart(rightLimb.footPart.skeleton.joint);
                skeleton.localSkeleton.AlignJointConnectedPart(rightLimb.legPart.skeleton.joint);
                skeleton.localSkeleton.AlignJointPart(leftLimb.legPart.skeleton.joint);
                skeleton.localSkeleton.AlignJointPart(leftLimb.footPart.skeleton.joint);
            }
        }

        private void AlignStrideFixedUpdate()
        {
            var state = (int)body.state;
            var downDirection = gravityForceController.forceDirection;
            if (state < (int)CreatureGoodMotionState.STEPLEFT)
            {
                body.alignStrideRayCastHitTag = false;
                body.alignStrideRatioTarget = 1f;
            }
            else if (state < (int)CreatureGoodMotionState.SQUAT)
            {
                // Casts from the stepping foot's physical position toward its skeleton target,
                // ignoring triggers, to find obstacles in the stride.
                var traceOriginPosition = limbs[state].ragdoll.footPart.position;
                var skeletonFootJointPostion = skeleton.limbs[state].footPart.transformInfo.position;
                var traceVector = skeletonFootJointPostion - limbs[state].ragdoll.footPart.position;
                var traceMag = traceVector.magnitude;
                var traceDirection = traceVector.normalized;
                body.alignStrideRayCastHitTag = Physics.Raycast(traceOriginPosition, traceDirection, out body.alignStrideRayCastHit, traceMag, body.alignStrideRaycastLayerMask, QueryTriggerInteraction.Ignore);
                if (body.alignStrideRayCastHitTag)
                {
                    // A hit distance maps into 0..1 between alignStrideRatioMin and
                    // alignStrideRatioMax. With 0.1 and 0.5, a hit at 0.3 gives 0.5 and a hit at
                    // 0.1 or nearer gives 0. No hit, and any non-step state, targets 1.
                    body.alignStrideRatioTarget = Mathf.Clamp01((body.alignStrideRayCastHit.distance - body.alignStrideRatioMin) / (body.alignStrideRatioMax - body.alignStrideRatioMin));
                }
                else
                {
                    body.alignStrideRatioTarget = 1f;
                }
            }
            else
            {
                body.alignStrideRayCastHitTag = false;
                body.alignStrideRatioTarget = 1f;
            }

            // The ratio eases toward its target by alignStrideRatioStep per tick and later scales
            // the horizontal spring multiplier.
            body.alignStrideRatio = Mathf.MoveTowards(body.alignStrideRatio, body.alignStrideRatioTarget, body.alignStrideRatioStep);
        }

        private void AlignStringFixedUpdate()
        {
            var state = (int)body.state;
            // Shift counts only for ACTIVE limbs, while pull and return count for both limbs; each
            // value is weighted and the larger limb value wins.
            var lastShiftAccumulation = Mathf.Max((leftLimb.state == CreatureLimbGoodMotionState.ACTIVE ? leftLimb.inputStickShiftAccumulation * body.alignStringShiftAccumulationWeight : 0f), (rightLimb.state == CreatureLimbGoodMotionState.ACTIVE ? rightLimb.inputStickShiftAccumulation * body.alignStringShiftAccumulationWeight : 0f));
            var lastPullAccumulation = Mathf.Max(leftLimb.inputStickPullAccumulation * body.alignStringPullAccumulationWeight, rightLimb.inputStickPullAccumulation * body.alignStringPullAccumulationWeight);
            var lastReturnAccumulation = Mathf.Max(leftLimb.inputStickReturnAccumulation * body.alignStringReturnAccumulationWeight, rightLimb.inputStickReturnAccumulation * body.alignStringReturnAccumulationWeight);
            // A reaching attachment on either limb switches to the reach minimum for the
            // horizontal prediction time.
            var horizontalPredictTimeMin = leftLimb.attach.state == CreatureLimbAttachState.REACH || rightLimb.attach.state == CreatureLimbAttachState.REACH ? body.alignHorizontalPredictTimeReachMin : body.alignHorizontalPredictTimeFreeMin;
            // The lerp rises toward the shift input by the up step and falls by the down step. The
            // prediction time is at its maximum when the lerp is 0 and at the minimum when it is
            // 1.
            body.alignStringHorizontalPredictTimeLerp = Mathf.MoveTowards(body.alignStringHorizontalPredictTimeLerp, lastShiftAccumulation, lastShiftAccumulation > body.alignStringHorizontalPredictTimeLerp ? body.alignStringPredictTimeLerpUpStep : body.alignStringPredictTimeLerpDownStep);
            body.alignStringHorizontalPredictTime = Mathf.Lerp(horizontalPredictTimeMin, body.alignHorizontalPredictTimeMax, 1f - body.alignStringHorizontalPredictTimeLerp);
            // Vertical prediction follows min(pull, return), so it shortens only when both pull
            // and return are present.
            body.alignStringVerticalPredictTimeLerp = Mathf.MoveTowards(body.alignStringVerticalPredictTimeLerp, Mathf.Min(lastPullAccumulation, lastReturnAccumulation), (Mathf.Min(lastPullAccumulation, lastReturnAccumulation) > body.alignStringVerticalPredictTimeLerp) ? body.alignStringPredictTimeLerpUpStep : body.alignStringPredictTimeLerpDownStep);
            body.alignStringVerticalPredictTime = Mathf.Lerp(body.alignVerticalPredictTimeMin, body.alignVerticalPredictTimeMax, 1f - body.alignStringVerticalPredictTimeLerp);
            // The input is the larger of shift damped by pull and min(pull, return); its eased
            // value sets the stepping foot's torque ratio when the foot is not reaching.
            var multiplierValue = Mathf.Max(lastShiftAccumulation * (1f - lastPullAccumulation), Mathf.Min(lastPullAccumulation, lastReturnAccumulation));
            body.alignStringMultiplierLerp = Mathf.MoveTowards(body.alignStringMultiplierLerp, multiplierValue, body.alignStringMultiplierLerpStep);
            body.alignHorizontalStringMultiplierRaw = Mathf.Lerp(body.alignHorizontalStringMultiplierMin, body.alignHorizontalStringMultiplierMax, body.alignStringHorizontalPredictTimeLerp);
            // The horizontal multiplier rises with the horizontal lerp and is then scaled by the
            // stride ratio and cut by spin accumulation; a spin magnitude of 1 or more removes the
            // horizontal springs.
            body.alignHorizontalForceStringMultiplier = body.alignHorizontalStringMultiplierRaw * body.alignStrideRatio * Mathf.Clamp01(1f - Mathf.Abs(body.spinAccumulation));
            body.alignVerticalForceStringMultiplier = 1f;
            body.alignTorqueStringMultiplier = 1f;
            // Limited means both limbs are attached to something whose first rigidbody is
            // kinematic or whose break joint is intact; only then are the lower force and torque
            // caps used.
            var limitedTag = ((leftLimb.attach.state != CreatureLimbAttachState.NONE && (leftLimb.attach.attachRigList[0].isKinematic || (leftLimb.attach.attachBreakJoint && !leftLimb.attach.attachBreakJoint.breakTag))) && (rightLimb.attach.state != CreatureLimbAttachState.NONE && (rightLimb.attach.attachRigList[0].isKinematic || (rightLimb.attach.attachBreakJoint && !rightLimb.attach.attachBreakJoint.breakTag))));
            body.alignHorizontalForceMax = limitedTag ? body.alignHorizontalForceLimitedMax : body.alignHorizontalForceFreeMax;
            body.alignVerticalForceMax = limitedTag ? body.alignVerticalForceLimitedMax : body.alignVerticalForceFreeMax;
            body.alignTorqueMax = limitedTag ? body.alignTorqueLimitedMax : body.alignTorqueFreeMax;
            foreach (var p in partList)
            {
                // Forces and torques are stored here, not applied; AlignForceFixedUpdate and
                // AlignBalanceFixedUpdate add them. Players get the PhysicsUtility direction
                // torque, which also uses angular velocity and prediction time; NPCs get the
                // cheaper cross-product version.
                p.alignForce = CalculateAlignmentForce(p) * body.alignBaseRatio;
                p.alignTorque = (creature.playerType == PlayerType.PT_Player ? CalculateAlignmentDirection(p) : CalculateAlignmentDirectionFast(p)) * body.alignBaseRatio;
            }

            for (var i = 0; i < 2; i++)
            {
                // Only the stepping limb's foot torque is rescaled. While reaching, it uses the
                // pull ratio when the break joint is intact and the free-attach ratio otherwise.
                // When not reaching, it uses a value between the free min and max set by
                // alignStringMultiplierLerp.
                if (state == i)
                {
                    if (limbs[i].attach.state == CreatureLimbAttachState.REACH)
                    {
                        if (limbs[i].attach.attachBreakJoint && !limbs[i].attach.attachBreakJoint.breakTag)
                        {
                            limbs[i].footPart.alignTorque *= body.alignTorqueFootReachAttachPullRatio;
                        }
                        else
                        {
                            limbs[i].footPart.alignTorque *= body.alignTorqueFootReachAttachFreeRatio;
                        }
                    }
                    else
                    {
                        limbs[i].footPart.alignTorque *= Mathf.Lerp(body.alignTorqueFootReachFreeRatioMin, body.alignTorqueFootReachFreeRatioMax, body.alignStringMultiplierLerp);
                    }
                }
            }
        }

        private void AlignForceFixedUpdate()
        {
            foreach (var p in partList)
            {
                // The alignment stages are not gated by the optimization check, so springs are
                // recomputed and added every tick for NPCs as well.
                p.sumForce += p.alignForce;
                p.sumTorque += p.alignTorque;
            }
        }

        private void AlignBalanceFixedUpdate()
        {
            var state = (int)body.state;
            var downDirection = gravityForceController.forceDirection;
            var alignForceSum = Vector3.zero;
            foreach (var p in partList)
            {
                alignForceSum += p.alignForce;
            }

            foreach (var p in partList)
            {
                p.alignBalanceForce = Vector3.zero;
            }

            // The negated total alignment force is split along and across gravity, and each part
            // later gets the same share of both.
            var horizontalBias = Vector3.ProjectOnPlane(-alignForceSum, -downDirection);
            var verticalBias = Vector3.Project(-alignForceSum, -downDirection);
            float horizontalBalanceRatio = 0f;
            // Outside step states the horizontal target is 0.2. In a step it is 0 when the support
            // foot has non-skating contact, unless that contact's skate material collider is
            // nearly frictionless, or when the support limb is support-attached. Reaching onto a
            // non-detachable material forces 0.2.
            if (state >= (int)CreatureGoodMotionState.STEPLEFT && (int)body.state < (int)CreatureGoodMotionState.SQUAT)
            {
                var supportLimbId = 1 - state;
                if ((limbs[state].attach.state == CreatureLimbAttachState.REACH && !limbs[state].attach.attachMaterial.detachableTag) || (limbs[supportLimbId].attach.state == CreatureLimbAttachState.REACH && !limbs[supportLimbId].attach.attachMaterial.detachableTag))
                {
                    horizontalBalanceRatio = 0.2f;
                }
                else if (limbs[supportLimbId].groundChecker.contactTypeInactiveFrames[0] < 2 && !limbs[supportLimbId].contactSkateTag)
                {
                    if (limbs[supportLimbId].contactSkateMat)
                    {
                        var col = limbs[supportLimbId].contactSkateMat.GetComponent<Collider>();
                        // With Minimum combine and both coefficients at most 0.001, the contact
                        // friction is at most 0.001, so the horizontal balance stays on.
                        if (col && col.sharedMaterial && col.sharedMaterial.frictionCombine == PhysicMaterialCombine.Minimum && Mathf.Max(col.sharedMaterial.staticFriction, col.sharedMaterial.dynamicFriction) <= 0.001f)
                        {
                            horizontalBalanceRatio = 0.2f;
                        }
                        else
                        {
                            horizontalBalanceRatio = 0f;
                        }
                    }
                    else
                    {
                        horizontalBalanceRatio = 0f;
                    }
                }
                else
                {
                    if (limbs[supportLimbId].attach.state == CreatureLimbAttachState.SUPPORT)
                    {
                        horizontalBalanceRatio = 0f;
                    }
                    else
                    {
                        horizontalBalanceRatio = 0.2f;
                    }
                }
            }
            else
            {
                horizontalBalanceRatio = 0.2f;
            }

            // When there is no horizontal balance, a vertical correction that points along gravity
            // is dropped, which leaves the net upward spring force uncancelled.
            if (horizontalBalanceRatio <= 0f && Vector3.Dot(verticalBias, downDirection) > 0f)
            {
                verticalBias = Vector3.zero;
            }

            // The ratio jumps straight to a target of 0 but climbs toward 0.2 by
            // alignHorizontalBalanceRatioStep.
            body.alignHorizontalBalanceRatio = Mathf.MoveTowards(body.alignHorizontalBalanceRatio, horizontalBalanceRatio, horizontalBalanceRatio <= 0 ? 1 : body.alignHorizontalBalanceRatioStep);
            body.alignVerticalBalanceRatio = 0.2f;
            foreach (var p in partList)
            {
                // With five parts taking 0.2 each, the shares add up to the full negated sum. So
                // when alignBaseRatio is 1, the vertical spring forces cancel overall and only
                // their shaping effect between parts remains. A horizontal ratio of 0 lets the net
                // horizontal spring force move the body.
                p.alignBalanceForce = horizontalBias * body.alignHorizontalBalanceRatio + verticalBias * body.alignVerticalBalanceRatio;
            }

            foreach (var p in partList)
            {
                p.sumForce += p.alignBalanceForce * body.alignBaseRatio;
            }
        }

        /// <summary>
        /// The horizontal and vertical parts of the spring are computed separately relative to
        /// gravity, with velocity measured relative to body.contactVelocity, so moving with the
        /// supporting surface counts as zero velocity. Skate or default spring bases apply. Each
        /// part's magnitude is scaled by its multiplier and capped at its maximum, keeping its
        /// direction.
        /// </summary>
        private Vector3 CalculateAlignmentForce(CreaturePartGoodMotion p)
        {
            var state = body.state;
            var tag = leftLimb.contactSkateTag || rightLimb.contactSkateTag;
            var downDirection = gravityForceController.forceDirection;
            var horizontalStringBase = tag ? body.alignHorizontalForceStringSkateBase : body.alignHorizontalForceStringDefaultBase;
            var verticalStringBase = tag ? body.alignVerticalForceStringSkateBase : body.alignVerticalForceStringDefaultBase;
            var horizontalAlignForce = PhysicsUtility.CalculateAlignmentForce(Vector3.ProjectOnPlane(p.ragdoll.position, -downDirection), Vector3.ProjectOnPlane(p.skeleton.transformInfo.position, -downDirection), Vector3.ProjectOnPlane(p.ragdoll.velocity - body.contactVelocity, -downDirection), horizontalStringBase, body.alignStringHorizontalPredictTime);
            var verticalAlignForce = PhysicsUtility.CalculateAlignmentForce(Vector3.Project(p.ragdoll.position, -downDirection), Vector3.Project(p.skeleton.transformInfo.position, -downDirection), Vector3.Project(p.ragdoll.velocity - body.contactVelocity, -downDirection), verticalStringBase, body.alignStringVerticalPredictTime);
            var cutHorizontalAlignForce = horizontalAlignForce.normalized * Mathf.Clamp(horizontalAlignForce.magnitude * body.alignHorizontalForceStringMultiplier, 0f, body.alignHorizontalForceMax);
            var cutVerticalAlignForce = verticalAlignForce.normalized * Mathf.Clamp(verticalAlignForce.magnitude * body.alignVerticalForceStringMultiplier, 0f, body.alignVerticalForceMax);
            return cutHorizontalAlignForce + cutVerticalAlignForce;
        }

        /// <summary>
        /// Computes a rotational spring toward the skeleton rotation, capped at alignTorqueMax;
        /// idle-group states with either foot skating use a spring strength of 0.
        /// </summary>
        private Vector3 CalculateAlignmentTorque(CreaturePartGoodMotion p)
        {
            var state = body.state;
            var torqueSpring = body.alignTorqueStringBase;
            if (state < CreatureGoodMotionState.STEPLEFT)
            {
                if (limbs[0].contactSkateTag || limbs[1].contactSkateTag)
                {
                    torqueSpring = 0f;
                }
            }

            return Vector3.ClampMagnitude(PhysicsUtility.CalculateAlignmentTorque(p.ragdoll.transform.rotation, p.skeleton.transformInfo.rotation, p.ragdoll.angularVelocity, torqueSpring, body.alignStringHorizontalPredictTime), body.alignTorqueMax);
        }

        /// <summary>
        /// Aligns only the ragdoll's up axis with the skeleton's up axis, leaving rotation about up
        /// free; the result is clamped to alignTorqueFreeMax.
        /// </summary>
        private Vector3 CalculateAlignmentDirection(CreaturePartGoodMotion p)
        {
            return Vector3.ClampMagnitude(body.alignTorqueUpRatio * PhysicsUtility.CalculateAlignmentDirection(p.ragdoll.transform.up, p.skeleton.transformInfo.up, p.ragdoll.angularVelocity, body.alignTorqueStringBase, body.alignStringHorizontalPredictTime) * body.alignTorqueStringMultiplier, body.alignTorqueFreeMax);
        }

        /// <summary>
        /// Skips the utility call: the cross product of two unit up vectors has length equal to the
        /// sine of the angle between them. The torque therefore peaks at alignTorqueUpRatio *
        /// alignTorqueFreeMax * alignTorqueStringMultiplier at 90 degrees and falls to 0 both when
        /// aligned and when flipped.
        /// </summary>
        private Vector3 CalculateAlignmentDirectionFast(CreaturePartGoodMotion p)
        {
            return body.alignTorqueUpRatio * Vector3.Cross(p.ragdoll.transform.up, p.skeleton.transformInfo.up) * body.alignTorqueFreeMax * body.alignTorqueStringMultiplier;
        }

        private void AccelerationCalculationFixedUpdate()
        {
            if (GetOptimizationCalculationIgnoreTag())
            {
                return;
            }

            var state = (int)body.state;
            var downDirection = gravityForceController.forceDirection;
            // vector
            if (state < (int)CreatureGoodMotionState.STEPLEFT)
            {
                // Idle-group states apply no stick acceleration; steps use the stepping stick, and
                // squat uses both sticks summed and capped at length 1.
                body.accHVector = Vector3.zero;
            }
            else if (state < (int)CreatureGoodMotionState.SQUAT)
            {
                body.accHVector = limbs[state].inputStickCamVector;
            }
            else
            {
                body.accHVector = Vector3.ClampMagnitude(leftLimb.inputStickCamVector + rightLimb.inputStickCamVector, 1f);
            }

            // Horizontal core speed drives transition, which is 0 at the attack speed and 1 at the
            // sustain speed; with attack 2, sustain 6 and speed 4 it is 0.5. It is not clamped
            // here, but Mathf.Lerp clamps its t.
            var coreRigVelocity = Vector3.ProjectOnPlane(core.corePart.ragdoll.rigidbody.velocity, downDirection);
            // velocity
            var transition = (coreRigVelocity.magnitude - body.accHHorizontalSpeedAttack) / (body.accHHorizontalSpeedSustain - body.accHHorizontalSpeedAttack);
            var dot = Vector3.Dot(coreRigVelocity.normalized, body.accHVector);
            // Above accHHorizontalSpeedMax, the part of the input that points along the current
            // horizontal velocity is removed, so input can steer the body but not speed it up
            // further.
            if (coreRigVelocity.magnitude > body.accHHorizontalSpeedMax && dot > 0)
            {
                body.accHVector = body.accHVector - dot * coreRigVelocity.normalized;
            }

            // normal
            var valueRaw = 0f;
            // An abnormal status zeroes the target, which the drop rule below applies at once.
            if (status.isNormal)
            {
                if (state < (int)CreatureGoodMotionState.STEPLEFT)
                {
                    valueRaw = 0f;
                }
                else if (state < (int)CreatureGoodMotionState.SQUAT)
                {
                    // In a step, a grounded non-skating support foot gets no stick acceleration. A
                    // skating one moves from accHLandMax toward the skate or default minimum as
                    // speed rises, and an airborne support foot uses accHAir.
                    if (limbs[1 - state].groundChecker.contactTypeInactiveFrames[0] < 2)
                    {
                        if (limbs[1 - state].contactSkateTag)
                        {
                            if (limbs[1 - state].contactSkateMat && (limbs[1 - state].contactSkateMat.type & CreatureMotionSkateMaterialType.IDLE) != 0)
                            {
                                valueRaw = Mathf.Lerp(body.accHLandMax, body.accHSkateLandMin, transition);
                            }
                            else
                            {
                                valueRaw = Mathf.Lerp(body.accHLandMax, body.accHDefaultLandMin, transition);
                            }
                        }
                        else
                        {
                            valueRaw = 0f;
                        }
                    }
                    else
                    {
                        valueRaw = body.accHAir;
                    }
                }
                else
                {
                    // Squat follows the same rules, using either foot's contact and skate state.
                    if (Mathf.Min(leftLimb.groundChecker.contactTypeInactiveFrames[0], rightLimb.groundChecker.contactTypeInactiveFrames[0]) < 2)
                    {
                        if (leftLimb.contactSkateTag || rightLimb.contactSkateTag)
                        {
                            if ((leftLimb.contactSkateTag && leftLimb.contactSkateMat && (leftLimb.contactSkateMat.type & CreatureMotionSkateMaterialType.IDLE) != 0) || (rightLimb.contactSkateTag && rightLimb.contactSkateMat && (rightLimb.contactSkateMat.type & CreatureMotionSkateMaterialType.IDLE) != 0))
                            {
                                valueRaw = Mathf.Lerp(body.accHLandMax, body.accHSkateLandMin, transition);
                            }
                            else
                            {
                                valueRaw = Mathf.Lerp(body.accHLandMax, body.accHDefaultLandMin, transition);
                            }
                        }
                        else
                        {
                            valueRaw = 0f;
                        }
                    }
                    else
                    {
                        valueRaw = body.accHAir;
                    }
                }
            }
            else
            {
                valueRaw = 0f;
            }

            // Acceleration builds up by accHValueStep per computed tick but drops to a lower
            // target at once.
            if (valueRaw > body.accHValue)
            {
                body.accHValue = Mathf.MoveTowards(body.accHValue, valueRaw, body.accHValueStep);
            }
            else
            {
                body.accHValue = valueRaw;
            }
        }

        private void AccelerationForceFixedUpdate()
        {
            foreach (var p in partList)
            {
                // The force scales with each part's mass, so all parts get the same acceleration
                // until accHForceMax caps the heavier ones.
                p.sumForce += body.accHVector * Mathf.Min(body.accHValue * p.ragdoll.rigidbody.mass, body.accHForceMax);
            }
        }

        private void SumForceFixedUpdate()
        {
            foreach (var p in partList)
            {
                // Applies and clears the per-part sums; it must run after every stage that adds to
                // them, or those contributions wait until the next tick.
                p.ragdoll.AddForce(p.sumForce);
                p.ragdoll.AddTorque(p.sumTorque);
                p.sumForce = Vector3.zero;
                p.sumTorque = Vector3.zero;
            }
        }

        /// <summary>
        /// Applies an immediate mass-scaled push outside the per-tick sums, capped per part at
        /// accHForceMax like the stick acceleration.
        /// </summary>
        public override void AddAccelerationForce(Vector3 dir, float force)
        {
            foreach (var p in partList)
            {
                p.ragdoll.AddForce(dir * Mathf.Min(force * p.ragdoll.rigidbody.mass, body.accHForceMax));
            }
        }

        public bool GetOptimizationCalculationIgnoreTag()
        {
            // Players never skip. NPCs compute only when executionNPCCount plus TickID divides
            // evenly by the interval, which spreads NPCs across ticks: with interval 4, an NPC
            // with count 1 computes on ticks 3, 7 and 11, and one with count 2 on ticks 2, 6 and
            // 10.
            if (creature.playerType == PlayerType.PT_NPC && (creature.creatureLogic.executionNPCCount + TimeCounter.TickID) % optimizationCalculationIntervalFrame != 0)
            {
                return true;
            }

            return false;
        }
    }
}
