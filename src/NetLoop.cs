/*
 * Turns variable frame time into fixed ticks at 30 per second, using unscaled time so that pausing
 * or slowing the game does not change the tick rate.
 */
using Biped;
using UnityEngine;

public class NetLoop
{
	private const float fps = 30f;

	private float time;

	private float tickInterval = 1f / fps;

	public void Update()
	{
		time += Time.unscaledDeltaTime;
		while (time > tickInterval)
		{
			time -= tickInterval;
			Tick();
		}
	}

	public void Tick()
	{
		TimeCounter.Tick();
		GameNetWorkSystem.NetPrevTick();
		if (Game.isServer)
		{
			SnapShotSystem.SendNetSnap(TimeCounter.TickID);
		}
		if (Game.isNetGame)
		{
			GameNetWorkSystem.Instance.SendRecvCounter();
		}
	}
}
