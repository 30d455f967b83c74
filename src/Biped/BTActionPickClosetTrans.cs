/*
 * Stores in result the transform under transCollection that lies nearest this NPC's core part,
 * searching a list built once at awake.
 */
using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	public class BTActionPickClosetTrans : BTBipedNPCAction
	{
		public SharedTransform transCollection;
		public SharedTransform result = new SharedTransform();
		private List<Transform> trans = null;

		public override void OnAwake()
		{
			base.OnAwake();
			// GetComponentsInChildren includes the collection's own transform. Children added
			// after awake are not in the list.
			trans = new List<Transform>(transCollection.Value.GetComponentsInChildren<Transform>());
		}

		public override TaskStatus OnUpdate()
		{
			float minDistance = float.MaxValue;
			for(int i = 0; i < trans.Count; i++)
			{
				float distance = (creature.core.corePart.transform.position - trans[i].position).magnitude;
				if(distance < minDistance)
				{
					minDistance = distance;
					result.SetValue(trans[i]);
				}
			}
			return TaskStatus.Success;
		}
	}
}
