/*
 * Runs the per-tick attach logic that lets each of a creature's two limbs grab (REACH) or stand on
 * (SUPPORT) a rigidbody through a ConfigurableJoint. On the authority side, LimbFixedUpdate runs a
 * fixed chain: a raycast along the force zone's direction, an intention counter, attaching,
 * detaching, anchor easing, per-state frame counters, a snap force, an anti-gravity pull, and then
 * publishing the state for sync. Each stage reads what earlier stages wrote in the same tick, such
 * as the raycast hit and the intention flag. Other peers only copy each limb's pending synced
 * state. Per-limb data lives in CreatureLimbGoodAttach, and the shared settings are read through
 * body.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class CreatureGoodAttach : CreatureComponent
        {
            [Header("Basic")]
            public bool enableTag = true;
        
            /// <summary>
            /// These are created in Init and not serialized, and every tick method reads them, so
            /// Tick must not run before Init.
            /// </summary>
            [System.NonSerialized] public CreatureBodyGoodAttach body;
            [System.NonSerialized] public CreatureCoreGoodAttach core;
            [System.NonSerialized] public CreatureLimbGoodAttach leftLimb;
            [System.NonSerialized] public CreatureLimbGoodAttach rightLimb;
            /// <summary>
            /// Index 0 is the left limb and 1 the right; every loop over li relies on exactly these
            /// two entries and uses 1 - li for the other limb.
            /// </summary>
            [System.NonSerialized] public CreatureLimbGoodAttach[] limbs;
            [System.NonSerialized] public List<CreatureAttachMaterial> attachMaterialList;
        
            public const string TAG_FORCEZONE_ATTACH_REACH = "ForceZone/Attach/Reach";
            public const string TAG_FORCEZONE_ATTACH_SUPPORT = "ForceZone/Attach/Support";
        
            #region accessor
            public CreatureInput input { get { return creature.input; } }
            public CreatureRagdoll ragdoll { get { return creature.ragdoll; } }
            public CreatureSkeleton skeleton { get { return creature.skeleton; } }
            public CreatureStatus status { get { return creature.creatureStatus; } }
            public CreatureGoodMotion goodMotion { get { return creature.motion; } }
            public ForceController gravityForceController { get { return creature.gravityForceController; } }
            #endregion
        
            #region state
            public override CreatureComponentType ComponentType { get { return CreatureComponentType.CCT_GoodAttach; } }
            #endregion
        
            #region initial
            public override void Init(EntityID id, int tickID)
            {
                base.Init(id, tickID);
            
                body = new CreatureBodyGoodAttach(this);
                core = new CreatureCoreGoodAttach(this);
                leftLimb = new CreatureLimbGoodAttach(this, 0);
                rightLimb = new CreatureLimbGoodAttach(this, 1);
                limbs = new CreatureLimbGoodAttach[] { leftLimb, rightLimb };
            }
            #endregion
            
            #region instance method
            public override void Tick(int tickID)
            {
                // gameAuthority decides whether this instance simulates attaching or only mirrors
                // the synced state.
                if (gameAuthority){
                    ServerTick();
                } else {
                    ClientTick();
                }
            }
            private void ServerTick()
            {
                // With enableTag off, all attach logic freezes, and the force magnitudes already
                // written to the limbs' force controllers stay as they were.
                if (!enableTag) {
                    return;
                }

                LimbFixedUpdate();
            }
            private void ClientTick()
            {
                if (!enableTag) {
                    return;
                }

                ClientLimbFixedUpdate();
            }
            
            private void LimbFixedUpdate()
            {
                // Detach runs after attach, so a joint made this tick is checked for release in
                // the same tick; the frame counters then count the state left at the end of the
                // tick, and sync publishes that state last.
                LimbDistanceFixedUpdate();
                LimbIntensionFixedUpdate();
                LimbAttachFixedUpdate();
                LimbDetachFixedUpdate();
                LimbJointFixedUpdate();
                LimbTimeFixedUpdate();
                LimbForceFixedUpdate();
                LimbPullFixedUpdate();
                LimbSyncFixedUpdate();
            }

            private void ClientLimbFixedUpdate()
            {
                for (int i = 0; i < 2; i++)
                {
                    // syncStateInt is written only when the pending value differs from it.
                    if (limbs[i].pendingSyncStateInt != limbs[i].syncStateInt){
                        limbs[i].syncStateInt = limbs[i].pendingSyncStateInt;
                    }
                }
            }
            #endregion

            #region limb
            private void LimbDistanceFixedUpdate()
            {
                for (int li = 0; li < 2; li++)
                {
                    CreatureLimbGoodAttach limb = limbs[li];
                    CreatureLimbGoodAttach theOtherLimb = limbs[1 - li];

                    // Attached limbs keep the hit from the last tick they were free.
                    if (limb.state != CreatureLimbAttachState.NONE) {
                        continue;
                    }
                    // Without a force controller, a zone or a zone rigidbody there is nothing to
                    // aim at or join to, so the hit is cleared.
                    if (!limb.attachForceController || (limb.attachForceController && !limb.attachForceController.zone) || (limb.attachForceController && limb.attachForceController.zone && !limb.attachForceController.zone.rig)) {
                        limb.attachDistanceRaycastHitTag = false;
                        continue;
                    }

                    // layer
                    int originLayer = body.attachRaycastIgnoreColliderList[0].gameObject.layer;
                    foreach (Collider collider in body.attachRaycastIgnoreColliderList)
                    {
                        collider.gameObject.layer = body.attachRaycastIgnoreLayer;
                    }

                    // raycast
                    ForceZone forceZone = limb.attachForceController.zone;
                    // The ray starts attachRaycastOriginOffset along the foot's up axis and runs
                    // in the zone's force direction at that point, up to
                    // attachDistanceRaycastDistance.
                    Vector3 rayOrigin = limb.ragdoll.footPart.position + limb.ragdoll.footPart.rigidbody.transform.up * body.attachRaycastOriginOffset;
                    limb.attachDistanceRaycastHitTag = Physics.Raycast(rayOrigin, forceZone.CalculateForceDirection(rayOrigin), out limb.attachDistanceRaycastHit, body.attachDistanceRaycastDistance, body.attachDistanceRaycastLayerMask, QueryTriggerInteraction.Ignore);
                    // Resets the target toward which LimbJointFixedUpdate eases the joint's
                    // connected anchor.
                    limb.attachDistanceConnectedAnchor = Vector3.zero;

                    // layer
                    foreach (Collider collider in body.attachRaycastIgnoreColliderList) {
                        collider.gameObject.layer = originLayer;
                    }
                }
            }
            
            private void LimbIntensionFixedUpdate()
            {
                for (int li = 0; li < 2; li++) {
                    CreatureLimbGoodAttach limb = limbs[li];
                    CreatureLimbGoodAttach theOtherLimb = limbs[1 - li];

                    // First pass: a limb accumulates intention only if the creature is alive, the
                    // limb is free, it is the moving limb (motion body state equal to its index),
                    // the ray hit something and the stick pull accumulation is at or below the
                    // threshold.
                    limb.attachIntensionAccumulationTag = false;
                    if (!status.isDead) {
                        if (limb.state == CreatureLimbAttachState.NONE) {
                            if ((int)goodMotion.body.state == li) {
                                if (limb.attachDistanceRaycastHitTag) {
                                    if (limb.goodMotion.inputStickPullAccumulation <= body.attachIntentionStickPullAccumulationThreshold) {
                                        limb.attachIntensionAccumulationTag = true;
                                    }
                                }
                            }
                        }
                    }
                }
                
                for (int li = 0; li < 2; li++) {
                    CreatureLimbGoodAttach limb = limbs[li];
                    CreatureLimbGoodAttach theOtherLimb = limbs[1 - li];
                    
                    // Second pass: the counter grows while accumulating and drops to 0 on any tick
                    // without it, capped at attachIntentionFrame; e.g. with attachIntentionFrame 5
                    // the flag turns on at the fifth straight tick. The other limb being in
                    // SUPPORT grants intention at once.
                    limb.attachIntensionFrame = Mathf.Clamp(limb.attachIntensionAccumulationTag? limb.attachIntensionFrame + 1 :     0, 0, body.attachIntentionFrame);
                    limb.attachIntensionTag = theOtherLimb.state == CreatureLimbAttachState.SUPPORT || limb.attachIntensionFrame >= body.attachIntentionFrame;
                }
            }

            private void LimbAttachFixedUpdate()
            {
                for (int li = 0; li < 2; li++) {
                    CreatureLimbGoodAttach limb = limbs[li];
                    CreatureLimbGoodAttach theOtherLimb = limbs[1 - li];

                    if (status.isDead) {
                        continue;
                    }
                    if (limb.state != CreatureLimbAttachState.NONE) {
                        continue;
                    }
                    
                    // While the core is bound to a material that holds limbs, no limb attaches.
                    if (core.attachMaterial && core.attachMaterial.limbList.Count > 0) {
                        // bind
                        continue;
                    }
                    
                    if (!limb.attachForceController || !limb.attachForceController.zone) {
                        continue;
                    }
                    // The hit must be on one of the zone's own colliders, and the zone's rigidbody
                    // must carry a CreatureAttachMaterial that lists this zone.
                    if (limb.attachDistanceRaycastHitTag && limb.attachForceController.zone.colliderList.Contains(limb.attachDistanceRaycastHit.collider)) {
                        Rigidbody connectedRig = limb.attachForceController.zone.rig;
                        if (connectedRig) {
                            CreatureAttachMaterial connectedCreatureAttachMaterial = connectedRig.GetComponent<CreatureAttachMaterial>();
                            if (connectedCreatureAttachMaterial && connectedCreatureAttachMaterial.zoneList.Contains(limb.attachForceController.zone)) {
                                if (connectedCreatureAttachMaterial.type != CreatureAttachMaterialType.NONE) {
                                    // Capacity counts every limb already registered on the
                                    // material. This creature's other limb must be free unless the
                                    // material allows double attach.
                                    if (connectedCreatureAttachMaterial.limbList.Count < connectedCreatureAttachMaterial.capacity) {
                                        if (connectedCreatureAttachMaterial.doubleAttachTag || limbs[theOtherLimb.limbIndex].state == CreatureLimbAttachState.NONE) {
                                            // attachMaterialRecordList[0] is the last material
                                            // this limb attached to; grabbing that same one again
                                            // waits until stateActiveFrames[0] reaches
                                            // attachSnapFrame, while any other material can be
                                            // grabbed at once.
                                            if (limb.attachMaterialRecordList[0] != connectedCreatureAttachMaterial || limb.stateActiveFrames[0] >= body.attachSnapFrame) {
                                                if (limb.attachDistanceRaycastHit.distance <= connectedCreatureAttachMaterial.distance) {

                                                    int motionState = (int)goodMotion.body.state;
                                                    // REACH is tested first, so a material with both
                                                    // bits is only ever reached. Reaching needs the
                                                    // moving limb and the intention flag, and, when the
                                                    // material requires grab ability, the other limb
                                                    // supporting on a material that grants it.
                                                    if ((connectedCreatureAttachMaterial.type & CreatureAttachMaterialType.REACH) != 0) {
                                                        if ((!connectedCreatureAttachMaterial.grabAbilityRequireTag || (theOtherLimb.state == CreatureLimbAttachState.SUPPORT && theOtherLimb.attachMaterial.grabAbilityGrantTag)) && motionState == li) {
                                                            if (limb.attachIntensionTag) {
                                                                if (connectedCreatureAttachMaterial.grabAbilityRequireTag) {
                                                                    limb.state = CreatureLimbAttachState.REACH;
                                                                } else {
                                                                    limb.state = CreatureLimbAttachState.REACH;
                                                                }
                                                            } else {
                                                                continue;
                                                            }
                                                        } else {
                                                            continue;
                                                        }
                                                    } else if ((connectedCreatureAttachMaterial.type & CreatureAttachMaterialType.SUPPORT) != 0) {
                                                        // Supporting only takes a limb that is not the
                                                        // moving one.
                                                        if (motionState != li) {
                                                            limb.state = CreatureLimbAttachState.SUPPORT;
                                                        } else {
                                                            continue;
                                                        }
                                                    }
                                            
                                                    // The anchor sits attachDistanceOffset off the hit
                                                    // surface along its normal.
                                                    Vector3 anchor = limb.attachDistanceRaycastHit.point + limb.attachDistanceRaycastHit.normal * body.attachDistanceOffset;
                                                    Rigidbody connectedBody = connectedRig;
                                                    Rigidbody attachedBody = limb.ragdoll.footPart.rigidbody;
                                                    // AttachJoint adds the joint to its first argument,
                                                    // so here the joint goes on the zone's rigidbody
                                                    // with the foot as its connected body; detach relies
                                                    // on this when it takes the joint's own Rigidbody as
                                                    // the grabbed object.
                                                    limb.attachJoint = AttachJoint(anchor, ref connectedBody, ref attachedBody);
                                                    limb.attachZone = limb.attachForceController.zone;
                                                    limb.attachBreakJoint = connectedBody.GetComponentInParent<CreatureAttachJoint>();
                                                    limb.attachMaterial = connectedCreatureAttachMaterial;
                                                    // Inserting at the front and dropping the last entry
                                                    // keeps the record at three entries, newest first.
                                                    limb.attachMaterialRecordList.Insert(0, limb.attachMaterial);
                                                    limb.attachMaterialRecordList.RemoveAt(limb.attachMaterialRecordList.Count - 1);
                                                    limb.attachAnchor = limb.attachJoint.anchor;
                                                    limb.attachConnectedAnchor = limb.attachJoint.connectedAnchor;
                                                    // Position and normal are kept in the material's
                                                    // local space, so they follow it as it moves.
                                                    limb.attachLocalPosition = connectedCreatureAttachMaterial.transform.InverseTransformPoint(limb.attachDistanceRaycastHit.point);
                                                    limb.attachLocalNormal = connectedCreatureAttachMaterial.transform.InverseTransformDirection(limb.attachDistanceRaycastHit.normal);

                                                    // With a Skeleton above the joint, every part it
                                                    // returns as connected to the joint object's name is
                                                    // collected; otherwise only the zone's rigidbody is.
                                                    // These rigidbodies receive the pull force and the
                                                    // detach velocity.
                                                    Skeleton parentSkeleton = limb.attachJoint.GetComponentInParent<Skeleton>();
                                                    if (parentSkeleton) {
                                                        List<SkeletonPart> connectedParts = parentSkeleton.GetConnectedParts(limb.attachJoint.name);
                                                        foreach (SkeletonPart part in connectedParts) {
                                                            limb.attachRigList.Add(part.rigidbody);
                                                        }
                                                    } else {
                                                        limb.attachRigList.Add(connectedBody);
                                                    }
                                                    // Gathers the attach materials found on those same
                                                    // rigidbodies.
                                                    foreach (var rig in limb.attachRigList) {
                                                        CreatureAttachMaterial cam = rig.GetComponent<CreatureAttachMaterial>();
                                                        if (cam) {
                                                            limb.attachMatList.Add(cam);
                                                        }
                                                    }
                                            
                                                    // The creature-level limb object registered here is
                                                    // the one detach removes, and it counts toward
                                                    // capacity in attaching and toward the empty check
                                                    // in the snap force.
                                                    connectedCreatureAttachMaterial.limbList.Add(creature.limbs[li]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            private void LimbDetachFixedUpdate()
            {
                for (int li = 0; li < 2; li++) {
                    // detachFrame counts ticks since the last detach, because it is reset to 0
                    // there.
                    limbs[li].detachFrame += 1;
                }

                for (int li = 0; li < 2; li++) {
                    CreatureLimbGoodAttach limb = limbs[li];
                    CreatureLimbGoodAttach theOtherLimb = limbs[1 - li];

                    if (limb.state != CreatureLimbAttachState.NONE) {
                        int motionState = (int)goodMotion.body.state;

                        // Any one of the conditions below forces a detach.
                        bool detachTag = false;
                        
                        // Losing normal status, losing the joint (for example after
                        // DetachAllJoint), or the core being bound each release the limb.
                        if (!status.isNormal) {
                            detachTag = true;
                        }
                        if (!limb.attachJoint) {
                            detachTag = true;
                        }
                        if (core.attachMaterial && core.attachMaterial.limbList.Count > 0) {
                            detachTag = true;
                        }

                        // The limb also lets go when the zone is gone or its trigger collector no
                        // longer matches the zone's object.
                        if (!limb.attachZone || (limb.attachZone &&!limb.attachTriggerCollector.matcher.IsMatching(limb.attachZone.gameObject))) {
                            detachTag = true;
                        }
                        
                        if (limb.state == CreatureLimbAttachState.REACH) {
                            if ((limb.attachMaterial.type & CreatureAttachMaterialType.REACH) == 0) {
                                detachTag = true;
                            } 
                            
                            // A required grab ability lapses when the other limb stops supporting
                            // on a granting material; only detachable materials then release.
                            if (limb.attachMaterial.grabAbilityRequireTag){
                                if (theOtherLimb.state != CreatureLimbAttachState.SUPPORT || !theOtherLimb.attachMaterial.grabAbilityGrantTag) {
                                    if (limb.attachMaterial.detachableTag) {
                                        detachTag = true;
                                    }
                                }
                            }
                            // A reaching limb is released once a motion state other than idle and
                            // other than this limb has left this limb inactive for
                            // detachReleaseFrame ticks.
                            if (motionState != li && motionState != (int)CreatureGoodMotionState.IDLE && goodMotion.body.stateInactivateFrames[limb.limbIndex] >= limb.attachMaterial.detachReleaseFrame) {
                                if (limb.attachMaterial.detachableTag) {
                                    detachTag = true;
                                }
                            }
                        }
                        if (limb.state == CreatureLimbAttachState.SUPPORT) {
                            if ((limb.attachMaterial.type & CreatureAttachMaterialType.SUPPORT) == 0) {
                                detachTag = true;
                            } 
                            
                            // A SUPPORT limb lifts when it has been the active motion limb for
                            // detachReleaseFrame ticks, but only if the other limb is on the
                            // ground or is itself supporting, so the creature is not left
                            // unsupported.
                            if (motionState == li  && goodMotion.body.stateActivateFrames[li] >= limb.attachMaterial.detachReleaseFrame) {
                                if (limb.attachMaterial.detachableTag) {
                                    if (theOtherLimb.goodMotion.groundChecker.contactType != GroundCheckerContactType.NONE || theOtherLimb.state == CreatureLimbAttachState.SUPPORT) {
                                        detachTag = true;
                                    }
                                }
                            }
                        }

                        if (detachTag) {
                            // The joint and its Rigidbody are taken before the joint is destroyed;
                            // that Rigidbody is the grabbed object, since the joint was added to
                            // it.
                            bool hasJoint = limb.attachJoint != null;
                            ConfigurableJoint attachJoint = null;
                            Rigidbody attachedRigidbody = null;
                            if (hasJoint){
                                attachJoint = limb.attachJoint;
                                attachedRigidbody = limb.attachJoint.GetComponent<Rigidbody>();
                                DetachJoint(ref attachJoint);
                            }
                            // Letting go from REACH throws the grabbed bodies: the foot's velocity
                            // across gravity sets the sideways speed and, in proportion, the
                            // upward speed. E.g. sideways foot speed 2, detachSpeedMultiplier 1.5
                            // and detachGravityOrthogonalSpeedMax 6 give sideways speed 3 and
                            // ratio 0.5, so the upward speed is half of detachVerticalSpeedMax.
                            if (limb.state == CreatureLimbAttachState.REACH && attachedRigidbody) {
                                Vector3 gravityOrthogonalForceVector = Vector3.ProjectOnPlane(limb.ragdoll.footPart.velocity, gravityForceController.forceDirection);
                                Vector3 gravityOrthogonalForceDir = gravityOrthogonalForceVector.normalized;
                                float gravityOrthogonalSpeedMaxRatio = Mathf.Clamp01(gravityOrthogonalForceVector.magnitude * body.detachSpeedMultiplier / body.detachGravityOrthogonalSpeedMax);
                                float gravityOrthogonalForceDirSpeed = Mathf.Min(gravityOrthogonalForceVector.magnitude * body.detachSpeedMultiplier, body.detachGravityOrthogonalSpeedMax);
                                float gravityForceDirSpeed = body.detachVerticalSpeedMax * gravityOrthogonalSpeedMaxRatio;

                                // detach
                                float aimMinAngle = 360f;
                                Vector3 aimDir = gravityOrthogonalForceDir;
                                foreach (var aim in limb.attachMaterial.aimList) {
                                    Vector3 aimVector = aim.transform.position - attachedRigidbody.position;
                                    Vector3 aimDirTemp = Vector3.ProjectOnPlane(aimVector, gravityForceController.forceDirection).normalized;
                                    float angle = Vector3.Angle(aimDirTemp, gravityOrthogonalForceVector) * 2f;
                                    if (angle < aimMinAngle && angle < aim.aimAngleThreshold) {
                                        aimMinAngle = angle;
                                        aimDir = Vector3.RotateTowards(aimDirTemp, gravityOrthogonalForceDir, Mathf.Deg2Rad * 0.5f * aim.aimAngleSpread * angle / aim.aimAngleThreshold, 0);
                                    }
                                }
                            
                                // The same velocity is set directly on every grabbed rigidbody,
                                // replacing the velocity it had.
                                Vector3 detachSpeedVec = -gravityForceController.forceDirection * gravityForceDirSpeed;
                                Vector3 gravityOrthogonalSpeedVec = aimDir * gravityOrthogonalForceDirSpeed;
                                foreach(var rig in limb.attachRigList){
                                    rig.velocity = detachSpeedVec + gravityOrthogonalSpeedVec;
                                }
                            }

                            // Cleanup clears every attach reference; the grabbed rigidbodies are
                            // copied to detachRigList first, so they are still known after the
                            // clear.
                            limb.attachMaterial.limbList.Remove(creature.limbs[li]);
                            limb.detachFrame = 0;
                            // Snapshot of the stick shift accumulation at the moment of release.
                            limb.detachStickShiftAccumulationRatio = limb.goodMotion.inputStickShiftAccumulation;
                            limb.detachRigList.Clear();
                            limb.detachRigList.AddRange(limb.attachRigList);
                            limb.state = CreatureLimbAttachState.NONE;
                            limb.attachJoint = null;
                            limb.attachMaterial = null;
                            limb.attachBreakJoint = null;
                            limb.attachZone = null;
                            limb.attachRigList.Clear();
                            limb.attachMatList.Clear();
                        }
                    }
                }
            }

            private void LimbJointFixedUpdate()
            {
                for (int li = 0; li < 2; li++) {
                    CreatureLimbGoodAttach limb = limbs[li];
                    CreatureLimbGoodAttach theOtherLimb = limbs[1 - li];

                    if (limb.state != CreatureLimbAttachState.NONE) {
                        if (limb.attachJoint) {
                            // Each tick, the connected anchor moves at most attachDistanceStep
                            // toward attachDistanceConnectedAnchor, and both anchors are written
                            // into the history properties that the shift accessors read.
                            limb.attachJoint.connectedAnchor = Vector3.MoveTowards(limb.attachJoint.connectedAnchor, limb.attachDistanceConnectedAnchor, body.attachDistanceStep);
                            limb.attachAnchor = limb.attachJoint.anchor;
                            limb.attachConnectedAnchor = limb.attachJoint.connectedAnchor;
                        }
                    }
                }
            }
            
            private void LimbTimeFixedUpdate()
            {
                for (int li = 0; li < 2; li++)
                {
                    CreatureLimbGoodAttach limb = limbs[li];

                    // For every state index, active frames count consecutive ticks in that state
                    // and inactive frames count consecutive ticks out of it; e.g. entering REACH
                    // this tick sets its active count to 1 and its inactive count to 0.
                    for (int si = 0; si < limb.stateActiveFrames.Length; si++)
                    {
                        limb.stateActiveFrames[si] = (int)limb.state == si ? limb.stateActiveFrames[si] + 1 : 0;
                    }
                    for (int si = 0; si < limb.stateInactiveFrames.Length; si++)
                    {
                        limb.stateInactiveFrames[si] = (int)limb.state == si ? 0 : limb.stateInactiveFrames[si] + 1;
                    }
                }
            }

            private void LimbForceFixedUpdate()
            {
                for (int li = 0; li < 2; li++) {
                    CreatureLimbGoodAttach limb = limbs[li];
                    CreatureLimbGoodAttach theOtherLimb = limbs[1 - li];

                    // The snap flag starts from false every tick, so it holds only while every
                    // gate below passes.
                    limb.attachSnapForceTag = false;
                    if (status.isDead) {
                        continue;
                    }

                    if (limb.state != CreatureLimbAttachState.NONE) {
                        continue;
                    }
                    if (core.attachMaterial && core.attachMaterial.limbList.Count > 0) {
                        continue;
                    }
                    // Mirrors the attach gates, but finds the material through the hit collider's
                    // rigidbody and requires that no limb is on it yet.
                    if (limb.attachDistanceRaycastHitTag) {
                        Rigidbody attachedRigidbody = limb.attachDistanceRaycastHit.collider.attachedRigidbody;
                        if (attachedRigidbody) {
                            CreatureAttachMaterial connectedCreatureAttachMaterial = attachedRigidbody.GetComponent<CreatureAttachMaterial>();
                            if (connectedCreatureAttachMaterial && connectedCreatureAttachMaterial.zoneList.Contains(limb.attachForceController.zone)) {
                                if (connectedCreatureAttachMaterial.type != CreatureAttachMaterialType.NONE) {
                                    if (connectedCreatureAttachMaterial.limbList.Count <= 0) {
                                        if (limb.attachMaterialRecordList[0] != connectedCreatureAttachMaterial || limb.stateActiveFrames[0] >= body.attachSnapFrame) {
                                            int motionState = (int)goodMotion.body.state;
                                            if ((connectedCreatureAttachMaterial.type & CreatureAttachMaterialType.REACH) != 0) {
                                                // A REACH material pulls only the moving limb that
                                                // has intention and, if required, the granted grab
                                                // ability; a SUPPORT material pulls only a limb that
                                                // is not moving.
                                                if ((connectedCreatureAttachMaterial.grabAbilityRequireTag && (theOtherLimb.state != CreatureLimbAttachState.SUPPORT || !theOtherLimb.attachMaterial.grabAbilityGrantTag)) || !limb.attachIntensionTag) {
                                                    continue;
                                                } else {
                                                    if (motionState != li) {
                                                        continue;
                                                    }
                                                }
                                            }
                                            else if ((connectedCreatureAttachMaterial.type & CreatureAttachMaterialType.SUPPORT) != 0 && motionState == li) {
                                                continue;
                                            }

                                            limb.attachSnapForceTag = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                for (int li = 0; li < 2; li++)
                {
                    CreatureLimbGoodAttach limb = limbs[li];
                    if (limb.attachForceController){
                        // Every limb with a force controller has its magnitude rewritten, to zero
                        // when not snapping; because this runs after attaching, a limb that
                        // attached this tick already gets zero.
                        limb.attachForceController.forceMagnitude = limb.attachSnapForceTag ? body.attachSnapForceMagnitude : 0;
                    }
                }
            }
            
            private void LimbPullFixedUpdate()
            {
                for (int li = 0; li < 2; li++) {
                    CreatureLimbGoodAttach limb = limbs[li];
                    CreatureLimbGoodAttach theOtherLimb = limbs[1 - li];

                    if (status.isDead) {
                        continue;
                    }
                    if (limb.state != CreatureLimbAttachState.REACH) {
                        continue;
                    }
                    if (!limb.attachJoint) {
                        continue;
                    }

                    // Uses the global Physics.gravity, not the gravity force controller's
                    // direction.
                    Vector3 gravityForceDir = Physics.gravity.normalized;
                    float gravityAccelerate = Physics.gravity.magnitude;
                    float totalGravity = 0f;
                    // The weight to offset is the sum over grabbed bodies of mass ×
                    // attachPullAntiGravityRatio × g; forceRatio scales the lift down once that
                    // sum exceeds attachPullMaxForce.
                    foreach (var rig in limb.attachRigList) {
                        totalGravity += rig.mass * body.attachPullAntiGravityRatio * gravityAccelerate;
                    }
                    float forceRatio = Mathf.Clamp01(body.attachPullMaxForce / totalGravity);
                    Vector3 counterGravityAccelerationVec = -gravityForceDir * gravityAccelerate * body.attachPullAntiGravityRatio * forceRatio;
                    // Force is applied in proportion to each body's mass, so every body gets the
                    // same upward acceleration; e.g. 5 kg and 15 kg with ratio 0.5 and g 9.81 make
                    // 98.1 N, and a max of 49.05 N halves the lift to about 2.45 m/s² each.
                    foreach (var rig in limb.attachRigList) {
                        rig.AddForce(rig.mass * counterGravityAccelerationVec);
                    }
                }
            }
        
            private void LimbSyncFixedUpdate()
            {
                for (int li = 0; li < 2; li++){
                    // The authority publishes each limb's state as an int every tick.
                    limbs[li].syncStateInt = (int)limbs[li].state;
                }
            }
            #endregion

            #region attach
            private ConfigurableJoint AttachJoint(Vector3 attachPoint, ref Rigidbody attachRigidbody, ref Rigidbody attachConnectedRigidbody)
            {
                // Returns null without creating a joint if either rigidbody is missing.
                if (!attachRigidbody) {
                    return null;
                }
                if (!attachConnectedRigidbody) {
                    return null;
                }
                
                // The joint is added to the first rigidbody's object and anchored in its local
                // space at attachPoint. Linear motion is locked and rotation is free, so the
                // bodies pivot about that point while still colliding with each other.
                ConfigurableJoint joint = attachRigidbody.gameObject.AddComponent<ConfigurableJoint>();
                joint.anchor = attachRigidbody.transform.InverseTransformPoint(attachPoint);
                joint.connectedBody = attachConnectedRigidbody;
                // With auto-configure off, the connected anchor is not computed by the engine and
                // is instead eased each tick by LimbJointFixedUpdate.
                joint.autoConfigureConnectedAnchor = false;
                joint.xMotion = ConfigurableJointMotion.Locked;
                joint.yMotion = ConfigurableJointMotion.Locked;
                joint.zMotion = ConfigurableJointMotion.Locked;
                joint.angularXMotion = ConfigurableJointMotion.Free;
                joint.angularYMotion = ConfigurableJointMotion.Free;
                joint.angularZMotion = ConfigurableJointMotion.Free;
                joint.projectionMode = JointProjectionMode.None;
                joint.projectionDistance = 0.1f;
                joint.enableCollision = true;
            
                return joint;
            }
            
            public void DetachAllJoint()
            {
                // Destroys both joints but leaves state, material and lists in place; the next
                // authority detach stage sees the missing joint and clears them, without the REACH
                // throw, because no joint is left.
                for (int li = 0; li < 2; li++) {
                    CreatureLimbGoodAttach limb = limbs[li];
                    DetachJoint(ref limb.attachJoint);
                }
            }
            private void DetachJoint(ref ConfigurableJoint detachJoint)
            {
                if (!detachJoint) {
                    return;
                }
                // DestroyImmediate removes the component at once, so later checks in the same tick
                // already see it as destroyed.
                DestroyImmediate(detachJoint);
            }
            #endregion
    }
}
