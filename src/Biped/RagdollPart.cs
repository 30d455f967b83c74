/*
 * Wraps one rigidbody of a ragdoll with its solid colliders, joints and a history of recent
 * physics states. With authority, Tick copies the rigidbody's pose and velocities into state_ and
 * pushes them into the history. Without authority, Assign writes a received state onto the
 * rigidbody, makes it kinematic and records it. The position, rotation and velocity properties
 * read state_ or the history, not the rigidbody. The average properties compute their means at
 * most once per tick and cache them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class RagdollPart
    {
        public Ragdoll ragdoll;

        public Rigidbody rigidbody;

        public string nameId = "Ragdoll Part";

        public Transform transform;

        public List<Collider> colliderList;

        public List<ConfigurableJoint> connectedJointList = new List<ConfigurableJoint>();

        public ConfigurableJoint joint;

        [System.NonSerialized] public string tagName;

        /// <summary>
        /// This flag is static, so it is shared by every part. Each constructor overwrites it with
        /// Game.hasAuthority, so the most recently built part decides the value for all of them.
        /// </summary>
        public static bool gameAuthority = true;

        /// <summary>
        /// Holds up to COUNT_HISTORY (16) recorded states, starting from the default state.
        /// </summary>
        [System.NonSerialized]
        public RecordHistoryProperty<DeQuantizePhysStateData> history =
            new RecordHistoryProperty<DeQuantizePhysStateData>(
                COUNT_HISTORY,
                DeQuantizePhysStateData.def_);

        /// <summary>
        /// Holds the latest recorded or received state. The getters below read it, so it lags the
        /// rigidbody until Tick or Assign runs.
        /// </summary>
        [System.NonSerialized] public DeQuantizePhysStateData state_;
        /// <summary>
        /// Starts at -1 so the first read of an average always computes it.
        /// </summary>
        private int avgTick = -1;
        

        private Vector3 lastAvgPos = Vector3.zero;
        private Vector3 lastAvgVel = Vector3.zero;
        private Vector3 lastAngVelocity = Vector3.zero;

        public bool leashAttached = false;

        public RagdollPart(Ragdoll rd, string nI, Rigidbody rb)
        {
            this.ragdoll = rd;
            this.nameId = nI;
            this.rigidbody = rb;
            this.transform = rb.transform;
            this.colliderList = new List<Collider>();
            // Only colliders that are not triggers and whose GameObject is active at construction
            // are kept. Colliders activated later are not added.
            var cs = rb.transform.GetComponentsInChildren<Collider>();
            foreach (var c in cs)
            {
                if (!c.isTrigger)
                {
                    if (c.gameObject.activeInHierarchy)
                        this.colliderList.Add(c);
                }
            }

            gameAuthority = Game.hasAuthority;
            this.tagName = rb.tag;
            ccl = rb.GetComponent<CollisionCollector>();
        }


        public const int COUNT_HISTORY = 16;

        public CollisionCollector ccl;

        #region SIMPLE_PLAYFAB_FRAME

        /// <summary>
        /// Computes all three means in one pass over the history and stamps the tick. For example,
        /// recorded positions (0,0,0) and (2,0,0) average to (1,0,0).
        /// </summary>
        private void CalcAvg()
        {
            avgTick = TimeCounter.TickID;
            lastAvgPos = Vector3.zero;
            lastAvgVel = Vector3.zero;
            lastAngVelocity = Vector3.zero;
            for (int i = 0; i < history.Count; ++i)
            {
                lastAvgPos += history.IndexV(i).position;
                lastAvgVel += history.IndexV(i).velocity;
                lastAngVelocity += history.IndexV(i).angularVelocity;
            }

            lastAvgPos /= history.Count;
            lastAvgVel /= history.Count;
            lastAngVelocity /= history.Count;
        }

        /// <summary>
        /// Any of the three average getters recomputes once per tick, and the other two then reuse
        /// the cached values.
        /// </summary>
        public Vector3 AvgPos
        {
            get
            {
                if (TimeCounter.TickID != avgTick)
                {
                    CalcAvg();
                }

                return lastAvgPos;
            }
        }

        public Vector3 AvgVelocity
        {
            get
            {
                if (TimeCounter.TickID != avgTick)
                {
                    CalcAvg();
                }

                return lastAvgVel;
            }
        }

        public Vector3 AvgAngVelocity
        {
            get
            {
                if (TimeCounter.TickID != avgTick)
                {
                    CalcAvg();
                }

                return lastAngVelocity;
            }
        }

        #endregion

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            this.rigidbody.AddForce(force, mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            this.rigidbody.AddForceAtPosition(force, position, mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            this.rigidbody.AddRelativeForce(force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            this.rigidbody.AddTorque(torque, mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            this.rigidbody.AddRelativeTorque(torque, mode);
        }

        public void RecordPhyState()
        {
            // Assigning Value records state_ as the newest history entry. That entry is what Prev
            // and the averages read.
            history.Value = this.state_;
        }

        public void Tick()
        {
            // Without authority this does nothing, and state_ changes only through Assign.
            if (gameAuthority)
            {
                state_.position = rigidbody.position;
                state_.rotation = rigidbody.rotation;
                state_.velocity = rigidbody.velocity;
                state_.angularVelocity = rigidbody.angularVelocity;
                this.RecordPhyState();
            }
        }

        public Vector3 position => state_.position;

        public Vector3 prevPostion => history.Prev.position;

        public Quaternion rotation => state_.rotation;

        public Quaternion prevRotation => history.Prev.rotation;

        public Vector3 velocity => state_.velocity;

        public Vector3 prevVelocity => history.Prev.velocity;

        /// <summary>
        /// Returns the sum of the recorded velocities, not their mean. For example, 16 entries of
        /// (1,0,0) give (16,0,0), while AvgVelocity gives (1,0,0).
        /// </summary>
        public Vector3 forewardVelocity
        {
            get
            {
                Vector3 vel = Vector3.zero;
                for (int i = 0; i < history.Count; ++i)
                {
                    vel += history.IndexV(i).velocity;
                }

                return vel;
            }
        }

        public Vector3 angularVelocity => state_.angularVelocity;

        public void Assign(DeQuantizePhysStateData state)
        {
            this.state_ = state;
            rigidbody.position = state_.position;
            rigidbody.rotation = state_.rotation;
            rigidbody.velocity = state_.velocity;
            rigidbody.angularVelocity = state_.angularVelocity;
            // Once a state has been assigned, the body is made kinematic, so physics no longer
            // moves it and only Assign does.
            if (!rigidbody.isKinematic)
            {
                rigidbody.isKinematic = true;
            }

            // The state is recorded after being applied so the history and averages match what was
            // written.
            RecordPhyState();
        }
    }
}
