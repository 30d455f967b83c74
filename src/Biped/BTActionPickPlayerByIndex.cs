/*
 * Stores the core part transform of the player at a fixed position in CreatureRegister.players
 * into the shared player variable.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Biped
{
	[TaskCategory("Biped Action/Utils")]
	public class BTActionPickPlayerByIndex : Action
	{
		public int index;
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
				// Fails when the list is missing or index is not below its count. With two
				// players, index 2 fails and index 1 succeeds.
				if(creatureRegister.players != null && index < creatureRegister.players.Count)
				{
					player.SetValue(creatureRegister.players[index].core.corePart.transform);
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
		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
