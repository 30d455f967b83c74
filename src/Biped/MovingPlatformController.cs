/*
 * Drives a wheeled platform by pushing its frame Rigidbody rather than spinning wheels. Each
 * TickFixedUpdate first points every front and back wheel along the valve directions set from
 * outside. It then ramps the shared force toward forceTarget. For each wheel group whose motor
 * flag is positive, while force is nonzero, it pushes the frame at the group's average wheel
 * position along the wheels' flattened heading.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class MovingPlatformController : IVehicleController
    {
        public Rigidbody frameRig;
        public List<Rigidbody> frontWheelRigList = new List<Rigidbody>();
        public List<Rigidbody> backWheelRigList = new List<Rigidbody>();

        public List<Collider> wheelColliderList = new List<Collider>();
        public List<Collider> frameColliderList = new List<Collider>();

        [System.NonSerialized]
        public List<Rigidbody> rigList = new List<Rigidbody>();

        public float startForce = 240f;
        [System.NonSerialized]
        public float force;
        [System.NonSerialized]
        public float forceTarget;

        [System.NonSerialized]
        public Vector3 frontValveForward = Vector3.zero;
        [System.NonSerialized]
        public Vector3 backValveForward = Vector3.zero;
        [System.NonSerialized]
        public float frontMotor;
        [System.NonSerialized]
        public float backMotor;

        public float fullAngle = 240;

        private void Awake()
        {
            forceTarget = startForce;

            // Each wheel collider is set to ignore each frame collider pair by pair; rigList
            // gathers every Rigidbody below, and frameRig falls back to this object's own.
            for (int q = 0; q < wheelColliderList.Count; q++)
            {
                for (int i = 0; i < frameColliderList.Count; i++)
                {
                    Physics.IgnoreCollision(wheelColliderList[q], frameColliderList[i], true);
                }
            }

            rigList.AddRange(GetComponentsInChildren<Rigidbody>());

            if (frameRig == null)
            {
                frameRig = GetComponent<Rigidbody>();
            }
        }



        public override void TickFixedUpdate()
        {
            UpdateWheelAngle();
            TruckFixedUpdate();
        }

        private void TruckFixedUpdate()
        {
            // Force rises by at most 4 per call but drops to a lower target at once; from 0 to the
            // default 240 takes 60 calls.
            if (forceTarget > force)
            {
                force = Mathf.MoveTowards(force, forceTarget, 4);
            }
            else
            {
                force = forceTarget;
            }



            // Both groups use the same force; a group's motor flag only switches its push on.
            if (frontMotor > 0 && Mathf.Abs(force) > 0.001f)
            {
                float forceRatio = 1f;

                Vector3 oriForce = Vector3.zero;
                Vector3 forcePoint = Vector3.zero;
                int motorCount = 0;
                for (int q = 0; q < frontWheelRigList.Count; q++)
                {
                    frontWheelRigList[q].angularDrag = 1f;
                    // The cross product of the wheel's right axis with world up is its heading
                    // flattened onto the horizontal plane; right = +X gives +Z.
                    var oF = Vector3.Cross(frontWheelRigList[q].transform.right, Vector3.up).normalized;
                    // Forces add per wheel, so two wheels at force 240 push the frame with 480 in
                    // total.
                    oriForce += oF * force * forceRatio;
                    forcePoint += frontWheelRigList[q].position;
                    motorCount += 1;
                }


                if (motorCount > 0)
                {
                    // Applied at the mean wheel position, so an off-centre push also turns the
                    // frame.
                    frameRig.AddForceAtPosition(oriForce, forcePoint / motorCount);

                    Debug.DrawRay(forcePoint / motorCount, oriForce * 0.02f, Color.red);
                }
            }

            if (backMotor > 0 && Mathf.Abs(force) > 0.001f)
            {
                float forceRatio = 1f;

                Vector3 oriForce = Vector3.zero;
                Vector3 forcePoint = Vector3.zero;
                int motorCount = 0;
                for (int q = 0; q < backWheelRigList.Count; q++)
                {
                    backWheelRigList[q].angularDrag = 1f;
                    var oF = Vector3.Cross(backWheelRigList[q].transform.right, Vector3.up).normalized;
                    oriForce += oF * force * forceRatio;
                    forcePoint += backWheelRigList[q].position;
                    motorCount += 1;
                }

                if (motorCount > 0)
                {
                    frameRig.AddForceAtPosition(oriForce, forcePoint / motorCount);
                    Debug.DrawRay(forcePoint / motorCount, oriForce * 0.02f, Color.blue);
                }
            }
        }



        public void UpdateWheelAngle()
        {
            for (int q = 0; q < frontWheelRigList.Count; q++)
            {
                // Each wheel's rotation is set outright to face the valve direction with world up,
                // not driven by torque.
                frontWheelRigList[q].rotation = Quaternion.LookRotation(frontValveForward, Vector3.up);

            }
            for (int q = 0; q < backWheelRigList.Count; q++)
            {
                backWheelRigList[q].rotation = Quaternion.LookRotation(backValveForward, Vector3.up);
            }

        }

        public void SetBackWheelForce(float backWheelForce)
        {
            // Sets the target of the one force value both groups use.
            forceTarget = backWheelForce;
        }
    }
}
