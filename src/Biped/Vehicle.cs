/*
 * Gathers a vehicle's parts at Init and moves them as one. The frame Rigidbody is frameRig's, or
 * this object's own. Every other Rigidbody below is stored with its offset from the frame and its
 * local Euler angles. The Velocity, Position, Rotation and AngularVelocity setters write the frame
 * value to all parts using those offsets. Each entity tick forwards to the controller's
 * TickFixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class Vehicle : EntityLogicComponent
    {
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_Vehicle; }
        }

        [HideInInspector]
        public VehicleRespawn respawn;
        [HideInInspector]
        public AreaSensor sensor;
        [HideInInspector]
        public Rigidbody rigidBody;
        [HideInInspector]
        public Area driverArea;
        [HideInInspector]
        public IVehicleController controller;
        [HideInInspector]
        public List<Rigidbody> childParts = new List<Rigidbody>();
        private List<Vector3> childPartPos = new List<Vector3>();
        private List<Vector3> childPartRot = new List<Vector3>();

        public Transform frameRig;
        public CreatureAttachMaterial steerSeat;
        public CreatureAttachMaterial motorSeat;
        public VehicleValve steerValve;
        public VehicleValve motorValve;

        public int upSideDownFrame;



        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            controller = GetComponent<IVehicleController>();
            respawn = GetComponent<VehicleRespawn>();
            sensor = GetComponentInChildren<AreaSensor>();
            // VehicleArea is a kind of Area, so it fills the Area field.
            driverArea = GetComponentInChildren<VehicleArea>();

            rigidBody = frameRig == null ? GetComponent<Rigidbody>() : frameRig.GetComponent<Rigidbody>();


            // GetComponentsInChildren includes this object, so the frame itself is skipped by the
            // reference check.
            var rigs = GetComponentsInChildren<Rigidbody>();
            for (int q = 0; q < rigs.Length; q++)
            {
                if (rigs[q] != rigidBody)
                {
                    childParts.Add(rigs[q]);
                    // Offsets are world-space vectors taken at Init; the Position setter adds them
                    // unrotated.
                    childPartPos.Add(rigs[q].position - rigidBody.position);
                    // localEulerAngles is relative to each part's parent transform.
                    childPartRot.Add(rigs[q].transform.localEulerAngles);
                }
            }
        }

        public Vector3 Velocity
        {
            get
            {
                return rigidBody.velocity;
            }

            set
            {
                this.rigidBody.velocity = value;
                for (int q = 0; q < childParts.Count; q++)
                {
                    // Every part gets the frame's exact value.
                    childParts[q].velocity = value;
                }
            }
        }

        public Vector3 Position
        {
            get
            {
                return rigidBody.position;
            }

            set
            {
                this.rigidBody.position = value;
                for (int q = 0; q < childParts.Count; q++)
                {
                    childParts[q].position = value + childPartPos[q];
                }
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return rigidBody.rotation;
            }

            set
            {
                this.rigidBody.rotation = value;
                for (int q = 0; q < childParts.Count; q++)
                {
                    // Each part's rotation is the new frame rotation composed with its Init-time
                    // local Euler angles.
                    childParts[q].rotation = value * Quaternion.Euler(childPartRot[q]);
                }
            }
        }

        public Vector3 AngularVelocity
        {
            get
            {
                return rigidBody.angularVelocity;
            }

            set
            {
                this.rigidBody.angularVelocity = value;
                for (int q = 0; q < childParts.Count; q++)
                {
                    childParts[q].angularVelocity = value;
                }
            }
        }



        public override void Tick(int tickID)
        {
            base.Tick(tickID);

            // Unity's null check: with no controller found at Init, the tick only runs the base
            // logic.
            if (controller)
            {
                controller.TickFixedUpdate();
            }
        }

    }
}
