/*
 * Base for NPC tasks. At awake it caches the creature components that subclasses drive, taken from
 * creatureTrans's object when set and from the task's own object otherwise.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	public class BTBipedNPCAction : BTBipedAction
	{
		public SharedTransform creatureTrans = null;

		protected Creature creature;
		protected CreatureGoodInputAI creatureGoodInputAI;
		protected CreatureGoodBehaviourAI creatureGoodBehaviourAI;
		protected CreatureNPC creatureNPC;
		
		public override void OnAwake()
		{
			if (creatureTrans.Value != null)
			{
				this.InitNode(creatureTrans.Value.gameObject);
			}
			else
			{
				this.InitNode(gameObject);
			}
		}

		public override void InitNode(GameObject obj)
		{
			base.InitNode(obj);
			// Any of these may be null when the object lacks the component, which is why
			// subclasses test them before use.
			creatureGoodInputAI = obj.GetComponent<CreatureGoodInputAI>();
			creatureNPC = obj.GetComponent<CreatureNPC>();
			creatureGoodBehaviourAI = obj.GetComponent<CreatureGoodBehaviourAI>();
			creature = obj.GetComponent<Creature>();
		}
	}
}
