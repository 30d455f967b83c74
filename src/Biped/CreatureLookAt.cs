/*
 * Turns the source transform toward the nearest other creature inside a distance and angle window
 * around this creature's core. Once no target has been in range for lostTargetTime, it turns
 * source back toward the core's forward. Tick picks the target with InRange, then calls either
 * LookAt, which refills a timer, or Restore, which counts it down. Both blend by slerp with a
 * fixed one-sixtieth step per tick. targetCreature persists across ticks, and TargetAngle reads
 * it.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureLookAt : CreatureComponent {
        public override CreatureComponentType ComponentType { get { return CreatureComponentType.CCT_LookAt; } }

        public CreatureCountChecker checker;
        public Transform source;
        public float xAngleRange;
        public float yMinAngleRange;
        public float yMaxAngleRange;
        public float toTargetDamp;
        public float toSourceDamp;
        public float minDistance;
        public float lostTargetTime;

        /// <summary>
        /// Keeps the last chosen creature after it leaves range; Tick uses it only when InRange
        /// passes again.
        /// </summary>
        public Creature targetCreature;
        float lostTargetTimer = 0;


        public override void Tick(int tickID) {
            base.Tick(tickID);

            // Without a checker, Tick returns before Restore, so source keeps its current
            // rotation.
            if (checker == null) {
                return;
            }

            bool find = false;

            if (checker.creatureCount != 0) {
                float distance = float.MaxValue;

                for (int i = 0; i < checker.creatureCount; ++i) {
                    Creature c = checker.GetCreature(i);
                    if (c == creature) continue;

                    if (InRange(c.ragdoll.corePart.transform)) {
                        float dis = Vector3.Distance(c.ragdoll.corePart.transform.position, creature.ragdoll.corePart.transform.position);
                        if (dis < distance) {
                            distance = dis;
                            targetCreature = c;
                        }
                    }
                }

                // If no creature qualified this tick, the previous target is tested here again.
                if (targetCreature && InRange(targetCreature.ragdoll.corePart.transform)) {
                    find = true;
                    LookAt(targetCreature.ragdoll.corePart.transform);
                }
            }
            if (!find) {
                Restore();
            }
        }

        /// <summary>
        /// Works in the core's local space. It rejects targets closer than minDistance, then
        /// compares the cosines of the horizontal and vertical angles to the configured ranges.
        /// With xAngleRange 60 the limit is cos 60° = 0.5, so a target in local direction (1,0,1)
        /// gives 0.707 and passes.
        /// </summary>
        public bool InRange(Transform target) {
            Transform tran = creature.ragdoll.corePart.transform;
            Vector3 targetDir = (target.position - tran.position);

            if (minDistance > targetDir.magnitude)
                return false;

            targetDir.Normalize();
            Vector3 forward = tran.forward;
            Vector3 tempTar = tran.InverseTransformDirection(targetDir);

            Vector3 xPlaneVector = new Vector3(tempTar.x, 0, tempTar.z);
            xPlaneVector.Normalize();
            float xAngle = Vector3.Dot(Vector3.forward, xPlaneVector);
            if (xAngle < Mathf.Cos(xAngleRange * Mathf.Deg2Rad)) {
                return false;
            }

            Vector3 yPlaneVector = new Vector3(0, tempTar.y, tempTar.z);
            yPlaneVector.Normalize();
            float yAngle = Vector3.Dot(Vector3.forward, yPlaneVector);
            // Targets above the core's local horizontal are tested against yMaxAngleRange, and
            // targets level with it or below against yMinAngleRange.
            if (yPlaneVector.y > 0) {
                if (yAngle < Mathf.Cos(yMaxAngleRange * Mathf.Deg2Rad)) {
                    return false;
                }
            } else if (yAngle < Mathf.Cos(yMinAngleRange * Mathf.Deg2Rad)) {
                return false;
            }

            return true;
        }

        public void LookAt(Transform target) {
            Transform tran = creature.ragdoll.corePart.transform;
            Vector3 targetDir = (target.position - tran.position);
            targetDir.Normalize();

            // The blend factor is toTargetDamp/60 per tick, so with toTargetDamp 6 source covers a
            // tenth of the remaining angle each tick.
            Vector3 result = Vector3.Slerp(source.forward,targetDir,toTargetDamp * TimeUtil.ONE_DIVIDED_BY_SIXTY);
            Vector3 upVector = tran.up;
            Quaternion hr = Quaternion.LookRotation(result, upVector);

            source.rotation = hr;
            // Refilled on every tick that has a target, so Restore begins turning back only after
            // lostTargetTime's worth of ticks without one.
            lostTargetTimer = lostTargetTime;
        }

        public void Restore() {
            // With lostTargetTime 0.5 the timer reaches zero after about 30 ticks and keeps
            // falling afterwards.
            lostTargetTimer -= TimeUtil.ONE_DIVIDED_BY_SIXTY;
            if (lostTargetTimer <= 0) {
                Transform tran = creature.ragdoll.corePart.transform;
                Vector3 result = Vector3.Slerp(source.forward, tran.forward, toSourceDamp * TimeUtil.ONE_DIVIDED_BY_SIXTY);
                Vector3 upVector = tran.up;
                Quaternion hr = Quaternion.LookRotation(result, upVector);

                source.rotation = hr;
            }
        }

        /// <summary>
        /// Returns the yaw in degrees of the direction to targetCreature, or of the core's forward
        /// when there is none. It flattens y and measures from world +z toward +x, so a direction
        /// of (1,0,1) gives 45.
        /// </summary>
        public float TargetAngle() {
            Vector3 direction = creature.ragdoll.corePart.transform.forward;
            if (targetCreature != null) {
                direction = targetCreature.ragdoll.corePart.transform.position -
                             creature.ragdoll.corePart.transform.position;
            }
            direction.y = 0;
            direction = direction.normalized;
            return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        }
    }
}
