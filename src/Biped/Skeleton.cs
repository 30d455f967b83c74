/*
 * Builds a graph from a rigged hierarchy: one part per child Rigidbody and one joint per
 * ConfigurableJoint, each joint linking its own part to the part of its connected body. Parts can
 * be found by name, by int id and by group id, but the id and group maps fill only through
 * RegisterPart and RegisterPartGroup. The walks in GetConnectedParts and Align go both up (a
 * part's own joint) and down (joints that point at the part). They use each part's
 * iterationAccessTag as a visited flag and clear every flag before they start. Total mass is
 * cached behind a dirty flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class Skeleton : EntityLogicComponent
    {
        private List<SkeletonPart> partList = new List<SkeletonPart>();
        private Dictionary<int, SkeletonPart> partIdDict = new Dictionary<int, SkeletonPart>();
        private Dictionary<int, List<SkeletonPart>> partGroupIdDict = new Dictionary<int, List<SkeletonPart>>();

        /// <summary>
        /// Scratch list of keys to delete after a dictionary loop, because entries cannot be
        /// removed while the dictionary is enumerated. It is cleared after each use.
        /// </summary>
        private List<int> partIdStoreList = new List<int>();

        private float _totalMass;
        public float totalMass
        {
            get
            {
                // AddPart and RemovePart set the flag, and while it is set each read sums the
                // rigidbody masses again.
                if (_totalMassChangedTag) { RecalculateMass(); }
                return _totalMass;
            }
        }
        private bool _totalMassChangedTag = false;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_Skeleton; }
        }

        /// <summary>
        /// Linear scan that returns the first part with this name, so when rigidbody names repeat,
        /// later parts cannot be found by name.
        /// </summary>
        public SkeletonPart GetPart(string partNameId)
        {
            foreach (SkeletonPart part in partList)
            {
                if (part.nameId == partNameId)
                {
                    return part;
                }
            }
            return null;
        }

        public SkeletonPart GetPart(int partId)
        {
            if (partIdDict.ContainsKey(partId))
            {
                return partIdDict[partId];
            }
            return null;
        }

        public List<SkeletonPart> GetPartGroup(int partGroupId)
        {
            if (partGroupIdDict.ContainsKey(partGroupId))
            {
                return partGroupIdDict[partGroupId];
            }
            return null;
        }

        // Recurse get connected parts
        public List<SkeletonPart> GetConnectedParts(string partNameId)
        {
            return GetConnectedParts(GetPart(partNameId));
        }

        /// <summary>
        /// Step counter shared by the recursive walk. Once it reaches 100 the walk logs and stops,
        /// so at most 99 parts are returned even from a larger skeleton.
        /// </summary>
        int curCount = 0;
        public List<SkeletonPart> GetConnectedParts(SkeletonPart sP)
        {
            if (sP == null)
            {
                return null;
            }
            curCount = 0;
            List<SkeletonPart> partList = new List<SkeletonPart>();
            // Visited flags left by an earlier walk or Align are cleared first; without this,
            // those parts would be skipped.
            IterationTagReset();
            GetConnectedPartsIterate(sP, partList);
            return partList;
        }

        /// <summary>
        /// Depth-first walk that adds each part once. It goes up through the part's own joint and
        /// down through every joint naming this part as its connected part.
        /// </summary>
        private void GetConnectedPartsIterate(SkeletonPart sP, List<SkeletonPart> connecterPartList)
        {
            if (sP.iterationAccessTag)
            {
                return;
            }
            else
            {
                curCount++;
                if (curCount >= 100)
                {
                    Debug.Log("ITERATION ERROR");
                    return;
                }
                sP.iterationAccessTag = true;
                connecterPartList.Add(sP);
                // Follows the joint up to its connected part, when the joint has one.
                if (sP.joint != null && sP.joint.connectedPart != null && !sP.joint.connectedPart.iterationAccessTag)
                {
                    GetConnectedPartsIterate(sP.joint.connectedPart, connecterPartList);
                }
                foreach (SkeletonJoint joint in sP.connectedJointList)
                {
                    if (!joint.part.iterationAccessTag)
                    {
                        GetConnectedPartsIterate(joint.part, connecterPartList);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the internal list itself, so a caller that edits it changes the skeleton's parts
        /// without setting the mass flag.
        /// </summary>
        public List<SkeletonPart> GetAllParts()
        {
            return this.partList;
        }

        public SkeletonPart AddPart(string nameId, Rigidbody rb)
        {
            SkeletonPart part = new SkeletonPart(this, nameId, rb);
            partList.Add(part);
            _totalMassChangedTag = true;
            return part;
        }

        public void RemovePart(int partId)
        {
            RemovePart(GetPart(partId));
        }

        public void RemovePart(string nameId)
        {
            RemovePart(GetPart(nameId));
        }

        public void RemovePart(SkeletonPart rP)
        {
            SkeletonPart repP = rP;
            if (repP == null)
            {
                return;
            }
            if (repP.joint != null)
            {
                RemoveJoint(repP.joint);
            }
            // ToArray snapshots the list because RemoveJoint removes entries from
            // connectedJointList during this loop.
            foreach (SkeletonJoint joint in repP.connectedJointList.ToArray())
            {
                if (joint != null)
                {
                    RemoveJoint(joint);
                }
            }
            partList.Remove(repP);

            // Several ids may map to the same part, so matching keys are collected first and
            // removed after the loop.
            foreach (KeyValuePair<int, SkeletonPart> kvp in partIdDict)
            {
                if (kvp.Value == repP)
                {
                    partIdStoreList.Add(kvp.Key);
                }
            }
            foreach (int storePartId in partIdStoreList)
            {
                partIdDict.Remove(storePartId);
            }
            partIdStoreList.Clear();

            // Removing from a group's list is allowed while the dictionary is enumerated. A group
            // left empty has its key queued and deleted afterwards.
            foreach (KeyValuePair<int, List<SkeletonPart>> kvp in partGroupIdDict)
            {
                if (kvp.Value.Contains(repP))
                {
                    kvp.Value.Remove(repP);
                    if (kvp.Value.Count == 0)
                    {
                        partIdStoreList.Add(kvp.Key);
                    }
                }
            }
            foreach (int storePartGroupId in partIdStoreList)
            {
                partGroupIdDict.Remove(storePartGroupId);
            }
            partIdStoreList.Clear();
            _totalMassChangedTag = true;
        }

        /// <summary>
        /// Maps the id to the part with this name, and with duplicate names the last match wins. If
        /// no part has the name, any old mapping is removed, so the id then resolves to null.
        /// </summary>
        public void RegisterPart(string partNameId, int partId)
        {
            bool register = false;
            for (int i = 0; i < partList.Count; i++)
            {
                if (partList[i].nameId == partNameId)
                {
                    register = true;
                    partIdDict[partId] = partList[i];
                }
            }
            if (!register)
            {
                partIdDict.Remove(partId);
            }
        }

        /// <summary>
        /// The first match creates or clears the group's list, so registering again replaces the
        /// old members. Each part matching each name is added in name order: names {A, B} where
        /// only A exists give [A], and a name listed twice adds its part twice. With no matches at
        /// all, the group is removed.
        /// </summary>
        public void RegisterPartGroup(string[] partNameIds, int partGroupId)
        {
            bool bRegister = false;
            for (int j = 0; j < partNameIds.Length; j++)
            {
                for (int i = 0; i < partList.Count; i++)
                {
                    if (partList[i].nameId == partNameIds[j])
                    {
                        if (!bRegister)
                        {
                            if (!partGroupIdDict.ContainsKey(partGroupId) || partGroupIdDict[partGroupId] == null)
                            {
                                partGroupIdDict[partGroupId] = new List<SkeletonPart>();
                            }
                            partGroupIdDict[partGroupId].Clear();
                            bRegister = true;
                        }
                        partGroupIdDict[partGroupId].Add(partList[i]);
                    }
                }
            }
            if (!bRegister)
            {
                partGroupIdDict.Remove(partGroupId);
            }
        }

        /// <summary>
        /// nameId must name an existing part, since joint.part is dereferenced; the new joint
        /// replaces that part's own joint link.
        /// </summary>
        public void AddJoint(string nameId, ConfigurableJoint configurableJoint)
        {
            SkeletonJoint joint = new SkeletonJoint(this, nameId, configurableJoint);
            joint.part.joint = joint;
            if (joint.connectedPart != null)
            {
                joint.connectedPart.connectedJointList.Add(joint);
            }
        }

        /// <summary>
        /// Unlinks the joint in both directions and leaves the ConfigurableJoint component
        /// untouched.
        /// </summary>
        public void RemoveJoint(SkeletonJoint sJ)
        {
            sJ.part.joint = null;
            if (sJ.connectedPart != null)
            {
                sJ.connectedPart.connectedJointList.Remove(sJ);
            }
        }

        public void RemoveAllJoint()
        {
            foreach (SkeletonPart part in partList)
            {
                part.joint = null;
                part.connectedJointList.Clear();
            }
        }

        /// <summary>
        /// Unknown ids are ignored here, while the part overload expects a non-null part.
        /// </summary>
        public void Align(int partId)
        {
            SkeletonPart sP = GetPart(partId);
            if (sP != null)
            {
                Align(sP);
            }
        }

        /// <summary>
        /// sP keeps its position, and every part reachable from it is moved to sit on its joints
        /// relative to it.
        /// </summary>
        public void Align(SkeletonPart sP)
        {
            IterationTagReset();
            AlignPartIterate(sP);
        }

        private void AlignPartIterate(SkeletonPart sP)
        {
            if (sP.iterationAccessTag)
            {
                return;
            }
            else
            {
                sP.iterationAccessTag = true;
                // Walking up, the connected part is moved to fit this part; walking down, each
                // child part is moved to fit this one. Either way the part already placed stays
                // fixed.
                if (sP.joint != null && sP.joint.connectedPart != null && !sP.joint.connectedPart.iterationAccessTag)
                {
                    AlignJointConnectedPart(sP.joint);
                    AlignPartIterate(sP.joint.connectedPart);
                }
                foreach (SkeletonJoint joint in sP.connectedJointList)
                {
                    if (!joint.part.iterationAccessTag)
                    {
                        AlignJointPart(joint);
                        AlignPartIterate(joint.part);
                    }
                }
            }
        }

        public void AlignJointPart(SkeletonJoint sJ)
        {
            AlignJointOffsetCalculate(sJ);
            sJ.position = sJ.connectedPart.transformInfo.position - sJ.connectedPartOffset;
            sJ.part.transformInfo.position = sJ.position + sJ.partOffset;
        }

        public void AlignJointConnectedPart(SkeletonJoint sJ)
        {
            AlignJointOffsetCalculate(sJ);
            sJ.position = sJ.part.transformInfo.position - sJ.partOffset;
            sJ.connectedPart.transformInfo.position = sJ.position + sJ.connectedPartOffset;
        }

        /// <summary>
        /// Each offset runs from the joint to a part centre: the local anchor rotated into world
        /// space, then negated. Example with identity rotations: a part at the origin with anchor
        /// (0,1,0) puts the joint at (0,1,0), and a connected anchor of (0,-1,0) places the
        /// connected part at (0,2,0).
        /// </summary>
        private void AlignJointOffsetCalculate(SkeletonJoint sJ)
        {
            sJ.connectedPartOffset = -(sJ.connectedPart.transformInfo.rotation * sJ.connectedAnchor);
            sJ.partOffset = -(sJ.part.transformInfo.rotation * sJ.anchor);
        }

        private void IterationTagReset()
        {
            foreach (SkeletonPart part in partList)
            {
                part.iterationAccessTag = false;
            }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // All parts are added before any joint, because SkeletonJoint looks up both its part
            // and its connected body's part by rigidbody name.
            Rigidbody[] rbs = GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rb in rbs)
            {
                AddPart(rb.name, rb);
            }
            foreach (Rigidbody rb in rbs)
            {
                ConfigurableJoint joint = rb.GetComponent<ConfigurableJoint>();
                if (joint)
                {
                    AddJoint(rb.name, joint);
                }
            }
        }

        public override void Tick(int tickID)
        {
            for (int i = 0; i < partList.Count; i++)
            {
                // Unity's == treats a destroyed component as null, so joints whose
                // ConfigurableJoint was destroyed are unlinked here.
                if (partList[i].joint != null && partList[i].joint.configurableJoint == null)
                {
                    RemoveJoint(partList[i].joint);
                }
            }
        }

        private void RecalculateMass()
        {
            _totalMass = 0;
            foreach (SkeletonPart part in partList)
            {
                _totalMass += part.rigidbody.mass;
            }
        }

        /// <summary>
        /// Draws debug lines from each part to its joint and on to the connected part, and they
        /// stay visible for duration seconds.
        /// </summary>
        public void Draw(Color color, float duration)
        {
            foreach (SkeletonPart part in partList)
            {
                if (part.joint != null)
                {
                    Debug.DrawLine(part.transformInfo.position, part.joint.position, color, duration);
                    if (part.joint.connectedPart != null)
                    {
                        Debug.DrawLine(part.joint.position, part.joint.connectedPart.transformInfo.position, color, duration);
                    }
                }
            }
        }
    }
}
