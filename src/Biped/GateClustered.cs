/*
 * Moves creature feet and attach joints toward snap targets, and runs a timed appear and vanish
 * cycle for solid boxes. SnapLine runs only on the authoritative side and only while enabled; each
 * tick it pushes at most one in-range foot per tracked creature a fixed step toward its target.
 * SnapPoint runs each tick while snapTag is set and slides every attached limb's joint anchor a
 * bounded step toward an offset point on its rigidbody. VanishObject moves through a five-state
 * machine driven by per-state frame counters, enabling its colliders when it appears and disabling
 * them when it vanishes. SnapPointEffect only copies the attach material type into typeRecord each
 * frame.
 */
namespace Biped
{
    using UnityEngine;
    using System.Collections.Generic;

    // 贴地线
    public class SnapLine : EntityLogicComponent
    {
        [Header("Basic")]
        public bool targetSnapTag = false;
        public Transform targetTrans;

        /// <summary>
        /// Direction in targetTrans's local space along which each foot's distance is measured;
        /// feet are pushed the opposite way.
        /// </summary>
        public Vector3 targetLocalDirection = -Vector3.right;
        /// <summary>
        /// A foot is moved only while its distance along that direction lies between
        /// nearDistanceToTarget and farDistanceToTarget. Once a push takes it below the near value,
        /// it stops being moved.
        /// </summary>
        public float farDistanceToTarget = 2.2f;
        public float nearDistanceToTarget = 1.8f;
        /// <summary>
        /// World distance a foot moves per tick; it is not serialized, so it starts at 0.02
        /// regardless of scene data.
        /// </summary>
        [System.NonSerialized]
        public float targetSnapStep = 0.02f;
        [System.NonSerialized]
        public CreatureLimbChecker limbChecker;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_SnapLine;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // The checker's creatureList and limbList decide which feet are candidates; without a
            // checker SnapFixedUpdate does nothing.
            limbChecker = GetComponentInChildren<CreatureLimbChecker>();
        }

        public override void Tick(int tickID)
        {
            // Instances without game authority skip snapping entirely.
            if (!gameAuthority) { return; }
            SnapFixedUpdate();
        }

        private void SnapFixedUpdate()
        {
            if (!targetSnapTag) { return; }
            if (!targetTrans) { return; }
            if (!limbChecker) { return; }

            // Converted to world space and normalized so the dot product below is a true distance.
            var _localDir = targetTrans.TransformDirection(targetLocalDirection).normalized;
            foreach (var _c in limbChecker.creatureList)
            {
                // Only each creature's first two limbs are examined, and only those also present
                // in the checker's limbList.
                for (int _index = 0; _index < 2; _index++)
                {
                    if (limbChecker.limbList.Contains(_c.limbs[_index]))
                    {
                        // With near 1.8, far 2.2 and step 0.02, a foot at 2.0 along the direction
                        // moves to 1.98. A foot at 1.7 or 2.5 is left alone, and the next limb is
                        // tried.
                        var _posGap = Vector3.Dot(_c.limbs[_index].footPart.position - targetTrans.position, _localDir);
                        if (_posGap < nearDistanceToTarget || _posGap > farDistanceToTarget) { continue; }
                        var _gap = - _localDir * targetSnapStep;
                        // Sets the rigidbody's position directly instead of applying a force.
                        _c.limbs[_index].footPart.rigidbody.position += _gap;
                        // Stops after the first moved foot, so each creature has at most one foot
                        // nudged per tick.
                        break;
                    }
                }
            }
        }


        public void EnableSnap()
        {
            targetSnapTag = true;
        }

        public void DisableSnap()
        {
            targetSnapTag = false;
        }
    }

    public class SnapPoint : EntityLogicComponent
    {
        [System.NonSerialized]
        public Rigidbody rig;
        [System.NonSerialized]
        public CreatureAttachMaterial attachMat;

        /// <summary>
        /// snapOffset is in the rigidbody's local space. snapRadius is the dead zone around that
        /// point, and snapStep is the most an anchor moves per tick.
        /// </summary>
        public Vector3 snapOffset = Vector3.zero;
        public float snapRadius = 0.1f;
        public float snapStep = 0.01f;
        public Vector3 snapDirection = Vector3.up;
        [System.NonSerialized]
        public bool snapTag = true;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_SnapPoint;

        public void Awake()
        {
            attachMat = GetComponentInChildren<CreatureAttachMaterial>();
            // rig is read from the same object that holds attachMat.
            rig = attachMat.GetComponent<Rigidbody>();
        }

        public override void Tick(int tickID)
        {
            SnapFixedUpdate();
        }

        private void SnapFixedUpdate()
        {
            if (!rig || !attachMat) { return; }

            if (!snapTag) { return; }

            // Handles every limb currently listed on the material and skips those that have no
            // attach joint.
            foreach (var _limb in attachMat.limbList)
            {
                var _cMotion = _limb.creature.motion;
                var _limbAttachInfo = _limb.creature.attach.limbs[_limb.limbIndex];
                if (_limbAttachInfo.attachJoint == null) { continue; }

                var _attachJoint = _limbAttachInfo.attachJoint;
                // The anchor is treated as a point in rig's local space, so both it and the target
                // are compared in world space.
                var _attachJointPos = rig.transform.TransformPoint(_limbAttachInfo.attachJoint.anchor);

                var _gap = rig.transform.position + rig.transform.TransformVector(snapOffset) - _attachJointPos;
                var _mag = _gap.magnitude;
                // Anchors already within snapRadius of the target stay where they are.
                if (_mag < snapRadius) { continue; }

                // Moves by the smaller of snapStep and the distance left to the radius, so the
                // anchor never crosses it. With radius 0.1 and step 0.01, a gap of 0.35 moves
                // 0.01, while a gap of 0.105 moves 0.005 and lands exactly on the radius.
                var _targetAttachJointPos = _attachJointPos + _gap.normalized * Mathf.Min(_mag - snapRadius, snapStep);
                var _targetLocalAttachJointPos = rig.transform.InverseTransformPoint(_targetAttachJointPos);
                // Written back in rig's local space, the same space the anchor was read in.
                _attachJoint.anchor = _targetLocalAttachJointPos;
            }
        }

        public void EnableSnap()
        {
            snapTag = true;
        }

        public void DisableSnap()
        {
            snapTag = false;
        }
    }

    public class VanishObject : EntityLogicComponent
    {
        [System.NonSerialized]
        public List<BoxCollider> boxColliderList;

        [Header("Basic")]
        public int sleepFrame = 120;
        public int appearFrame = 15;
        public int preVanishFrame = 15;
        public int vanishFrame = 15;

        public HistoryProperty<VanishObjectState> stateHistoryProperty = new HistoryProperty<VanishObjectState>(3, VanishObjectState.ASLEEP);
        /// <summary>
        /// Per-state counters indexed by the state's integer value, so state values must fall in
        /// 0..4. Active frames count ticks spent in the current state; inactive frames count ticks
        /// since a state was left.
        /// </summary>
        [System.NonSerialized]
        public int[] stateActiveFrames = new int[5];
        [System.NonSerialized]
        public int[] stateInactiveFrames = new int[5];

        [System.NonSerialized]
        public LayerMask wakeUpCollideMask;
        [System.NonSerialized]
        public bool canWakeUpTag = false;
        [System.NonSerialized]
        public bool wakeUpTag = false;
        [System.NonSerialized]
        public bool canSleepTag = false;
        [System.NonSerialized]
        public bool sleepTag = false;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_ColorBlockCluster;

        // 取代变量
        public VanishObjectState state
        {
            get
            {
                return stateHistoryProperty.Value;
            }
            set
            {
                stateHistoryProperty.Value = value;
            }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            boxColliderList = new List<BoxCollider>();
            foreach (var _c in GetComponentsInChildren<BoxCollider>())
            {
                // Only solid boxes are toggled and used for the overlap check; trigger boxes are
                // left untouched.
                if (!_c.isTrigger) { boxColliderList.Add(_c); }
            }

            // Bodies on these layers block waking up.
            wakeUpCollideMask = LayerMask.GetMask("DynamicScene", "Creature");

        }

        public override void Tick(int tickID)
        {
            // Order matters. Transitions use the tags computed on the previous tick, and the
            // counters update after the transition, so a newly entered state already counts 1 at
            // the end of its first tick.
            StateFixedUpdate();
            TagFixedUpdate();
            TimeFixedUpdate();
        }

        #region FixedUpdate

        private void StateFixedUpdate()
        {
            if (state == VanishObjectState.ASLEEP)
            {
                // Waking needs a clear overlap check plus either a WakeUp request or sleepFrame
                // ticks of sleep. A blocked WakeUp request stays in wakeUpTag and fires once the
                // space clears.
                if (canWakeUpTag
                    && (wakeUpTag || (sleepFrame >= 0 && stateActiveFrames[(int)VanishObjectState.ASLEEP] >= sleepFrame)))
                {
                    state = VanishObjectState.APPEAR;
                    foreach (var _c in boxColliderList) { _c.enabled = true; }
                    wakeUpTag = false;
                    return;
                }
            }
            else if (state == VanishObjectState.APPEAR)
            {
                // The counter reads k at the start of the k-th tick after entering, so with
                // appearFrame 15 the object spends 15 ticks in APPEAR before becoming AWAKE.
                if (stateActiveFrames[(int)VanishObjectState.APPEAR] >= appearFrame)
                {
                    state = VanishObjectState.AWAKE;
                    return;
                }
            }
            else if (state == VanishObjectState.AWAKE)
            {
                // A consumed Sleep request moves the object to PREVANISH; colliders stay enabled
                // until VANISH begins.
                if (canSleepTag && sleepTag)
                {
                    state = VanishObjectState.PREVANISH;
                    sleepTag = false;
                    return;
                }
            }
            else if (state == VanishObjectState.PREVANISH)
            {
                if (stateActiveFrames[(int)VanishObjectState.PREVANISH] >= preVanishFrame)
                {
                    state = VanishObjectState.VANISH;
                    foreach (var _c in boxColliderList) { _c.enabled = false; }
                }
            }
            else
            {
                // This branch covers VANISH, and the object returns to ASLEEP with its colliders
                // still disabled.
                if (stateActiveFrames[(int)VanishObjectState.VANISH] >= vanishFrame)
                {
                    state = VanishObjectState.ASLEEP;
                    return;
                }
            }
        }

        private void TagFixedUpdate()
        {
            // A sleep request can only be consumed in APPEAR or AWAKE, and waking is only possible
            // from ASLEEP.
            canSleepTag = state == VanishObjectState.APPEAR || state == VanishObjectState.AWAKE;
            canWakeUpTag = state == VanishObjectState.ASLEEP;
            if (!canWakeUpTag) { return; }
            foreach (var _c in boxColliderList)
            {
                // Half extents are shrunk by 0.001 so bodies that merely touch a face do not
                // count, and triggers are ignored. Any overlap blocks waking on the next tick.
                if (Physics.CheckBox(_c.transform.TransformPoint(_c.center), 0.5f * _c.size - 0.001f * Vector3.one, _c.transform.rotation, wakeUpCollideMask, QueryTriggerInteraction.Ignore))
                {
                    canWakeUpTag = false;
                    return;
                }
            }
        }

        private void TimeFixedUpdate()
        {
            for (int _index = 0; _index < stateInactiveFrames.Length; _index++)
            {
                // Entering a state resets its inactive count, while every other state's count
                // keeps growing.
                stateInactiveFrames[_index] = ((int)state == _index) ? 0 : stateInactiveFrames[_index] + 1;
            }

            for (int _index = 0; _index < stateActiveFrames.Length; _index++)
            {
                stateActiveFrames[_index] = ((int)state == _index) ? stateActiveFrames[_index] + 1 : 0;
            }
        }
        #endregion

        #region Public
        public void SetSleepFrame(int targetSleepFrame)
        {
            sleepFrame = targetSleepFrame;
        }

        public void Sleep()
        {
            // Requests made outside AWAKE are dropped, not queued.
            if (state != VanishObjectState.AWAKE) { return; }
            sleepTag = true;
        }

        public void WakeUp()
        {
            // Stored in any state but read only while ASLEEP, so an earlier request still wakes
            // the object as soon as it is asleep and clear.
            wakeUpTag = true;
        }
        #endregion
    }

    public class SnapPointEffect : MonoBehaviour
    {
        [System.NonSerialized]
        public SnapPoint snapPoint;
        [System.NonSerialized]
        public CreatureCountChecker creatureCountChecker;

        [System.NonSerialized]
        public CreatureAttachMaterialType typeRecord;

        private void Awake()
        {
            snapPoint = GetComponent<SnapPoint>();
            creatureCountChecker = GetComponentInChildren<CreatureCountChecker>();
        }

        private void Update()
        {
            RecordUpdate();
        }

        private void RecordUpdate()
        {
            if (!snapPoint || snapPoint.attachMat == null) { return; }
            // typeRecord starts at the enum's default value and is overwritten whenever the
            // material's type differs; nothing here reacts to the change.
            if (snapPoint.attachMat.type != typeRecord)
            {
                typeRecord = snapPoint.attachMat.type;
            }
        }
    }
}
