/*
 * Each tick, decides for every sensed creature and every protector collider whether that collider
 * should ignore the creature's leg, foot and core colliders, and calls Physics.IgnoreCollision
 * only for pairs whose decision changed since the last tick. Per-creature bookkeeping lives in
 * unitList: a unit is created the first time a creature is sensed and is never removed, and the
 * two sense-flag lists run parallel to it by index. Pending decisions are cleared at the start of
 * the tick, set by every AOI-active protector that currently senses the creature, and then
 * compared with the decisions already applied. A pair therefore stays ignored only while some
 * protector still senses that creature.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// updates CreatureLimbSqueezeProtector EntityComponents
    /// </summary>
    public class CreatureLimbSqueezeProtectorSystem : EntityLogicSystem
    {
        [System.NonSerialized]
        public List<CreatureLimbSqueezeProtectorUnitInfo> unitList = new List<CreatureLimbSqueezeProtectorUnitInfo>();
        [System.NonSerialized]
        public List<bool> leftLimbSenseTagStoreList = new List<bool>();
        [System.NonSerialized]
        public List<bool> rightLimbSenseTagStoreList = new List<bool>();
        /// <summary>
        /// Sensed colliders on any other layer are skipped.
        /// </summary>
        public int creatureLayer = LayerMask.NameToLayer("Creature");

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_LimbSqueeseProtectorSystem;
        }

        public override void Tick(int tickID)
        {
            TotalFixedUpdate();
        }

        private void TotalFixedUpdate()
        {
            // Clearing every pending decision first means a pair that no protector sets again this
            // tick is released below.
            for (int i = 0; i < unitList.Count; i++)
            {
                for (int j = 0; j < unitList[i].colliderList.Count; j++)
                {
                    unitList[i].leftLimbIgnorePendingTagList[j] = false;
                    unitList[i].rightLimbIgnorePendingTagList[j] = false;
                    unitList[i].coreIgnorePendingTagList[j] = false;
                }
            }
            var itr = ECS.Current.GetComponentIterator(EntityComponentType.ECT_CreatureLimbSqueezeProtector);
            while (itr.MoveNext())
            {
                // An inactive protector adds nothing, so pairs it alone was holding become
                // collidable again.
                if (!itr.Current.aoiActive)
                {
                    continue;
                }
                // The sense flags are reset for each protector, so one protector seeing a left
                // foot and another seeing a right foot are never combined.
                for (int i = 0; i < unitList.Count; i++)
                {
                    leftLimbSenseTagStoreList[i] = false;
                    rightLimbSenseTagStoreList[i] = false;
                }
                var com = (CreatureLimbSqueezeProtector)itr.Current;
                foreach (var trigInfo in com.triggerCollector.currentTriggerInfoList)
                {
                    // A contact is kept only if it is a non-trigger collider on the creature layer
                    // and is either registered as a foot collider or named LeftLeg, RightLeg or
                    // CoreBody.
                    if (trigInfo.triggerCol.isTrigger)
                        continue;
                    if (trigInfo.triggerCol.gameObject.layer != creatureLayer)
                        continue;
                    if (!PhysicsGlobalContext.Instance.footColliderMap.ContainsKey(trigInfo.triggerCol)
                        && trigInfo.triggerCol.name != "LeftLeg" && trigInfo.triggerCol.name != "RightLeg" && trigInfo.triggerCol.name != "CoreBody")
                        continue;
                    Creature sensedCreature = null;
                    PhysicsGlobalContext.Instance.ColliderCreatureMap.TryGetValue(trigInfo.triggerCol, out sensedCreature);
                    if (!sensedCreature)
                        continue;
                    int creatureIndex = GetUnitIndex(sensedCreature);

                    // CoreBody marks both sides. A foot collider with any other name passes the
                    // filter but sets neither flag.
                    if (trigInfo.triggerCol.name == "LeftFoot" || trigInfo.triggerCol.name == "LeftLeg")
                    {
                        leftLimbSenseTagStoreList[creatureIndex] = true;
                    }
                    else if (trigInfo.triggerCol.name == "RightFoot" || trigInfo.triggerCol.name == "RightLeg")
                    {
                        rightLimbSenseTagStoreList[creatureIndex] = true;
                    }
                    else if (trigInfo.triggerCol.name == "CoreBody")
                    {
                        leftLimbSenseTagStoreList[creatureIndex] = true;
                        rightLimbSenseTagStoreList[creatureIndex] = true;
                    }

                    // The decisions are recomputed after each contact, using the flags gathered so
                    // far for this protector, and OR'd in so that a later contact can only add to
                    // them. Example with ignoreLimbTag false: LeftFoot alone ignores nothing; once
                    // RightLeg is also seen, the left, right and core pairs are all ignored for
                    // every listed collider.
                    foreach (var ignoreCol in com.ignoreColliderList)
                    {
                        int colliderIndex = unitList[creatureIndex].GetColliderIndex(ignoreCol);
                        unitList[creatureIndex].leftLimbIgnorePendingTagList[colliderIndex] |= (leftLimbSenseTagStoreList[creatureIndex] && (com.ignoreLimbTag || rightLimbSenseTagStoreList[creatureIndex]));
                        unitList[creatureIndex].rightLimbIgnorePendingTagList[colliderIndex] |= (rightLimbSenseTagStoreList[creatureIndex] && (com.ignoreLimbTag || leftLimbSenseTagStoreList[creatureIndex]));
                        unitList[creatureIndex].coreIgnorePendingTagList[colliderIndex] |= (leftLimbSenseTagStoreList[creatureIndex] && rightLimbSenseTagStoreList[creatureIndex]);
                    }
                }
            }
            // Only pairs whose decision differs from the applied one are sent to IgnoreCollision.
            // Each ragdoll part contributes only its first collider.
            for (int i = 0; i < unitList.Count; i++)
            {
                for (int j = 0; j < unitList[i].colliderList.Count; j++)
                {
                    if (unitList[i].leftLimbIgnoreTagList[j] != unitList[i].leftLimbIgnorePendingTagList[j])
                    {
                        unitList[i].leftLimbIgnoreTagList[j] = unitList[i].leftLimbIgnorePendingTagList[j];
                        Physics.IgnoreCollision(unitList[i].colliderList[j], unitList[i].creature.ragdoll.leftLegPart.colliderList[0], unitList[i].leftLimbIgnoreTagList[j]);
                        Physics.IgnoreCollision(unitList[i].colliderList[j], unitList[i].creature.ragdoll.leftFootPart.colliderList[0], unitList[i].leftLimbIgnoreTagList[j]);
                    }
                    if (unitList[i].rightLimbIgnoreTagList[j] != unitList[i].rightLimbIgnorePendingTagList[j])
                    {
                        unitList[i].rightLimbIgnoreTagList[j] = unitList[i].rightLimbIgnorePendingTagList[j];
                        Physics.IgnoreCollision(unitList[i].colliderList[j], unitList[i].creature.ragdoll.rightLegPart.colliderList[0], unitList[i].rightLimbIgnoreTagList[j]);
                        Physics.IgnoreCollision(unitList[i].colliderList[j], unitList[i].creature.ragdoll.rightFootPart.colliderList[0], unitList[i].rightLimbIgnoreTagList[j]);
                    }
                    if (unitList[i].coreIgnoreTagList[j] != unitList[i].coreIgnorePendingTagList[j])
                    {
                        unitList[i].coreIgnoreTagList[j] = unitList[i].coreIgnorePendingTagList[j];
                        Physics.IgnoreCollision(unitList[i].colliderList[j], unitList[i].creature.ragdoll.corePart.colliderList[0], unitList[i].coreIgnoreTagList[j]);
                    }
                }
            }
        }

        /// <summary>
        /// A linear search by creature; an unseen creature gets a new unit and matching false sense
        /// flags, so the three lists stay the same length.
        /// </summary>
        private int GetUnitIndex(Creature c)
        {
            for (int i = 0; i < unitList.Count; i++)
            {
                if (unitList[i].creature == c) return i;
            }
            CreatureLimbSqueezeProtectorUnitInfo newUnitInfo = new CreatureLimbSqueezeProtectorUnitInfo(c);
            unitList.Add(newUnitInfo);

            leftLimbSenseTagStoreList.Add(false);
            rightLimbSenseTagStoreList.Add(false);

            return unitList.Count - 1;
        }
    }

    /// <summary>
    /// The struct holds only list references, so writing through unitList[i].someList[j] changes
    /// the shared list even though unitList[i] yields a copy. Assigning one of the struct's own
    /// fields through that copy would be lost.
    /// </summary>
    public struct CreatureLimbSqueezeProtectorUnitInfo
    {
        public Creature creature;
        public List<Collider> colliderList;
        /// <summary>
        /// The lists without Pending hold the value last passed to IgnoreCollision; the Pending
        /// lists hold this tick's decision. All six run parallel to colliderList.
        /// </summary>
        public List<bool> leftLimbIgnoreTagList;
        public List<bool> rightLimbIgnoreTagList;
        public List<bool> coreIgnoreTagList;
        public List<bool> leftLimbIgnorePendingTagList;
        public List<bool> rightLimbIgnorePendingTagList;
        public List<bool> coreIgnorePendingTagList;

        public CreatureLimbSqueezeProtectorUnitInfo(Creature c)
        {
            creature = c;
            colliderList = new List<Collider>();
            leftLimbIgnoreTagList = new List<bool>();
            rightLimbIgnoreTagList = new List<bool>();
            coreIgnoreTagList = new List<bool>();
            leftLimbIgnorePendingTagList = new List<bool>();
            rightLimbIgnorePendingTagList = new List<bool>();
            coreIgnorePendingTagList = new List<bool>();
        }

        /// <summary>
        /// The first time a collider is seen it is appended with every flag false, which matches
        /// the default where it still collides with everything.
        /// </summary>
        public int GetColliderIndex(Collider c)
        {
            if (!colliderList.Contains(c))
            {
                colliderList.Add(c);
                leftLimbIgnoreTagList.Add(false);
                rightLimbIgnoreTagList.Add(false);
                coreIgnoreTagList.Add(false);
                leftLimbIgnorePendingTagList.Add(false);
                rightLimbIgnorePendingTagList.Add(false);
                coreIgnorePendingTagList.Add(false);
            }
            return colliderList.IndexOf(c);
        }
    }
}
