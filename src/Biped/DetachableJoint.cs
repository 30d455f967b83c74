/*
 * Tracks the load on one Unity Joint between two DetachableBody objects and destroys the joint
 * once enough load has built up. Each fixed step is split into phase methods that use what earlier
 * phases produced. TransformFixedUpdate gives the world anchor and direction. The action phases
 * turn active limb sticks into forces and pass them to nearby joints, and the reaction phases
 * mirror those forces at kinematic bodies. Accumulation sums everything with a distance falloff,
 * and the ratio, state and destruction phases turn those sums into a break. Every force is split
 * into stress along the joint direction and shear across it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
// 复合关节（以关节组为粒度）
// 物理关节状态管理（但 配置模式）
// 连接点受力分析
public class DetachableJoint : MonoBehaviour
{
    public Joint joint;

    /// <summary>
    /// Tension range mapped onto the break increment in RatioFixedUpdate; tension at or below
    /// stressMin counts as none.
    /// </summary>
    public float stressMin = .2f;
    public float stressMax = 1f;
    /// <summary>
    /// The same kind of range for shear, used only when one side is kinematic.
    /// </summary>
    public float shearMin = .2f;
    public float shearMax = 1f;

    /// <summary>
    /// Local-space axis of the joint; stress is the part of a force along it and shear is the rest.
    /// </summary>
    public Vector3 jointDirection = Vector3.zero;

    [NonSerialized]
    public DetachableBody inBody;
    [NonSerialized]
    public DetachableBody outBody;

    private static List<DetachableJoint> _jointList;
    public static List<DetachableJoint> jointList
    {
        get
        {
            if (_jointList == null)
            {
                _jointList = new List<DetachableJoint>();
            }
            return _jointList;
        }
    }

    [NonSerialized]
    public DetachableJointState state;

    [NonSerialized]
    public DetachableJointBodyInfo inBodyInfo;
    [NonSerialized]
    public DetachableJointBodyInfo outBodyInfo;

    /// <summary>
    /// Per-step changes of accumulationRatio: the min and max apply while load is present, and the
    /// fade applies otherwise. From 0 the ratio fills in 50 steps at the max and drains in 5 steps
    /// at the fade.
    /// </summary>
    [NonSerialized]
    public float accumulationIncrementRatioMin = .008f;
    [NonSerialized]
    public float accumulationIncrementRatioMax = .02f;
    [NonSerialized]
    public float accumulationFadeRatio = -.2f;

    [NonSerialized]
    public float accumulationRatioDelta;
    [NonSerialized]
    public float accumulationRatio;

    /// <summary>
    /// Limits on passing a force on: this many joint hops and this much summed anchor-to-anchor
    /// distance.
    /// </summary>
    [NonSerialized]
    public int conductCount = 4;
    [NonSerialized]
    public float conductDistance = 4f;

    /// <summary>
    /// Per-state counters: consecutive steps spent in that state, and consecutive steps spent
    /// outside it.
    /// </summary>
    [NonSerialized]
    public int[] stateActiveFrames = new int[4];
    [NonSerialized]
    public int[] stateInactiveFrames = new int[4];

    [NonSerialized]
    public Vector3 jointWorldPosition = Vector3.zero;
    [NonSerialized]
    public Vector3 jointWorldDirection = Vector3.zero;

    void Awake()
    {
        OnAwake();
    }

    void OnAwake()
    {
        // Without a Joint the component removes itself and is never registered.
        if (!joint)
        {
            joint = GetComponent<Joint>();

            if (!joint)
            {
                GameObject.Destroy(this);
                return;
            }
        }

        // The joint's own object is the in side only if it has a Rigidbody; a DetachableBody is
        // added on demand.
        if (joint.GetComponent<Rigidbody>() != null)
        {
            inBody = joint.GetComponent<DetachableBody>();

            if (!inBody)
            {
                inBody = joint.gameObject.AddComponent<DetachableBody>();
            }
            inBody.outJointList.Add(this);
        }

        if (joint.connectedBody != null)
        {
            outBody = joint.connectedBody.GetComponent<DetachableBody>();

            if (!outBody)
            {
                outBody = joint.connectedBody.gameObject.AddComponent<DetachableBody>();
            }

            // ConductRecursion walks these body lists to reach neighbouring joints.
            outBody.inJointList.Add(this);
        }


        // Infos are built even when a side has no body; each process method skips a side whose
        // body is null.
        inBodyInfo = new DetachableJointBodyInfo(this, inBody);
        outBodyInfo = new DetachableJointBodyInfo(this, outBody);

        DetachableManager.Instance.jointList.Add(this);
    }

    /// <summary>
    /// Runs Reset on both sides' info; the other phases only add to their lists.
    /// </summary>
    public void InfoResetFixedUpdate()
    {
        inBodyInfo.Reset();
        outBodyInfo.Reset();
    }

    public void TransformFixedUpdate()
    {
        // MultiplyVector applies rotation and scale but no translation, so the direction and the
        // anchor offset are turned into world space the same way.
        jointWorldDirection = joint.transform.localToWorldMatrix.MultiplyVector(jointDirection);
        jointWorldPosition = joint.transform.position + joint.transform.localToWorldMatrix.MultiplyVector(joint.anchor);
    }

    public void ActionFixedUpdate()
    {
        ProcessAction(ref inBodyInfo);
        ProcessAction(ref outBodyInfo);
    }
    public void ActionConductFixedUpdate()
    {
        ProcessActionConduct(ref inBodyInfo);
        ProcessActionConduct(ref outBodyInfo);
    }

    /// <summary>
    /// Reads actionConductList entries that other joints' action conduct phases add, so it needs
    /// those phases done for every joint.
    /// </summary>
    public void ReactionFixedUpdate()
    {
        ProcessReaction(ref inBodyInfo);
        ProcessReaction(ref outBodyInfo);
    }
    public void ReactionConductFixedUpdate()
    {
        ProcessReactionConduct(ref inBodyInfo);
        ProcessReactionConduct(ref outBodyInfo);
    }

    public void AccumulationFixedUpdate()
    {
        ProcessAccumulation(ref inBodyInfo);
        ProcessAccumulation(ref outBodyInfo);
    }

    public void RatioFixedUpdate()
    {
        float eventIncrement = accumulationFadeRatio;

        float stressIn =
            Mathf.Min(
                inBodyInfo.accumulationStress.magnitude,
                outBodyInfo.accumulationStress.magnitude);

        // Tension case: the in side pushes along -direction and the out side along +direction,
        // pulling the joint apart. The weaker side sets the level: with the defaults, stressIn 0.6
        // gives t = (0.6 - 0.2) / 0.8 = 0.5 and an increment of 0.014.
        if (Vector3.Dot(inBodyInfo.accumulationStress, -jointWorldDirection) > 0
            && Vector3.Dot(outBodyInfo.accumulationStress, jointWorldDirection) > 0
            && stressIn > stressMin)
        {
            eventIncrement = Mathf.Lerp(
                accumulationIncrementRatioMin,
                accumulationIncrementRatioMax,
                Mathf.Clamp01((stressIn - stressMin) / (stressMax - stressMin)));
        }

        float stateIncrement = accumulationFadeRatio;

        float shearSigned =
            Mathf.Min(
                inBodyInfo.accumulationShear.magnitude,
                outBodyInfo.accumulationShear.magnitude);

        float shearInOppositeAbility =
            Mathf.Clamp01(-Vector3.Dot(
                inBodyInfo.accumulationShear.normalized,
                outBodyInfo.accumulationShear.normalized));

        // Shear case: it needs a kinematic side, no compression on either side (zero stress passes
        // the epsilon tests) and shear above shearMin. It is scaled by how opposed the two shears
        // are, so parallel shears give only the 0.008 minimum.
        if (((inBodyInfo.body != null && inBodyInfo.body.rig != null && inBodyInfo.body.rig.isKinematic) || (outBodyInfo.body != null && outBodyInfo.body.rig != null && outBodyInfo.body.rig.isKinematic))
            && Vector3.Dot(inBodyInfo.accumulationStress.normalized, -jointWorldDirection) >= -Mathf.Epsilon
            && Vector3.Dot(outBodyInfo.accumulationStress.normalized, jointWorldDirection) >= -Mathf.Epsilon
            && shearSigned > shearMin)
        {
            stateIncrement = Mathf.Lerp(
                accumulationIncrementRatioMin,
                accumulationIncrementRatioMax,
                shearInOppositeAbility * Mathf.Clamp01((shearSigned - shearMin) / (shearMax - shearMin)));
        }

        // Two rises add up, a rise wins over the other side's fade, and two fades give a single
        // fade: 0.014 with -0.2 gives 0.014, and -0.2 with -0.2 gives -0.2.
        accumulationRatioDelta = Mathf.Max(
            eventIncrement + stateIncrement,
            eventIncrement,
            stateIncrement);

        accumulationRatio = Mathf.Clamp01(accumulationRatio + accumulationRatioDelta);

        Debug.DrawLine(jointWorldPosition, jointWorldPosition + Vector3.up * 4 * accumulationRatio);
    }

    /// <summary>
    /// A delta of exactly 0 keeps the current state, and BREAK has no exit.
    /// </summary>
    public void StateFixedUpdate()
    {
        if (state == DetachableJointState.IDLE)
        {
            if (accumulationRatioDelta > 0)
            {
                state = DetachableJointState.ACCUMULATE;
            }
        }
        else if (state == DetachableJointState.ACCUMULATE)
        {
            if (accumulationRatio >= 1)
            {
                state = DetachableJointState.BREAK;
            }
            else if (accumulationRatioDelta < 0)
            {
                state = DetachableJointState.IDLE;
            }
        }
    }

    public void TimeFixedUpdate()
    {
        for (int i = 0; i < stateInactiveFrames.Length; ++i)
        {
            // Index i is compared with the state whose underlying value is i, so the four slots
            // cover values 0 to 3.
            stateInactiveFrames[i] = state == (DetachableJointState)i ? 0 : stateInactiveFrames[i] + 1;
        }
        for (int i = 0; i < stateActiveFrames.Length; ++i)
        {
            stateActiveFrames[i] = state == (DetachableJointState)i ? stateActiveFrames[i] + 1 : 0;
        }
    }

    #region destruction components
    public void DestructionFixedUpdate()
    {
        if (state == DetachableJointState.BREAK)
        {
            GameObject.Destroy(joint);

            var self = this;
            // Taking the joint out of both bodies' lists stops ConductRecursion from passing
            // forces through it.
            if (inBody != null) inBody.outJointList.Remove(self);
            if (outBody != null) outBody.inJointList.Remove(self);
            GameObject.Destroy(self);
        }
    }
    #endregion

    /// <summary>
    /// Walks depth-first from inBI across inDJ to the body on its far side, then to each other
    /// joint of that body. It adds the passed-on force to the facing side's lists and recurses
    /// across that joint: joints on the out list get it on their in side, and joints on the in list
    /// on their out side. The walk stops at a missing or kinematic body or past the limits. The
    /// count check runs on entry, so with conductCount 4 the added entries reach count 5 at most.
    /// </summary>
    private void ConductRecursion(DetachableJointForceInfo inFI, DetachableJoint inDJ, DetachableJointBodyInfo inBI)
    {
        if (inFI.distance > conductDistance || inFI.count > conductCount)
        {
            return;
        }

        DetachableJointBodyInfo outBI = null;
        if (inDJ.inBodyInfo == inBI)
        {
            outBI = inDJ.outBodyInfo;
        }
        if (inDJ.outBodyInfo == inBI)
        {
            outBI = inDJ.inBodyInfo;
        }

        if (outBI == null || outBI.body == null || outBI.body.rig == null || outBI.body.rig.isKinematic)
        {
            return;
        }

        foreach (var outDJ in outBI.body.outJointList)
        {
            // Skips the joint the force came through, so it is not sent straight back.
            if (outDJ == inBI.joint)
            {
                continue;
            }

            var outFI = CalculateConductInfo(inFI, inDJ, outDJ);

            if (inFI.type == DetachableJointForceType.ACTION)
            {
                outDJ.inBodyInfo.actionConductList.Add(outFI);
            }
            else
            {
                outDJ.inBodyInfo.reactionConductList.Add(outFI);
            }
            outDJ.inBodyInfo.accumulationList.Add(outFI);

            ConductRecursion(outFI, outDJ, outDJ.inBodyInfo);
            Debug.DrawLine(outDJ.jointWorldPosition, outDJ.jointWorldPosition + Vector3.up * 1 * (outFI.stress.magnitude + outFI.shear.magnitude), Color.red);
        }

        foreach (var outDJ in outBI.body.inJointList)
        {
            if (outDJ == inBI.joint)
            {
                continue;
            }

            var outFI = CalculateConductInfo(inFI, inDJ, outDJ);

            if (inFI.type == DetachableJointForceType.ACTION)
            {
                outDJ.outBodyInfo.actionConductList.Add(outFI);
            }
            else
            {
                outDJ.outBodyInfo.reactionConductList.Add(outFI);
            }
            outDJ.outBodyInfo.accumulationList.Add(outFI);

            ConductRecursion(outFI, outDJ, outDJ.outBodyInfo);
            Debug.DrawLine(outDJ.jointWorldPosition, outDJ.jointWorldPosition + Vector3.up * 1 * (outFI.stress.magnitude + outFI.shear.magnitude), Color.red);
        }
    }

    /// <summary>
    /// Each active limb stick on a non-kinematic body with a CreatureAttachable becomes one action
    /// force. The stick is turned into world space by the camera's heading only: forward is
    /// flattened onto XZ, with identity when the camera looks straight up or down. Stick x becomes
    /// the heading's right and stick y its forward.
    /// </summary>
    private void ProcessAction(ref DetachableJointBodyInfo bI)
    {
        if (bI.body == null
            || bI.body.rig == null
            || bI.body.rig.isKinematic
            || bI.body.creatureAttachable == null)
        {
            return;
        }

        foreach (var limb in bI.body.creatureAttachable.limbList)
        {
            if (limb.input.info.StickIsActive)
            {
                Vector3 cameraForward = limb.attach.input.cameraForward;
                Vector3 cameraForwardProjectedToPlaneXZ = Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized;

                Quaternion faceSpaceRot =
                    cameraForwardProjectedToPlaneXZ == Vector3.zero
                    ? Quaternion.identity
                    : Quaternion.LookRotation(cameraForwardProjectedToPlaneXZ, Vector3.up);

                Vector3 stick = faceSpaceRot * new Vector3(limb.input.info.stick.x, 0, limb.input.info.stick.y);

                Vector3 forceOffset =
                    limb.attachJoint.transform.position
                    + limb.attachJoint.transform.localToWorldMatrix.MultiplyVector(limb.attachJoint.anchor)
                    - this.jointWorldPosition;

                var force = new DetachableJointForceInfo(
                    DetachableJointForceType.ACTION,
                    0,
                    0,
                    Vector3.Project(stick, jointWorldDirection),
                    Vector3.ProjectOnPlane(stick, jointWorldDirection));

                bI.actionList.Add(force);
                bI.accumulationList.Add(force);
            }
        }
    }
    /// <summary>
    /// Sums this side's actions into one force and passes it on from this side across the joint.
    /// </summary>
    private void ProcessActionConduct(ref DetachableJointBodyInfo bI)
    {
        if (bI.actionList.Count == 0)
        {
            return;
        }

        Vector3 forceSum;
        Vector3 forceOffsetSum;

        CalculateSumInfo(bI.actionList, out forceSum, out forceOffsetSum);

        var force = new DetachableJointForceInfo(
            DetachableJointForceType.ACTION,
            0,
            0,
            forceSum,
            forceOffsetSum);

        ConductRecursion(force, this, bI);
    }
    /// <summary>
    /// A kinematic side receives the negated sum of the other, non-kinematic side's direct and
    /// passed-on actions, so an action stress of (0,0,1) arrives as (0,0,-1).
    /// </summary>
    private void ProcessReaction(ref DetachableJointBodyInfo bI)
    {
        if (bI.body == null
            || bI.body.rig == null
            || !bI.body.rig.isKinematic)
        {
            return;
        }

        var outBI = bI.joint.inBodyInfo == bI ? bI.joint.outBodyInfo : bI.joint.inBodyInfo;

        if (outBI.body == null
            || outBI.body.rig == null
            || outBI.body.rig.isKinematic)
        {
            return;
        }

        if (outBI.actionList.Count == 0 && outBI.actionConductList.Count == 0)
        {
            return;
        }

        Vector3 forceSum;
        Vector3 forceOffsetSum;

        CalculateSumInfo(outBI.actionList, out forceSum, out forceOffsetSum);

        Vector3 forceConductSum;
        Vector3 forceConductOffsetSum;

        CalculateSumInfo(outBI.actionConductList, out forceConductSum, out forceConductOffsetSum);

        var force = new DetachableJointForceInfo(
            DetachableJointForceType.REACTION,
            0,
            0,
            -(forceSum + forceConductSum),
            -(forceOffsetSum + forceConductOffsetSum));

        bI.reactionList.Add(force);
        bI.accumulationList.Add(force);
    }
    /// <summary>
    /// Like ProcessActionConduct, but for reactions; the entries land in reactionConductList of the
    /// joints reached.
    /// </summary>
    private void ProcessReactionConduct(ref DetachableJointBodyInfo bI)
    {
        if (bI.reactionList.Count == 0)
        {
            return;
        }

        Vector3 forceSum;
        Vector3 forceOffsetSum;

        CalculateSumInfo(bI.reactionList, out forceSum, out forceOffsetSum);

        var force = new DetachableJointForceInfo(
            DetachableJointForceType.REACTION,
            0,
            0,
            forceSum,
            forceOffsetSum);

        ConductRecursion(force, this, bI);
    }
    private void ProcessAccumulation(ref DetachableJointBodyInfo bI)
    {
        CalculateAccumulationInfo(bI, out bI.accumulationStress, out bI.accumulationShear);
    }

    /// <summary>
    /// Recombines the incoming stress and shear into the full vector, splits it again against the
    /// receiving joint, and adds one hop and the anchor distance. Stress (0,1,0) and shear (1,0,0)
    /// reaching a joint with direction (1,0,0) become stress (1,0,0) and shear (0,1,0).
    /// </summary>
    private DetachableJointForceInfo CalculateConductInfo(
        DetachableJointForceInfo inFI, DetachableJoint inDJ, DetachableJoint outDJ)
    {
        var distanceOffset = outDJ.jointWorldPosition - inDJ.jointWorldPosition;

        // Projection uses the receiving joint's direction (outDJ's).
        return new DetachableJointForceInfo(
            inFI.type,
            inFI.count + 1,
            inFI.distance + distanceOffset.magnitude,
            Vector3.Project(inFI.stress + inFI.shear, outDJ.jointWorldDirection),
            Vector3.ProjectOnPlane(inFI.stress + inFI.shear, outDJ.jointWorldDirection));
    }
    private void CalculateSumInfo(List<DetachableJointForceInfo> infoList, out Vector3 infoStressSum, out Vector3 infoShearSum)
    {
        infoStressSum = Vector3.zero;
        infoShearSum = Vector3.zero;

        if (infoList == null || infoList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < infoList.Count; i++)
        {
            infoStressSum += infoList[i].stress;
            infoShearSum += infoList[i].shear;
        }
    }
    /// <summary>
    /// Each entry is weighted by 1 - distance / conductDistance, clamped to [0,1]. With the default
    /// 4, distance 1 gives 0.75, and distance 4 or more gives 0, so far entries add nothing.
    /// </summary>
    private void CalculateAccumulationInfo(DetachableJointBodyInfo bodyInfo, out Vector3 outStress, out Vector3 outShear)
    {
        outStress = Vector3.zero;
        outShear = Vector3.zero;

        foreach (var curInfo in bodyInfo.accumulationList)
        {
            outStress += curInfo.stress * (1 - Mathf.Clamp01(curInfo.distance / conductDistance));
            outShear += curInfo.shear * (1 - Mathf.Clamp01(curInfo.distance / conductDistance));
        }
    }
}
}
