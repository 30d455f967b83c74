/*
 * Tracks unlocked levels as an int flag word, with bit i for level i. Init subscribes to
 * level-finish events and fills the word from the archive. On each finish it unlocks every table
 * level whose prerequisite levels are all finished, writing through ArchiveManager. The server
 * rebroadcasts the whole word after every UnLockLevel call, and clients replace theirs in
 * OnLevelUnLock.
 */
using System.Collections.Generic;
namespace Biped
{
    [GameMessageSink]
    public class LevelUnlockMgr:SimpleSingleton<LevelUnlockMgr>
    {
        public bool isNewLevelUnlock = false;
        public bool isAllMainlineLevelFinished = false;

        private int UnLockFlag = 0;


        public override void Init()
        {
            base.Init();

            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelFinish, OnLevelFinish,false);
            CalcUnlockFlag();
        }

        //归档信息 isLevelUnlock 归档 写入当前解锁情况  
        public void UnLockLevel(int levelId ,bool save = true)
        {
            // Only ids 0 through 30 reach the archive. The flag bit is set only when the archive
            // call returns true.
            if (levelId >= 0 && levelId < 31)
            {
                if (SimpleSingleton<ArchiveManager>.Instance.UnLockLevel(levelId, save))
                {
                    isNewLevelUnlock = true;
                    // Example: levelId 3 sets bit 1 << 3 = 8.
                    UnLockFlag |= 1 << levelId;
                }
            }
            else
                Logger.LogError("level Id out of range: "+levelId);

#pragma warning disable CS0618
            //only for server
            //不管解锁状态怎么样 都再次把数据广播出去
            if (Game.isServer)
            {
                LevelUnLockMessage unlock = Message.CreateMessage(NetMsgId.LevelUnlock) as LevelUnLockMessage;
                unlock.UnLockInfo = UnLockFlag;
                //broadcast to all client
                GameNetWorkSystem.BroadcastMessage(unlock);

                Logger.LogInfo("send level unlock syn info");
            }
#pragma warning restore
        }

        [GameMessageHandler(NetMsgId.LevelUnlock)]
        public static void OnLevelUnLock(NetHost svr_, Message msg)
        {
            LevelUnLockMessage info = msg as LevelUnLockMessage;
            // Replaces the whole word, so the client adopts the server's view.
            SimpleSingleton<LevelUnlockMgr>.GetInstance().UnLockFlag = info.UnLockInfo;
            Logger.LogInfo("recv level unlock syn info");
        }

        public void CalcUnlockFlag()
        {
            // Rebuilds from the archive, reading ids 0 through 31.
            UnLockFlag = 0;

            //计算 情况   0表示未解锁 1表示已解锁
            for (int i = 0; i <= 31; i++)
            {
                if (SimpleSingleton<ArchiveManager>.Instance.isLevelUnLock(i))
                    UnLockFlag |= 1 << i;
            }
        }

        public void UpdateUnLockFlag(int flag)
        {
            UnLockFlag = flag;
        }

        public int GetLevelUnlockFlag()
        {
            return UnLockFlag;
        }

        //查询当前关卡解锁情况
        public bool isLevelUnlock(int levelId)
        {
            // Ids outside 0..31 report locked.
            return (levelId >= 0 && levelId <= 31) && (UnLockFlag & (1 << levelId))>0; 
        }



        List<int> relayList = new List<int>();
        /// <summary>
        /// With authority, unlocks come only from the table pass. Otherwise the event payload must
        /// be an int level id, which is unlocked directly before the same table pass.
        /// </summary>
        void OnLevelFinish(object ev)
        {
            //if u r server u can do it!!!!
            if (Game.hasAuthority)
            {
                isAllMainlineLevelFinished = GameUIDataUtil.GetInstance().IsMainLevelJustComplete();

                LevelDataTableReader tableReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
                if (tableReader != null)
                {
                    int length = tableReader.GetSheetDataLength();
                    for (int i = 0; i < length; ++i)
                    {
                        LevelDataTableItem data = tableReader.GetLevelSheetData_byIndex(i);
                        if (data != null)
                        {
                            // Rows without prerequisites also pass, so UnLockLevel runs for them
                            // on every finish, and the archive's result decides whether each
                            // counts as new.
                            if (IsAllRelayLevelFinish(data))
                            {
                                UnLockLevel(data.levelId);
                            }
                        }
                    }
                }
                
            }
            else
            {
                //客户端本地也要处理
                int lvId = (int) ev;
                UnLockLevel(lvId);

                isAllMainlineLevelFinished = GameUIDataUtil.GetInstance().IsMainLevelJustComplete();

                LevelDataTableReader tableReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
                if (tableReader != null)
                {
                    int length = tableReader.GetSheetDataLength();
                    for (int i = 0; i < length; ++i)
                    {
                        LevelDataTableItem data = tableReader.GetLevelSheetData_byIndex(i);
                        if (data != null)
                        {
                            if (IsAllRelayLevelFinish(data))
                            {
                                UnLockLevel(data.levelId);
                            }
                        }
                    }
                }
            }
        }

        bool IsAllRelayLevelFinish(LevelDataTableItem data)
        {
            // relayList is a shared buffer, cleared here and refilled from the row's
            // relayOnLevelList.
            relayList.Clear();
            SimpleSingleton<LevelDataUtils>.Instance.GetRelayOnLevelList(data.relayOnLevelList, relayList);

            if (relayList.Count > 0)
            {
                for (int i = 0; i < relayList.Count; i++)
                {
                    if (!ArchiveManager.data.IsLevelFinish(relayList[i]))
                    {
                        return false;
                    }
                }
                
            }
            // An empty prerequisite list returns true.
            return true;
        }

        bool IsCurrentLevelFinish(LevelDataTableItem data)
        {
            if (ArchiveManager.data.IsLevelFinish(data.levelId))
            {
                return true;
            }
            return false;
        }
    }

    
}
