/*
 * Looks up a ragdoll part by partId on the player at playerIndex in CreatureRegister.players and
 * stores that part's transform in playerPartTrans.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Biped
{
	[TaskCategory("Biped Action/Utils")]
	public class BTActionPickPlayerPartById : Action
	{
		public SharedTransform playerPartTrans = new SharedTransform();
		/// <summary>
		/// Both indices are shared ints, so the tree can set them at run time. playerIndex defaults
		/// to 0, the first player.
		/// </summary>
		public SharedInt playerIndex = 0, partId = 0;
		public override void OnStart()
		{
			base.OnStart();
		}
		public override TaskStatus OnUpdate()
		{
			CreatureRegister creatureRegister = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
			if(creatureRegister)
			{
				if(creatureRegister.players != null && playerIndex.Value < creatureRegister.players.Count)
				{
					RagdollPart part = creatureRegister.players[playerIndex.Value].ragdoll.GetPart(partId.Value);
					if(part != null)
					{
						playerPartTrans.SetValue(part.transform);
						return TaskStatus.Success;
					}
				}
			}
			// A missing register, an index at or past the count, or a null part all reach this
			// failure.
			return TaskStatus.Failure;
		}
		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
