/*
 * Wraps a TimerEntityComponent as a countdown that raises start, per-second, specific-second and
 * complete events on the authority side. When syncWithLevelTimer is set, both sides copy the
 * running timer into the co-op mode's countdown timer each tick. Resets and stops of that level
 * timer reach clients as the tick at which they happened, and a changed tick on receive triggers
 * the same reset or stop locally.
 */
using UnityEngine;

namespace Biped
{
	[StatusComponent(EntityComponentType.ECT_TimerCountDown, StatusType.SimpleInt2)]
	public class TimerCountDown : EntityLogicComponent, INetComponent
	{
		public EventSwitch onStartEvent;

		public EventSwitch onTickEvent;

		public EventSwitch onCompleteEvent;

		public EventSwitch onHitSpecificSecondEvent;

		public int specificSeconds = 3;

		/// <summary>
		/// This is the last seen value of timer.second, and a rise in it is what fires onTickEvent.
		/// </summary>
		private int seconds;

		public bool syncWithLevelTimer;

		public TimerEntityComponent timer;

		/// <summary>
		/// This is the tick of the last co-op timer reset, sent as simpleValue1. Only a change in
		/// it matters to receivers.
		/// </summary>
		public int levelTimerResetTick;

		/// <summary>
		/// This is the tick of the last co-op timer stop, sent as simpleValue2.
		/// </summary>
		public int levelTimerStopTick;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_TimerCountDown;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			if (timer)
			{
				seconds = timer.second;
			}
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
			SyncTimerFixedUpdate();
			ActivateTimerFixedUpdate();
		}

		private void ClientTick()
		{
			SyncTimerFixedUpdate();
		}

		private void SyncTimerFixedUpdate()
		{
			if (!(timer == null) && syncWithLevelTimer && !timer.IsStop())
			{
				SyncLevelTimer(TimeCounter.TickID);
			}
		}

		private void ActivateTimerFixedUpdate()
		{
			if (!(timer == null))
			{
				// timer.second rounds elapsed ticks divided by 60 up, so it rises once per 60
				// ticks. 61 elapsed ticks gives 2, for example.
				if (seconds < timer.second)
				{
					seconds = timer.second;
					if (onTickEvent != null)
					{
						onTickEvent.ValueChanged(1);
					}
					if (seconds == specificSeconds && onHitSpecificSecondEvent != null)
					{
						onHitSpecificSecondEvent.ValueChanged(1);
					}
				}
				// DeActive stops the timer, so the complete event fires once per run.
				if (!timer.IsStop() && timer.remain == 0)
				{
					if (onCompleteEvent != null)
					{
						onCompleteEvent.ValueChanged(1);
					}
					DeActive();
				}
			}
		}

		[SwitchSynchronizeMethod]
		public void Active()
		{
			if (gameAuthority)
			{
				if (timer)
				{
					timer.Active();
					ResetLevelTimer();
				}
				if (onStartEvent != null)
				{
					onStartEvent.ValueChanged(1);
				}
			}
		}

		[SwitchSynchronizeMethod]
		public void DeActive()
		{
			if (gameAuthority)
			{
				// seconds returns to 0 so the next run fires tick events again from its first
				// second.
				seconds = 0;
				if (timer)
				{
					timer.Stop();
					StopLevelTimer();
				}
			}
		}

		public bool IsFinished()
		{
			if (timer != null)
			{
				return timer.remain == 0;
			}
			// Without a timer, IsFinished reports the countdown as finished.
			return true;
		}

		private void ResetLevelTimer()
		{
			if (gameAuthority)
			{
				CoopMode coopMode = Level.CurLevel.levelMode as CoopMode;
				if (coopMode)
				{
					coopMode.countDownTimer.Reset();
					levelTimerResetTick = TimeCounter.TickID;
				}
			}
		}

		private void StopLevelTimer()
		{
			if (gameAuthority)
			{
				CoopMode coopMode = Level.CurLevel.levelMode as CoopMode;
				if (coopMode)
				{
					coopMode.countDownTimer.time = 0;
					levelTimerStopTick = TimeCounter.TickID;
				}
			}
		}

		private void SyncLevelTimer(int tickID)
		{
			if (Level.CurLevel && Level.CurLevel.levelMode && timer.remain >= 0)
			{
				CoopMode coopMode = Level.CurLevel.levelMode as CoopMode;
				if (coopMode)
				{
					coopMode.countDownTimer.time = timer.timeLooper.phaseTickCount;
					// This matches timer.remain. A phase of 600 ticks at ratio 0.25 leaves 450.
					coopMode.countDownTimer.timer = (int)((1f - timer.timeLooper.GetRatioTime(tickID)) * timer.timeLooper.phaseTickCount);
				}
			}
		}

		public INetState CaptureState(SnapShot frameSnap)
		{
			SimpleIntState2 simpleIntState = frameSnap.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
			simpleIntState.simpleValue1 = levelTimerResetTick;
			simpleIntState.simpleValue2 = levelTimerStopTick;
			return simpleIntState;
		}

		/// <summary>
		/// RecvState applies a state the same way ApplyState does, and only reacts to ticks that
		/// differ from the stored ones.
		/// </summary>
		public override void RecvState(INetState targetNetState, int targetRemoteTick)
		{
			SimpleIntState2 simpleIntState = targetNetState as SimpleIntState2;
			if (simpleIntState.simpleValue1 != levelTimerResetTick)
			{
				levelTimerResetTick = simpleIntState.simpleValue1;
				CoopMode coopMode = Level.CurLevel.levelMode as CoopMode;
				if (coopMode)
				{
					coopMode.countDownTimer.Reset();
				}
			}
			if (simpleIntState.simpleValue2 != levelTimerStopTick)
			{
				levelTimerStopTick = simpleIntState.simpleValue2;
				CoopMode coopMode = Level.CurLevel.levelMode as CoopMode;
				if (coopMode)
				{
					coopMode.countDownTimer.time = 0;
				}
			}
		}

		public void ApplyState(INetState targetNetState, int targetRemoteTick)
		{
			SimpleIntState2 simpleIntState = targetNetState as SimpleIntState2;
			if (simpleIntState.simpleValue1 != levelTimerResetTick)
			{
				levelTimerResetTick = simpleIntState.simpleValue1;
				CoopMode coopMode = Level.CurLevel.levelMode as CoopMode;
				if (coopMode)
				{
					coopMode.countDownTimer.Reset();
				}
			}
			if (simpleIntState.simpleValue2 != levelTimerStopTick)
			{
				levelTimerStopTick = simpleIntState.simpleValue2;
				CoopMode coopMode = Level.CurLevel.levelMode as CoopMode;
				if (coopMode)
				{
					coopMode.countDownTimer.time = 0;
				}
			}
		}
	}
}
