/*
 * Collects attach requests raised by leashes and resolves them in FixedUpdate in ascending order
 * of each leash's last release tick. Because TryAttach refuses a foot that is already taken,
 * earlier-released leashes get first claim on a contested foot. The list is cleared after each
 * pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public struct LeashEvent : IComparable<LeashEvent>
	{
		public SingleLeash leash;

		public int footIdx;

		public int DeatchFrame;

		public EntityID creature;

		public RagdollPart part;

		public Transform avatar;

		/// <summary>
		/// Sorting in FixedUpdate uses order rather than this method.
		/// </summary>
		public int CompareTo(LeashEvent other)
		{
			if (this.DeatchFrame > other.DeatchFrame)
			{
				return 1;
			}
			return 0;
		}
	}

	public class SingleLeashMgr : MonoSingleton<SingleLeashMgr>
	{
		public int order(LeashEvent x, LeashEvent y)
		{
			return x.DeatchFrame.CompareTo(y.DeatchFrame);
		}

		public void FixedUpdate()
		{
			// List.Sort is not stable, so requests with equal release ticks may be processed in
			// any order.
			this.frameEvent.Sort(new Comparison<LeashEvent>(this.order));
			for (int i = 0; i < this.frameEvent.Count; i++)
			{
				Logger.LogInfo(string.Concat(new string[]
				{
					"LeashAttachEv cur:",
					TimeCounter.LastTick.ToString(),
					" leash",
					this.frameEvent[i].leash.uniqueID.ToString(),
					" foot",
					this.frameEvent[i].footIdx.ToString(),
					" deframe:",
					this.frameEvent[i].leash.deattachFrame.ToString()
				}), null);
				this.frameEvent[i].leash.TryAttach(this.frameEvent[i]);
			}
			this.frameEvent.Clear();
		}

		public void LeashPreAttach(LeashEvent ev)
		{
			this.frameEvent.Add(ev);
		}

		public List<LeashEvent> frameEvent = new List<LeashEvent>();
	}
}
