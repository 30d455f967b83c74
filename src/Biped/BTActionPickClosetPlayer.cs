/*
 * Finds the registered player whose core part is nearest to this NPC's core part and stores that
 * transform in the shared player variable. The scan over CreatureRegister.players runs on each
 * update.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/Utils")]
	public class BTActionPickClosetPlayer : BTBipedNPCAction
	{
		public SharedTransform player = new SharedTransform();
		public override void OnStart()
		{
			base.OnStart();
		}
		public override TaskStatus OnUpdate()
		{
			CreatureRegister creatureRegister = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
			if(creatureRegister && creatureRegister.players != null)
			{
				float minDistance = float.MaxValue;
				for(int i = 0; i < creatureRegister.players.Count; i++)
				{
					float distance = (creature.core.corePart.transform.position - creatureRegister.players[i].core.corePart.transform.position).magnitude;
					// The strict comparison keeps the earlier player on ties: distances 4, 2, 2
					// pick index 1.
					if(distance < minDistance)
					{
						minDistance = distance;
						player.SetValue(creatureRegister.players[i].core.corePart.transform);
					}
				}
				// An empty list still succeeds and leaves player unchanged.
				return TaskStatus.Success;
			}
			else
			{
				return TaskStatus.Failure;
			}
		}
		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
