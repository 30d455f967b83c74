/*
 * Chase camera that follows one creature. Each LateUpdate derives a desired horizontal heading.
 * With useFootDir and exactly one limb moving, it uses that limb's pull direction; otherwise it
 * uses the ragdoll's horizontal velocity. The current heading then turns toward the desired one at
 * a capped rate or by damped slerp. The camera sits distance behind and height above a lagged copy
 * of the core rig position and looks at that point. AddCreature sets the target, and
 * MoveForwardDirection exposes the desired heading.
 */
using UnityEngine;

namespace Biped
{
    public class FollowCamera : BaseCamera
    {
        public enum OppsiteMode
        {
            USE_TARGET,
            USE_CURRENT_FORWARD,
            USE_OPPISTE_TARGET
        }

        /// <summary>
        /// Stays null until AddCreature runs; until then LateUpdate does nothing.
        /// </summary>
        public Creature target;
        private Transform coreRig;
        public float distance = 10.0f;

        public float height = 10.0f;
        public float posDamping = 2.0f;

        public float rotationDamping = 3.0f;

        /// <summary>
        /// Below this horizontal speed the velocity is ignored and the desired heading is kept.
        /// </summary>
        public float followSpeedThreshold = 1.0f;
        /// <summary>
        /// The desired heading only changes when the new direction differs from the current heading
        /// by more than this many degrees.
        /// </summary>
        public float followAngleThreshold = 90.0f;

        private Vector3 cameraPos;

        private Vector3 desiredForward = Vector3.forward;
        private Vector3 currentForward = Vector3.forward;

        /// <summary>
        /// Holds the current frame's horizontal speed, overwritten on each LateUpdate.
        /// </summary>
        public float avgSpeed;

        public float rotateSpeed;

        public OppsiteMode oppsiteMode;

        public bool useDamp;
        public float oppsiteRotateSpeed;

        public bool checkOppsite = true;

        public bool useFootDir;

        [Header("DebugView")]

        public bool debug;
        public float debugLineLen;


        void LateUpdate()
        {
            if (!target)
            {
                return;
            }

            float tmpRotateSpeed = this.rotateSpeed;

            // The XOR is true only when exactly one of the two limbs is in MOVE.
            if (useFootDir &&
                ((CreatureLimbMoveType)target.leftLimb.moveType == CreatureLimbMoveType.MOVE) ^
                ((CreatureLimbMoveType)target.rightLimb.moveType == CreatureLimbMoveType.MOVE))
            {
                CreatureLimb moveLimb = target.leftLimb;
                // When the left limb's move type is the enum's default value, the right limb's
                // pull direction is used instead.
                if ((CreatureLimbMoveType)target.leftLimb.moveType == default(CreatureLimbMoveType))
                {
                    moveLimb = target.rightLimb;
                }
                this.desiredForward = moveLimb.movePullDir;
            } else {
                Vector3 planarVelocity = target.localRagdoll.Velocity;
                planarVelocity.y = 0;
                avgSpeed = planarVelocity.magnitude;
                // 获取平均速度
                if (followSpeedThreshold > avgSpeed)
                {
                    // When moving slowly, the previous desired heading is reused, so the heading
                    // does not drift.
                    planarVelocity = this.desiredForward;
                }

                Vector3 velocityDir = planarVelocity.normalized;

                float bidirecCheck = Vector3.Dot(velocityDir, currentForward);

                // 移动方向与当前方向对立
                if (bidirecCheck < 0 && checkOppsite)
                {

                    switch (oppsiteMode)
                    {
                        case OppsiteMode.USE_TARGET:
                            tmpRotateSpeed = oppsiteRotateSpeed;
                            break;
                        case OppsiteMode.USE_OPPISTE_TARGET:
                            velocityDir = -velocityDir;
                            break;
                        case OppsiteMode.USE_CURRENT_FORWARD:
                            velocityDir = currentForward;
                            break;
                    }

                    bidirecCheck = Vector3.Dot(velocityDir, currentForward);
                }

                // A threshold of 90° gives cos ≈ 0, so an update happens only when the directions
                // are more than 90° apart. A threshold of 30° gives 0.866, so any turn over 30°
                // updates.
                if (bidirecCheck < Mathf.Cos(followAngleThreshold * Mathf.Deg2Rad))
                {
                    desiredForward = velocityDir;
                }
            }

            if (useDamp == false)
            {
                // angle holds a cosine. The heading turns rotateSpeed degrees per second; for
                // example, 180 × 0.02 s gives a 3.6° step. If desired is already within one step,
                // the code snaps to it; otherwise it rotates current toward desired by that step
                // around their cross axis.
                float angle = Vector3.Dot(desiredForward, currentForward);

                float cosAngle = Mathf.Cos(Time.deltaTime * tmpRotateSpeed * Mathf.Deg2Rad);
                if (angle > cosAngle)
                {
                    currentForward = desiredForward;
                }
                else
                {
                    Vector3 tmpAxis = Vector3.Cross(desiredForward, currentForward);
                    var angleAxis = Quaternion.AngleAxis(-Time.deltaTime * tmpRotateSpeed, tmpAxis);
                    currentForward = angleAxis * currentForward;
                }
            }
            else
            {
                // The slerp fraction is rotationDamping × dt, capped at 1 so that a long frame
                // lands exactly on the target.
                currentForward = Vector3.Slerp(currentForward, desiredForward, Mathf.Min(rotationDamping * Time.deltaTime, 1f));
            }
            currentForward.Normalize();

            // A lagged follow point. With posDamping 2 and dt 0.02, it closes 4% of the gap each
            // frame.
            cameraPos = Vector3.Lerp(cameraPos, coreRig.transform.position, Mathf.Min(posDamping * Time.deltaTime, 1f));
            this.transform.position = cameraPos - currentForward * distance + height * Vector3.up;
            this.transform.LookAt(cameraPos);

            if (debug)
            {
                // Green shows the current heading and red shows the desired heading, both drawn
                // from the rig.
                Debug.DrawLine(this.coreRig.position, this.coreRig.position + currentForward * debugLineLen, Color.green);
                Debug.DrawLine(this.coreRig.position, this.coreRig.position + desiredForward * debugLineLen, Color.red);
            }
        }

        public override void AddCreature(Creature creature)
        {
            base.AddCreature(creature);
            this.target = creature;
            // Replaces any previous target. The creature must have a ragdoll with a core part.
            this.coreRig = this.target.ragdoll.corePart.transform;
        }

        public override Vector3 MoveForwardDirection
        {
            get
            {
                return this.desiredForward;
            }
        }

        public override CameraMode SupportMode
        {
            get
            {
                return CameraMode.CM_1_1;
            }
        }
    }
}
