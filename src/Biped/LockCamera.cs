/*
 * Lock-on camera for one owner creature. While nothing is locked, it trails the owner's core,
 * facing the owner's flattened forward. With autoFindCreature set, it then locks onto the first
 * other creature in the current level's list. Once locked, the heading points horizontally from
 * the owner to the locked creature. The camera then looks at a point between the two, blended by
 * lookAtWeight.
 */
using UnityEngine;

namespace Biped
{
    public class LockCamera : BaseCamera
    {
        public Creature owner;
        /// <summary>
        /// The owner's ragdoll core transform, set by AddCreature. LateUpdate does nothing while it
        /// is null.
        /// </summary>
        public Transform target;
        public Transform lockedTarget;

        public float distance = 10.0f;

        public float height = 10.0f;
        public float posDamping = 2.0f;

        public float rotationDamping = 3.0f;

        public bool autoFindCreature = true;

        public float lookAtWeight;

        private Vector3 cameraPos;

        private Vector3 currentForward;


        // Update is called once per frame
        void LateUpdate()
        {
            if (!target)
            {
                return;
            }

            if (lockedTarget == null)
            {
                Vector3 planarVelocity = target.forward;
                planarVelocity.y = 0;
                planarVelocity = planarVelocity.normalized;

                Quaternion wantedRotation = Quaternion.LookRotation(planarVelocity, Vector3.up);
                Quaternion realRotation = Quaternion.LookRotation(currentForward, Vector3.up);

                // Vector3.Slerp clamps its fraction. With rotationDamping 3 and dt 0.02, it moves
                // 6% of the way each frame.
                currentForward = Vector3.Slerp(currentForward, planarVelocity, rotationDamping * Time.deltaTime);


                cameraPos = target.position - currentForward * distance + height * Vector3.up;
                this.transform.position = cameraPos;
                this.transform.LookAt(target.position);


                // Searches only while unlocked, takes the first non-owner in list order, and takes
                // effect on the next frame. Nothing in this class clears lockedTarget afterwards.
                if (autoFindCreature && Level.CurLevel)
                {
                    for (int ii = 0; ii < Level.CurLevel.creatures.Count; ii++)
                    {
                        if (Level.CurLevel.creatures[ii] != this.owner)
                        {
                            this.lockedTarget = Level.CurLevel.creatures[ii].ragdoll.corePart.transform;
                            break;
                        }
                    }
                }
            }
            else
            {
                var lookAt = lockedTarget.position - target.position;
                lookAt.y = 0;
                lookAt = lookAt.normalized;

                Quaternion wantedRotation = Quaternion.LookRotation(lookAt, Vector3.up);
                Quaternion realRotation = Quaternion.LookRotation(currentForward, Vector3.up);

                currentForward = Vector3.Slerp(currentForward, lookAt, rotationDamping * Time.deltaTime);

                // A lookAtWeight of 0 aims at the owner, 1 aims at the locked creature, and 0.5
                // aims at their midpoint.
                var center = Vector3.Lerp(target.position, lockedTarget.position, this.lookAtWeight);
                cameraPos = center - currentForward * distance + height * Vector3.up;
                this.transform.position = cameraPos;
                this.transform.LookAt(center);
            }
        }

        public override void AddCreature(Creature creature)
        {
            base.AddCreature(creature);
            // The creature must have a ragdoll with a core part. Calling this again retargets the
            // camera to the new creature.
            this.target = creature.ragdoll.corePart.transform;
            this.owner = creature;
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
