/*
 * Each tick, picks for the first and second player the nearest InteractiveUI in range and lets
 * those run their range logic, while every other active one runs its out-of-range logic. A first
 * pass over all components keeps one nearest candidate per player. A second pass dispatches
 * DoRangeTick or DoOutRangeTick. Only components in the area of interest are touched.
 */
using UnityEngine;

namespace Biped
{
	public class InteractiveUISystem : EntityLogicSystem
	{
		public override void Init(ECS _ecs)
		{
			base.Init(_ecs);
		}

		public override EntitySystemType GetEntitySystemType()
		{
			return EntitySystemType.EST_InteractiveUISystem;
		}

		public override void Tick(int tickID)
		{
			CreatureRegisterSystem creatureRegisterSystem = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
			Creature player1 = creatureRegisterSystem.GetCreatureByControllerType(PlayerControllerType.PLAYER_CONTROLLER_P1);
			Creature player2 = creatureRegisterSystem.GetCreatureByControllerType(PlayerControllerType.PLAYER_CONTROLLER_P2);
			InteractiveUI nearestUI1 = null;
			InteractiveUI nearestUI2 = null;
			float nearestDistance1 = float.MaxValue;
			float nearestDistance2 = float.MaxValue;
			ECS.EntityComponentIterator componentIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_InteractiveUI);
			while (componentIterator.MoveNext())
			{
				InteractiveUI candidate = componentIterator.Current as InteractiveUI;
				// Disabled components are never chosen, but if they are still aoiActive they
				// receive DoOutRangeTick in the second pass.
				if (!candidate.enabled || !candidate.aoiActive)
				{
					continue;
				}
				if (candidate.attractionTrans == null)
				{
					Debug.LogError("InteractiveUI:" + candidate.gameObject + " doesn't have an attract position");
					continue;
				}
				// When a player is absent, its distances fall back to the current best, which is
				// still float.MaxValue, so no candidate passes for that player.
				float distance1 = ((player1 != null) ? Vector3.Distance(player1.core.corePart.transform.position, candidate.attractionTrans.position) : nearestDistance1);
				float distance2 = ((player2 != null) ? Vector3.Distance(player2.core.corePart.transform.position, candidate.attractionTrans.position) : nearestDistance2);
				float horizontalDistance = ((player1 != null) ? player1.GetHorizontalDistance(0, candidate.attractionTrans.position) : nearestDistance1);
				float horizontalDistance2 = ((player2 != null) ? player2.GetHorizontalDistance(0, candidate.attractionTrans.position) : nearestDistance2);
				// Example: distance 3 accepts a core within 4.5 in a straight line and under 3
				// horizontally; the candidate closest by horizontal distance wins.
				if (distance1 < candidate.distance * 1.5f && horizontalDistance < candidate.distance && horizontalDistance < nearestDistance1)
				{
					nearestDistance1 = horizontalDistance;
					nearestUI1 = candidate;
				}
				if (distance2 < candidate.distance * 1.5f && horizontalDistance2 < candidate.distance && horizontalDistance2 < nearestDistance2)
				{
					nearestDistance2 = horizontalDistance2;
					nearestUI2 = candidate;
				}
			}
			componentIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_InteractiveUI);
			while (componentIterator.MoveNext())
			{
				InteractiveUI interactiveUI = componentIterator.Current as InteractiveUI;
				if (interactiveUI.aoiActive)
				{
					// A component nearest to both players still gets only one DoRangeTick.
					if (interactiveUI == nearestUI1 || interactiveUI == nearestUI2)
					{
						interactiveUI.DoRangeTick();
					}
					else
					{
						interactiveUI.DoOutRangeTick();
					}
				}
			}
		}
	}
}
