/*
 * Runs a behavior tree found on the same object by ticking it through the BehaviorManager on each
 * entity tick, but only on the side with game authority.
 */
using System;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Biped
{
	public class Cutscene : EntityLogicComponent
	{
		[NonSerialized]
		private BehaviorTree tree;

		public bool isEnter;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_Cutscene;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			// The tree is fetched only when isEnter is false or TargetLoadIndx is 0; otherwise it
			// stays null and Tick does nothing.
			if (!isEnter || SaveLoadSystem.TargetLoadIndx == 0)
			{
				tree = GetComponent<BehaviorTree>();
			}
		}

		public override void Tick(int tickID)
		{
			if (tree && gameAuthority)
			{
				BehaviorManager.instance.Tick(tree);
			}
		}
	}
}
