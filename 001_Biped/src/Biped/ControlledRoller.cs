using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	/// <summary>
	/// Tracks which creatures touch the roller and how far off the top they stand around a chosen
	/// axis.
	/// </summary>
	public class ControlledRoller : EntityLogicComponent
	{
		[NonSerialized]
		public Rigidbody rig;

		[NonSerialized]
		public CollisionCollector collisionCollector;

		[NonSerialized]
		public List<Creature> contactCreatureList = new List<Creature>();

		[NonSerialized]
		public List<int> contactTickList = new List<int>();

		[NonSerialized]
		public int contactFrame = 4;

		[NonSerialized]
		public int contactTick;

		public Vector3 axis = Vector3.zero;

		private Vector3 forward = Vector3.forward;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_ControledRoller;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			rig = GetComponentInChildren<Rigidbody>();
			collisionCollector = GetComponentInChildren<CollisionCollector>();
			// Only the sign of the first non-zero component of axis matters, checked x, then y,
			// then z; a zero axis uses the body's forward.
			if (axis.magnitude == 0f)
			{
				forward = rig.transform.forward;
			}
			else if (axis.x < 0f)
			{
				forward = -rig.transform.right;
			}
			else if (axis.x > 0f)
			{
				forward = rig.transform.right;
			}
			else if (axis.y < 0f)
			{
				forward = -rig.transform.up;
			}
			else if (axis.y > 0f)
			{
				forward = rig.transform.up;
			}
			else if (axis.z < 0f)
			{
				forward = -rig.transform.forward;
			}
			else if (axis.z > 0f)
			{
				forward = rig.transform.forward;
			}
		}

		public override void Tick(int tickID)
		{
			ContactFixedUpdate();
		}

		private void ContactFixedUpdate()
		{
			for (int num = contactTickList.Count - 1; num >= 0; num--)
			{
				// The two contact lists are parallel and removed together, walking backwards so
				// indices stay valid.
				if (TimeCounter.TickID - contactTickList[num] > contactFrame)
				{
					contactTickList.RemoveAt(num);
					contactCreatureList.RemoveAt(num);
				}
			}
			Vector3 normalized = Physics.gravity.normalized;
			foreach (KeyValuePair<Collider, List<CollisionInfo>> item in collisionCollector.collisionInfoDict)
			{
				foreach (CollisionInfo item2 in item.Value)
				{
					if ((bool)item2.collider && item2.collider.gameObject.layer == LayerMask.NameToLayer("Creature") && (bool)item2.collider.GetComponentInParent<Creature>())
					{
						Creature componentInParent = item2.collider.GetComponentInParent<Creature>();
						int num2 = -1;
						if (!contactCreatureList.Contains(componentInParent))
						{
							num2 = contactTickList.Count;
							contactTickList.Add(TimeCounter.TickID);
							contactCreatureList.Add(componentInParent);
						}
						else
						{
							num2 = contactCreatureList.IndexOf(componentInParent);
							contactTickList[num2] = TimeCounter.TickID;
						}
					}
				}
			}
			for (int i = 0; i < contactTickList.Count; i++)
			{
				contactTick = Mathf.Max(contactTick, contactTickList[i]);
			}
		}

		public float GetCliffyRatio(Creature ct)
		{
			if (contactCreatureList.Contains(ct))
			{
				Vector3 vector = Vector3.ProjectOnPlane(ct.core.coreRig.position - rig.position, forward);
				// Degrees from world up divided by 75: standing 75 degrees off top yields 1.
				return Mathf.Acos(Vector3.Dot(Vector3.up, vector.normalized)) * 57.29578f / 75f;
			}
			return 0f;
		}
	}
}
