/*
 * Runs a rail ride that carries a ragdoll creature along one or more splines once a limb holds
 * each track's panel. Each tick, on the authority only, ServerTick walks every track through FREE,
 * QUEUE, STARTUP and MOVE in a fixed order of phases, then updates per-state frame counters and
 * copies the result into sync fields. Riding moves each joint anchor from the panel toward a point
 * above the spline and shifts the ragdoll by the same amount; when the last segment ends, the
 * joint is destroyed and the creature is pushed off and stunned. The net methods copy only the
 * sync fields, and only when there are exactly two tracks. SplineSliderConstructor builds the
 * panels, bent mesh pieces and pads that the track constructor later sorts into collider lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SlIO = System.IO;

namespace Biped
{
    [SelectionBase]
    [StatusComponent(EntityComponentType.ECT_SplineSlider, StatusType.SplineSlider)]
    public class SplineSlider : EntityLogicComponent, INetComponent
    {   
        #region Parameter
        [Header("Collider")]
        public PhysicMaterial colliderPhysicMat;
        /// <summary>
        /// Layer name resolved with LayerMask.NameToLayer in Init and applied to every object in
        /// the constructor's meshModelObjList.
        /// </summary>
        public string colliderLayerMask = "StaticScene";
        [NonSerialized]
        public List<Collider> bridgeSegmentColliderList;
        [NonSerialized]
        public List<Collider> startSegmentColliderList;
        [NonSerialized]
        public List<Collider> endSegmentColliderList;

        [NonSerialized]
        [Header("Attach")]
        public float attachHeight = 0.2f;

        [Header("Detach")]
        public float detachImpulse = 4.0f;
        [NonSerialized]
        public int detachReleaseFrame = 18;
        [NonSerialized]
        public int detachStunFrame = 18;

        [NonSerialized]
        [Header("Attract")]
        public float attractStep = 0.2f;
        [NonSerialized]
        public float attractSpeedMax = 2.4f;
        [NonSerialized]
        public float attractRangeMin = 0.1f;
        [NonSerialized]
        public float attractRangeMax = 0.4f;

        [NonSerialized]
        [Header("Step")]
        public float stepInvisibleFrame = 8.0f;

        [Header("Track")]
        public List<SplineSliderTrackInfo> trackInfoList = new List<SplineSliderTrackInfo>();
        [NonSerialized]
        public List<SplineSliderTrack> trackList;
        #endregion

        #region Entity Tick Logic
        public override EntityComponentType ComponentType => EntityComponentType.ECT_SplineSlider;
        /// <summary>
        /// Sets the layer on the generated mesh objects and builds the runtime tracks; a
        /// SplineSliderConstructor must sit on the same GameObject, and its list comes from the
        /// last ConstructMesh run.
        /// </summary>
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            // Construct Collider Layer Mask
            SplineSliderConstructor splineSliderConst = GetComponent<SplineSliderConstructor>();
            foreach(GameObject meshModelObj in splineSliderConst.meshModelObjList)
            {
                if(meshModelObj)
                {
                    meshModelObj.layer = LayerMask.NameToLayer(colliderLayerMask);
                }
            }

            // Construct Track List
            trackList = new List<SplineSliderTrack>();
            for(int index = 0; index < trackInfoList.Count; index++)
            {
                SplineSliderTrack track = new SplineSliderTrack(trackInfoList[index]);
                // Panels start detachable; QueueFixedUpdate clears this when the ride begins and
                // MoveFixedUpdate sets it again on release.
                track.attachMat.detachableTag = true;
                track.attachMat.detachReleaseFrame = detachReleaseFrame;
                Vector3 startTrackPos = track.spline.transform.TransformPoint(track.spline.GetLocationAlongSplineAtDistance(0.0f));
                Vector3 panelPos = track.attachMat.transform.position;
                // Start gap between the spline start and the panel; JointFixedUpdate shrinks it by
                // moveGapStep per MOVE frame, e.g. 0.5 with step 0.08 gives 0.02 at frame 6 and 0
                // from frame 7 on.
                track.moveGapDistance = Vector3.Distance(startTrackPos, panelPos);
                trackList.Add(track);
            }
        }
        /// <summary>
        /// Only the instance with game authority simulates; other instances only receive the sync
        /// fields through RecvState or ApplyState.
        /// </summary>
        public override void Tick(int tickID)
        {
            if(gameAuthority)
            {
                ServerTick();
            }
        }
        #endregion

        #region Server Tick
        /// <summary>
        /// The order matters: grabs are picked up, the all-queued check can promote every track in
        /// the same tick, STARTUP may turn into MOVE, a lost joint is handled before
        /// JointFixedUpdate needs it, and the frame counters and sync fields are updated last from
        /// the final state.
        /// </summary>
        private void ServerTick()
        {
            FreeFixedUpdate();
            QueueFixedUpdate();
            StartUpFixedUpdate();
            MoveFixedUpdate();
            JointFixedUpdate();
            TimeFixedUpdate();
            SyncFixedUpdate();
        }

        /// <summary>
        /// A FREE track queues only when exactly one limb is on its panel; with two or more limbs
        /// it stays FREE. The limb object is looked up on the creature's CreatureGoodAttach by the
        /// limb's index.
        /// </summary>
        private void FreeFixedUpdate()
        {
            foreach(SplineSliderTrack track in trackList)
            {
                if(track.state == SplineSliderTrackState.FREE)
                {
                    if(track.attachMat.limbList.Count == 1)
                    {
                        CreatureLimb limb = track.attachMat.limbList[0];
                        track.attachLimb = limb.creature.GetComponent<CreatureGoodAttach>().limbs[limb.limbIndex];
                        track.state = SplineSliderTrackState.QUEUE;
                    }
                }
            }
        }

        /// <summary>
        /// A queued track falls back to FREE only when no limb is left on the panel; extra limbs
        /// keep it queued.
        /// </summary>
        private void QueueFixedUpdate()
        {
            foreach(SplineSliderTrack track in trackList)
            {
                if(track.state == SplineSliderTrackState.QUEUE)
                {
                    if(track.attachMat.limbList.Count == 0)
                    {
                        track.state = SplineSliderTrackState.FREE;
                        track.attachLimb = null;
                    }
                }
            }

            // The ride starts only when every track is queued in the same tick, e.g. with two
            // tracks both panels must be held at once.
            bool allTrackQueue = true;
            foreach(SplineSliderTrack track in trackList)
            {
                if(track.state != SplineSliderTrackState.QUEUE)
                {
                    allTrackQueue = false;
                    break;
                }
            }
            if(allTrackQueue)
            {
                foreach(SplineSliderTrack track in trackList)
                {
                    track.state = SplineSliderTrackState.STARTUP;
                    // Panels stop being detachable so the limbs stay on for the whole ride.
                    track.attachMat.detachableTag = false;
                }
            }
        }

        /// <summary>
        /// STARTUP reads a counter that TimeFixedUpdate updates after this phase, so with
        /// slideStartUpFrame 48 a track queued at tick T sees 0 at T, 1 at T+1, and switches to
        /// MOVE at T+48.
        /// </summary>
        private void StartUpFixedUpdate()
        {
            foreach(SplineSliderTrack track in trackList)
            {
                if(track.state == SplineSliderTrackState.STARTUP)
                {
                    if(track.stateActiveFrames[(int)SplineSliderTrackState.STARTUP] < track.slideStartUpFrame)
                    {

                    }
                    else
                    {
                        track.state = SplineSliderTrackState.MOVE;
                        if(track.snapPoint)
                        {
                            track.snapPoint.DisableSnap();
                        }
                        // Bridge colliders stay disabled from the track constructor until the ride
                        // moves, and are disabled again on release.
                        for(int index = 0; index < track.bridgeSegmentColliderList.Count; index++)
                        {
                            track.bridgeSegmentColliderList[index].enabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases a riding track whose joint is gone, whether JointFixedUpdate destroyed it at
        /// the end of the last segment in the previous tick or it was removed some other way.
        /// </summary>
        private void MoveFixedUpdate()
        {
            foreach(SplineSliderTrack track in trackList)
            {
                if(track.state == SplineSliderTrackState.MOVE)
                {
                    // A Unity object test, so a destroyed joint counts as missing here.
                    if(!track.attachLimb.attachJoint)
                    {
                        Vector3 moveDir = track.movePositionShift.normalized;
                        foreach(RagdollPart ragdollPart in track.attachLimb.attach.ragdoll.localRagdoll.GetAllParts())
                        {
                            // Keeps the part of each velocity along the last shift direction and
                            // adds the last per-tick shift divided by the tick constant, so the
                            // body leaves with the speed it was being carried at.
                            ragdollPart.rigidbody.velocity = Vector3.Project(ragdollPart.rigidbody.velocity, moveDir) + track.movePositionShift / TimeUtil.ONE_DIVIDED_BY_SIXTY;
                        }
                        // The creature has two limbs indexed 0 and 1, so 1 minus this index picks
                        // the other one.
                        CreatureLimbGoodAttach anotherLimb = track.attachLimb.attach.limbs[1 - track.attachLimb.limbIndex];
                        if(anotherLimb.state == CreatureLimbAttachState.REACH)
                        {
                            foreach(Rigidbody holdRig in anotherLimb.attachRigList)
                            {
                                holdRig.velocity = Vector3.Project(holdRig.velocity, moveDir) + track.movePositionShift / TimeUtil.ONE_DIVIDED_BY_SIXTY;
                            }
                        }
                        track.attachLimb.attach.creature.creatureStatus.Stun(detachStunFrame);

                        track.state = SplineSliderTrackState.FREE;
                        track.attachLimb = null;
                        track.attachMat.detachableTag = true;
                        if(track.snapPoint)
                        {
                            track.snapPoint.EnableSnap();
                        }
                        for(int index = 0; index < track.bridgeSegmentColliderList.Count; index++)
                        {
                            track.bridgeSegmentColliderList[index].enabled = false;
                        }
                        // Clears the ride progress so that the next ride starts again from the
                        // first segment at ratio 0.
                        track.slideLength = 0;
                        track.slideSpeed = 0.0f;
                        track.moveSegmentStartLengthRatio = 0.0f;
                        track.moveSegmentIndex = 0;
                        track.moveSegmentFrame = 0;
                        track.movePositionShift = Vector3.zero;
                    }
                }
            }
        }

        /// <summary>
        /// Drives every riding track one tick along its spline by rewriting the joint anchor and
        /// moving the ragdoll by the same shift, then advances the segment timer.
        /// </summary>
        private void JointFixedUpdate()
        {
            Vector3 gravityDir = Physics.gravity.normalized;
            foreach(SplineSliderTrack track in trackList)
            {
                if(track.attachLimb != null)
                {
                    ConfigurableJoint joint = track.attachLimb.attachJoint;
                    if(joint && track.state == SplineSliderTrackState.MOVE)
                    {
                        //Track Pos from spline
                        float interFrameRate = Mathf.Clamp01((float)track.moveSegmentFrame / (float)track.segmentInfoList[track.moveSegmentIndex].frame);
                        // Progress ratio of the whole spline: the segment curve at that time
                        // blends from the previous segment's end ratio to this one's; e.g. from 0
                        // to 0.5 with the curve giving 0.5 yields 0.25, which on a spline 20 long
                        // is 5 units.
                        float currentLengthRatio = Mathf.Lerp(track.moveSegmentStartLengthRatio, track.segmentInfoList[track.moveSegmentIndex].lengthRatio, track.segmentInfoList[track.moveSegmentIndex].lengthOverFrameCurve.Evaluate(interFrameRate));
                        float slideLength = track.spline.length * currentLengthRatio;
                        Vector3 trackPos = track.spline.transform.TransformPoint(track.spline.GetLocationAlongSplineAtDistance(slideLength));
                        Vector3 trackTan = track.spline.transform.TransformDirection(track.spline.GetTangentAlongSplineAtDistance(slideLength));

                        //Track Gap Pos
                        Vector3 trackGapDir = Vector3.ProjectOnPlane(-gravityDir, trackTan).normalized;
                        Vector3 trackGapFromPos = trackPos + trackGapDir * attachHeight;

                        //Attach Pos
                        Vector3 attachPosLocal = joint.anchor;
                        // The code treats the joint anchor as local to the attach material's
                        // transform, both when reading it here and when writing it back below.
                        Vector3 attachRealPos = track.attachMat.transform.TransformPoint(attachPosLocal);

                        //Attract Pos
                        Vector3 attractDir = (attachRealPos - trackGapFromPos).normalized;
                        float currentGapDis = Mathf.Max(track.moveGapDistance - track.stateActiveFrames[(int)SplineSliderTrackState.MOVE] * track.info.moveGapStep, 0);
                        Vector3 trackGapToPos = trackGapFromPos + attractDir * currentGapDis;

                        Vector3 trackGapToPosLocal = track.attachMat.transform.InverseTransformPoint(trackGapToPos);
                        joint.anchor = trackGapToPosLocal;

                        //Slide Speed & Length
                        track.slideSpeed = slideLength - track.slideLength;
                        track.slideLength = slideLength;

                        //next step
                        track.moveSegmentFrame++;
                        // When a segment's frames run out, the next segment starts from this
                        // segment's end ratio; after the last segment the joint is destroyed, and
                        // MoveFixedUpdate releases the creature on the next tick.
                        if(track.moveSegmentFrame >= track.segmentInfoList[track.moveSegmentIndex].frame)
                        {
                            if(track.moveSegmentIndex < track.segmentInfoList.Count - 1)
                            {
                                track.moveSegmentStartLengthRatio = track.segmentInfoList[track.moveSegmentIndex].lengthRatio;
                                track.moveSegmentIndex++;
                                track.moveSegmentFrame = 0;
                            }
                            else
                            {
                                //Detach
                                DestroyImmediate(track.attachLimb.attachJoint);
                                track.attachLimb.attach.creature.localRagdoll.AddGroupForce(0, trackTan*detachImpulse, ForceMode.Impulse);
                            }
                        }
                        //slide carriage
                        bool isNextInvisible = (track.moveSegmentIndex < track.segmentInfoList.Count - 1) && 
                                                track.segmentInfoList[track.moveSegmentIndex].invisibleTag && 
                                                !track.segmentInfoList[track.moveSegmentIndex + 1].invisibleTag && 
                                                track.moveSegmentFrame >= track.segmentInfoList[track.moveSegmentIndex].frame - stepInvisibleFrame;
                        Vector3 attachShift = trackGapToPos - attachRealPos;
                        // Saved so MoveFixedUpdate can turn the last shift into a release
                        // velocity.
                        track.movePositionShift = attachShift;
                        // False right after the joint is destroyed above, so no shift is applied
                        // in the detach tick.
                        if(track.attachLimb.attachJoint)
                        {
                            if(!isNextInvisible)
                            {
                                CreatureLimbGoodAttach anotherLimb = track.attachLimb.attach.limbs[1 - track.attachLimb.limbIndex];
                                if(anotherLimb.state == CreatureLimbAttachState.REACH)
                                {
                                    int holdMatNum = 0;
                                    foreach(CreatureAttachMaterial holdMat in anotherLimb.attachMatList)
                                    {
                                        holdMatNum += holdMat.limbList.Count;
                                    }
                                    // If the other hand holds material gripped by several limbs,
                                    // its held bodies get a share of the shift; e.g. two limbs on
                                    // it give half, and 0 limbs still counts as 1.
                                    float shiftScale = 1.0f / Mathf.Max(holdMatNum, 1);
                                    foreach(Rigidbody holdRig in anotherLimb.attachRigList)
                                    {
                                        holdRig.transform.position += attachShift * shiftScale;
                                    }
                                }
                                foreach(RagdollPart prevLimbPart in track.attachLimb.attach.ragdoll.localRagdoll.GetAllParts())
                                {
                                    // Moves every ragdoll part by the full shift directly on the
                                    // transform, so the body follows the anchor in the same tick.
                                    prevLimbPart.transform.position += attachShift;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void AttractFixedUpdate()
        {
        }

        /// <summary>
        /// For each track, the active counter of the current state counts up and every other
        /// state's active counter is reset, so stateActiveFrames[state] holds the consecutive ticks
        /// in that state; the inactive counters do the reverse. Both arrays are indexed by the
        /// state's integer value.
        /// </summary>
        private void TimeFixedUpdate()
        {
            foreach(SplineSliderTrack track in trackList)
            {
                for(int index = 0; index < track.stateInactiveFrames.Length; index++)
                {
                    if((int)track.state == index)
                    {
                        track.stateInactiveFrames[index] = 0;
                    }
                    else
                    {
                        track.stateInactiveFrames[index] += 1;
                    }
                }
                for(int index = 0; index < track.stateActiveFrames.Length; index++)
                {
                    if((int)track.state == index)
                    {
                        track.stateActiveFrames[index] += 1;
                    }
                    else
                    {
                        track.stateActiveFrames[index] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Runs last so the sync fields hold the state at the end of the tick, which CaptureState
        /// then reads.
        /// </summary>
        private void SyncFixedUpdate()
        {
            for(int trackIndex = 0; trackIndex < trackList.Count; trackIndex++)
            {
                trackList[trackIndex].syncSlideSpeed = trackList[trackIndex].slideSpeed;
                trackList[trackIndex].syncState = trackList[trackIndex].state;
                trackList[trackIndex].syncMoveSegmentIndex = trackList[trackIndex].moveSegmentIndex;
            }
        }
        /// <summary>
        /// Sets every panel's attach material type to NONE; it does not change track states or
        /// release limbs.
        /// </summary>
        public void DisAbleAttach()
        {
            foreach(SplineSliderTrack track in trackList)
            {
                track.attachMat.type = CreatureAttachMaterialType.NONE;
            }
        }
        /// <summary>
        /// Sets every panel's attach material type back to SUPPORT on all tracks.
        /// </summary>
        public void EnableAttach()
        {
            foreach(SplineSliderTrack track in trackList)
            {
                track.attachMat.type = CreatureAttachMaterialType.SUPPORT;
            }
        }
        #endregion

        #region NetCode
        /// <summary>
        /// Fills a snapshot entry from the sync fields rather than the live fields; with any track
        /// count other than two, the entry is returned with whatever values the allocation holds.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            SplineSliderNetState netState = frameSnap.AllocStatus(StatusType.SplineSlider) as SplineSliderNetState;
            if(trackList.Count == 2)
            {
                for(int trackIndex = 0; trackIndex < 2; trackIndex++)
                {
                    netState.stateIntList[trackIndex] = (int)trackList[trackIndex].syncState;
                    netState.moveSegmentIndexList[trackIndex] = trackList[trackIndex].syncMoveSegmentIndex;
                    netState.slideSpeedList[trackIndex] = trackList[trackIndex].syncSlideSpeed;
                }
            }
            return netState;
        }

        /// <summary>
        /// Writes received values only into the sync fields; the live state, segment index and
        /// speed that ServerTick uses stay untouched.
        /// </summary>
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            SplineSliderNetState netState = targetNetState as SplineSliderNetState;
            if(2 == trackList.Count)
            {
                for(int trackIndex = 0; trackIndex < 2; trackIndex++)
                {
                    trackList[trackIndex].syncState = (SplineSliderTrackState)netState.stateIntList[trackIndex];
                    trackList[trackIndex].syncMoveSegmentIndex = netState.moveSegmentIndexList[trackIndex];
                    trackList[trackIndex].syncSlideSpeed = netState.slideSpeedList[trackIndex];
                }
            }
        }

        /// <summary>
        /// Same copy as RecvState, into the sync fields only and only for exactly two tracks.
        /// </summary>
        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            SplineSliderNetState netState = targetNetState as SplineSliderNetState;
            if(2 == trackList.Count)
            {
                for(int trackIndex = 0; trackIndex < 2; trackIndex++)
                {
                    trackList[trackIndex].syncState = (SplineSliderTrackState)netState.stateIntList[trackIndex];
                    trackList[trackIndex].syncMoveSegmentIndex = netState.moveSegmentIndexList[trackIndex];
                    trackList[trackIndex].syncSlideSpeed = netState.slideSpeedList[trackIndex];
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Per-track authoring data that the SplineSliderTrack constructor and ConstructMesh read.
    /// </summary>
    [Serializable]
    public class SplineSliderTrackInfo
    {
        [Header("Reference")]
        public Spline spline;
        /// <summary>
        /// Position of the panel behind the spline start: ConstructMesh moves it back by panelIndex
        /// times panelGap and picks the double offset when two tracks use different indices.
        /// </summary>
        public int panelIndex;
        public Transform panelTrans;

        [Header("Basic")]
        public int slideStartUpFrame = 48;

        //Delay From Panel To Track
        [NonSerialized]
        [Header("Move")]
        public float moveGapStep = 0.08f;

        [Header("Segment")]
        public List<SplineSliderSegmentInfo> segmentInfoList = new List<SplineSliderSegmentInfo>();

        //editor construction
        [Header("Construction")]
        public bool constructTag = true;
    }

    /// <summary>
    /// Runtime state of one track, built from its info in Init and changed only by the SplineSlider
    /// phases and net methods.
    /// </summary>
    public class SplineSliderTrack
    {   
        public int slideStartUpFrame;
        public Spline spline;
        public CreatureAttachMaterial attachMat;
        public SplineSliderTrackInfo info;
        public List<SplineSliderSegmentInfo> segmentInfoList;

        public SnapPoint snapPoint;

        public List<Collider> startPadColliderList;
        public List<Collider> endPadColliderList;
        public Collider startSegmentCollider;
        public Collider endSegmentCollider;
        /// <summary>
        /// Colliders along the rail other than the pads and the first and last segment colliders;
        /// disabled while the track is not riding.
        /// </summary>
        public List<Collider> bridgeSegmentColliderList;

        /// <summary>
        /// Limb holding this track's panel, set when the track queues and cleared on return to
        /// FREE.
        /// </summary>
        public CreatureLimbGoodAttach attachLimb;
        public Vector3 movePositionShift = Vector3.zero;
        public float slideLength;
        public float slideSpeed;

        public float moveGapDistance;

        //state
        public HistoryProperty<SplineSliderTrackState> stateHistoryProperty = new HistoryProperty<SplineSliderTrackState>(3, SplineSliderTrackState.FREE);
        public SplineSliderTrackState state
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
        [NonSerialized]
        public int[] stateActiveFrames = new int[4];
        [NonSerialized]
        public int[] stateInactiveFrames = new int[4];

        //move
        public float moveSegmentStartLengthRatio = 0.0f;
        public int moveSegmentIndex = 0;
        public int moveSegmentFrame = 0;

        //net
        public SplineSliderTrackState syncState;
        public float syncSlideSpeed;
        public int syncMoveSegmentIndex;

        /// <summary>
        /// The panel transform is expected to hold a CreatureAttachMaterial in its children, since
        /// Init and every phase use it.
        /// </summary>
        public SplineSliderTrack(SplineSliderTrackInfo sSTI)
        {
            spline = sSTI.spline;
            attachMat = sSTI.panelTrans.GetComponentInChildren<CreatureAttachMaterial>();
            snapPoint = sSTI.panelTrans.GetComponentInChildren<SnapPoint>();

            Collider[] colliders = sSTI.spline.GetComponentsInChildren<Collider>();
            int colliderNum = colliders.Length;
            int startPadIndex = -1;
            int endPadIndex = -1;
            startPadColliderList = new List<Collider>();
            endPadColliderList = new List<Collider>();
            bridgeSegmentColliderList = new List<Collider>();
            for(int colliderIndex = 0; colliderIndex < colliderNum; colliderIndex++)
            {
                if(!colliders[colliderIndex].isTrigger)
                {
                    // Pads are found by the name Unity gives instantiated copies of the pad
                    // prefabs; non-trigger colliders with other names count as rail segments.
                    if(colliders[colliderIndex].name == "StartPad(Clone)")
                    {
                        startPadColliderList.Add(colliders[colliderIndex]);
                    }
                    else if(colliders[colliderIndex].name == "EndPad(Clone)")
                    {
                        endPadColliderList.Add(colliders[colliderIndex]);
                    }
                    else
                    {
                        bridgeSegmentColliderList.Add(colliders[colliderIndex]);
                        // Records the first and the last rail collider in GetComponentsInChildren
                        // order; with only one, it becomes the start segment and no end segment is
                        // set.
                        if(startPadIndex < 0)
                        {
                            startPadIndex = colliderIndex;
                        }
                        else
                        {
                            endPadIndex = colliderIndex;
                        }
                    }
                }
            }
            if(startPadIndex >= 0)
            {
                startSegmentCollider = colliders[startPadIndex];
                bridgeSegmentColliderList.Remove(startSegmentCollider);
            }
            if(endPadIndex >= 0)
            {
                endSegmentCollider = colliders[endPadIndex];
                bridgeSegmentColliderList.Remove(endSegmentCollider);
            }
            for(int index = 0; index < startPadColliderList.Count; index++)
            {
                // Each pad collider is expected to have a MeshCollider, which is made convex here.
                startPadColliderList[index].GetComponent<MeshCollider>().convex = true;
            }
            for(int index = 0; index < endPadColliderList.Count; index++)
            {
                endPadColliderList[index].GetComponent<MeshCollider>().convex = true;
            }
            for(int index = 0; index < bridgeSegmentColliderList.Count; index++)
            {
                bridgeSegmentColliderList[index].enabled = false;
            }

            info = sSTI;
            // New list, so the track keeps its own segment order; the segment objects themselves
            // are shared with the info.
            segmentInfoList = new List<SplineSliderSegmentInfo>(sSTI.segmentInfoList);
            slideStartUpFrame = sSTI.slideStartUpFrame;
        }
    }

    /// <summary>
    /// One ride segment: it ends at lengthRatio of the spline length, takes frame ticks, and
    /// invisible segments get no mesh or pads.
    /// </summary>
    [Serializable]
    public class SplineSliderSegmentInfo
    {
        public bool invisibleTag = false;
        public float lengthRatio = 1.0f;
        public int frame = 30;
        /// <summary>
        /// Maps time through the segment (0 to 1) to blend weight between the segment's start and
        /// end ratios.
        /// </summary>
        public AnimationCurve lengthOverFrameCurve = new AnimationCurve();
    }

    /// <summary>
    /// Editor-side builder that places the panels, generates bent mesh pieces and pads for each
    /// track, and keeps the created objects in meshModelObjList for the next rebuild and for
    /// SplineSlider.Init.
    /// </summary>
    public class SplineSliderConstructor : MonoBehaviour
    {   
        [Header("Slider")]
        public SplineSlider splineSlider;

        [Header("Mesh")]
        public Mesh mesh;
        public Material[] meshMaterials = new Material[1];
        public Vector3 meshEulerAngles = Vector3.zero;
        public float meshScale = 1.0f;
        /// <summary>
        /// Longest length of spline covered by one bent mesh piece; longer segments are split
        /// evenly.
        /// </summary>
        public float meshLength = 4.0f;
        public bool meshScaleUVFlag;
        public List<GameObject> meshModelObjList = new List<GameObject>();
        [NonSerialized]
        public string meshColliderLayerMask = "StaticScene";

        [Header("Pad")]
        public GameObject startPadObjPrefab;
        public GameObject endPadObjPrefab;
        [NonSerialized]
        public Vector3 padOffset = new Vector3(0.0f, 0.075f, 0.6f);

        [NonSerialized]
        [Header("Panel")]
        public Vector3 panelDoubleOffset = new Vector3(0.0f, 0.27f, 0.4f);
        [NonSerialized]
        public Vector3 panelSingleOffset = new Vector3(0.0f, 0.27f, 0.725f);
        [NonSerialized]
        public float panelGap = 0.65f;

        private void OnEnable()
        {
        }
        /// <summary>
        /// Makes sure every generated object has a MeshCollider and puts it on the configured
        /// layer; it does nothing without a slider, source mesh or materials.
        /// </summary>
        public void ConstructCollider()
        {
            if(!splineSlider || !mesh || meshMaterials == null)
            {
                return;
            }

            int layer = LayerMask.NameToLayer(meshColliderLayerMask);
            foreach(GameObject meshModelObj in meshModelObjList)
            {
                if(gameObject)
                {
                    MeshCollider meshCol = meshModelObj.GetComponent<MeshCollider>();
                    if(!meshCol)
                    {
                        meshCol = meshModelObj.AddComponent<MeshCollider>();
                    }
                    meshCol.gameObject.layer = layer;
                }
            }
        }
        /// <summary>
        /// Rebuilds all generated objects from scratch: it deletes the previous ones and the saved
        /// mesh folders, places each panel, then creates mesh pieces and pads for each visible
        /// segment.
        /// </summary>
        public void ConstructMesh()
        {
            if(!splineSlider || !mesh || meshMaterials == null)
            {
                return;
            }

            //Destory lastframe SplineMesh
            foreach(GameObject meshModelObj in meshModelObjList)
            {
                if(gameObject)
                {
                    // Destroy is used during play, while edit mode needs DestroyImmediate.
                    if(Application.isPlaying)
                    {
                        Destroy(meshModelObj);
                    }
                    else
                    {
                        DestroyImmediate(meshModelObj);
                    }
                }
            }
            meshModelObjList.Clear();

            //Destory not-using SplineMesh
            string folderPath = SlIO.Path.GetDirectoryName(UnityEngine.SceneManagement.SceneManager.GetActiveScene().path) + "/" + SlIO.Path.GetFileNameWithoutExtension(UnityEngine.SceneManagement.SceneManager.GetActiveScene().path) + "_SplineMesh/";
            foreach(Spline spline in transform.GetComponentsInChildren<Spline>())
            {
                string splineNameID = spline.gameObject.GetInstanceID().ToString();
                string path = folderPath + splineNameID;
                if(SlIO.Directory.Exists(path))
                {
                    SlIO.Directory.Delete(path, true);
                }
            }

            int creatPadIndex = 0;
            foreach(SplineSliderTrackInfo track in splineSlider.trackInfoList)
            {
                // Each spline needs a Body/Graphics/SplineMesh child; generated pieces and pads
                // are parented under it.
                Transform modelTrans = track.spline.transform.Find("Body").Find("Graphics").Find("SplineMesh");
                if(modelTrans)
                {
                    //construct mesh
                    if(track.panelTrans)
                    {
                        Vector3 startTrackPos = track.spline.transform.TransformPoint(track.spline.GetLocationAlongSplineAtDistance(0.0f));
                        Vector3 startTrackTan = track.spline.transform.TransformDirection(track.spline.GetTangentAlongSplineAtDistance(0.0f));
                        // Tangent flattened onto the plane normal to gravity so panels and start
                        // pads sit level even on sloped track starts.
                        startTrackTan = Vector3.ProjectOnPlane(startTrackTan, Physics.gravity).normalized;
                        Vector3 panelOffset = splineSlider.trackInfoList.Count == 2 && splineSlider.trackInfoList[0].panelIndex != splineSlider.trackInfoList[1].panelIndex ? panelDoubleOffset : panelSingleOffset;
                        // Panel goes back from the start by offset z plus panelIndex times
                        // panelGap and up by offset y; e.g. single offset with panelIndex 1 gives
                        // 0.725 + 0.65 = 1.375 back and 0.27 up.
                        track.panelTrans.transform.position = startTrackPos + -startTrackTan.normalized * (panelOffset.z + track.panelIndex * panelGap) + Vector3.ProjectOnPlane(Vector3.up, -startTrackTan.normalized) * panelOffset.y;
                        track.panelTrans.transform.rotation = Quaternion.LookRotation(-Vector3.Cross(Vector3.up, startTrackTan), Vector3.ProjectOnPlane(Vector3.up, -startTrackTan).normalized);
                    }
                    if(track.constructTag)
                    {
                        float startLengthRatio = 0.0f;
                        foreach(SplineSliderSegmentInfo segmentInfo in track.segmentInfoList)
                        {
                            if(!segmentInfo.invisibleTag)
                            {
                                // Number of pieces for the segment: e.g. spline length 20, ratios
                                // 0 to 0.5 span 10 units, and with meshLength 4 that gives
                                // ceil(2.5) = 3 pieces of about 0.167 ratio each; equal ratios
                                // give 0 pieces.
                                int subSegmentNum = Mathf.CeilToInt(track.spline.length * Mathf.Abs(segmentInfo.lengthRatio - startLengthRatio) / meshLength);
                                float subSegmentLengthRatio = Mathf.Abs(segmentInfo.lengthRatio - startLengthRatio) / subSegmentNum;
                                for(int subSegmentIndex = 0; subSegmentIndex < subSegmentNum; subSegmentIndex++)
                                {
                                    //Add Segment Model Object
                                    GameObject meshModelObj = new GameObject("SplineMesh" + creatPadIndex.ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshBender));
                                    meshModelObj.transform.parent = modelTrans;
                                    meshModelObj.transform.localRotation = Quaternion.identity;
                                    meshModelObj.transform.localPosition = Vector3.zero;
                                    meshModelObj.transform.localScale = Vector3.one;
                                    MeshRenderer meshRen = meshModelObj.GetComponent<MeshRenderer>();
                                    meshRen.materials = meshMaterials;
                                    MeshBender meshBender = meshModelObj.GetComponent<MeshBender>();
                                    // The running piece counter is shared by every track, so names
                                    // and UV indices keep counting across tracks.
                                    meshBender.SetScaleUVAlongY(meshScaleUVFlag, creatPadIndex, track.spline.GetCurves().Count);
                                    meshBender.SetSourceMesh(mesh, false);
                                    meshBender.SetRotation(Quaternion.Euler(meshEulerAngles), false);
                                    meshBender.SetComputeMode(MeshBender.MeshBenderComputeMode.LENGTH, false);
                                    meshBender.SetSpline(track.spline, startLengthRatio + subSegmentLengthRatio * subSegmentIndex, startLengthRatio + subSegmentLengthRatio * (subSegmentIndex + 1), false);
                                    meshBender.SetStartScale(meshScale, false);
                                    meshBender.SetEndScale(meshScale, false);
                                    meshBender.Compute();
                                    meshModelObjList.Add(meshModelObj);
                                    creatPadIndex++;
                                }

                                //Add Start Pad
                                int lastIndex = track.segmentInfoList.IndexOf(segmentInfo);
                                // A start pad goes at a visible segment that is first or follows
                                // an invisible one, so each visible run gets one start pad.
                                if(lastIndex == 0 || track.segmentInfoList[lastIndex - 1].invisibleTag)
                                {
                                    if(startPadObjPrefab)
                                    {
                                        //StartPad Transform
                                        Vector3 startPadPos = track.spline.transform.TransformPoint(track.spline.GetLocationAlongSplineAtDistance(track.spline.length * startLengthRatio));
                                        Vector3 startPadTan = track.spline.transform.TransformDirection(track.spline.GetTangentAlongSplineAtDistance(track.spline.length * startLengthRatio));
                                        startPadTan = Vector3.ProjectOnPlane(startPadTan, Physics.gravity).normalized;

                                        //Instantiate Start Pad
                                        GameObject startPadObj = GameObject.Instantiate(startPadObjPrefab, startPadPos + (-startPadTan.normalized) * padOffset.z + Vector3.ProjectOnPlane(Vector3.up, -startPadTan.normalized) * padOffset.y, Quaternion.LookRotation(Vector3.ProjectOnPlane(Vector3.up, -startPadTan.normalized), Vector3.Cross(Vector3.up, startPadTan.normalized).normalized));
                                        startPadObj.transform.parent = modelTrans;
                                        meshModelObjList.Add(startPadObj);
                                    }
                                }

                                //Add End Pad
                                int nextIndex = track.segmentInfoList.IndexOf(segmentInfo);
                                // An end pad goes at a visible segment that is last or followed by
                                // an invisible one; it is placed forward along the unflattened
                                // tangent from the segment end.
                                if(nextIndex == track.segmentInfoList.Count - 1 || track.segmentInfoList[nextIndex + 1].invisibleTag)
                                {
                                    if(endPadObjPrefab)
                                    {
                                        //EndPad Transform
                                        Vector3 endPadPos = track.spline.transform.TransformPoint(track.spline.GetLocationAlongSplineAtDistance(track.spline.length * segmentInfo.lengthRatio));
                                        Vector3 endPadTan = track.spline.transform.TransformDirection(track.spline.GetTangentAlongSplineAtDistance(track.spline.length * segmentInfo.lengthRatio));
                                        
                                        //Instantiate End Pad
                                        GameObject endPadObj = GameObject.Instantiate(endPadObjPrefab, endPadPos + (endPadTan.normalized) * padOffset.z + Vector3.ProjectOnPlane(Vector3.up, endPadTan.normalized) * padOffset.y, Quaternion.LookRotation(Vector3.ProjectOnPlane(Vector3.up, endPadTan.normalized).normalized, Vector3.Cross(Vector3.up, -endPadTan.normalized).normalized));
                                        endPadObj.transform.parent = modelTrans;
                                        meshModelObjList.Add(endPadObj);
                                    }
                                }
                            }
                            // Advanced for invisible segments too, so the next visible segment
                            // starts after the gap rather than where the last visible one ended.
                            startLengthRatio = segmentInfo.lengthRatio;
                        }
                    }
                    
                }
            }
        }
    }
}
