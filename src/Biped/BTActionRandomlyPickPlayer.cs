/*
 * Picks a registered player at random on each update and stores its core part transform in the
 * shared player variable. Fails when the register or its player list is missing or empty.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Biped
{
	[TaskCategory("Biped Action/Utils")]
	public class BTActionRandomlyPickPlayer : Action
	{
		public SharedTransform player = new SharedTransform();
		public override void OnStart()
		{
			base.OnStart();
		}
		public override TaskStatus OnUpdate()
		{
			CreatureRegister creatureRegister = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
			if(creatureRegister)
			{
				if(creatureRegister.players != null && creatureRegister.players.Count > 0)
				{
					// Random.Range with int bounds excludes the upper bound, so with three players
					// the index is 0, 1 or 2.
					player.SetValue(creatureRegister.players[UnityEngine.Random.Range(0, creatureRegister.players.Count)].core.corePart.transform);
					return TaskStatus.Success;
				}
				else
				{
					return TaskStatus.Failure;
				}
			}
			else
			{
				return TaskStatus.Failure;
			}
		}
	}
}
