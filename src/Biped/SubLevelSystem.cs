/*
 * Tracks which sub-level each of two player slots occupies and accumulates stay time and deaths
 * per sub-level. It switches background music as the shared sub-level rises and runs a delayed
 * level-complete countdown once the goal sub-level is reached. A slot is creatureIdx % 2. Slot
 * history lives in the static subLevelInfo lists and the current entry in activeSubLevel, so these
 * are shared across instances and LevelInit resets them. SetCreatureLevelNo, reached through the
 * static Update helpers, moves a slot between entries and republishes the active set to
 * GlobalSubLevel. Each Tick updates per-player counters, then completion, then music, then
 * customValues.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Biped {

    /// 関卡計時系統 
    public class SubLevelSystem : EntityLogicSystem {

        public override EntitySystemType GetEntitySystemType() {
            return EntitySystemType.EST_SubLevelSystem;
        }

        #region 関卡情報
        //  関卡情報 (Index:0->P1 Index:1->P2)
        static public List<SubLevelPlayerInfo>[] subLevelInfo = new List<SubLevelPlayerInfo>[2];
        // 現在いる関卡情報　(Index:0->P1 Index:1->P2)
        static public SubLevelPlayerInfo[]      activeSubLevel = new SubLevelPlayerInfo[2];
        // 関連変数 
        private bool bLevelComplete = false;
        /// <summary>
        /// A value of -1 means no countdown is armed. SetDelayLevelComplete arms it, and
        /// CheckGameLevelComplete decrements it only after the goal sub-level has been reached.
        /// </summary>
        private float fDelayTime = -1;
        private bool bLevelEnd = false;
        /// <summary>
        /// Static counter that increases on every authority publish; UpdateGlobalSubLv writes it
        /// into ChangeSeq.
        /// </summary>
        static private int  seq = 0;
        #endregion

        #region ステージのBGM
        /// <summary>
        /// Highest sub-level whose music has been applied, with -1 meaning none. Music only changes
        /// when the shared sub-level exceeds this.
        /// </summary>
        private int nMaxSoundLevel = -1;
        private LevelBackgroundMusicController levelBgmCtrl = null;
        private Level curLevel = null;
        // 音楽データーリスト
        private List<SubLevelConfigSubtableItem> subLevelBGMConfig = new List<SubLevelConfigSubtableItem>();
        /// <summary>
        /// Last sub-level number handled by SwitchSublevelBGM; -1 until music is first set.
        /// </summary>
        private int prevSubNo = -1;

        // 強制リロードフラグ
        private bool bNeedUpdate = false;

        private CreatureRegisterSystem sysRegister = null;

        // CustomValue の計算の為の置き場 
        public Dictionary<SubLevelCustomValue, int> customValues = new Dictionary<SubLevelCustomValue, int>(new SubLevelCustomValueEqualityCompare());
        /// <summary>
        /// Reused buffer for building the table name, so no new builder is allocated per record.
        /// </summary>
        private StringBuilder sb = new StringBuilder(50);

        #endregion


        #region ランタイム処理

        #region 初期化処理
        public override void LevelInit(Level level) {
            base.LevelInit(level);

            bLevelComplete = false;
            bLevelEnd = false;
            fDelayTime = -1;
            curLevel = level;

            // Each slot gets a fresh list, after any old one is cleared, so no sub-level history
            // survives into the new level.
            for ( int i = 0; i < subLevelInfo.Length; i++ ) {
                if ( subLevelInfo[i] != null ) {
                    subLevelInfo[i].Clear();
                }
                subLevelInfo[i] = new List<SubLevelPlayerInfo>();
            }
            for ( int i = 0; i < activeSubLevel.Length; i++ ) {
                activeSubLevel[i] = null;
            }

            // This must come after curLevel is set, because the music list is looked up by the
            // level's scene id.
            InitSubLevelBGMList();
            ECS system = ECS.Current;
            // Tick and the per-player getters depend on this register, so LevelInit must run
            // before them.
            sysRegister = system.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
        }

        // CustomValueを更新する
        public void UpdateCustomValueInSubLevel() {
            // Totals stay 0 when no slot is in the shared current sub-level.
            int stayTimes = 0;
            int deadTimes = 0;
            SubLevelPlayerInfo spInfoP1 = activeSubLevel[0];
            if ( spInfoP1 != null ) {
                customValues[SubLevelCustomValue.DeadInSubLevelP1] = spInfoP1.nDeadTimes;
                // Stay time is truncated to whole units, so 12.9 becomes 12.
                customValues[SubLevelCustomValue.StayInSubLevelP1] = (int)spInfoP1.fStayTime;
                customValues[SubLevelCustomValue.CurrentSubLevelP1] = spInfoP1.nSubLv;
            }
            SubLevelPlayerInfo spInfoP2 = activeSubLevel[1];
            if ( spInfoP2 != null ) {
                customValues[SubLevelCustomValue.DeadInSubLevelP2] = spInfoP2.nDeadTimes;
                customValues[SubLevelCustomValue.StayInSubLevelP2] = (int)spInfoP2.fStayTime;
                customValues[SubLevelCustomValue.CurrentSubLevelP2] = spInfoP2.nSubLv;
            }

            // 総数を計算
            // P1とP2の現在いる階層は共通
            int curLv = GetCurrentSubLevelNo();
            // Totals count only slots whose sub-level equals the shared current one, which is the
            // lower of the two. For example, P1 in 3 with 2 deaths and P2 in 2 with 1 death give
            // curLv 2 and total deaths 1.
            if ( spInfoP1 != null && spInfoP2 != null && curLv >= 0 ) {
                if ( spInfoP1.nSubLv.Equals(curLv) && spInfoP2.nSubLv.Equals(curLv) ) {
                    deadTimes = spInfoP1.nDeadTimes + spInfoP2.nDeadTimes;
                    stayTimes = (int)(spInfoP1.fStayTime + spInfoP2.fStayTime);
                }
                else if ( spInfoP1.nSubLv.Equals(curLv) ) {
                    deadTimes = spInfoP1.nDeadTimes;
                    stayTimes = (int)spInfoP1.fStayTime;
                }
                else if ( spInfoP2.nSubLv.Equals(curLv) ) {
                    deadTimes = spInfoP2.nDeadTimes;
                    stayTimes = (int)spInfoP2.fStayTime;
                }
            }
            else if ( spInfoP1 != null && curLv >= 0 ) { 
                // P2がいない
                if ( spInfoP1.nSubLv.Equals(curLv) ) {
                    deadTimes = spInfoP1.nDeadTimes;
                    stayTimes = (int)spInfoP1.fStayTime;
                }
            }
            else if ( spInfoP2 != null && curLv >= 0 ) {
                // P1がいない
                if ( spInfoP2.nSubLv.Equals(curLv) ) {
                    deadTimes = spInfoP2.nDeadTimes;
                    stayTimes = (int)spInfoP2.fStayTime;
                }
            }

            // The totals are written every call, so they drop to 0 when neither slot matches.
            customValues[SubLevelCustomValue.DeadInSubLevelTotal] = deadTimes;
            customValues[SubLevelCustomValue.StayInSubLevelTotal] = stayTimes;
            customValues[SubLevelCustomValue.CurrentSubLevel] = curLv;
        }

        // Tick
        public override void Tick(int tickID) {

            // Each registered player adds one tick of ONE_DIVIDED_BY_SIXTY to the stay time of its
            // slot's active entry.
            for ( int i = 0; i < sysRegister.register.players.Count; i++ ) {
                Creature cr = sysRegister.register.players[i];
                SubLevelPlayerInfo spInfo = activeSubLevel[cr.creatureIdx % 2];
                if ( spInfo != null ) {
                    spInfo.fStayTime += TimeUtil.ONE_DIVIDED_BY_SIXTY;
                    // Only new deaths since the entry was entered or last checked are added. With
                    // prev 3 and status 5, two deaths are added and prev becomes 5.
                    if ( spInfo.nPrevDeadTimes != cr.creatureStatus.nDeadTimes ) {
                        spInfo.nDeadTimes += cr.creatureStatus.nDeadTimes - spInfo.nPrevDeadTimes;
                        spInfo.nPrevDeadTimes = cr.creatureStatus.nDeadTimes;
                    }
                }
            }

            // The order matters: completion and music react to this tick's sub-levels before
            // customValues are rebuilt from them.
            CheckGameLevelComplete();

            SwitchSublevelBGM();

            UpdateCustomValueInSubLevel();
        }
        #endregion

        #region ステージのBGM処理
        public void InitSubLevelBGMList() {
            nMaxSoundLevel = -1;
            subLevelBGMConfig.Clear();

            // With no level, the list stays empty and every music lookup returns an empty string.
            if ( curLevel != null ) {
                SubLevelConfigTableReader tableReader = ExcelDataManager.GetInstance().GetSubLevelConfigTableReader();
                if ( tableReader != null ) {
                    int nDataLength = tableReader.GetSheetDataLength();
                    for ( int i = 0; i < nDataLength; i++ ) {
                        SubLevelConfigTableItem item = tableReader.GetSheetRecord(i);
                        sb.Remove(0, sb.Length);
                        // A scene id of 7 yields "LEVEL_07". If several table records match that
                        // name, the last match's subtable wins.
                        sb.AppendFormat("LEVEL_{0:D2}", curLevel.nSceneLevelId);
                        if ( sb.ToString().Equals(item.strTableName) ) {
                            subLevelBGMConfig = new List<SubLevelConfigSubtableItem>(item.listSubtableItem);
                        }
                    }
                }
            }
        }

        public void InitLevelBGM() {
            // Sub-level 0's track is used, or the nearest earlier non-empty one; nothing happens
            // until a controller has been set.
            string strBGM = GetValidateBGM(0);
            if ( strBGM != "" && levelBgmCtrl != null ) {
                nMaxSoundLevel = 0;
                levelBgmCtrl.ChangeBGM(strBGM);
                prevSubNo = 0;
            }
        }

        public void SetNeedUpdateFlag() {
            bNeedUpdate = true;
        }
        public void ResetNeedUpdateFlag() {
            bNeedUpdate = false;
        }

        protected void SwitchSublevelBGM() {
            int curSubNo = GetCurrentSubLevelNo();
            // Music changes only when the shared sub-level differs from the last one handled and
            // is above the highest played. If nMaxSoundLevel is 3 and the players return to 2,
            // nothing changes, including prevSubNo.
            if ( curSubNo != prevSubNo ) {
                if ( curSubNo > nMaxSoundLevel ) {
                    string strBGM = "";
                    // スイチシステムから来た強制リロードの場合
                    if ( bNeedUpdate ) {
                        // A forced reload looks up the range containing curSubNo instead of an
                        // exact id, and the flag is cleared after one use.
                        strBGM = GetValidateBGMAfterReload(curSubNo);
                        ResetNeedUpdateFlag();
                    }
                    // 通常はキャラクターの階層を探す
                    else {
                        strBGM = GetValidateBGM(curSubNo);
                    }
                    if ( strBGM != "" && levelBgmCtrl != null ) {
                        // nMaxSoundLevel rises only when the track actually differs. prevSubNo
                        // still advances, so a sub-level sharing the current track does not raise
                        // the maximum.
                        if ( levelBgmCtrl.GetCurrentBGM() != strBGM ) {
                            nMaxSoundLevel = curSubNo;
                            levelBgmCtrl.ChangeBGM(strBGM);
                        }
                    }
                    prevSubNo = curSubNo;
                }
            }
        }

        // 引数としての階層から有効なBGMまで遡る
        protected string GetValidateBGM(int subNo) {
            string validateStr = "";
            int startIdx = -1;

            // Finds the first entry whose id equals subNo exactly. If none matches, startIdx stays
            // -1, the second loop never runs, and the result is empty.
            for ( int i = 0; i < subLevelBGMConfig.Count; i++ ) {
                if ( subLevelBGMConfig[i].nSublevelId == subNo ) {
                    startIdx = i;
                    break;
                }
            }

            // Walks back to the nearest non-empty track. With ids 0("A"), 1(""), 2("") and subNo
            // 2, the result is "A".
            for ( int i = startIdx; i >= 0; i-- ) {
                if ( subLevelBGMConfig[i].strBgm != "" ) {
                    validateStr = subLevelBGMConfig[i].strBgm;
                    break;
                }
            }
            return validateStr;
        }
        // 引数としての階層から有効なBGMまで遡る 
        // 強制リロード用 (中間体の関卡へいくため遡りに使う番号を変える
        protected string GetValidateBGMAfterReload(int subNo) {
            string validateStr = "";

            int startIdx = -1;
            // Picks the entry whose id is at most subNo while the next id is above it, so ids need
            // ascending order. With ids 0, 4 and 8, subNo 5 picks id 4, and the last entry accepts
            // any subNo at or above its id.
            for ( int i = 0; i < subLevelBGMConfig.Count; i++ ) {
                if ( i + 1 < subLevelBGMConfig.Count ) {
                    if ( subLevelBGMConfig[i].nSublevelId <= subNo && subLevelBGMConfig[i + 1].nSublevelId > subNo ) {
                        startIdx = i;
                        break;
                    }
                }
                else {
                    if ( subLevelBGMConfig[i].nSublevelId <= subNo ) {
                        startIdx = i;
                        break;
                    }
                }
            }
            for ( int i = startIdx; i >= 0; i-- ) {
                if ( subLevelBGMConfig[i].strBgm != "" ) {
                    validateStr = subLevelBGMConfig[i].strBgm;
                    break;
                }
            }
            return validateStr;
        }
        #endregion

        #region 関卡進行度

        // GlobalSubLevel更新
        private void SetGameLevelGameLevelComplete() {
            bLevelComplete = true;
            // Only a CoopMode level records the completed sub-level index.
            CoopMode coopMode = curLevel != null ? curLevel.levelMode as CoopMode : null;
            if ( coopMode != null ) {
                coopMode.subLevelCompleteIndex = GetCurrentSubLevelNo();
            }
        }

        // 通関条件
        protected void CheckGameLevelComplete() {
            // bLevelEnd is checked every tick and, once set, is never cleared here until
            // LevelInit.
            if ( IsLevelToEnd() ) {
                bLevelEnd = true;
            }

            // The countdown runs only when armed. Because bLevelEnd is set just above, a delay of
            // 0 completes on the first tick the goal is reached, and a delay of 0.5 takes about 30
            // ticks.
            if ( bLevelEnd && fDelayTime >= 0 ) {
                fDelayTime -= TimeUtil.ONE_DIVIDED_BY_SIXTY;
                if ( fDelayTime < 0 ) {
                    SetGameLevelGameLevelComplete();
                    // Resetting to -1 disarms the countdown so completion is set only once per
                    // arming.
                    fDelayTime = -1;
                }
            }
        }
        #endregion

        #region 関卡情報の取得API
        /// <summary>
        /// 指定階層の情報を取得
        /// </summary>
        public SubLevelPlayerInfo GetSubLevelPlayerInfo(PlayerControllerType plyType, int nSubLevelNo) {
            // plyType indexes the registered player list, and that creature's slot is searched for
            // an entry with the requested sub-level. The result is null when the slot never
            // entered it.
            uint i = sysRegister.register.players[(int)plyType].creatureIdx % 2;
            for ( int j = 0; j < subLevelInfo[i].Count; j++ ) {
                SubLevelPlayerInfo info = subLevelInfo[i][j];
                if ( info.nSubLv == nSubLevelNo ) {
                    return info;
                }
            }

            return null;
        }
        public int GetCreatureCurrentSubLevelNo(Creature cr) {
            // 0 is returned when the slot has no active entry.
            if ( activeSubLevel[cr.creatureIdx % 2] != null ) {
                return activeSubLevel[cr.creatureIdx % 2].nSubLv;
            }
            else {
                return 0;
            }
        }

        // 現在の階層を取得  API (使わないでください)
        public int GetCurrentSubLevelNo(PlayerControllerType plyType) {
            // An out-of-range plyType or a slot with no active entry both yield 0.
            if ( (int)plyType < sysRegister.register.players.Count ) {
                uint i = sysRegister.register.players[(int)plyType].creatureIdx % 2;
                if ( activeSubLevel[i] != null ) {
                    return activeSubLevel[i].nSubLv;
                }
            }
            return 0;
        }

        // 現在の階層を取得  API (使わないでください) 
        public SubLevelPlayerInfo GetCurrentSubLevelInfo(PlayerControllerType plyType) {
            if ( (int)plyType < sysRegister.register.players.Count ) {
                uint i = sysRegister.register.players[(int)plyType].creatureIdx % 2;
                return activeSubLevel[i];
            }
            return null;
        }


        // 現在の階層を取得(Global)  API
        static public int GetCurrentSubLevelNo() {
            // With both slots active the lower sub-level wins, so 3 and 5 give 3. With one active
            // that one is used, so 4 and none give 4. With neither active the result is 0.
            int nMaxLevel = activeSubLevel[0] != null ? activeSubLevel[0].nSubLv : -1;
            int nMinLevel = activeSubLevel[1] != null ? activeSubLevel[1].nSubLv : -1;

            if ( nMaxLevel >= 0 && nMinLevel >= 0 ) {
                return Mathf.Min(nMaxLevel, nMinLevel);
            }
            else if ( nMaxLevel < 0 && nMinLevel < 0 ) {
                return 0;
            }
            else {
                return Mathf.Max(nMaxLevel, nMinLevel);
            }
        }

        #endregion

        #region 通関API
        /// 通関条件情報をセットする 
        public void SetDelayLevelComplete(float delayTime) {
            fDelayTime = delayTime;
        }
        // 強制通関
        public void ForceLevelComplete() {
            SetGameLevelGameLevelComplete();
        }
        // 「タイム」が終わったら通関 
        public bool IsLevelComplete() {
            return bLevelComplete;
        }

        public bool IsStayToEnd() {
            // The result is true when the remaining delay is positive and at most about one tick,
            // so the next decrement ends the countdown.
            return fDelayTime > 0 && (Mathf.Approximately(fDelayTime, TimeUtil.ONE_DIVIDED_BY_SIXTY) || fDelayTime < TimeUtil.ONE_DIVIDED_BY_SIXTY);
        }

        // プレイヤーがゴールの階層へ入った時に通関カウントダウン開始
        public bool IsLevelToEnd() {
            // The goal is reached when the shared sub-level is at or above the level's goal index.
            return GetCurrentSubLevelNo() >= 0 && !(GetCurrentSubLevelNo() < Level.CurLevel.goalSublLevelIndex);
        }
        #endregion

        #region 関卡外API
        // 関卡情報更新
        static public void UpdateCreatureSubLevel(Creature cr, int lvNo) {
            // A static entry point that resolves both systems from ECS.Current; it changes the
            // slot only when its current sub-level differs from lvNo.
            ECS system = ECS.Current;
            CreatureRegisterSystem crSys = system.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;

            if ( crSys != null ) {
                PlayerControllerType cType = crSys.GetControllerTypeByCreature(cr);
                SubLevelSystem subSys = system.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
                if ( subSys != null ) {
                    SubLevelPlayerInfo curSubInfo = subSys.GetCurrentSubLevelInfo(cType);
                    // Skipping repeat values avoids republishing GlobalSubLevel and bumping seq on
                    // every call.
                    if ( curSubInfo == null || curSubInfo.nSubLv != lvNo ) {
                        subSys.SetCreatureLevelNo(cr, lvNo, true);
                    }
                }
            }
        }

        static public void UpdatePlayerSubLevel(PlayerControllerType pType, int lvNo) {
            ECS system = ECS.Current;
            CreatureRegisterSystem crSys = system.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
            if ( crSys != null ) {
                SubLevelSystem subSys = system.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
                Creature cr = crSys.GetCreatureByControllerType(pType);
                // The lookup is by controller type, unlike UpdateCreatureSubLevel, which maps the
                // creature to its type first.
                SubLevelPlayerInfo curSubInfo = subSys.GetCurrentSubLevelInfo(pType);
                if ( cr ) {
                    if ( curSubInfo == null || curSubInfo.nSubLv != lvNo ) {
                        subSys.SetCreatureLevelNo(cr, lvNo, true);
                    }
                }
            }
        }

        static public int GetPlayerSubLevel(PlayerControllerType pType) {
            SubLevelSystem subSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;

            ECS system = ECS.Current;
            CreatureRegisterSystem crSys = system.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
            if ( crSys != null ) {
                Creature cr = crSys.GetCreatureByControllerType(pType);
                if ( cr != null ) {
                    // 0 is returned when no creature is registered for the type.
                    return subSys.GetCreatureCurrentSubLevelNo(cr);
                }
            }
            return 0;
        }

        // API キャラクターが関卡情報設定
        public void SetCreatureLevelNo(Creature cr, int lvNo, bool bIn) {
            // The slot's previous entry is marked inactive before the switch.
            if ( activeSubLevel[cr.creatureIdx % 2] != null ) {
                activeSubLevel[cr.creatureIdx % 2].bActive = false;
            }
            // Revisiting a sub-level reuses its entry, keeping its stay time and deaths.
            // nPrevDeadTimes is rebased so deaths from before re-entry are not counted.
            for ( int i = 0; i < subLevelInfo[cr.creatureIdx % 2].Count; i++ ) {
                if ( subLevelInfo[cr.creatureIdx % 2][i].nSubLv == lvNo ) {
                    subLevelInfo[cr.creatureIdx % 2][i].bActive = true;
                    subLevelInfo[cr.creatureIdx % 2][i].nPrevDeadTimes = cr.creatureStatus.GetDeadTimes();
                    activeSubLevel[cr.creatureIdx % 2] = subLevelInfo[cr.creatureIdx % 2][i];

                    UpdateGlobalSubLv();

                    return;
                }
            }

            // On a first visit a new entry is created, made active and kept in the slot's history.
            SubLevelPlayerInfo spInfo = new SubLevelPlayerInfo();
            spInfo.nSubLv = lvNo;
            spInfo.nPrevDeadTimes = cr.creatureStatus.GetDeadTimes();
            spInfo.bActive = true;
            activeSubLevel[cr.creatureIdx % 2] = spInfo;
            subLevelInfo[cr.creatureIdx % 2].Add(spInfo);

            UpdateGlobalSubLv();
            return;
        }

        // GlobalSubLevel更新
        public void UpdateGlobalSubLv() {
            // Only the game authority publishes to the global component.
            if ( EntitySystem.gameAuthority ) {
                GlobalSubLevel gSubLv = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_SubLevel) as GlobalSubLevel;
                // The set is rebuilt from scratch: each active slot adds its sub-level and both
                // neighbours, without duplicates. Slots in 2 and 3 give 2, 3, 1, 4.
                gSubLv.activeSubLv.Clear();
                gSubLv.ChangeSeq = ++seq;
                for ( int i = 0; i < activeSubLevel.Length; i++ ) {
                    if ( activeSubLevel[i] != null ) {
                        if ( !gSubLv.activeSubLv.Contains(activeSubLevel[i].nSubLv) ) {
                            gSubLv.activeSubLv.Add(activeSubLevel[i].nSubLv);
                        }
                        if ( !gSubLv.activeSubLv.Contains(activeSubLevel[i].nSubLv + 1) ) {
                            gSubLv.activeSubLv.Add(activeSubLevel[i].nSubLv + 1);
                        }
                        if ( !gSubLv.activeSubLv.Contains(activeSubLevel[i].nSubLv - 1) ) {
                            gSubLv.activeSubLv.Add(activeSubLevel[i].nSubLv - 1);
                        }
                    }
                }

            }
        }

        // このタイプの従属情報物をディアクティブ状態に
        public void DisactiveSubLevel(PlayerControllerType type) {
            // The controller type is used directly as the slot index here. Entries are marked
            // inactive, but activeSubLevel keeps its reference.
            for ( int j = 0; j < subLevelInfo[(int)type].Count; j++ ) {
                subLevelInfo[(int)type][j].bActive = false;
            }
        }

        public void ClearDeadTimesInLevel(PlayerControllerType type) {
            for ( int j = 0; j < subLevelInfo[(int)type].Count; j++ ) {
                // Only the death totals are cleared; nPrevDeadTimes is untouched, so counting
                // continues from the current status.
                subLevelInfo[(int)type][j].nDeadTimes = 0;
            }
        }

        public void SetLevelBgmController(LevelBackgroundMusicController ctrl) {
            // A null controller is ignored, keeping any existing one.
            if ( ctrl != null ) {
                levelBgmCtrl = ctrl;
            }
        }

        public void ClearLevelBgmController(LevelBackgroundMusicController ctrl) {
            if ( levelBgmCtrl != null ) {
                // The controller is cleared only when it is the registered one, so a stale caller
                // cannot remove a newer controller.
                if ( levelBgmCtrl == ctrl ) {
                    levelBgmCtrl = null;
                }
            }
        }
        #endregion

        #endregion
    }
}
