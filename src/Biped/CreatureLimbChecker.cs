/*
 * Each authoritative tick, this component scans the contacts gathered by a CollisionCollector
 * (found on this object or a child) and counts the distinct foot colliders of creatures whose
 * limb's ground checker reports a foot contact. It keeps the matched limbs, the limbs that are new
 * since the previous scan, the creatures that own them, and a mask built from the entity ids of
 * player creatures among them. Only the limb count and that mask are networked: CaptureState packs
 * both into one int and RecvState unpacks them. On peers without authority the lists are never
 * filled, so only limbCount, GetPlayerIdx and GetPlayer reflect remote state. Init must run before
 * Tick so that the collector and the layer index are set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [StatusComponentAttribute(EntityComponentType.ECT_CreatureLimbChecker, StatusType.SimpleInt)]
    public class CreatureLimbChecker : EntityLogicComponent, INetComponent
    {
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CreatureLimbChecker; }
        }

        [System.NonSerialized]
        public float collisionAngleThreshold = 30;

        [System.NonSerialized]
        public Vector3 gravityDirection = Physics.gravity.normalized;

        [System.NonSerialized]
        public CollisionCollector collisionCollector;

        [System.NonSerialized]
        protected int creatureLayer;

        [ReadOnlyAttribute]
        public int limbCount;

        [System.NonSerialized]
        protected HistoryProperty<int> limbCountHistory = new HistoryProperty<int>(3);

        [System.NonSerialized]
        public List<CreatureLimb> limbList = new List<CreatureLimb>();

        /// <summary>
        /// Holds the limbs matched this scan that were not in limbList after the previous scan.
        /// </summary>
        [System.NonSerialized]
        public List<CreatureLimb> limbEnterList = new List<CreatureLimb>();

        [System.NonSerialized]
        public List<Creature> creatureList = new List<Creature>();

        [System.NonSerialized]
        protected List<Collider> limbCollisionColliderList = new List<Collider>();

        [System.NonSerialized]
        protected List<CreatureLimb> limbCollisionLimbList = new List<CreatureLimb>();

        /// <summary>
        /// Bitwise OR of the entity ids of player creatures in contact this scan; GetPlayerIdx and
        /// GetPlayer only test whether it is zero and whether bit 0x02 is set.
        /// </summary>
        protected int playerIDMask;

        [System.NonSerialized]
        protected int limbCollisionCount;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            collisionCollector = GetComponent<CollisionCollector>();
            if (!collisionCollector)
            {
                // Falls back to a child when the collector is not on this object; if neither has
                // one, the scan returns early every tick.
                collisionCollector = GetComponentInChildren<CollisionCollector>();
            }
            TypeCheck();
            // If no layer has this name, NameToLayer gives -1, so no collider passes the layer
            // test and the count stays 0.
            creatureLayer = LayerMask.NameToLayer("Creature");
        }

        public virtual void TypeCheck()
        {
        }
        
        public override void Tick(int tickID)
        {
            // Only the authority recounts; other peers get limbCount and the mask through
            // RecvState.
            if (this.gameAuthority)
            {
                CountFixedUpdate();
            }
        }

        /// <summary>
        /// Returns 0 with no player in contact, otherwise 2 if bit 0x02 is set, else 1. Example:
        /// mask 1 gives 1; mask 3 (ids 1 and 2 together) gives 2.
        /// </summary>
        public int GetPlayerIdx()
        {
            if(playerIDMask == 0)
            {
                return 0;
            }
            int index = 1;
            if((playerIDMask & 0x02) != 0)
            {
                index = 2;
            }
            return index;
        }

        public Creature GetPlayer()
        {
            if (playerIDMask == 0)
            {
                return null;
            }
            int index = 1;
            if ((playerIDMask & 0x02) != 0)
            {
                index = 2;
            }
            // Resolves the same choice as GetPlayerIdx into the Creature component of entity 1 or
            // 2.
            return ECS.Current.GetEntityComponent(new EntityID((uint)index), EntityComponentType.ECT_Creature) as Creature;
        }

        private void CountFixedUpdate()
        {
            if (collisionCollector == null)
            {
                return;
            }
            // All scratch lists are cleared so the results describe only this tick's contacts.
            limbCollisionCount = 0;
            limbCollisionLimbList.Clear();
            limbCollisionColliderList.Clear();
            creatureList.Clear();
            foreach (var kv in collisionCollector.collisionInfoDict)
            {
                for (int i = 0; i < kv.Value.Count; ++i)
                {
                    CollisionInfo info = kv.Value[i];
                    if (info.collider == null)
                    {
                        continue;
                    }
                    // One collider can appear in several collision entries; skipping it here keeps
                    // each foot counted once.
                    if (limbCollisionColliderList.Contains(info.collider))
                    {
                        continue;
                    }
                    if (info.collider.gameObject.layer != creatureLayer)
                    {
                        continue;
                    }
                    // Only colliders registered as feet count; other body parts on the creature
                    // layer are ignored.
                    if(!PhysicsGlobalContext.Instance.footColliderMap.ContainsKey(info.collider))
                    {
                        continue;
                    }
                    Creature creature = null;
                    PhysicsGlobalContext.Instance.ColliderCreatureMap.TryGetValue(info.collider, out creature);
                    if (!creature)
                    {
                        continue;
                    }
                    for (int j = 0; j < creature.limbs.Length; ++j)
                    {
                        var tmpLimb = creature.limbs[j];
                        // Finds the limb whose foot rigidbody sits on the same GameObject as the
                        // touched collider.
                        if (tmpLimb.footPart.rigidbody.gameObject != info.collider.gameObject)
                        {
                            continue;
                        }
                        if(tmpLimb.groundChecker == null)
                        {
                            continue;
                        }
                        // A foot only counts while its own ground checker classifies the contact
                        // as a foot contact.
                        if(tmpLimb.groundChecker.contactType != GroundCheckerContactType.FOOT)
                        {
                            continue;
                        }
                        limbCollisionCount++;
                        limbCollisionColliderList.Add(info.collider);
                        limbCollisionLimbList.Add(tmpLimb);
                        // A creature touching with several feet adds to the count once per foot
                        // but appears in creatureList only once.
                        if (creatureList.Contains(creature))
                        {
                            break;
                        }
                        creatureList.Add(creature);
                        break;
                    }
                }
            }
            limbCountHistory.Value = limbCollisionCount;
            limbCount = limbCollisionCount;

            // Must run before limbList is overwritten, because it compares this scan's limbs
            // against the previous scan's limbs.
            limbEnterList.Clear();
            for(int i = 0; i < limbCollisionLimbList.Count; ++i)
            {
                if(!limbList.Contains(limbCollisionLimbList[i]))
                {
                    limbEnterList.Add(limbCollisionLimbList[i]);
                }
            }
            limbList.Clear();
            limbList.AddRange(limbCollisionLimbList);
            // Rebuilt from zero so players that stopped touching drop out of the mask.
            playerIDMask = 0;
            for(int i = 0; i < creatureList.Count; ++i)
            {
                if(creatureList[i].IsPlayer)
                {
                    playerIDMask |= (int)creatureList[i].entityID.id;
                }
            }
        }

        public void SetCollisionAngleThreshold(float targetCollisionAngleThreshold)
        {
            // Negative thresholds are clamped to zero.
            collisionAngleThreshold = Mathf.Max(targetCollisionAngleThreshold, 0);
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState result = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            // The count sits in the low 16 bits and the mask above them. Example: count 3 with
            // mask 2 gives 3 | 0x20000 = 131075.
            result.simpleValue = limbCount | (playerIDMask << 16);
            return result;
        }
        public override void RecvState(INetState instate, int remoteTick)
        {
            SimpleIntState intState = instate as SimpleIntState;
            // Reverses the packing: 131075 gives count 3, and (131075 & 0xFFFF0000) >> 16 gives
            // mask 2.
            limbCount = intState.simpleValue & 0xFFFF;
            playerIDMask = (int)((intState.simpleValue & 0xFFFF0000) >> 16);
        }
        public void ApplyState(INetState instate, int remoteTick)
        {
            // Applying a state is the same as receiving one.
            RecvState(instate, remoteTick);
        }
    }
}
