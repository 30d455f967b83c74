/*
 * Names sub-level counters per player and in total, numbered consecutively from zero.
 */
namespace Biped
{
	public enum SubLevelCustomValue
	{
		CurrentSubLevelP1 = 0,
		CurrentSubLevelP2,
		CurrentSubLevel,

		// 恒定量
		StayInSubLevelTotal,
		StayInSubLevelP1,
		StayInSubLevelP2,
		// 挑战量
		TriggerInSubLevelTotal,
		TriggerInSubLevelP1,
		TriggerInSubLevelP2,

		/// <summary>
		/// The death counters take values 9, 10 and 11.
		/// </summary>
		DeadInSubLevelTotal,
		DeadInSubLevelP1,
		DeadInSubLevelP2,
	}
}
