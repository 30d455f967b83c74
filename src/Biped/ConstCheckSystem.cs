/*
 * Whenever a level initializes, resets the shared check state to not checking with start tick 0.
 * Its per-tick update does nothing.
 */
using UnityEngine;

namespace Biped
{
public class ConstCheckSystem :EntityLogicSystem
{

	public override EntitySystemType GetEntitySystemType()
	{
		return EntitySystemType.EST_ConstCheckSystem;
	}

    public override void LevelInit(Level level)
    {
        base.LevelInit(level);

		SimpleSingleton<ConstCheckComponet>.Instance.isChecking = false;
		SimpleSingleton<ConstCheckComponet>.Instance.startTickID = 0;
    }

	public override void Tick(int tickID)
	{
	}
}
}
