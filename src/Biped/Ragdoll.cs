/*
 * Holds up to five RagdollPart objects, one per named child rigidbody, at fixed slots given by the
 * order of partNames, together with lists for the left limb, the right limb and all parts. Awake
 * registers a part for each direct-child rigidbody, then attaches every ConfigurableJoint found
 * both to the part of the same name and to the part of its connected body. The remaining methods
 * push forces, torques, moves, velocities and kinematic switches to one part, a group or every
 * slot, and derive a mass total and velocity averages over partList. Most loops over partList read
 * every slot, so they expect all five to be filled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class Ragdoll : EntityLogicComponent
    {
        /// <summary>
        /// Indexed by part id; AddPart fills a slot and RemovePart sets it back to null.
        /// </summary>
        public RagdollPart[] partList = new RagdollPart[5];

        private Dictionary<int, RagdollPart> partIdDict = new Dictionary<int, RagdollPart>();
        private Dictionary<int, List<RagdollPart>> partGroupIdDict = new Dictionary<int, List<RagdollPart>>();

        private List<int> partIdStoreList = new List<int>();
        private string[] partNames = new string[]
        {
        "CoreBody",
        "LeftLeg",
        "LeftFoot",
        "RightLeg",
        "RightFoot",
        };

        private List<RagdollPart> group_all = new List<RagdollPart>();
        private List<RagdollPart> group_limb_left = new List<RagdollPart>();
        private List<RagdollPart> group_limb_right = new List<RagdollPart>();

        /// <summary>
        /// Cached sum of rigidbody masses; AddPart and RemovePart set _totalMassChangedTag, and
        /// while it is set each totalMass read recomputes the sum.
        /// </summary>
        private float _totalMass;
        private bool _totalMassChangedTag;

        public float totalMass
        {
            get
            {
                if (_totalMassChangedTag)
                    RecalculateMass();

                return _totalMass;
            }
        }

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_Ragdoll; }
        }

        /// <summary>
        /// The index in partNames is the part id, e.g. "LeftFoot" gives 2; a name not in the table
        /// gives -1.
        /// </summary>
        private int GetPartIDByName(string name)
        {
            for (int i = 0; i < partNames.Length; i++)
            {
                if (partNames[i] == name)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns 1 for a left-limb name, 2 for a right-limb name and 0 otherwise; left names are
        /// checked first, so a name in both lists counts as left.
        /// </summary>
        private int GetPartGroupIdByName(string name)
        {
            for (int i = 0; i < Creature.NAME_GROUP_LIMB_L.Length; i++)
            {
                if (Creature.NAME_GROUP_LIMB_L[i] == name)
                    return 1;
            }

            for (int i = 0; i < Creature.NAME_GROUP_LIMB_R.Length; i++)
            {
                if (Creature.NAME_GROUP_LIMB_R[i] == name)
                    return 2;
            }

            return 0;
        }

        /// <summary>
        /// Linear search by nameId over every slot; returns null when no part matches.
        /// </summary>
        public RagdollPart GetPart(string partNameId)
        {
            foreach (var part in partList)
            {
                if (part.nameId == partNameId)
                    return part;
            }

            return null;
        }

        /// <summary>
        /// No range check: ids outside 0 to 4 throw from the array access, and a removed id returns
        /// null.
        /// </summary>
        public RagdollPart GetPart(int partId)
        {
            return partList[partId];
        }

        public RagdollPart[] GetAllParts()
        {
            return partList;
        }

        /// <summary>
        /// Names missing from partNames are ignored and return null, so only the five known names
        /// can become parts. Adding the same name twice replaces the slot, while the group lists
        /// keep both parts.
        /// </summary>
        public RagdollPart AddPart(string nameId, Rigidbody rb)
        {
            int partId = GetPartIDByName(nameId);
            if (partId < 0)
                return null;

            RagdollPart part = new RagdollPart(this, nameId, rb);
            partList[partId] = part;

            // Group 0 names go only into group_all below.
            int groupId = GetPartGroupIdByName(nameId);
            if (groupId == 2)
            {
                group_limb_right.Add(part);
            }
            else if (groupId == 1)
            {
                group_limb_left.Add(part);
            }

            group_all.Add(part);

            _totalMassChangedTag = true;

            return part;
        }

        public void RemovePart(int partId)
        {
            // Group membership is derived again from the stored name, so the part leaves the same
            // list AddPart put it in.
            int groupId = GetPartGroupIdByName(partList[partId].nameId);
            if (groupId == 2)
            {
                group_limb_right.Remove(partList[partId]);
            }
            else if (groupId == 1)
            {
                group_limb_left.Remove(partList[partId]);
            }

            group_all.Remove(partList[partId]);

            partList[partId] = null;

            _totalMassChangedTag = true;
        }

        /// <summary>
        /// Removes the first slot whose rigidbody matches and stops there.
        /// </summary>
        public void RemovePart(Rigidbody rb)
        {
            for (int i = 0; i < partList.Length; i++)
            {
                if (partList[i].rigidbody == rb)
                {
                    RemovePart(i);
                    break;
                }
            }
        }

        /// <summary>
        /// 0 is every part, 1 the left limb, 2 the right limb; any other id returns null, and the
        /// group methods that loop over the result then throw.
        /// </summary>
        private List<RagdollPart> GetPartGroup(int partGroupId)
        {
            switch (partGroupId)
            {
                case 0:
                    return group_all;
                case 1:
                    return group_limb_left;
                case 2:
                    return group_limb_right;

                default:
                    return null;
            }
        }

        /// <summary>
        /// The joint's GameObject name must equal a part's nameId; the joint becomes that part's
        /// own joint and is also listed on the part of its connected body, so each part knows its
        /// own joint and the joints attached to it.
        /// </summary>
        public void AddJoint(ConfigurableJoint configurableJoint)
        {
            GetPart(configurableJoint.name).joint = configurableJoint;
            GetPart(configurableJoint.connectedBody.name).connectedJointList.Add(configurableJoint);
        }

        public void RemoveJoint(ConfigurableJoint configurableJoint)
        {
            GetPart(configurableJoint.name).joint = null;
            GetPart(configurableJoint.connectedBody.name).connectedJointList.Remove(configurableJoint);
        }

        public void AddForce(int partId, Vector3 force, ForceMode mode = ForceMode.Force)
        {
            var ragdollPart = GetPart(partId);
            ragdollPart.AddForce(force, mode);
        }

        public void AddForceAtPosition(int partId, Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            var ragdollPart = GetPart(partId);
            ragdollPart.AddForceAtPosition(force, position, mode);
        }

        public void AddRelativeForce(int partId, Vector3 force, ForceMode mode = ForceMode.Force)
        {
            var ragdollPart = GetPart(partId);
            ragdollPart.AddRelativeForce(force, mode);
        }

        public void AddTorque(int partId, Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            var ragdollPart = GetPart(partId);
            ragdollPart.AddTorque(torque, mode);
        }

        public void AddRelativeTorque(int partId, Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            var ragdollPart = GetPart(partId);
            ragdollPart.AddRelativeTorque(torque, mode);
        }

        /// <summary>
        /// The same force goes to each part in the group, so the total grows with group size: group
        /// 0 with five parts receives five times the force.
        /// </summary>
        public void AddGroupForce(int partGroupId, Vector3 force, ForceMode mode = ForceMode.Force)
        {
            foreach (var part in GetPartGroup(partGroupId))
            {
                part.AddForce(force, mode);
            }
        }

        public void AddGroupForceAtPosition(int partGroupId, Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            foreach (var part in GetPartGroup(partGroupId))
            {
                part.AddForceAtPosition(force, position, mode);
            }
        }

        public void AddGroupRelativeForce(int partGroupId, Vector3 force, ForceMode mode = ForceMode.Force)
        {
            foreach (var part in GetPartGroup(partGroupId))
            {
                part.AddRelativeForce(force, mode);
            }
        }

        public void AddGroupTorque(int partGroupId, Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            foreach (var part in GetPartGroup(partGroupId))
            {
                part.AddTorque(torque, mode);
            }
        }

        public void AddGroupRelativeTorque(int partGroupId, Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            foreach (var part in GetPartGroup(partGroupId))
            {
                part.AddRelativeTorque(torque, mode);
            }
        }

        /// <summary>
        /// Shifts every part by one offset so the chosen part ends at targetPosition + offset and
        /// the pose is kept; e.g. part at (1,0,0), target (3,0,0) and offset (0,1,0) give a shift
        /// of (2,1,0) for all parts.
        /// </summary>
        public void MoveTo(int partId, Vector3 targetPosition, Vector3 offset)
        {
            var ragdollPart = GetPart(partId);
            if (ragdollPart == null)
                return;

            Vector3 positonOffset = targetPosition - ragdollPart.rigidbody.position + offset;
            foreach (var part in partList)
            {
                part.rigidbody.position += positonOffset;
            }
        }

        /// <summary>
        /// Same shift as MoveTo, but written to each GameObject's transform instead of the
        /// rigidbody position.
        /// </summary>
        public void TransformMoveTo(int partId, Vector3 targetPosition, Vector3 offset)
        {
            var ragdollPart = GetPart(partId);
            if (ragdollPart == null)
                return;

            Vector3 positonOffset = targetPosition - ragdollPart.rigidbody.position + offset;
            foreach (var part in partList)
            {
                part.rigidbody.gameObject.transform.position += positonOffset;
            }
        }

        public void Move(Vector3 positionShift)
        {
            foreach (var part in partList)
            {
                part.rigidbody.position += positionShift;
            }
        }

        /// <summary>
        /// Sums the rigidbody mass of every slot from zero.
        /// </summary>
        private void RecalculateMass()
        {
            _totalMass = 0;
            foreach (var part in partList)
            {
                _totalMass += part.rigidbody.mass;
            }
        }

        /// <summary>
        /// Plain average of the stored state_ velocities over all slots, not of the rigidbody
        /// velocities, with every part weighted equally whatever its mass.
        /// </summary>
        public Vector3 Velocity
        {
            get
            {
                RagdollPart[] parts = GetAllParts();

                Vector3 velocity = Vector3.zero;
                for (int i = 0; i < parts.Length; i++)
                    velocity += parts[i].state_.velocity;

                return velocity / parts.Length;
            }

            // Every part's stored state takes the value, but only non-kinematic rigidbodies have
            // their physics velocity set.
            set
            {
                RagdollPart[] parts = GetAllParts();
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i].state_.velocity = value;

                    if (!parts[i].rigidbody.isKinematic)
                        parts[i].rigidbody.velocity = value;
                }
            }
        }

        public Vector3 AngularVelocity
        {
            get
            {
                RagdollPart[] parts = GetAllParts();

                Vector3 angularVelocity = Vector3.zero;
                for (int i = 0; i < parts.Length; i++)
                    angularVelocity += parts[i].state_.angularVelocity;

                return angularVelocity / parts.Length;
            }

            set
            {
                RagdollPart[] parts = GetAllParts();
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i].state_.angularVelocity = value;

                    if (!parts[i].rigidbody.isKinematic)
                        parts[i].rigidbody.angularVelocity = value;
                }
            }
        }

        /// <summary>
        /// The local partList is the group list and hides the field of the same name.
        /// </summary>
        public void EnableGravity(int groupId, bool enable)
        {
            var partList = GetPartGroup(groupId);
            for (int i = 0; i < partList.Count; i++)
                partList[i].rigidbody.useGravity = enable;
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            // Copies this component's gameAuthority into a static on RagdollPart, so every part
            // sees the value set by the most recent Init of any Ragdoll.
            RagdollPart.gameAuthority = gameAuthority;
        }

        public override void Tick(int tickID)
        {
            for (int i = 0; i < partList.Length; i++)
            {
                partList[i].Tick();
            }
        }

        /// <summary>
        /// Only rigidbodies whose parent is this transform become parts; joints are attached in a
        /// second pass so that every part exists before AddJoint looks parts up by name.
        /// </summary>
        public void Awake()
        {
            var rbs = GetComponentsInChildren<Rigidbody>();
            foreach (var rb in rbs)
            {
                if(rb.transform.parent == transform)
                    AddPart(rb.name, rb);
            }

            foreach (var rb in rbs)
            {
                ConfigurableJoint configurableJoint = rb.GetComponent<ConfigurableJoint>();
                if (configurableJoint)
                    AddJoint(configurableJoint);
            }
        }

        /// <summary>
        /// Mean distance between each slot's rigidbody position and the matching ShadowRagdoll
        /// part, pairing slots 0 to 4 with core, left leg, left foot, right leg and right foot.
        /// </summary>
        public float Distance(ShadowRagdoll ragdoll)
        {
            return (0
                + Vector3.Distance(partList[0].rigidbody.position, ragdoll.core.position)
                + Vector3.Distance(partList[1].rigidbody.position, ragdoll.leftLeg.position)
                + Vector3.Distance(partList[2].rigidbody.position, ragdoll.leftFoot.position)
                + Vector3.Distance(partList[3].rigidbody.position, ragdoll.rightLeg.position)
                + Vector3.Distance(partList[4].rigidbody.position, ragdoll.rightFoot.position)) / partList.Length;
        }

        /// <summary>
        /// Pause makes every rigidbody kinematic; Resume leaves them kinematic when gameAuthority
        /// is false, so bodies simulate only when it is true.
        /// </summary>
        public void Pause()
        {
            for (int i = 0; i < partList.Length; i++)
                partList[i].rigidbody.isKinematic = true;
        }

        public void Resume()
        {
            for (int i = 0; i < partList.Length; i++)
                partList[i].rigidbody.isKinematic = !gameAuthority;
        }
    }
}
