/*
 * Syncs the two players' sub-level numbers over the network. CaptureState packs P1's level into
 * the high 16 bits and P2's into the low 16 bits of one int, with ChangeSeq as the second value.
 * ApplyState unpacks them only when the received sequence differs from the local one. It then
 * pushes them to SubLevelSystem and rebuilds activeSubLv as each player's level plus the levels on
 * either side.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    [EnsureGlobalComponent(GlobalComponentType.GCT_SubLevel)]
    [StatusComponent(GlobalComponentType.GCT_SubLevel, StatusType.SimpleInt2)]
    public class GlobalSubLevel : GlobalComponent, INetComponent
	{
		public override GlobalComponentType ComponentType
		{
			get { return GlobalComponentType.GCT_SubLevel; }
		}

		public List<int> activeSubLv = new List<int>();

		public int ChangeSeq;

		public override void RecvState(INetState state, int remoteTickID)
		{
			ApplyState( state, remoteTickID );
		}

		public void ApplyState( INetState state, int tickID )
		{
		    SimpleIntState2 s = state as SimpleIntState2;
            if (ChangeSeq != s.simpleValue2)
			{				
    			// Example: a packed value of 0x00030005 gives P1 level 3 and P2 level 5.
    			int pl1Lv = s.simpleValue1 >> 16;
    			int pl2Lv = s.simpleValue1 & 0xffff;
                SubLevelSystem.UpdatePlayerSubLevel(PlayerControllerType.PLAYER_CONTROLLER_P1, pl1Lv);
    			SubLevelSystem.UpdatePlayerSubLevel(PlayerControllerType.PLAYER_CONTROLLER_P2, pl2Lv);

                // Rebuilt from scratch each time: P1 at 3 and P2 at 5 give 3,4,2,5,6,4 skipped; P1
                // at 3 and P2 at 4 give just 3,4,2,5 because Contains drops repeats.
                activeSubLv.Clear();

                if (!activeSubLv.Contains(pl1Lv)) activeSubLv.Add(pl1Lv);
                if (!activeSubLv.Contains(pl1Lv + 1)) activeSubLv.Add(pl1Lv + 1);
                if (!activeSubLv.Contains(pl1Lv - 1)) activeSubLv.Add(pl1Lv - 1);

                if (!activeSubLv.Contains(pl2Lv)) activeSubLv.Add(pl2Lv);
                if (!activeSubLv.Contains(pl2Lv + 1)) activeSubLv.Add(pl2Lv + 1);
                if (!activeSubLv.Contains(pl2Lv - 1)) activeSubLv.Add(pl2Lv - 1);

                // Storing the sequence makes later states carrying the same value no-ops.
                ChangeSeq = s.simpleValue2;
			}
		}

        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState2 status = frameSnap.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;

            int pl1 = SubLevelSystem.GetPlayerSubLevel(PlayerControllerType.PLAYER_CONTROLLER_P1);
            int pl2 = SubLevelSystem.GetPlayerSubLevel(PlayerControllerType.PLAYER_CONTROLLER_P2);
            // Each level must lie in 0..65535 for ApplyState to unpack it unchanged.
            status.simpleValue1 = pl1 << 16 | pl2;

            status.simpleValue2 = ChangeSeq;

            return status;
        }
    }
}
