/*
 * A CreatureLimbChecker that, on each authority tick, rebuilds its limb lists from a
 * TriggerCollector found on itself or a child. It keeps creature-layer colliders registered as
 * feet, matches each one to the creature's limb whose foot rigidbody lives on that GameObject, and
 * records the matching limbs, their colliders, the distinct creatures, the count, the limbs that
 * are new since the last tick and a mask of player ids. Without authority, these values are not
 * updated here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_CreatureLimbTriggerChecker, StatusType.SimpleInt)]
    public class CreatureLimbTriggerChecker : CreatureLimbChecker
    {
        [NonSerialized]
        public TriggerCollector triggerCollector;
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CreatureLimbTriggerChecker; }
        }

        public override void Init(EntityID id, int tickID)
        {
            triggerCollector = GetComponent<TriggerCollector>();
            if (!triggerCollector)
            {
                triggerCollector = GetComponentInChildren<TriggerCollector>();
            }
            base.Init(id, tickID);
        }

        public override void TypeCheck()
        {
        }

        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                CountFixedUpdate();
            }
        }

        private void CountFixedUpdate()
        {
            if (triggerCollector == null) return;

            // Everything is cleared each tick so the lists describe only this tick's contacts.
            limbCollisionCount = 0;
            limbCollisionLimbList.Clear();
            limbCollisionColliderList.Clear();
            creatureList.Clear();

            if (triggerCollector.CollectCount > 0)
            {
                foreach (var trig in triggerCollector.currentTriggerInfoList)
                {
                    if (trig.triggerCol == null) continue;
                    // A collider reported more than once is counted once.
                    if (limbCollisionColliderList.Contains(trig.triggerCol)) continue;
                    if (trig.triggerCol.gameObject.layer != creatureLayer) continue;
                    if (!PhysicsGlobalContext.Instance.footColliderMap.ContainsKey(trig.triggerCol)) continue;
                    Creature sensedCreature = null;
                    PhysicsGlobalContext.Instance.ColliderCreatureMap.TryGetValue(trig.triggerCol, out sensedCreature);
                    if (!sensedCreature) continue;
                    // Example: both feet of one creature in contact give limbCollisionCount 2 but
                    // only one entry in creatureList. A foot collider that matches no limb of its
                    // creature is not counted.
                    for (int i = 0; i < sensedCreature.limbs.Length; i++)
                    {
                        CreatureLimb cl = sensedCreature.limbs[i];
                        if (cl.footPart.rigidbody.gameObject != trig.triggerCol.gameObject) continue;
                        //became limb
                        limbCollisionCount += 1;
                        limbCollisionColliderList.Add(trig.triggerCol);
                        limbCollisionLimbList.Add(cl);
                        if (creatureList.Contains(sensedCreature)) break;
                        creatureList.Add(sensedCreature);
                        break;
                    }
                }
            }

            limbCountHistory.Value = limbCollisionCount;
            limbCount = limbCollisionCount;

            //entered limb
            limbEnterList.Clear();
            // This must run before limbList is overwritten, because entered limbs are those
            // present now but absent from last tick's list.
            for (int i = 0; i < limbCollisionLimbList.Count; i++)
            {
                if (!limbList.Contains(limbCollisionLimbList[i]))
                {
                    limbEnterList.Add(limbCollisionLimbList[i]);
                }
            }

            //copy new limb list
            limbList.Clear();
            limbList.AddRange(limbCollisionLimbList);

            // Ids are OR'd as they are, not used as bit positions: ids 1 and 2 give a mask of 3.
            playerIDMask = 0;
            for (int i = 0; i < creatureList.Count; i++)
            {
                if (creatureList[i].IsPlayer)
                {
                    playerIDMask |= (int)creatureList[i].entityID.id;
                }
            }
        }
    }
}
