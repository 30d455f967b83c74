/*
 * Turns an attach point's model each frame to face its connected creature. Through swingSoundTag
 * it also tells SimpleSingleLeashEffect whether swings on this point may play sounds. Awake needs
 * a Body/Graphics/Model child path.
 */
using UnityEngine;

namespace Biped
{
    public class SimpleSingleLeashPointEffect : MonoBehaviour
    {
        [Header("Swing Sound")]
        public bool swingSoundTag = true;

        [Header("Model")]
        [System.NonSerialized]
        public float pacmanSpinAngularStep = 5f;

        // Temporary
        [System.NonSerialized]
        public SimpleSingleLeashPoint point;

        // Temporary
        [System.NonSerialized]
        public Transform pacmanTrans;
        [System.NonSerialized]
        public SimpleSingleLeash leashRecord;

        // Logic
        private void Awake()
        {
            point = GetComponent<SimpleSingleLeashPoint>();
            pacmanTrans = transform.Find("Body").Find("Graphics").Find("Model");
        }

        private void Update()
        {
            // Pacman
            PacmanUpdate();

            // Record
            RecordUpdate();
        }

        private void PacmanUpdate()
        {
            if (!point || !pacmanTrans)
            {
                return;
            }

            // With no leash, the rest facing is the point's right axis with -forward as up. With a
            // leash, the direction to the creature is flattened onto the point's plane and turned
            // a quarter turn about -forward, and the model then rotates toward it by at most 5
            // degrees per frame.
            Quaternion targetRotation = Quaternion.LookRotation(transform.right, -transform.forward);
            if (point.connectLeash)
            {
                Vector3 targetForwardVector = Vector3.ProjectOnPlane(
                    point.connectLeash.info.creature.core.coreRig.position - point.rig.position, transform.forward);
                targetForwardVector = Vector3.Cross(targetForwardVector.normalized, -transform.forward);
                targetRotation = Quaternion.LookRotation(targetForwardVector.normalized, -transform.forward);
            }
            pacmanTrans.rotation = Quaternion.RotateTowards(pacmanTrans.rotation, targetRotation, pacmanSpinAngularStep);
        }

        private void RecordUpdate()
        {
            leashRecord = point.connectLeash;
        }
    }
}
