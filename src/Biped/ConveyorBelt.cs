/*
 * Drives one belt body so that, while it is flagged to move, it stays at its rest pose but is
 * swept each tick from a shifted pose back to that pose, either along its forward axis or as a
 * turn about Y. Init must run first: it finds the Rigidbody and records the rest pose, either in
 * world space or relative to parentTrans. Tick then applies one step, scaled by speed and
 * direction.
 */
using UnityEngine;

namespace Biped
{
    public class ConveyorBelt : MonoBehaviour
    {
        [Header("Basic")]
        public ConveyorBeltType type = ConveyorBeltType.LINEAR;
        public float speed = 0.0f;
        public int startDirection = 1;

        [Header("Constraint")]
        public Transform parentTrans = null;

        [System.NonSerialized]
        public float radius = 1.5f;

        [System.NonSerialized]
        public Rigidbody rig = null;

        [System.NonSerialized]
        public bool bodyMoveTag = false;


        [System.NonSerialized]
        public Vector3 originPos = Vector3.zero;

        [System.NonSerialized]
        public Quaternion originRot = Quaternion.identity;


        [System.NonSerialized]
        public int direction = 1;

        [System.NonSerialized]
        public Vector3 lastPos = Vector3.zero;

        [System.NonSerialized]
        public Quaternion lastRot = Quaternion.identity;


        /// <summary>
        /// Set by Init when parentTrans is given; it selects the branch that recomputes the rest
        /// pose from the parent on each tick.
        /// </summary>
        bool hasParent = false;

        public void Init()
        {
            rig = GetComponentInChildren<Rigidbody>();

            // Without a parent the rest pose is kept in world space. With one it is kept in parent
            // space so it follows the parent, and lastPos starts at the current world position so
            // the first tick sees no parent motion.
            if (!parentTrans)
            {
                originPos = rig.position;
                originRot = rig.rotation;
            }
            else
            {
                originPos = parentTrans.InverseTransformPoint(rig.position);
                originRot = Quaternion.Inverse(parentTrans.rotation) * rig.rotation;
                lastPos = rig.position;
                lastRot = rig.rotation;
                hasParent = true;
            }

            direction = startDirection;
        }

        public void Tick(int tickID)
        {
            BodyFixedUpdate();
        }

        void BodyFixedUpdate()
        {
            if (!bodyMoveTag)
                return;

            if (!hasParent)
            {
                if (type == ConveyorBeltType.LINEAR)
                {
                    // Step distance is speed × direction × TimeUtil.ONE_DIVIDED_BY_SIXTY; a
                    // negative direction reverses the offset, and zero speed gives no sweep.
                    Vector3 linearOffset = rig.transform.forward * speed * direction * TimeUtil.ONE_DIVIDED_BY_SIXTY;

                    // The body is placed behind its rest pose, and MovePosition then moves it back
                    // over the physics step. It ends where it started, while touching bodies see a
                    // forward motion of linearOffset.
                    rig.position = originPos - linearOffset;

                    rig.MovePosition(originPos);
                }
                else if (type == ConveyorBeltType.TURN)
                {
                    // The turn rate in radians is speed / radius, converted to degrees. For
                    // example, speed 1.5 with radius 1.5 is 1 rad, about 57.3 degrees, per unit of
                    // step time.
                    Quaternion angularOffset = Quaternion.Euler(0.0f, -speed * direction * (1.0f / radius) * Mathf.Rad2Deg * TimeUtil.ONE_DIVIDED_BY_SIXTY, 0.0f);

                    rig.rotation = Quaternion.Inverse(angularOffset) * originRot;

                    rig.MoveRotation(originRot);
                }
            }
            else
            {
                Vector3 worldPos = parentTrans.TransformPoint(originPos);

                Quaternion worldRot = parentTrans.rotation * originRot;

                // How far the parent moved the rest pose since the last tick. Adding it to the
                // sweep makes the body start from last tick's pose, so the swept motion also
                // includes the parent's movement; the parent's rotation change is not added.
                Vector3 lastParentPosOffset = worldPos - lastPos;

                Vector3 linearOffset = (type == ConveyorBeltType.LINEAR ? rig.transform.forward * speed * direction * TimeUtil.ONE_DIVIDED_BY_SIXTY : Vector3.zero) + lastParentPosOffset;

                Quaternion angularOffset = type == ConveyorBeltType.TURN ? Quaternion.Euler(0.0f, -speed * direction * (1.0f / radius) * Mathf.Rad2Deg * TimeUtil.ONE_DIVIDED_BY_SIXTY, 0.0f) : Quaternion.identity;

                rig.position = worldPos - linearOffset;

                rig.rotation = Quaternion.Inverse(angularOffset) * worldRot;

                rig.MovePosition(worldPos);

                rig.MoveRotation(worldRot);

                // Kept for the next tick's parent-motion offset.
                lastPos = worldPos;
                lastRot = worldRot;
            }
        }

        public void SetSpeed(float targetSpeed)
        {
            speed = targetSpeed;
        }

        public void SetDirection(int targetDirection)
        {
            if (direction == targetDirection)
                return;

            direction = targetDirection;
        }

        public void ReverseDirection()
        {
            // Negates this belt's own current direction, e.g. 1 becomes -1.
            SetDirection(-direction);
        }
    }
}
