/*
 * Collects the spareparts touching this entity's child TriggerCollector into senseSparepartList.
 * SenseFixedUpdate rebuilds the list from scratch, and DestructFixedUpdate walks that list,
 * skipping dead parts.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Biped
{
	public class SparepartDestructor : EntityLogicComponent
	{
		#region Members
		[NonSerialized]
		public List<Sparepart> senseSparepartList = new List<Sparepart>();

		[NonSerialized]
		public TriggerCollector triggerCollector;
		#endregion

		#region Properties
		public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_SparepartDestructor; } }
		#endregion

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			triggerCollector = GetComponentInChildren<TriggerCollector>();
		}

		public override void Tick(int tickID)
		{

		}

		void SenseFixedUpdate()
		{
			senseSparepartList.Clear();

			foreach(var trigger in triggerCollector.currentTriggerInfoList)
			{
				// Trigger colliders are ignored so only solid colliders count; a part with several
				// solid colliders inside is added once per collider.
				if (trigger.triggerCol.isTrigger)
					continue;

				var sparepart = trigger.triggerCol.GetComponentInParent<Sparepart>();

				if (!sparepart)
					continue;

				senseSparepartList.Add(sparepart);

			}
		}

		void DestructFixedUpdate()
		{
			foreach(var sparepart in senseSparepartList)
			{
				if (sparepart.status.isDead)
					continue;
			}
		}

	}
}
