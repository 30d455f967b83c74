/*
 * A global network component that keeps pause-menu and save-point UI state in static fields so
 * clients can mirror the server's menu choices. CaptureState packs these fields into the two ints
 * of a SimpleInt2 state, and ApplyState, also reached through RecvState, unpacks them. With
 * authority, Init and each ESaveTrigger event set one savePoints bit for every existing save slot
 * 0–7 of the selected level. Init resets the fields first, and OnDestroy resets them and
 * unregisters the handler.
 */
using UnityEngine;

namespace Biped
{
	[EnsureGlobalComponent(GlobalComponentType.GCT_SyncUI)]
	[StatusComponent(GlobalComponentType.GCT_SyncUI, StatusType.SimpleInt2)]
	public class GlobalSyncUI : GlobalComponent, INetComponent
	{
        /// <summary>
        /// Not part of the packed state, and not reset by Init or OnDestroy.
        /// </summary>
        public static bool GamePausedByClient = false;

		// 这里要处理Server传过去的数据。 与UIMenu的状态相关
		public static int targetLoad = 0;		//每一位代表：1-9menu的选择
		public static int savePoints = 0;		//每一位代表：存档节点的选择

		public static bool PauseLevelOpen = false;	//暂停主菜单
		public static bool LastPauseLevelOpen = false;
		public static int PauseMenuSelect = 0;			//暂停主菜单选择
		public static int PauseConfirmType = 0;		//暂停子菜单，需要确认的类型
		public static int PauseConfirmSelect = 0;		//暂停确认菜单的选择

		public static bool LoadSaveOpen = false;		//读取存档菜单

		public override GlobalComponentType ComponentType { get { return GlobalComponentType.GCT_SyncUI; } }

		public override void Init()
		{
			base.Init();
			savePoints = 0;
			targetLoad = 0;

			PauseLevelOpen = false;
			LastPauseLevelOpen = false;
			PauseMenuSelect = 0;
			PauseConfirmType = 0;
			PauseConfirmSelect = 0;
			LoadSaveOpen = false;

			if (Game.hasAuthority)
			{
	            // Bit i is set when slot i exists, so slots 0 and 2 give 5; OnSaveTrigger only
	            // ever adds bits.
	            for(int i = 0; i < 8; ++i)
	            {
	                LevelSavePoint item = new LevelSavePoint();
					if (SimpleSingleton<ArchiveManager>.Instance.GetSavePoint((int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected, i, ref item))
	                {
	                    savePoints |= (1 << i);
	                }
	            }
			}
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ESaveTrigger, OnSaveTrigger);
		}

		public void OnDestroy()
		{
			savePoints = 0;
			targetLoad = 0;
			PauseLevelOpen = false;
			LastPauseLevelOpen = false;
			PauseMenuSelect = 0;
			PauseConfirmType = 0;
			PauseConfirmSelect = 0;
			LoadSaveOpen = false;
			SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ESaveTrigger, OnSaveTrigger);
		}

		private void OnSaveTrigger(object ev)
        {
			//只有Server才能监控存档节点的变化
			if (Game.hasAuthority)
			{
	            for(int i = 0; i < 8; ++i)
	            {
	                LevelSavePoint item = new LevelSavePoint();
					if (SimpleSingleton<ArchiveManager>.Instance.GetSavePoint((int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected, i, ref item))
	                {
	                    savePoints |= (1 << i);
	                }
	            }
			}
        }

		public INetState CaptureState(SnapShot frameSnap)
		{
			SimpleIntState2 state = frameSnap.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
			// targetLoad occupies the high 16 bits and savePoints the low 16.
			state.simpleValue1 = (targetLoad << 16) | savePoints;
			// PauseMenuSelect starts at bit 16 and PauseConfirmType at bit 3, with flags below:
			// bit 2 for a nonzero confirm select, bit 1 for the open pause menu and bit 0 for the
			// open load menu. Select 2, type 1, confirm 1 and open give 131072+8+4+2 = 131086.
			state.simpleValue2 = (PauseMenuSelect << 16) | (PauseConfirmType << 3) | ((PauseConfirmSelect!=0) ? 1<<2 : 0) | (PauseLevelOpen?1<<1 : 0) | ( LoadSaveOpen? 1:0);
			return state;
		}

		public override void RecvState(INetState targetNetState, int targetRemoteTick)
		{
			this.ApplyState(targetNetState, targetRemoteTick);
		}

		public void ApplyState(INetState targetNetState, int targetRemoteTick)
		{
			SimpleIntState2 state = targetNetState as SimpleIntState2;

			targetLoad = state.simpleValue1 >> 16;
			savePoints = state.simpleValue1 & 0xFFFF;
			PauseMenuSelect = state.simpleValue2 >> 16;
			// Masking then shifting keeps bits 3–15, so confirm types round-trip only within
			// 0–8191, and PauseConfirmSelect comes back only as 0 or 1.
			PauseConfirmType = (state.simpleValue2 & 0xFFFF) >> 3;
			PauseLevelOpen = ((state.simpleValue2 & (1<<1)) != 0);
			LoadSaveOpen = ((state.simpleValue2 & 1) != 0);
			PauseConfirmSelect = ((state.simpleValue2 & (1<<2)) == 0) ? 0:1;
		}
	}
}
