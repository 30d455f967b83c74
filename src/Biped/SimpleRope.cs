/*
 * Simulates ropes as chains of jointed rigidbodies whose capsule colliders are stretched each step
 * to cover any gap that opens at the joints. LegacySimpleRope gathers its bodies, joints and
 * capsules from its children in Init, resizes the capsules each tick and can restore its starting
 * pose through Respawn. SimpleRope builds SimpleRopeSegment and SimpleRopeEnd wrappers from named
 * children. Each step it resizes the capsules, sums the stretch, and applies an upward
 * anti-gravity force and a capped quadratic drag. It also offers end connect and disconnect,
 * collider toggling and a straight pose reset. Init must run before ticking or calling the public
 * methods, since it fills the lists they use. LegacySnapPointEffect fades a display in or out when
 * a SnapPoint's material type changes.
 */
namespace Biped
{
    using UnityEngine;
    using System.Collections.Generic;

    public class LegacySimpleRope : EntityLogicComponent
    {
        [System.NonSerialized]
        public Rigidbody headRig;
        [System.NonSerialized]
        public Rigidbody tailRig;
        [System.NonSerialized]
        public List<Rigidbody> rigList;
        [System.NonSerialized]
        public List<CapsuleCollider> capsuleColliderList;
        [System.NonSerialized]
        public List<ConfigurableJoint> jointList;

        [System.NonSerialized][Header("Capsule")]
        public float capsuleCenter = -0.25f;
        [System.NonSerialized]
        public float capsuleRadius = 0.1f;
        [System.NonSerialized]
        public float capsuleHeight = 0.7f;

        [System.NonSerialized]
        public Vector3 respawnPos = Vector3.zero;
        [System.NonSerialized]
        public Quaternion respawnRot = Quaternion.identity;
        [System.NonSerialized]
        public List<Vector3> respawnOffsetList = new List<Vector3>();
        [System.NonSerialized]
        public List<Quaternion> respawnRotList = new List<Quaternion>();

        [System.NonSerialized]
        public List<float> segmentGapList = new List<float>();

        public override EntityComponentType ComponentType => EntityComponentType.ECT_NULL;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            rigList = new List<Rigidbody>(GetComponentsInChildren<Rigidbody>());
            jointList = new List<ConfigurableJoint>(GetComponentsInChildren<ConfigurableJoint>());
            capsuleColliderList = new List<CapsuleCollider>(GetComponentsInChildren<CapsuleCollider>());
            // The first joint's connected body becomes headRig, and the last joint's connected
            // body becomes tailRig.
            headRig = jointList[0].connectedBody;
            tailRig = jointList[jointList.Count - 1].connectedBody;

            // One gap slot per rigidbody, filled by CapsuleFixedUpdate.
            for (int _index = 0; _index < rigList.Count; _index++)
            {
                segmentGapList.Add(0f);
            }

            // Offsets are taken relative to the object's position at Init. With respawnRot at its
            // identity default, respawnRotList holds each body's starting world rotation.
            respawnPos = base.transform.position;
            for (int _index = 0; _index < rigList.Count; _index++)
            {
                respawnOffsetList.Add(rigList[_index].position - respawnPos);
                respawnRotList.Add(Quaternion.Inverse(respawnRot) * rigList[_index].rotation);
            }
        }

        public override void Tick(int tickID)
        {
            GapFixedUpdate();
            CapsuleFixedUpdate();
        }

        private void GapFixedUpdate()
        {
            for (int _index = 0; _index < rigList.Count; _index++)
            {
                Rigidbody _rig = rigList[_index];
            }
        }

        // 更新分段的capsuleCollider
        private void CapsuleFixedUpdate()
        {
            // The i-th collider, rigidbody and joint found by GetComponentsInChildren are treated
            // as one segment. Segment 0 hangs from headRig, and each later segment hangs from the
            // previous rigidbody.
            for (int _index = 0; _index < capsuleColliderList.Count; _index++)
            {
                Rigidbody _headRig = (_index == 0) ? headRig : rigList[_index - 1];
                Rigidbody _rig = rigList[_index];

                Vector3 _headJointPos = _headRig.transform.TransformPoint(jointList[_index].connectedAnchor);
                Vector3 _jointPos = _rig.transform.TransformPoint(jointList[_index].anchor);
                // Gap is how far the head-side anchor lies beyond this segment's own anchor along
                // its up axis; it is positive when the joint has pulled apart.
                segmentGapList[_index] = Vector3.Dot(_headJointPos - _jointPos, _rig.transform.up);

                // Height grows by the gap but never drops below two radii, and the center shifts
                // by half the change so the bottom end stays put. With height 0.7, center -0.25
                // and gap 0.1, height becomes 0.8 and center -0.2, and the bottom stays at -0.6 in
                // both cases.
                float _height = Mathf.Max(capsuleHeight + segmentGapList[_index], capsuleRadius * 2f);
                float _centerY = capsuleCenter + 0.5f * (_height - capsuleHeight);
                capsuleColliderList[_index].center = new Vector3(0f, _centerY, 0f);
                capsuleColliderList[_index].height = _height;
            }
        }

        public void Respawn()
        {
            // Zeroes motion and places each body at its recorded offset from respawnPos; the
            // object's current position is not used.
            for (int _index = 0; _index < rigList.Count; _index++)
            {
                rigList[_index].velocity = Vector3.zero;
                rigList[_index].angularVelocity = Vector3.zero;
                rigList[_index].position = (respawnPos + respawnOffsetList[_index]);
                rigList[_index].rotation = (respawnRot * respawnRotList[_index]);
            }
        }
    }

    public class SimpleRope : EntityLogicComponent
    {
        public const int INDEX_END_HEAD = 0;
        public const int INDEX_END_TAIL = 1;

        [Header("Gravity")]
        public float antiGravityRatio = 0.8f;

        [Header("Drag")]
        public bool dragUpdateTag = true;
        /// <summary>
        /// Drag coefficients applied to squared speed across and along gravity. verticalDrag has no
        /// initializer, so it is 0 unless scene data sets it.
        /// </summary>
        public float horizontalDrag = 1.2f;
        [System.NonSerialized]
        public float maxHorizontalDragAcc = 16f;
        [System.NonSerialized]
        public float maxVeiticalDragAcc = 32f;
        public float verticalDrag;

        [Header("Extend")]
        public bool extendUpdateTag = true;
        [System.NonSerialized]
        public float extendMin = 0.005f;
        [System.NonSerialized]
        public float extendMax = 0.02f;
        [System.NonSerialized]
        public float[] extendDirectionWeights = new float[] { 1.00f, 0.75f, 0.50f, 0.25f };

        [System.NonSerialized]
        public SimpleRopeEnd[] ends;
        /// <summary>
        /// Sum of positive segment gaps from the last update, that is, how far the rope is
        /// stretched beyond its capsules.
        /// </summary>
        [System.NonSerialized]
        public float extend;
        [System.NonSerialized]
        public float extendRatio;
        /// <summary>
        /// heightGap is the head end's height above the tail end, measured against gravity.
        /// heightRatio is that value divided by defaultLength and clamped to [-1, 1].
        /// </summary>
        [System.NonSerialized]
        public float heightGap;
        [System.NonSerialized]
        public float heightRatio;

        [System.NonSerialized]
        public float capsuleCenter = -0.125f;
        [System.NonSerialized]
        public float capsuleRadius = 0.1f;
        [System.NonSerialized]
        public float capsuleHeight = 0.45f;
        [System.NonSerialized]
        public List<SimpleRopeSegment> segmentList = new List<SimpleRopeSegment>();

        /// <summary>
        /// Each capsule contributes its height minus its two end caps. With height 0.45, radius 0.1
        /// and 10 segments, this is 0.25 × 10 = 2.5.
        /// </summary>
        public float defaultLength => (capsuleHeight - 2f * capsuleRadius) * segmentList.Count;
        public float runtimeLength => extend + (capsuleHeight - 2f * capsuleRadius) * segmentList.Count;

        [System.NonSerialized]
        public Vector3 respawnPos = Vector3.zero;
        [System.NonSerialized]
        public Quaternion respawnRot = Quaternion.identity;
        [System.NonSerialized]
        public List<Vector3> respawnPosList = new List<Vector3>();
        [System.NonSerialized]
        public List<Quaternion> respawnRotList = new List<Quaternion>();

        [System.NonSerialized]
        public bool headConnectTag = true;
        [System.NonSerialized]
        public bool tailConnectTag = true;
        [System.NonSerialized]
        public bool colliderEnableTag = true;
        [System.NonSerialized]
        public Vector3 dragVelocity = Vector3.zero;//用于场景初始化的绳板子牵引绳索

        /// <summary>
        /// Gravity direction and magnitude are captured once in Init, so later changes to
        /// Physics.gravity are not seen here.
        /// </summary>
        private Vector3 curGravityDir = Vector3.zero;//直接写入，避免重载Physics.gravity

        public override EntityComponentType ComponentType => EntityComponentType.ECT_SimpleRope;
        /// <summary>
        /// Chooses whether RopeFixedUpdate runs from Unity's FixedUpdate or from the entity Tick;
        /// only one of the two paths runs it.
        /// </summary>
        public bool useFixedUpdate;
        private float fixedUpdateAntiGravityRatio;
        private float currentGravityRatio;

        private float curGravityMag;

        public override void Init(EntityID id, int tickID)
        {
            curGravityDir = Physics.gravity.normalized;
            curGravityMag = Physics.gravity.magnitude;

            // Scales the ratio by 60 × fixedDeltaTime for the FixedUpdate path. With
            // fixedDeltaTime 0.02 and ratio 0.8, this gives 0.96.
            fixedUpdateAntiGravityRatio = antiGravityRatio * (60f  * Time.fixedDeltaTime);
            currentGravityRatio = useFixedUpdate ? fixedUpdateAntiGravityRatio : antiGravityRatio;
            base.Init(id, tickID);
            // Expects children named HeadAnchor, TailAnchor and Segment Group.
            var headDummyTrans = transform.Find("HeadAnchor");
            var tailDummyTrans = transform.Find("TailAnchor");

            ends = new SimpleRopeEnd[2];
            // The head end wraps joint 0 on HeadAnchor, and the tail end wraps joint 1 on
            // TailAnchor.
            ends[INDEX_END_HEAD] = new SimpleRopeEnd(headDummyTrans, 0);
            ends[INDEX_END_TAIL] = new SimpleRopeEnd(tailDummyTrans, 1);

            var jointList = new List<ConfigurableJoint>(transform.Find("Segment Group").GetComponentsInChildren<ConfigurableJoint>());

            segmentList = new List<SimpleRopeSegment>();
            for (int _index = 0; _index < jointList.Count; _index++)
            {
                var _currentTrans = jointList[_index].transform;
                // Neighbours link the chain: the first segment's head is HeadAnchor and the last
                // segment's tail is TailAnchor.
                var _headTrans = (_index == 0) ? headDummyTrans : jointList[_index - 1].transform;
                var _tailTrans = (_index == jointList.Count - 1) ? tailDummyTrans : jointList[_index + 1].transform;
                segmentList.Add(new SimpleRopeSegment(_currentTrans, _headTrans, _tailTrans));
            }
            // Capsule shape is read from the first segment, overriding the defaults above, and
            // every segment is resized from these values.
            capsuleCenter = segmentList[0].col.center.y;
            capsuleRadius = segmentList[0].col.radius;
            capsuleHeight = segmentList[0].col.height;

            // Ends with no connected body are switched to the disconnected state. Both connect
            // tags start true, so the Disconnect guard lets this through and all axes are freed.
            for (int _index = 0; _index < 2; _index++)
            {
                if (!ends[_index].joint.connectedBody)
                {
                    switch (_index)
                    {
                        case INDEX_END_HEAD:
                            {
                                DisconnectHead();
                                break;
                            }
                        case INDEX_END_TAIL:
                            {
                                DisconnectTail();
                                break;
                            }
                        default:
                            {
                                throw new System.Exception("unexpected case");
                            }
                    }
                }
            }
        }

        void FixedUpdate()
        {
            if (useFixedUpdate)
            {
                RopeFixedUpdate();
            }
        }

        public override void Tick(int tickID)
        {
            if (!useFixedUpdate)
            {
                RopeFixedUpdate();
            }
        }

        private void RopeFixedUpdate()
        {
            // Acceleration opposite to gravity: with magnitude 9.81 and ratio 0.8, each segment
            // gets 7.848 upward.
            var gravityAcc = curGravityMag * currentGravityRatio * -curGravityDir;

            // Rebuilt from this step's gaps. If extendUpdateTag is off, it stays 0 and the
            // capsules keep their last size.
            extend = 0f;
            for (int _index = 0; _index < segmentList.Count; _index++)
            {
                var _segment = segmentList[_index];
                if (extendUpdateTag)
                {
                    var _headJointPos = _segment.headRig.transform.TransformPoint(_segment.joint.connectedAnchor);
                    var _jointPos = _segment.rig.transform.TransformPoint(_segment.joint.anchor);
                    // Positive when the joint to the previous body has pulled apart along this
                    // segment's up axis.
                    _segment.gap = Vector3.Dot(_headJointPos - _jointPos, _segment.rig.transform.up);

                    // With height 0.45, center -0.125 and radius 0.1, a gap of 0.05 gives height
                    // 0.5 and center -0.1. A gap of -0.4 is held at height 0.2 with center -0.25.
                    // Both keep the bottom at -0.35.
                    float _height = Mathf.Max(capsuleHeight + _segment.gap, capsuleRadius * 2f);
                    float _centerY = capsuleCenter + 0.5f * (_height - capsuleHeight);
                    _segment.col.center = new Vector3(0f, _centerY, 0f);
                    _segment.col.height = _height;

                    // Compressed segments add nothing to extend.
                    extend += Mathf.Max(_segment.gap, 0f);

                    heightGap = Vector3.Dot(ends[0].rig.position - ends[1].rig.position, -curGravityDir);
                    // Depends only on the two ends, so every pass yields the same value. With
                    // defaultLength 2.5 and the head 1.0 above the tail, heightRatio is 0.4. With
                    // no segments the loop never runs, so a defaultLength of 0 is never divided
                    // by.
                    heightRatio = Mathf.Clamp(heightGap / defaultLength, -1f, 1f);
                }

                if (currentGravityRatio != 0f)
                {
                    _segment.rig.AddForce(gravityAcc, ForceMode.Acceleration);
                }

                if (dragUpdateTag)
                {
                    // Velocity is taken relative to dragVelocity and split into a part across
                    // gravity and a part along it.
                    var _hVelocity = Vector3.ProjectOnPlane(_segment.rig.velocity - dragVelocity, curGravityDir);
                    var _vVelocity = Vector3.Project(_segment.rig.velocity - dragVelocity, curGravityDir);
                    // Force is -drag × mass × speed² along the velocity, clamped to the
                    // acceleration cap × mass. With horizontalDrag 1.2 and 5 m/s across gravity,
                    // the raw 30 per unit mass is cut to 16. A zero velocity normalizes to zero
                    // and adds no force.
                    var _hDragAcc = Vector3.ClampMagnitude(-horizontalDrag * _segment.rig.mass * _hVelocity.sqrMagnitude * _hVelocity.normalized, maxHorizontalDragAcc * _segment.rig.mass);
                    var _vDragAcc = Vector3.ClampMagnitude(-verticalDrag * _segment.rig.mass * _vVelocity.sqrMagnitude * _vVelocity.normalized, maxVeiticalDragAcc * _segment.rig.mass);
                    // Applied in the default force mode; since both the force and its cap scale
                    // with mass, the resulting acceleration does not depend on segment mass.
                    _segment.rig.AddForce(_hDragAcc + _vDragAcc);
                }
            }
        }

        // 场景初始化用，参数是世界坐标
        public void ResetTransform(Vector3 headConnectedPosition, Vector3 tailConnectedPosition)
        {
            // Lays the rope straight from head to tail. Segment i sits i steps of (head −
            // tail)/count from the head, so segment 0 is at the head point and the last segment is
            // one step short of the tail. With 4 segments, head at y 4 and tail at y 0, they land
            // at y 4, 3, 2, 1.
            var _targetDir = headConnectedPosition - tailConnectedPosition;
            var _targetSeg = _targetDir / (float)segmentList.Count;
            var _targetNormal = _targetDir.normalized;
            // Each segment's up axis points from tail to head. When that direction is vertical the
            // cross product is zero, and forward falls back to world forward.
            var _targetTangent = Vector3.Cross(_targetNormal, Vector3.up).normalized;
            if (_targetTangent == Vector3.zero) { _targetTangent = Vector3.forward; }
            var _targetRot = Quaternion.LookRotation(_targetTangent, _targetNormal);

            for (int _index = 0; _index < segmentList.Count; _index++)
            {
                segmentList[_index].rig.transform.position = headConnectedPosition - _targetSeg * _index;
                segmentList[_index].rig.transform.rotation = _targetRot;
                // Velocities are cleared only on non-kinematic bodies.
                if (!segmentList[_index].rig.isKinematic)
                {
                    segmentList[_index].rig.velocity = Vector3.zero;
                    segmentList[_index].rig.angularVelocity = Vector3.zero;
                }
            }

            for (int _index = 0; _index < 2; _index++)
            {
                // Both end bodies go exactly to the given points, with the same rotation as the
                // segments.
                ends[_index].rig.transform.SetPositionAndRotation(_index == INDEX_END_HEAD ? headConnectedPosition : tailConnectedPosition, _targetRot);
                if (!ends[_index].rig.isKinematic)
                {
                    ends[_index].rig.velocity = Vector3.zero;
                    ends[_index].rig.angularVelocity = Vector3.zero;
                }
            }
        }

        public void ConnectHead(Rigidbody targetHeadConnectedRig)
        {
            // Acts only when the head is disconnected. It locks x and z motion and y rotation, so
            // the end can slide along the joint's y axis and rotate about x and z.
            if (headConnectTag) { return; }
            ends[INDEX_END_HEAD].joint.connectedBody = targetHeadConnectedRig;
            ends[INDEX_END_HEAD].joint.xMotion = ConfigurableJointMotion.Locked;
            ends[INDEX_END_HEAD].joint.yMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_HEAD].joint.zMotion = ConfigurableJointMotion.Locked;
            ends[INDEX_END_HEAD].joint.angularXMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_HEAD].joint.angularYMotion = ConfigurableJointMotion.Locked;
            ends[INDEX_END_HEAD].joint.angularZMotion = ConfigurableJointMotion.Free;
            headConnectTag = true;
        }

        public void DisconnectHead()
        {
            // Acts only when the head is connected; it clears the body and frees all six axes.
            if (!headConnectTag) { return; }
            ends[INDEX_END_HEAD].joint.connectedBody = null;
            ends[INDEX_END_HEAD].joint.xMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_HEAD].joint.yMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_HEAD].joint.zMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_HEAD].joint.angularXMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_HEAD].joint.angularYMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_HEAD].joint.angularZMotion = ConfigurableJointMotion.Free;
            headConnectTag = false;
        }

        public void ConnectTail(Rigidbody targetTailConnectedRig)
        {
            // Same axis setup as ConnectHead, applied to the tail end's joint.
            if (tailConnectTag) { return; }
            ends[INDEX_END_TAIL].joint.connectedBody = targetTailConnectedRig;
            ends[INDEX_END_TAIL].joint.xMotion = ConfigurableJointMotion.Locked;
            ends[INDEX_END_TAIL].joint.yMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_TAIL].joint.zMotion = ConfigurableJointMotion.Locked;
            ends[INDEX_END_TAIL].joint.angularXMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_TAIL].joint.angularYMotion = ConfigurableJointMotion.Locked;
            ends[INDEX_END_TAIL].joint.angularZMotion = ConfigurableJointMotion.Free;
            tailConnectTag = true;
        }

        public void DisconnectTail()
        {
            // Mirror of DisconnectHead for the tail end.
            if (!tailConnectTag) { return; }
            ends[INDEX_END_TAIL].joint.connectedBody = null;
            ends[INDEX_END_TAIL].joint.xMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_TAIL].joint.yMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_TAIL].joint.zMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_TAIL].joint.angularXMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_TAIL].joint.angularYMotion = ConfigurableJointMotion.Free;
            ends[INDEX_END_TAIL].joint.angularZMotion = ConfigurableJointMotion.Free;
            tailConnectTag = false;
        }

        public void EnableCollider()
        {
            // The tag makes repeated calls return early instead of touching every collider again.
            if (colliderEnableTag) { return; }
            for (int _index = 0; _index < segmentList.Count; _index++)
            {
                segmentList[_index].col.enabled = true;
            }
            colliderEnableTag = true;
        }

        public void DisableCollider()
        {
            if (!colliderEnableTag) { return; }
            for (int _index = 0; _index < segmentList.Count; _index++)
            {
                segmentList[_index].col.enabled = false;
            }
            colliderEnableTag = false;
        }

        public void SetDragVelocity(Vector3 targetDragVelocity)
        {
            // Drag is measured against this velocity, so segments moving with it feel none; a zero
            // value means drag against world rest.
            dragVelocity = targetDragVelocity;
        }
    }

    /// <summary>
    /// Caches one segment's components and those of its neighbours. gap is refreshed by SimpleRope
    /// each update, and height holds the collider height at construction.
    /// </summary>
    public class SimpleRopeSegment
    {
        public Rigidbody rig;
        public ConfigurableJoint joint;
        public CapsuleCollider col;

        public ConfigurableJoint headJoint;
        public Rigidbody headRig;
        public ConfigurableJoint tailJoint;
        public Rigidbody tailRig;

        public float gap;
        public float height;

        public SimpleRopeSegment(Transform targetTrans, Transform targetHeadTrans, Transform targetTailTrans)
        {
            rig = targetTrans.GetComponent<Rigidbody>();
            // Raises the rigidbody's angular velocity cap to 800 rad/s.
            rig.maxAngularVelocity = 800f;
            joint = targetTrans.GetComponent<ConfigurableJoint>();
            // The capsule may sit on a child of the segment object.
            col = targetTrans.GetComponentInChildren<CapsuleCollider>();


            headRig = targetHeadTrans.GetComponent<Rigidbody>();
            headJoint = targetHeadTrans.GetComponent<ConfigurableJoint>();
            tailRig = targetTailTrans.GetComponent<Rigidbody>();
            tailJoint = targetTailTrans.GetComponent<ConfigurableJoint>();

            gap = 0f;
            height = col.height;
        }
    }

    public class SimpleRopeEnd
    {
        public Rigidbody rig;
        public ConfigurableJoint joint;
        public SimpleRopeEnd(Transform targetTrans, int targetJointIndex)
        {
            rig = targetTrans.GetComponent<Rigidbody>();
            rig.maxAngularVelocity = 800f;
            // targetJointIndex picks one of the ConfigurableJoints on the same object, in
            // GetComponents order.
            joint = targetTrans.GetComponents<ConfigurableJoint>()[targetJointIndex];
        }
    }

    /// <summary>
    /// Declares no members; all behaviour comes from Respawn.
    /// </summary>
    public class SimpleRopeRespawn : Respawn
    {
    }

    public class LegacySnapPointEffect : MonoBehaviour
    {
        [System.NonSerialized]
        public SnapPoint snapPoint;
        [System.NonSerialized]
        public SimpleDisplayColorFade colorFade;

        [System.NonSerialized]
        public CreatureAttachMaterialType typeRecord;
        bool isInited;

        private void Awake()
        {
            snapPoint = GetComponent<SnapPoint>();
            colorFade = GetComponentInChildren<SimpleDisplayColorFade>();
        }

        private void Update()
        {
            // Waits until the SnapPoint is initialized and has a material, then reacts only when
            // the type changes.
            if (!snapPoint || !colorFade || !snapPoint.IsInit() || snapPoint.attachMat == null) { return; }
            if (snapPoint.attachMat.type == typeRecord) { return; }

            typeRecord = snapPoint.attachMat.type;
            // A Bad material fades the display out, and any other type fades it in. typeRecord
            // starts at the enum default, so a material already of that type triggers neither call
            // until its type changes.
            if (snapPoint.attachMat.type == CreatureAttachMaterialType.Bad)
            {
                colorFade.Disappear();
            }
            else
            {
                colorFade.Appear();
            }
        }
    }
}
