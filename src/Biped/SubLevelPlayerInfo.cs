/*
 * Holds per-player sub-level bookkeeping, plus an equality comparer for SubLevelCustomValue that
 * compares values with == and hashes by casting to int.
 */
using System.Collections.Generic;

namespace Biped
{
	public class SubLevelPlayerInfo
	{
		public Creature crPlayer;
		public int nSubLv;
		public float fStayTime;
		public int nDeadTimes;
		public int nTriggerTimes;
		public int nPrevDeadTimes;
		public bool bIsSwitchOn = false;
		public bool bActive = false;

		public void ResetData( )
		{
			// Clears only stay time and the active flag; the level, counters and switch state are
			// kept.
			fStayTime = 0f;
			bActive = false;
		}
	}

    public class SubLevelCustomValueEqualityCompare : IEqualityComparer<SubLevelCustomValue>
    {
        public bool Equals(SubLevelCustomValue first, SubLevelCustomValue second)
        {
            return first == second;
        }

        public int GetHashCode(SubLevelCustomValue instance)
        {
            return (int)instance;
        }
    }

}
