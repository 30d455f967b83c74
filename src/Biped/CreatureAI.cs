/*
 * Turns a chosen movement mode into left and right stick vectors on the sibling CreatureAIInput,
 * once per tick. Callers pick a mode through a setup method such as MoveToTarget, Spin, FaceTo or
 * StepFaceTo. The setup method stores a target, headings or a yaw speed and sets moveType. Tick
 * then dispatches on moveType, and the matching Process method writes both sticks. Stepping modes
 * swap the left and right flags each time paceTimer passes PaceTime, and PaceRatio or StepRatio
 * scale or blend the stick by how far the current pace has run. ProcessMove and ProcessStepFaceTo
 * set the mode back to idle themselves when their goal is reached.
 */
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(CreatureAIInput))]
    public class CreatureAI : CreatureLogicComponent
    {
        /// <summary>
        /// Filled in Init from the same GameObject. Every Process method writes its leftStick and
        /// rightStick, so Init must run before the first Tick.
        /// </summary>
        [System.NonSerialized]
        public CreatureAIInput input;

        /// <summary>
        /// Selects which Process method Tick runs. The setup methods set it, and ProcessMove and
        /// ProcessStepFaceTo reset it to AMT_IDLE when they finish.
        /// </summary>
        [ReadOnly]
        public AIMoveType moveType;

        /// <summary>
        /// Length in seconds of one pace. paceTimer runs from 0 up to this value, and PaceRatio and
        /// StepRatio divide by it.
        /// </summary>
        public float PaceTime {
            get
            {
                return paceTime;
            }
            set
            {
                paceTime = value;
            }
        }
        /// <summary>
        /// Number of discrete levels PaceRatio and StepRatio snap to. With 0, PaceRatio is a
        /// continuous ramp; with a negative value, PaceRatio is a constant 1.
        /// </summary>
        public int PaceSegmentCount {
            get
            {
                return paceSegmentCount;
            }
            set
            {
                paceSegmentCount = value;
            }
        }
        public Vector3 Target {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }
        public float InputIntensity
        {
            get
            {
                return inputIntensity;
            }
            set
            {
                inputIntensity = value;
            }
        }
        /// <summary>
        /// left and right start opposite, and the code here only flips them together, so one foot's
        /// stick is driven at a time. If both were true, the right branch would win because it is
        /// written last; if both were false, the sticks would keep their previous values.
        /// </summary>
        [ReadOnly]
        public bool left = true;
        [ReadOnly]
        public bool right;
        [ReadOnly]
        public float paceTime;
        [ReadOnly]
        public int paceSegmentCount;
        /// <summary>
        /// Sideways weight that ProcessMove adds to the forward direction, toward the side of the
        /// stepping foot.
        /// </summary>
        [ReadOnly]
        public float paceWidth;

        /// <summary>
        /// Seconds into the current pace, advanced by a fixed 1/60 per tick. No setup method resets
        /// it, so a new mode starts from wherever the previous one left it.
        /// </summary>
        protected float paceTimer = 0f;

        /// <summary>
        /// Slerp rate toward targetRotation. With 3 and a 1/60 step, ProcessStepFaceTo closes 5
        /// percent of the remaining angle per tick.
        /// </summary>
        [ReadOnly]
        public float rotationDamping = 3f;

        /// <summary>
        /// Goal point for ProcessMove's arrival test, and the point the spin and step-face modes
        /// measure their offset from.
        /// </summary>
        private Vector3 target;
        /// <summary>
        /// Current eased heading for the face-to modes and the fixed heading for ProcessStep,
        /// captured from the core part by the setup methods.
        /// </summary>
        private Quaternion srcRotation;
        /// <summary>
        /// Heading to reach: built from a yaw angle about world up, or in MoveToTarget from the
        /// flattened direction to the target.
        /// </summary>
        private Quaternion targetRotation;
        /// <summary>
        /// Horizontal distance at which ProcessMove stops.
        /// </summary>
        private float targetRange;
        public float inputIntensity=1f;
        /// <summary>
        /// Degrees per second. The spin modes look 1/60 of it ahead of the core rotation, so 90
        /// gives a 1.5 degree lead.
        /// </summary>
        private float yawSpeed;

        /// <summary>
        /// Flattened, normalized directions from the core to each foot, captured at each pace flip
        /// in ProcessMove. Until the first flip they hold Vector2.zero.
        /// </summary>
        private Vector2 leftStartDir;
        private Vector2 rightStartDir;
        /// <summary>
        /// How strongly ProcessSpin bends both stick directions toward the target.
        /// </summary>
        [Range(0f, 1f)]
        public float offsetWeight = 0.2f;
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CreatureAI; }
        }
        /// <summary>
        /// True when a NetCreature sits on the same GameObject. Such creatures are only steered
        /// here while gameAuthority is set.
        /// </summary>
        private bool isNet;
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            input = this.GetComponent<CreatureAIInput>();
            isNet = gameObject.GetComponent<NetCreature>() != null;
        }

        public override void Tick(int tickID)
        {
            // For a networked creature without game authority, this component writes no stick
            // values at all.
            if (isNet && !gameAuthority)
            {
                return;
            }


            // Any value with no case falls to default and leaves the sticks unchanged.
            switch (moveType)
            {
                case AIMoveType.AMT_IDLE:
                    ProcessIdle();
                    break;
                case AIMoveType.AMT_MOVE:
                    ProcessMove();
                    break;
                case AIMoveType.AMT_SPIN:
                    ProcessSpin();
                    break;
                case AIMoveType.AMT_FACE_TO:
                    ProcessFaceTo();
                    break;
                case AIMoveType.AMT_STEP:
                    ProcessStep();
                    break;
                case AIMoveType.AMT_STEP_FACE_TO:
                    ProcessStepFaceTo();
                    break;
                case AIMoveType.AMT_STEP_SPIN:
                    ProcessStepSpin();
                    break;
                case AIMoveType.AMT_LEFT_POINT_TO:
                    ProcessLeftPointTo();
                    break;
                case AIMoveType.AMT_RIGHT_POINT_TO:
                    ProcessRightPointTo();
                    break;
                case AIMoveType.AMT_LEFT_SPIN:
                    ProcessLeftSpin();
                    break;
                case AIMoveType.AMT_RIGHT_SPIN:
                    ProcessRightSpin();
                    break;
                default:
                    break;
            }
        }

        public void ProcessIdle()
        {
            // Zeroing both sticks each tick lets ProcessMove's early return settle: the tick after
            // it switches to idle clears its last input.
            input.leftStick = Vector2.zero;
            input.rightStick = Vector2.zero;
        }

        public void ProcessLeftPointTo()
        {
            // Both point modes aim one stick along targetRotation's forward in the XZ plane.
            // paceTimer is clamped at PaceTime, so the magnitude ramps up through PaceRatio and
            // then holds. For example, with 4 segments the held ratio is ceil(1.05 * 4) / 4 =
            // 1.25.
            Vector2 tar = MathUtils.ToVector2XZ(targetRotation * Vector3.forward);
            tar.Normalize();
            paceTimer += TimeUtil.ONE_DIVIDED_BY_SIXTY;
            paceTimer = Mathf.Clamp(paceTimer, 0f, PaceTime);
            input.leftStick = tar * inputIntensity* PaceRatio;
            input.rightStick = Vector2.zero * inputIntensity * PaceRatio;
        }

        public void ProcessRightPointTo()
        {
            // Same as ProcessLeftPointTo with the sticks swapped.
            Vector2 tar = MathUtils.ToVector2XZ(targetRotation * Vector3.forward);
            tar.Normalize();
            paceTimer += TimeUtil.ONE_DIVIDED_BY_SIXTY;
            paceTimer = Mathf.Clamp(paceTimer, 0f, PaceTime);
            input.rightStick = tar * inputIntensity * PaceRatio;
            input.leftStick = Vector2.zero * inputIntensity * PaceRatio;
        }

        public void ProcessLeftSpin()
        {
            // One stick points along the core's forward, turned ahead by yawSpeed/60 degrees, so
            // the creature keeps being pulled round. Unlike the point modes, PaceRatio is not
            // applied.
            Quaternion tmp = creature.ragdoll.corePart.rotation * Quaternion.AngleAxis(yawSpeed * TimeUtil.ONE_DIVIDED_BY_SIXTY, Vector3.up);
            Vector2 tar = MathUtils.ToVector2XZ(tmp * Vector3.forward);
            tar.Normalize();
            input.leftStick = tar * inputIntensity;
            input.rightStick = Vector2.zero * inputIntensity;
        }

        public void ProcessRightSpin()
        {
            Quaternion tmp = creature.ragdoll.corePart.rotation * Quaternion.AngleAxis(yawSpeed * TimeUtil.ONE_DIVIDED_BY_SIXTY, Vector3.up);
            Vector2 tar = MathUtils.ToVector2XZ(tmp * Vector3.forward);
            tar.Normalize();
            input.rightStick = tar * inputIntensity;
            input.leftStick = Vector2.zero * inputIntensity;
        }

        public void ProcessSpin()
        {
            // Flattened direction from the target to the core. It is normalized only when longer
            // than 0.01, so when the creature stands on the target the small raw offset is used
            // instead of an unstable unit vector.
            Vector3 off = creature.ragdoll.corePart.transform.position - target;
            off.y = 0f;
            if (off.magnitude > 0.01f)
            {
                off = off.normalized;
            }

            // Both sticks get the core's sideways axes, turned ahead by yawSpeed/60 degrees, and
            // are driven together rather than alternating.
            Quaternion tmp = creature.ragdoll.corePart.rotation * Quaternion.AngleAxis(yawSpeed * TimeUtil.ONE_DIVIDED_BY_SIXTY, Vector3.up);
            Vector3 rightDir = tmp * Vector3.right;
            Vector3 leftDir = tmp * Vector3.left;
            Vector3 forwardDir = tmp * Vector3.forward;

            // Subtracting the offset tilts both axes toward the target by offsetWeight. With 0.2
            // and the target directly behind, off is (0,0,1), so the left axis (-1,0,0) becomes
            // (-1,0,-0.2), angled back toward the target.
            rightDir -= off * offsetWeight;
            leftDir -= off * offsetWeight;

            // The left stick receives the direction built from Vector3.left and the right stick
            // the one from Vector3.right, matching every other stepping mode.
            Vector2 leftVec2 = new Vector2(leftDir.x, leftDir.z);
            Vector2 rightVec2 = new Vector2(rightDir.x, rightDir.z);
            leftVec2.Normalize();
            rightVec2.Normalize();

            input.leftStick = leftVec2 * inputIntensity;
            input.rightStick = rightVec2 * inputIntensity;
            // Scene-view debug lines: red for the two stick directions, cyan from the core to the
            // target.
            Debug.DrawLine(creature.ragdoll.corePart.transform.position, creature.ragdoll.corePart.transform.position + leftDir, Color.red);
            Debug.DrawLine(creature.ragdoll.corePart.transform.position, creature.ragdoll.corePart.transform.position + rightDir, Color.red);

            Debug.DrawLine(creature.ragdoll.corePart.transform.position, target, Color.cyan);
        }
        public void ProcessStepFaceTo() 
        {
            // Within 10 degrees of the target heading, the mode ends by switching to idle, and
            // that tick writes no input.
            if (Quaternion.Angle(srcRotation, targetRotation) < 10f)
            {
                Idle();
                return;
            }
            Vector3 off = creature.ragdoll.corePart.transform.position - target;
            off.y = 0f;
            if (off.magnitude > 0.01f)
            {
                off = off.normalized;
            }
            // Eases srcRotation toward targetRotation by rotationDamping/60 of the remaining angle
            // per tick. The cap at 1 makes a large damping snap straight to the target heading.
            srcRotation = Quaternion.Slerp(srcRotation, targetRotation, Mathf.Min(rotationDamping * TimeUtil.ONE_DIVIDED_BY_SIXTY, 1f));
            Vector3 rightDir = srcRotation * Vector3.right;
            Vector3 leftDir = srcRotation * Vector3.left;
            Vector3 forwardDir = srcRotation * Vector3.forward;

            Vector2 leftVec2 = new Vector2(leftDir.x, leftDir.z);
            Vector2 rightVec2 = new Vector2(rightDir.x, rightDir.z);

            leftVec2.Normalize();
            rightVec2.Normalize();

            rightDir -= off * offsetWeight;
            leftDir -= off * offsetWeight;

            // Pace flip: once paceTimer exceeds PaceTime it restarts at 0 and the stepping foot
            // swaps. With PaceTime 1 that is roughly 60 ticks per step.
            paceTimer += TimeUtil.ONE_DIVIDED_BY_SIXTY;
            if (paceTimer > PaceTime)
            {
                paceTimer = 0;
                left = !left;
                right = !right;
            }
            // The stepping foot's stick points outward on its own side, scaled by PaceRatio so it
            // ramps over the pace.
            if (left)
            {
                input.leftStick = leftVec2 * inputIntensity * PaceRatio;
                input.rightStick = Vector2.zero * inputIntensity * PaceRatio;
            }
            if (right)
            {
                input.leftStick = Vector2.zero * inputIntensity * PaceRatio;
                input.rightStick = rightVec2 * inputIntensity * PaceRatio;
            }
        }
        public void ProcessStep() 
        {
            // The side axes come from the srcRotation captured once in Step, so every pace repeats
            // the same two directions.
            Vector3 rightDir = srcRotation * Vector3.right;
            Vector3 leftDir = srcRotation * Vector3.left;
            Vector3 forwardDir = srcRotation * Vector3.forward;

            Vector2 leftVec2 = new Vector2(leftDir.x, leftDir.z);
            Vector2 rightVec2 = new Vector2(rightDir.x, rightDir.z);

            leftVec2.Normalize();
            rightVec2.Normalize();

            paceTimer += TimeUtil.ONE_DIVIDED_BY_SIXTY;
            if (paceTimer > PaceTime)
            {
                paceTimer = 0;
                left = !left;
                right = !right;
            }
            if (left)
            {
                input.leftStick = leftVec2 * inputIntensity * PaceRatio;
                input.rightStick = Vector2.zero * inputIntensity * PaceRatio;
            }
            if (right)
            {
                input.leftStick = Vector2.zero * inputIntensity * PaceRatio;
                input.rightStick = rightVec2 * inputIntensity * PaceRatio;
            }
        }
        public void ProcessStepSpin()
        {
            // Like ProcessStep, but the side axes come from the live core rotation turned ahead by
            // yawSpeed/60 degrees, so alternating steps keep turning the body.
            Quaternion tmp = creature.ragdoll.corePart.rotation * Quaternion.AngleAxis(yawSpeed * TimeUtil.ONE_DIVIDED_BY_SIXTY, Vector3.up);
            Vector3 rightDir = tmp * Vector3.right;
            Vector3 leftDir = tmp * Vector3.left;
            Vector3 forwardDir = tmp * Vector3.forward;

            Vector2 leftVec2 = new Vector2(leftDir.x, leftDir.z);
            Vector2 rightVec2 = new Vector2(rightDir.x, rightDir.z);

            leftVec2.Normalize();
            rightVec2.Normalize();

            paceTimer += TimeUtil.ONE_DIVIDED_BY_SIXTY;
            if (paceTimer > PaceTime)
            {
                paceTimer = 0;
                left = !left;
                right = !right;
            }
            if (left)
            {
                input.leftStick = leftVec2 * inputIntensity * PaceRatio;
                input.rightStick = Vector2.zero * inputIntensity * PaceRatio;
            }
            if (right)
            {
                input.leftStick = Vector2.zero * inputIntensity * PaceRatio;
                input.rightStick = rightVec2 * inputIntensity * PaceRatio;
            }
        }

        public void ProcessFaceTo()
        {
            // Eases with Time.deltaTime rather than the fixed 1/60 the other modes use. This mode
            // never ends on its own, and both sticks get the side axes together.
            srcRotation = Quaternion.Slerp(srcRotation, targetRotation, Mathf.Min(rotationDamping * Time.deltaTime, 1f));
            Vector3 rightDir = srcRotation * Vector3.right;
            Vector3 leftDir = srcRotation * Vector3.left;
            Vector3 forwardDir = srcRotation * Vector3.forward;

            Vector2 leftVec2 = new Vector2(leftDir.x, leftDir.z);
            Vector2 rightVec2 = new Vector2(rightDir.x, rightDir.z);

            leftVec2.Normalize();
            rightVec2.Normalize();

            paceTimer += TimeUtil.ONE_DIVIDED_BY_SIXTY;
            paceTimer = Mathf.Clamp(paceTimer, 0, PaceTime);

            input.leftStick = leftVec2 * inputIntensity * PaceRatio;
            input.rightStick = rightVec2 * inputIntensity * PaceRatio;
        }

        /// <summary>
        /// Scales stick magnitude by pace progress t = paceTimer / PaceTime. A negative segment
        /// count gives 1 and zero gives t itself. Otherwise t plus 0.05 is rounded up to the next
        /// 1/n step: with 4 segments and t = 0.3, ceil(0.35 * 4) / 4 = 0.5.
        /// </summary>
        public float PaceRatio
        {
            get
            {
                if(paceSegmentCount < 0f)
                {
                    return 1f;
                }
                if(paceSegmentCount == 0)
                {
                    return (paceTimer / PaceTime);
                }
                return Mathf.Ceil((paceTimer / PaceTime + 0.05f) * paceSegmentCount) / paceSegmentCount;
            }
        }
        /// <summary>
        /// Same snapped progress as PaceRatio, except that zero segments give a constant 1.
        /// ProcessMove uses it to blend each foot's stick from its start direction to the move
        /// direction.
        /// </summary>
        public float StepRatio
        {
            get
            {
                if (paceSegmentCount == 0f)
                {
                    return 1f;
                }
                return Mathf.Ceil((paceTimer / PaceTime + 0.05f) * paceSegmentCount) / paceSegmentCount;
            }
        }

        public void ProcessMove()
        {
            // The move direction is the target heading plus paceWidth of sideways lean toward the
            // stepping foot. With an identity heading, paceWidth 0.2 and the left foot stepping,
            // (0,1) + 0.2 * (-1,0) = (-0.2,1), normalized to about (-0.196,0.981).
            Vector3 forwardDir = targetRotation * Vector3.forward;
            Vector3 leftDir = targetRotation * Vector3.left;
            float cc = left ? paceWidth : -paceWidth;
            Vector2 move = new Vector2(forwardDir.x, forwardDir.z) + cc * new Vector2(leftDir.x, leftDir.z);

            Vector3 diff = target - creature.ragdoll.corePart.transform.position;
            diff.y = 0;
            // Arrival is tested on horizontal distance before any input is written. Reaching
            // targetRange switches to idle and returns, so ProcessIdle clears the sticks on the
            // next tick.
            if (diff.magnitude <= targetRange)
            {
                moveType = AIMoveType.AMT_IDLE;
                return;
            }
            move.Normalize();

            paceTimer += TimeUtil.ONE_DIVIDED_BY_SIXTY;
            if (paceTimer > PaceTime)
            {
                paceTimer = 0;
                left = !left;
                right = !right;

                // At each flip the direction from the core to each foot is sampled, so the new
                // pace blends from where that foot is toward the move direction.
                Vector3 leftStart = creature.ragdoll.leftFootPart.transform.position;
                Vector3 center = creature.ragdoll.corePart.transform.position;
                Vector3 rightStart = creature.ragdoll.rightFootPart.transform.position;
                leftStartDir = MathUtils.ToVector2XZ(leftStart - center).normalized;
                rightStartDir = MathUtils.ToVector2XZ(rightStart - center).normalized;
            }
            if (left)
            {
                // LerpVector2 by StepRatio moves the stick from leftStartDir toward the move
                // direction as the pace runs. With zero segments StepRatio is 1, so the stick is
                // the move direction from the start.
                input.leftStick = MathUtils.LerpVector2(leftStartDir, move, StepRatio) * inputIntensity;
                input.rightStick = Vector2.zero * inputIntensity;
            }
            if (right)
            {
                input.leftStick = Vector2.zero * inputIntensity;
                input.rightStick = MathUtils.LerpVector2(rightStartDir, move, StepRatio) * inputIntensity;
            }
        }

        /// <summary>
        /// Returns false and changes no state when pos is already within range. Otherwise it aims
        /// targetRotation along the flattened direction to pos, stores range, sets inputIntensity
        /// to stepSize and starts AMT_MOVE.
        /// </summary>
        public bool MoveToTarget(Vector3 pos, float range, float stepSize)
        {
            if (InRange(pos, range))
            {
                return false;
            }

            target = pos;
            Vector3 diff = target - creature.ragdoll.corePart.transform.position;
            diff.y = 0;
            diff.Normalize();
            targetRotation = Quaternion.LookRotation(diff);
            targetRange = range;
            inputIntensity = stepSize;

            moveType = AIMoveType.AMT_MOVE;
            return true;
        }
        /// <summary>
        /// These setup methods all return true; only MoveToTarget can refuse.
        /// </summary>
        public bool Idle()
        {
            moveType = AIMoveType.AMT_IDLE;
            return true;
        }
        public bool Spin(float rotateSpeed)
        {
            srcRotation = creature.ragdoll.corePart.transform.rotation;
            yawSpeed = rotateSpeed;

            moveType = AIMoveType.AMT_SPIN;
            return true;
        }
        /// <summary>
        /// Face-to and point setups take a yaw angle in degrees about world up, so 0 faces +Z and
        /// 90 faces +X. They also capture the current core rotation as the easing start.
        /// </summary>
        public bool FaceTo(float forwardAngle)
        {
            targetRotation = Quaternion.AngleAxis(forwardAngle, Vector3.up);
            srcRotation = creature.ragdoll.corePart.transform.rotation;

            moveType = AIMoveType.AMT_FACE_TO;
            return true;
        }

        public bool LeftPointTo(float forwardAngle)
        {
            targetRotation = Quaternion.AngleAxis(forwardAngle, Vector3.up);
            srcRotation = creature.ragdoll.corePart.transform.rotation;

            moveType = AIMoveType.AMT_LEFT_POINT_TO;
            return true;
        }

        public bool RightPointTo(float forwardAngle)
        {
            targetRotation = Quaternion.AngleAxis(forwardAngle, Vector3.up);
            srcRotation = creature.ragdoll.corePart.transform.rotation;

            moveType = AIMoveType.AMT_RIGHT_POINT_TO;
            return true;
        }

        public bool LeftSpin(float rotateSpeed)
        {
            yawSpeed = rotateSpeed;

            moveType = AIMoveType.AMT_LEFT_SPIN;
            return true;
        }

        public bool RightSpin(float rotateSpeed)
        {
            yawSpeed = rotateSpeed;

            moveType = AIMoveType.AMT_RIGHT_SPIN;
            return true;
        }

        /// <summary>
        /// Captures the current position and rotation; ProcessStep then side-steps along this fixed
        /// heading.
        /// </summary>
        public bool Step()
        {
            target = creature.ragdoll.corePart.transform.position;
            srcRotation = creature.ragdoll.corePart.transform.rotation;

            moveType = AIMoveType.AMT_STEP;
            return true;
        }

        /// <summary>
        /// Keeps the current position as the target, so ProcessStepFaceTo's offset is measured from
        /// where the turn began.
        /// </summary>
        public bool StepFaceTo(float forwardAngle)
        {
            target = creature.ragdoll.corePart.transform.position;
            targetRotation = Quaternion.AngleAxis(forwardAngle, Vector3.up);
            srcRotation = creature.ragdoll.corePart.transform.rotation;

            moveType = AIMoveType.AMT_STEP_FACE_TO;
            return true;
        }
        /// <summary>
        /// Only sets yawSpeed, because ProcessStepSpin reads the live core rotation.
        /// </summary>
        public bool StepSpin(float rotateSpeed)
        {
            yawSpeed = rotateSpeed;

            moveType = AIMoveType.AMT_STEP_SPIN;
            return true;
        }

        /// <summary>
        /// Uses horizontal distance only, with a strict less-than. At exactly range, MoveToTarget
        /// therefore starts a move that ProcessMove, which stops at less-or-equal, ends on its
        /// first tick.
        /// </summary>
        public bool InRange(Vector3 target, float range)
        {
            Vector3 diff = target - creature.ragdoll.corePart.transform.position;
            Vector2 diff2 = new Vector2(diff.x, diff.z);

            return diff2.magnitude < range;
        }


    }
}
