/*
 * Holds a TimeLooper as a network-replicated timer. The authority starts and stops it by changing
 * the loop type, and CaptureState sends the looper. Receivers adopt a looper only when it differs
 * from the last one received and move its start tick onto the local timeline. second and remain
 * are derived from the looper at the current tick.
 */
using System;
using UnityEngine;

namespace Biped
{
	[StatusComponent(EntityComponentType.ECT_TimerEntityComponent, StatusType.Timer)]
	public class TimerEntityComponent : EntityLogicComponent, INetComponent
	{
		public TimeLooper timeLooper;

		[NonSerialized]
		public TimeLooper remoteLooper_;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_TimerEntityComponent;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
		}

		public override void Tick(int tickID)
		{
		}

		public INetState CaptureState(SnapShot frameSnap)
		{
			TimerState timerState = frameSnap.AllocStatus(StatusType.Timer) as TimerState;
			timerState.state_ = timeLooper;
			return timerState;
		}

		public override void RecvState(INetState instate, int remoteTick)
		{
			TimerState timerState = instate as TimerState;
			if (timerState.state_ != remoteLooper_)
			{
				remoteLooper_ = timerState.state_;
				timeLooper = timerState.state_;
				if (timeLooper.loopType != 0)
				{
					// The elapsed time on the sender is remoteTick - startTick, and it is kept
					// locally. For example, remote 500 and start 380 give 120 elapsed, so with
					// LastTick 1000 the start becomes 880.
					timeLooper.startTick = TimeCounter.LastTick - (remoteTick - timerState.state_.startTick);
				}
			}
		}

		public void ApplyState(INetState instate, int remoteTick)
		{
			TimerState timerState = instate as TimerState;
			if (timerState.state_ != remoteLooper_)
			{
				timeLooper = timerState.state_;
				remoteLooper_ = timerState.state_;
				if (timeLooper.loopType != 0)
				{
					timeLooper.startTick = TimeCounter.LastTick - (remoteTick - timerState.state_.startTick);
				}
			}
		}

		public bool IsStop()
		{
			return timeLooper.loopType == LooperType.LT_STOP;
		}

		public int second
		{
			get
			{
				if (timeLooper.loopType != 0)
				{
					// This rounds up, so a tick offset of 60 gives 1 and 61 gives 2.
					return Mathf.CeilToInt(timeLooper.GetTickOffset(TimeCounter.TickID) * TimeUtil.ONE_DIVIDED_BY_SIXTY);
				}
				return 0;
			}
		}

		public int remain
		{
			get
			{
				if (timeLooper.loopType != 0)
				{
					// Remaining ticks are the unfinished part of the phase. With a loop type of 0
					// the full phaseTickCount is reported.
					return (int)((1f - timeLooper.GetRatioTime(TimeCounter.TickID)) * timeLooper.phaseTickCount);
				}
				return timeLooper.phaseTickCount;
			}
		}

		public void Active()
		{
			if (gameAuthority)
			{
				ChangeLoopType(LooperType.LT_ONCE);
				// The start tick is set after the loop type change, so the run counts from the
				// current tick.
				timeLooper.startTick = TimeCounter.TickID;
			}
		}

		public void Reset()
		{
			if (gameAuthority)
			{
				ChangeLoopType(LooperType.LT_STOP);
			}
		}

		public void Stop()
		{
			if (gameAuthority)
			{
				ChangeLoopType(LooperType.LT_STOP);
			}
		}

		private void ChangeLoopType(LooperType loopType)
		{
			timeLooper.ChangeLoopType(TimeCounter.TickID, loopType, 1f);
		}
	}
}
