/*
 * Dyes the spareparts inside its trigger with colorType, on each tick sensing the parts first and
 * then dyeing them. dyeInfoList records which part was dyed at which tick, so a part that stays in
 * the trigger is dyed again only after its entry is dyeRecordFrame ticks old.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Biped
{
	public class SparepartDye : EntityLogicComponent
	{

		#region Members
		public SparepartColorType colorType = SparepartColorType.RED;

		[NonSerialized]
		public int dyeRecordFrame = 60;

		[NonSerialized]
		public List<Sparepart> senseSparepartList = new List<Sparepart>();
		[NonSerialized]
		public List<SparepartDyeInfo> dyeInfoList = new List<SparepartDyeInfo>();

		[NonSerialized]
		public TriggerCollector triggerCollector;
		#endregion

		#region Properties
		public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_SparepartDye; } }
		#endregion

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			triggerCollector = GetComponentInChildren<TriggerCollector>();
		}

		public override void Tick(int tickID)
		{
			SenseFixedUpdate();
			DyeFixedUpdate();
		}

		void SenseFixedUpdate()
		{
			senseSparepartList.Clear();

			foreach(var trigger in triggerCollector.currentTriggerInfoList)
			{
				if (trigger.triggerCol.isTrigger)
					continue;

				var sparepart = trigger.triggerCol.GetComponentInParent<Sparepart>();

				if (!sparepart)
					continue;

				senseSparepartList.Add(sparepart);

			}
		}

		void DyeFixedUpdate()
		{
			//Part 1. Match Recycle
			for(int i=dyeInfoList.Count-1;i>=0;--i)
			{
				// Walks backwards so RemoveAt does not shift entries not yet visited. With
				// dyeRecordFrame at 60, an entry stamped at tick 100 is dropped at tick 160, and
				// the same call can then dye that part again.
				if(TimeCounter.TickID - dyeInfoList[i].dyeTick >= dyeRecordFrame)
				{
					dyeInfoList.RemoveAt(i);
				}
			}

			//Part 2. New Match
			//Part 3. Dye
			foreach(var sparepart in senseSparepartList)
			{
				// A part listed twice in senseSparepartList is dyed once, since the first pass
				// adds its record.
				if (DyeMatchCheck(sparepart))
					continue;

				SparepartDyeInfo newDyeInfo = new SparepartDyeInfo(sparepart, TimeCounter.TickID);
				dyeInfoList.Add(newDyeInfo);

				sparepart.Dye((int)colorType);
			}
		}

		bool DyeMatchCheck(Sparepart s)
		{
			for(int i=0;i<dyeInfoList.Count;++i)
			{
				if (dyeInfoList[i].sparepart == s)
					return true; 
			}

			return false;
		}
	}

	public struct SparepartDyeInfo
	{
		public Sparepart sparepart;
		public int dyeTick;

		public SparepartDyeInfo(Sparepart s, int dT)
		{
			sparepart = s;
			dyeTick = dT;
		}
	}
}
