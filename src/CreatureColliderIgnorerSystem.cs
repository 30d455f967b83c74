/*
 * On each tick with game authority, applies every unhandled CreatureColliderIgnorer: each collider
 * in its ignoreList stops colliding with the core, leg and foot colliders of creatures whose type
 * and gender match. A component is marked handled once a creature has matched, so later ticks skip
 * it. A component with no matching creature stays unhandled and is retried on the next tick.
 */
using UnityEngine;
using Biped;

public class CreatureColliderIgnorerSystem : EntityLogicSystem
{
    public override void Init(ECS _ecs)
    {
        base.Init(_ecs);
    }

    public override EntitySystemType GetEntitySystemType()
    {
        return EntitySystemType.EST_CreatureColliderIgnorerSystem;
    }

    public override void Tick(int tickID)
    {
        var it = ECS.Current.GetComponentIterator(EntityComponentType.ECT_CreatureColliderIgnorer);
        // The gameAuthority check sits in the loop condition, so without authority no component is
        // processed at all.
        while (it.MoveNext() && EntitySystem.gameAuthority)
        {
            CreatureColliderIgnorer colliderIgnorer = it.Current as CreatureColliderIgnorer;
            if (colliderIgnorer && !colliderIgnorer.handled)
            {
                // The creature iteration restarts for each unhandled ignorer, so the work grows
                // with the number of ignorers times the number of creatures.
                var creatureIt = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
                while (creatureIt.MoveNext())
                {
                    Creature creature = creatureIt.Current as Creature;
                    if (creature != null)
                    {
                        if (creature.playerType == colliderIgnorer.creatureType)
                        {
						    // PG_Null matches creatures of any gender.
						    if(colliderIgnorer.creatureGender == PlayerGender.PG_Null || colliderIgnorer.creatureGender == creature.playerGender)
                            {
							
                                // Pairs every listed collider with each collider of the core part
                                // and of the left and right leg and foot ragdoll parts.
                                for (int i = 0; i < colliderIgnorer.ignoreList.Count; ++i)
                                {
                                    Collider col = colliderIgnorer.ignoreList[i];
                                    for (int j = 0; j < creature.core.corePart.colliderList.Count; ++j)
                                    {
                                        Physics.IgnoreCollision(col, creature.core.corePart.colliderList[j]);
                                    }
                                    for (int j = 0; j < creature.ragdoll.leftLegPart.colliderList.Count; ++j)
                                    {
                                        Physics.IgnoreCollision(col, creature.ragdoll.leftLegPart.colliderList[j]);
                                    }
                                    for (int j = 0; j < creature.ragdoll.rightLegPart.colliderList.Count; ++j)
                                    {
                                        Physics.IgnoreCollision(col, creature.ragdoll.rightLegPart.colliderList[j]);
                                    }
                                    for (int j = 0; j < creature.ragdoll.leftFootPart.colliderList.Count; ++j)
                                    {
                                        Physics.IgnoreCollision(col, creature.ragdoll.leftFootPart.colliderList[j]);
                                    }
                                    for (int j = 0; j < creature.ragdoll.rightFootPart.colliderList.Count; ++j)
                                    {
                                        Physics.IgnoreCollision(col, creature.ragdoll.rightFootPart.colliderList[j]);
                                    }
                                }

                                // handled is set inside the creature loop, so the remaining
                                // creatures in this same pass are still checked and also have
                                // their colliders ignored if they match.
                                colliderIgnorer.handled = true;
                            }
                        }
                    }
                }
            }
        }
    }
}
