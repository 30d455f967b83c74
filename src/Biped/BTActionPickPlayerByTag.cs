/*
 * Stores the first registered player, in list order, whose core part tag contains the tag string,
 * and fails when none matches.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Biped
{
	[TaskCategory("Biped Action/Utils")]
	public class BTActionPickPlayerByTag : Action
	{
		public string tag = "";
		public SharedTransform player = new SharedTransform();
		public override void OnStart()
		{
			base.OnStart();
		}
		public override TaskStatus OnUpdate()
		{
			CreatureRegister creatureRegister = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
			if(creatureRegister && creatureRegister.players != null && creatureRegister.players.Count > 0)
			{
				for(int i = 0; i < creatureRegister.players.Count; i++)
				{
					// Contains is a substring test, so a tag of Enemy would also match a player
					// tagged EnemyBoss.
					if(creatureRegister.players[i].core.corePart.transform.tag.Contains(this.tag))
					{
						player.SetValue(creatureRegister.players[i].core.corePart.transform);
						return TaskStatus.Success;
					}
				}
			}
			return TaskStatus.Failure;
		}
	}
}
