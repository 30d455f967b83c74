/*
 * A networked component that fires a list of timed switch events after Do, or a separate undo list
 * after UnDo. Each event fires once its tickCount ticks have passed since the trigger tick. Do,
 * UnDo and Stop only stamp a tick and raise a flag. On the next Tick, InfoFixedUpdate turns the
 * flags into pending queues, and EventFixedUpdate invokes and removes the events that are due.
 * Only the three trigger ticks are replicated; a receiver that sees a tick change raises the same
 * flag and rebases the tick onto its own timeline. Server and client ticks run the same two steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	[SwitchSynchronizeClass]
	[StatusComponent(EntityComponentType.ECT_EventSequence, StatusType.EventSequence)]
	public class EventSequence : global::Biped.EntityLogicComponent, INetComponent
	{
		public List<Biped.TimeEvent> events;
		public List<Biped.TimeEvent> undoevents;
		private List<Biped.TimeEvent> doPendingProcessEvents;
		private List<Biped.TimeEvent> undoPendingProcessEvents;
		private List<Biped.TimeEvent> eventNeedProcessImmediately;
		/// <summary>
		/// Holds list indices that are due this step. Indices are pushed in ascending order, so
		/// popping removes higher indices first and the lower ones stay valid.
		/// </summary>
		private Stack<int> clearStack;
		private int doTick;
		private int undoTick;
		private int stopTick;
		private bool doTag;
		private bool undoTag;
		private bool stopTag;
		/// <summary>
		/// The last trigger ticks received from the network. A snapshot that repeats them does not
		/// retrigger. A received tick of 0 matches the initial value, so it never triggers.
		/// </summary>
		private int remoteDoTick;
		private int remoteUndoTick;
		private int remoteStopTick;

		public override Biped.EntityComponentType ComponentType
		{
			get
			{
				return Biped.EntityComponentType.ECT_EventSequence;
			}
		}

		public override void Init(Biped.EntityID id, int tickID)
		{
			base.Init(id,tickID);
			doPendingProcessEvents = new List<Biped.TimeEvent>();
			undoPendingProcessEvents = new List<Biped.TimeEvent>();
			eventNeedProcessImmediately = new List<Biped.TimeEvent>();
			clearStack = new Stack<int>();
		}

		public override void Tick(int tickID)
		{
			if (gameAuthority)
			{
				ServerTick();
			}
			else
			{
				ClientTick();
			}
		}

		private void ServerTick()
		{
			InfoFixedUpdate();
			EventFixedUpdate();
		}

		private void ClientTick()
		{
			InfoFixedUpdate();
			EventFixedUpdate();
		}

		private void InfoFixedUpdate()
		{
			// Each flag is consumed exactly once, and loading replaces whatever was pending. Do
			// and UnDo only set flags, so the lists are copied one Tick after the call.
			if (doTag)
			{
				doTag = false;
				doPendingProcessEvents.Clear();
				for (int i = 0; i < events.Count; i++)
				{
					doPendingProcessEvents.Add(events[i]);
				}
			}
			if (undoTag)
			{
				undoTag = false;
				undoPendingProcessEvents.Clear();
				for (int j = 0; j < undoevents.Count; j++)
				{
					undoPendingProcessEvents.Add(undoevents[j]);
				}
			}
			// Stop empties the do queue and the due list. The undo queue is left as it is.
			if (stopTag)
			{
				stopTag = false;
				eventNeedProcessImmediately.Clear();
				doPendingProcessEvents.Clear();
			}
		}

		private void EventFixedUpdate()
		{
			// Reset each step, so the list only holds events that are due now.
			eventNeedProcessImmediately.Clear();
			for (int i = 0; i < doPendingProcessEvents.Count; i++)
			{
				// With doTick 100 and tickCount 5, the event becomes due once TickID reaches 105.
				// An event with tickCount 0 fires in the same step that loads the list.
				if (global::TimeCounter.TickID - doTick >= doPendingProcessEvents[i].tickCount)
				{
					eventNeedProcessImmediately.Add(doPendingProcessEvents[i]);
					clearStack.Push(i);
				}
			}
			// Undo indices are pushed after do indices, so they sit on top of the stack. Popping
			// exactly this many takes the undo entries first.
			int undoClearCount = 0;
			for (int j = 0; j < undoPendingProcessEvents.Count; j++)
			{
				if (global::TimeCounter.TickID - undoTick >= undoPendingProcessEvents[j].tickCount)
				{
					eventNeedProcessImmediately.Add(undoPendingProcessEvents[j]);
					clearStack.Push(j);
					undoClearCount++;
				}
			}
			// Due do events are invoked before due undo events, each group in list order, and
			// every one is passed 1.
			for (int k = 0; k < eventNeedProcessImmediately.Count; k++)
			{
				eventNeedProcessImmediately[k].switchEvent.Invoke(1);
			}
			// Example: do events at indices 0 and 2 and an undo event at index 1 are due. The
			// stack holds 0, 2, 1 from bottom to top. Index 1 is removed from the undo queue, then
			// 2 and 0 from the do queue.
			for (; undoClearCount > 0; undoClearCount--)
			{
				undoPendingProcessEvents.RemoveAt(clearStack.Pop());
			}
			while (clearStack.Count > 0)
			{
				doPendingProcessEvents.RemoveAt(clearStack.Pop());
			}
		}

		[SwitchSynchronizeMethod]
		public void Do()
		{
			// Only the authority accepts Do, and only while both queues are empty. A running
			// sequence cannot be restarted or reversed until every pending event has fired.
			if (gameAuthority && doPendingProcessEvents.Count <= 0 && undoPendingProcessEvents.Count <= 0)
			{
				doTag = true;
				doTick = global::TimeCounter.TickID;
			}
		}

		[SwitchSynchronizeMethod]
		public void UnDo()
		{
			if (gameAuthority && doPendingProcessEvents.Count <= 0 && undoPendingProcessEvents.Count <= 0)
			{
				undoTag = true;
				undoTick = global::TimeCounter.TickID;
			}
		}

		[SwitchSynchronizeMethod]
		public void Stop()
		{
			if (gameAuthority)
			{
				stopTag = true;
				// The tick is stamped so that CaptureState replicates the stop to other peers.
				stopTick = global::TimeCounter.TickID;
			}
		}

		/// <summary>
		/// Copies only the three trigger ticks into a state taken from the snapshot. Flags and
		/// queues are not sent.
		/// </summary>
		public global::Biped.INetState CaptureState(global::Biped.SnapShot frameSnap)
		{
			Biped.EventSequenceNetState eventSequenceNetState = frameSnap.AllocStatus(global::Biped.StatusType.EventSequence) as Biped.EventSequenceNetState;
			eventSequenceNetState.doTick = doTick;
			eventSequenceNetState.undoTick = undoTick;
			eventSequenceNetState.stopTick = stopTick;
			return eventSequenceNetState;
		}

		public override void RecvState(global::Biped.INetState targetNetState, int targetRemoteTick)
		{
			Biped.EventSequenceNetState eventSequenceNetState = targetNetState as Biped.EventSequenceNetState;
			// Compared with the last remote value, not the local tick, because the local tick has
			// been rebased and would never match.
			if (eventSequenceNetState.doTick != remoteDoTick)
			{
				remoteDoTick = eventSequenceNetState.doTick;
				doTag = true;
				// Keeps the event's age. With LastTick 500, targetRemoteTick 1000 and a remote
				// doTick of 990, the local doTick becomes 490, so the trigger is 10 ticks old on
				// both sides.
				doTick = global::TimeCounter.LastTick - (targetRemoteTick - eventSequenceNetState.doTick);
			}
			if (eventSequenceNetState.undoTick != remoteUndoTick)
			{
				remoteUndoTick = eventSequenceNetState.undoTick;
				undoTag = true;
				undoTick = global::TimeCounter.LastTick - (targetRemoteTick - eventSequenceNetState.undoTick);
			}
			if (eventSequenceNetState.stopTick != remoteStopTick)
			{
				remoteStopTick = eventSequenceNetState.stopTick;
				stopTag = true;
				stopTick = global::TimeCounter.LastTick - (targetRemoteTick - eventSequenceNetState.stopTick);
			}
		}

		/// <summary>
		/// The same logic as RecvState: each changed remote tick raises its flag and is rebased
		/// onto LastTick.
		/// </summary>
		public void ApplyState(global::Biped.INetState targetNetState, int targetRemoteTick)
		{
			Biped.EventSequenceNetState eventSequenceNetState = targetNetState as Biped.EventSequenceNetState;
			if (eventSequenceNetState.doTick != remoteDoTick)
			{
				remoteDoTick = eventSequenceNetState.doTick;
				doTag = true;
				doTick = global::TimeCounter.LastTick - (targetRemoteTick - eventSequenceNetState.doTick);
			}
			if (eventSequenceNetState.undoTick != remoteUndoTick)
			{
				remoteUndoTick = eventSequenceNetState.undoTick;
				undoTag = true;
				undoTick = global::TimeCounter.LastTick - (targetRemoteTick - eventSequenceNetState.undoTick);
			}
			if (eventSequenceNetState.stopTick != remoteStopTick)
			{
				remoteStopTick = eventSequenceNetState.stopTick;
				stopTag = true;
				stopTick = global::TimeCounter.LastTick - (targetRemoteTick - eventSequenceNetState.stopTick);
			}
		}
	}
}
