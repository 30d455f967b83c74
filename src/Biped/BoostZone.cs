/*
 * Launches rigidbodies and whole ragdolls whose non-trigger colliders the trigger collector
 * reports, but only on their first tick of contact. Each Tick runs BoostFixedUpdate, then
 * ListFixedUpdate, then VibrationUpdate. BoostFixedUpdate reads the collector's current contacts
 * and sets new velocities from the child ForceZone's direction. It also records every touching
 * rigidbody for this tick. ListFixedUpdate compares that record with the previous tick's to build
 * enter and exit lists and the set of touching players, then makes this tick's record the previous
 * one. VibrationUpdate vibrates each of those players every tick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class BoostZone : EntityLogicComponent
    {
        [Header("Bounce")]
        public float boostSpeed;
        /// <summary>
        /// Share of boostSpeed given to the sideways direction, with the rest going along the force
        /// direction; boostSpeed 10 and ratio 0.3 give 7 along the force and 3 sideways.
        /// </summary>
        public float tangentSpeedRatio;
        /// <summary>
        /// If the ragdoll's velocity across the force direction is slower than this, the sideways
        /// direction comes from the contact offset instead of the velocity.
        /// </summary>
        public float tangentSpeedThrelhold = 0.5f;
        /// <summary>
        /// When set and tangentSpeedRatio is positive, the sideways direction snaps to the nearest
        /// of the force zone's plus or minus right and forward axes.
        /// </summary>
        public bool tangentAlignForceZone = true;
        [Header("Speed Deduction")]
        public float horizontalSpeedDeduction = 0.75f;
        /// <summary>
        /// Same for the velocity along the force direction; the default 1 drops it entirely, so the
        /// result along that axis is exactly the boost.
        /// </summary>
        public float verticalSpeedDeduction = 1f;
        /// <summary>
        /// Rigidbodies in contact on the previous tick; a body listed here is not boosted again.
        /// </summary>
        [NonSerialized] public List<Rigidbody> boostRigRecordList = new List<Rigidbody>();
        /// <summary>
        /// Rebuilt each tick from bodies in contact now but not on the previous tick.
        /// </summary>
        [NonSerialized] public List<Rigidbody> boostRigEnterRecordList = new List<Rigidbody>();
        /// <summary>
        /// Rebuilt each tick from bodies in contact on the previous tick but not now.
        /// </summary>
        [NonSerialized] public List<Rigidbody> boostRigExitRecordList = new List<Rigidbody>();
        /// <summary>
        /// Bodies in contact during the current tick, cleared and refilled by BoostFixedUpdate.
        /// </summary>
        [NonSerialized] public List<Rigidbody> boostRigTriggerRecordList = new List<Rigidbody>();
        [NonSerialized] public ForceZone boostForceZone;
        [NonSerialized] public TriggerCollector triggerCollector;

        [Header("Virbration")]
        public int virbrationFrame = 10;
        public float virbrationIntensity = 1f;
        /// <summary>
        /// Player creatures that own a touching rigidbody this tick, rebuilt by ListFixedUpdate.
        /// </summary>
        private HashSet<Creature> curCreatureSet = new HashSet<Creature>();

        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_BoostZone;
            }
        }
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // Both lookups search this object and its children; if either is missing,
            // BoostFixedUpdate returns early and no contacts are recorded.
            boostForceZone = GetComponentInChildren<ForceZone>();
            triggerCollector = GetComponentInChildren<TriggerCollector>();
        }

        public override void Tick(int tickID)
        {
            // Order matters: the boost checks the previous tick's record before ListFixedUpdate
            // overwrites it.
            BoostFixedUpdate();
            ListFixedUpdate();
            VibrationUpdate();
        }
        private void VibrationUpdate()
        {
            var itr = curCreatureSet.GetEnumerator();
            while (itr.MoveNext())
            {
                var creature = itr.Current;
                // Runs every tick, so a player keeps vibrating for as long as any of its
                // rigidbodies stays in contact.
                creature.vibration.Vibrate(virbrationFrame, virbrationIntensity, VibrationPriority.MEDIUM);
            }
        }
        private void BoostFixedUpdate()
        {
            if (triggerCollector == null || boostForceZone == null)
            {
                return;
            }
            boostRigTriggerRecordList.Clear();

            foreach (var trigger in triggerCollector.currentTriggerInfoList)
            {
                // Only solid colliders are boosted; trigger colliders reported by the collector
                // are ignored.
                if (trigger.triggerCol.isTrigger == false)
                {
                    Ragdoll curRagdoll = trigger.triggerCol.GetComponentInParent<Ragdoll>();
                    if (curRagdoll != null)
                    {
                        var ragdollParts = curRagdoll.GetAllParts();

                        // A ragdoll is boosted only on the tick it first touches; if any part was
                        // already in contact last tick or was already handled this tick, the whole
                        // ragdoll is skipped.
                        bool recordAtRagdoll = false;
                        foreach (var part in ragdollParts)
                        {
                            if (boostRigTriggerRecordList.Contains(part.rigidbody))
                            {
                                recordAtRagdoll = true;
                                continue;
                            }
                            boostRigTriggerRecordList.Add(part.rigidbody);
                            if (boostRigRecordList.Contains(part.rigidbody))
                            {
                                recordAtRagdoll = true;
                            }
                        }
                        if (recordAtRagdoll == false)
                        {
                            if (ragdollParts.Length > 0)
                            {
                                // Mass-weighted center of the whole ragdoll, so the force
                                // direction is taken at one point for all parts.
                                float totalMass = 0;
                                Vector3 totalCenterOfMass = Vector3.zero;
                                foreach (var part in ragdollParts)
                                {
                                    totalMass += part.rigidbody.mass;
                                    totalCenterOfMass += part.rigidbody.worldCenterOfMass * part.rigidbody.mass;
                                }
                                totalCenterOfMass = totalCenterOfMass / totalMass;

                                Vector3 forceDirection = boostForceZone.CalculateForceDirection(totalCenterOfMass);

                                // Offset from the ragdoll's center to the rigidbody that touched
                                // the zone.
                                Vector3 radialOffset = trigger.rigidbody.position - totalCenterOfMass;
                                // The ragdoll's velocity is flattened onto the plane across
                                // forceDirection; if that flattened speed is under
                                // tangentSpeedThrelhold, the radial offset is flattened instead.
                                // Normalizing a zero vector gives zero.
                                Vector3 tangentSpeedVector = Vector3.ProjectOnPlane(Vector3.ProjectOnPlane(curRagdoll.Velocity, forceDirection).magnitude < tangentSpeedThrelhold ? radialOffset : curRagdoll.Velocity, forceDirection).normalized;
                                if (tangentAlignForceZone && tangentSpeedRatio > 0)
                                {
                                    Vector3[] tangentOptions = new Vector3[] { boostForceZone.transform.right, boostForceZone.transform.forward, -boostForceZone.transform.right, -boostForceZone.transform.forward };
                                    // Picks the axis with the largest dot product; on a zero
                                    // tangent every dot is 0 and the first axis, right, wins.
                                    float maxDot = float.MinValue;
                                    Vector3 resTangent = tangentSpeedVector;
                                    for (int i = 0; i < tangentOptions.Length; ++i)
                                    {
                                        float cur = Vector3.Dot(tangentOptions[i], resTangent);
                                        if (cur > maxDot)
                                        {
                                            maxDot = cur;
                                            tangentSpeedVector = tangentOptions[i];
                                        }
                                    }
                                }

                                // The two parts are weighted by 1 - ratio and ratio, so a ratio of
                                // 0 gives a boost purely along the force direction.
                                Vector3 targetSpeed = forceDirection * (1 - tangentSpeedRatio) * boostSpeed + tangentSpeedRatio * boostSpeed * tangentSpeedVector;

                                foreach (var part in ragdollParts)
                                {
                                    // Kinematic parts keep their velocity.
                                    if (!part.rigidbody.isKinematic)
                                    {
                                        // With default deductions, force pointing up and target
                                        // (0,10,0), a velocity of (4,-6,0) keeps none of its -6
                                        // along the force and a quarter of its (4,0,0), giving
                                        // (1,10,0).
                                        part.rigidbody.velocity = targetSpeed + Vector3.Project(part.rigidbody.velocity, forceDirection) * Mathf.Clamp01(1 - verticalSpeedDeduction)
                                                                    + Vector3.ProjectOnPlane(part.rigidbody.velocity, forceDirection) * Mathf.Clamp01(1 - horizontalSpeedDeduction);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a ragdoll, the collider's own rigidbody is boosted alone;
                        // colliders without one are skipped.
                        Rigidbody triggerColRig = trigger.triggerCol.attachedRigidbody;
                        if (triggerColRig != null)
                        {
                            // Recorded before the check, so a body still counts as in contact on
                            // ticks when it is not boosted again.
                            boostRigTriggerRecordList.Add(triggerColRig);
                            if (boostRigRecordList.Contains(triggerColRig) == false)
                            {
                                Vector3 forceDirection = boostForceZone.CalculateForceDirection(triggerColRig.position);
                                // No sideways part here: the body gets the full boostSpeed along
                                // the force direction taken at its own position.
                                Vector3 targetSpeed = forceDirection * boostSpeed;

                                triggerColRig.velocity = targetSpeed + Vector3.Project(triggerColRig.velocity, forceDirection) * Mathf.Clamp01(1 - verticalSpeedDeduction)
                                                            + Vector3.ProjectOnPlane(triggerColRig.velocity, forceDirection) * Mathf.Clamp01(1 - horizontalSpeedDeduction);
                            }
                        }
                    }
                }
            }
        }
        private void ListFixedUpdate()
        {
            // Enter list: in contact now but absent from the previous tick's record.
            boostRigEnterRecordList.Clear();
            foreach (var rig in boostRigTriggerRecordList)
            {
                if (boostRigRecordList.Contains(rig) == false)
                {
                    boostRigEnterRecordList.Add(rig);
                }
            }
            // Exit list: in the previous tick's record but not in contact now.
            boostRigExitRecordList.Clear();
            foreach (var rig in boostRigRecordList)
            {
                if (boostRigTriggerRecordList.Contains(rig) == false)
                {
                    boostRigExitRecordList.Add(rig);
                }
            }
            curCreatureSet.Clear();
            foreach (var rig in boostRigTriggerRecordList)
            {
                var creature = PhysicsGlobalContext.GetCreature(rig);
                // Only players are collected, so only they are vibrated.
                if (creature != null && creature.IsPlayer)
                {
                    curCreatureSet.Add(creature);
                }
            }
            // This tick's contacts become the record that the next BoostFixedUpdate checks
            // against.
            boostRigRecordList.Clear();
            boostRigRecordList.AddRange(boostRigTriggerRecordList);
        }
    }
}
