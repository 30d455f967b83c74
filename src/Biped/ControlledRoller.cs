/*
 * Tracks which creatures touch a roller body and where each sits around it, without applying
 * forces. Init picks the roll axis from the axis field, and Tick keeps a list of creatures touched
 * within the last few ticks. GetCliffyRatio turns a touching creature's position into an angle
 * ratio for ControlledRollerEffect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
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

		/// <summary>
		/// Selects the roll axis in Init. Zero means the local forward; otherwise the first nonzero
		/// component, in x, y, z order, picks right, up or forward, negated when negative. (0, −1,
		/// 0) gives −up, and (1, 1, 0) gives right because x is checked first.
		/// </summary>
		public Vector3 axis = Vector3.zero;

		private Vector3 forward = Vector3.forward;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_ControledRoller;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			rig = GetComponentInChildren<Rigidbody>();
			collisionCollector = GetComponentInChildren<CollisionCollector>();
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
			// Runs on every peer, with no authority check.
			ContactFixedUpdate();
		}

		private void ContactFixedUpdate()
		{
			// Each contact lasts until more than contactFrame ticks pass without a new hit; the
			// two lists share indices, so removals must hit both.
			for (int index = contactTickList.Count - 1; index >= 0; index--)
			{
				if (TimeCounter.TickID - contactTickList[index] > contactFrame)
				{
					contactTickList.RemoveAt(index);
					contactCreatureList.RemoveAt(index);
				}
			}
			foreach (KeyValuePair<Collider, List<CollisionInfo>> entry in collisionCollector.collisionInfoDict)
			{
				foreach (CollisionInfo info in entry.Value)
				{
					if ((bool)info.collider && info.collider.gameObject.layer == LayerMask.NameToLayer("Creature") && (bool)info.collider.GetComponentInParent<Creature>())
					{
						Creature creature = info.collider.GetComponentInParent<Creature>();
						int contactIndex = -1;
						if (!contactCreatureList.Contains(creature))
						{
							contactIndex = contactTickList.Count;
							contactTickList.Add(TimeCounter.TickID);
							contactCreatureList.Add(creature);
						}
						else
						{
							contactIndex = contactCreatureList.IndexOf(creature);
							contactTickList[contactIndex] = TimeCounter.TickID;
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
			// Uses the same formula as BrokenRoller, projected onto the plane perpendicular to the
			// chosen axis: 45 degrees off vertical gives 0.6, and creatures not in contact give 0.
			if (contactCreatureList.Contains(ct))
			{
				Vector3 offset = Vector3.ProjectOnPlane(ct.core.coreRig.position - rig.position, forward);
				return Mathf.Acos(Vector3.Dot(Vector3.up, offset.normalized)) * Mathf.Rad2Deg / 75f;
			}
			return 0f;
		}
	}
}
