/*
 * Senses nearby colliders and picks an aim target relative to the creature's core, with
 * "horizontal" and "vertical" taken from the direction of the gravity force controller.
 * SenseFixedUpdate fills the collider buffer on the CreatureBodyAim created in Init.
 * TargetFixedUpdate reads that buffer, so it must run after it. It turns each collider carrying a
 * CreatureAimTarget into entries in four parallel lists. GetBestTarget scans those lists, applying
 * each target's own distance and angle windows, and ranks the survivors by priority and then by
 * angle.
 */
using System;
using UnityEngine;

namespace Biped {
    public class CreatureAim : CreatureComponent {
        public CreatureBodyAim body;

        public CreatureRagdoll ragdoll => creature.ragdoll;
        public ForceController gravityForceController => creature.gravityForceController;

        public override CreatureComponentType ComponentType => CreatureComponentType.CCT_Aim;

        public override void Init(EntityID id, int tickID) {
            base.Init(id, tickID);

            body = new CreatureBodyAim(this);
        }

        public override void Tick(int tickID) {
        }

        private void SenseFixedUpdate() {
            // The non-alloc query writes into the fixed buffer, which holds 16 in CreatureBodyAim,
            // and returns how many it stored. Hits past the buffer's length are dropped.
            // TargetFixedUpdate loops only up to the stored count.
            body.senseColliderCount = Physics.OverlapSphereNonAlloc(transform.position, body.senseRange, body.senseColliders, body.senseLayerMask, QueryTriggerInteraction.Ignore);
        }

        private void TargetFixedUpdate() {
            Vector3 gravityForceDirection = gravityForceController.forceDirection;

            // The four lists are parallel, so index i means the same target in each of them.
            // Clearing them together keeps them aligned.
            body.targetList.Clear();
            body.targetHorizontalDirectionList.Clear();
            body.targetHorizontalDistanceList.Clear();
            body.targetVerticalDistanceList.Clear();
            for (int i = 0; i < body.senseColliderCount; i++) {
                CreatureAimTarget tempTarget = body.senseColliders[i].GetComponent<CreatureAimTarget>();
                if (tempTarget) {
                    // Uses the attached rigidbody, or the collider's transform when it has none.
                    Rigidbody tempRigidbody = body.senseColliders[i].attachedRigidbody;
                    Vector3 tempPosition = tempRigidbody ? tempRigidbody.position : body.senseColliders[i].transform.position;
                    Vector3 tempVector = tempPosition - ragdoll.corePart.rigidbody.position;
                    // Projecting onto the plane whose normal is the gravity direction removes the
                    // vertical part of the offset. Its length is then the horizontal distance and
                    // its direction is the horizontal bearing.
                    Vector3 tempVectorHorizontal = Vector3.ProjectOnPlane(tempVector, -gravityForceDirection);
                    body.targetList.Add(tempTarget);
                    body.targetHorizontalDirectionList.Add(tempVectorHorizontal.normalized);
                    body.targetHorizontalDistanceList.Add(tempVectorHorizontal.magnitude);
                    // The dot product with the up direction (minus gravity) gives signed height
                    // above the core. With gravity (0,-1,0) and a target 3 units above the core,
                    // this is 3, which the default verticalDistanceMax of 2 rejects.
                    body.targetVerticalDistanceList.Add(Vector3.Dot(tempVector, -gravityForceDirection));
                }
            }
        }
        public CreatureAimTarget GetBestTarget(Vector3 targetDirection) {
            Vector3 gravityForceDirection = gravityForceController.forceDirection;
            // The requested direction is flattened the same way, so the angle test compares
            // horizontal bearings only.
            Vector3 targetDirectionTemp = Vector3.ProjectOnPlane(targetDirection, gravityForceDirection);

            int bestIndex = -1;
            // Starting at priority 0 means a target with negative priority can never pass the
            // check below.
            int bestPriority = 0;
            float bestAngleTemp = 360.0f;

            for (int i = 0; i < body.targetList.Count; i++) {
                // A target with lower priority than the current best is skipped. A higher one
                // replaces the best whatever its angle, because the angle comparison below applies
                // only at equal priority.
                if (body.targetList[i].priority < bestPriority) continue;
                if (body.targetHorizontalDistanceList[i] > body.targetList[i].horizontalDistanceMax) continue;
                if (body.targetHorizontalDistanceList[i] < body.targetList[i].horizontalDistanceMin) continue;
                if (body.targetVerticalDistanceList[i] > body.targetList[i].verticalDistanceMax) continue;
                if (body.targetVerticalDistanceList[i] < body.targetList[i].verticalDistanceMin) continue;
                float tempAngle = Vector3.Angle(body.targetHorizontalDirectionList[i], targetDirectionTemp);
                // Each target's own angleThreshold limits how far off the requested direction it
                // may lie.
                if (tempAngle > body.targetList[i].angleThreshold) continue;
                // At equal priority the smaller angle wins. On an exact tie the later entry
                // replaces the earlier one, since the test is strictly greater-than.
                if (body.targetList[i].priority == bestPriority && tempAngle > bestAngleTemp) continue;

                bestIndex = i;
                bestPriority = body.targetList[i].priority;
                bestAngleTemp = tempAngle;
            }
            // Returns null when no entry passes every window.
            return bestIndex < 0 ? null : body.targetList[bestIndex];
        }
        public bool GetBestTarget(Vector3 targetDirection, out CreatureAimTarget outTarget, out Vector3 outSpreadDirection) {
            outTarget = GetBestTarget(targetDirection);
            // Vector3.forward is the fallback spread direction when no target is found.
            outSpreadDirection = Vector3.forward;
            if (!outTarget) return false;

            // IndexOf returns the first list entry for this component. When two sensed colliders
            // share one component, the direction comes from that first entry.
            int index = body.targetList.IndexOf(outTarget);

            // The interpolation factor is spread over threshold, which is 20/160 = 0.125 with the
            // defaults. The result lies one eighth of the way from the target's bearing toward the
            // requested direction.
            outSpreadDirection = Vector3.Slerp(body.targetHorizontalDirectionList[index], targetDirection, outTarget.angleSpread / outTarget.angleThreshold);
            return true;
        }
    }
     
}
