/*
 * Records save points and restores a chosen save point inside a level. OnPendingComment collects
 * save-point areas, and LevelInit caches the creature register and challenge systems that
 * LoadTargetSaveData writes into. When a load is pending, Tick applies it on the first tick from
 * AOISystem.AOIStart. On later ticks it writes a save record whenever a player stands in a save
 * point that is not yet saved. The static fields keep load and save progress across systems until
 * LevelDestory calls Reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class SaveLoadSystem : EntityLogicSystem
    {
        /// <summary>
        /// Filled from newly added Area components whose type is SAVEPOINT; Tick searches it for
        /// the area whose uniqueIdx matches a pending load.
        /// </summary>
        List<SavePointArea> savePointList = new List<SavePointArea>();

        CreatureRegisterSystem registerSys;
        ChallengeAreaSystem challenge;
        /// <summary>
        /// Set by Tick to the index and level of the latest save point a player reached.
        /// </summary>
        public static int lastSaveIdx = 0;
        public static int lastSaveLevel = 0;
        public static int prevDead = 0;
        /// <summary>
        /// Tick count taken from the loaded record; CreateGetSaveData adds it to the current tick
        /// so total play time builds up across loads.
        /// </summary>
        public static int prevTick = 0;
        public static int prevChallengeCnt = 0;
        public static float prevChallengeScore = 0;

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_SaveLoadSystem;
        }

        /// <summary>
        /// A nonzero value is a pending load request; Tick copies it into loadIndex and clears it
        /// once the load has run.
        /// </summary>
        public static uint TargetLoadIndx = 0; 
        public static uint loadIndex = 0; 
        public static bool isloaded = false;
        /// <summary>
        /// Reads the record for the selected level and this index into lsp, then pushes its death
        /// count, elapsed ticks and challenge data into the cached systems. It needs LevelInit to
        /// have set registerSys and challenge first.
        /// </summary>
        public void LoadTargetSaveData(int saveIdx)
        {
            LevelSavePoint lsp = new LevelSavePoint();

            SimpleSingleton<ArchiveManager>.Instance.GetSavePoint(
                (int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected, saveIdx,
                ref lsp);

            registerSys.register.loadDeadCnt = lsp.deadTimes;
            prevTick = lsp.passTick;
            challenge.loadChallengeScore = lsp.challengeScore;
            challenge.loadChallengeCnt = lsp.challengeCnt;
        }
        /// <summary>
        /// Builds a record from the live systems, which it looks up itself rather than relying on
        /// the cached fields. For example, with prevTick 1200 and TickID 300 it stores passTick
        /// 1500.
        /// </summary>
        public LevelSavePoint CreateGetSaveData(int savePoint)
        {
            CreatureRegisterSystem registerSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
            ChallengeAreaSystem challenge = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChallengeAreaSystem) as ChallengeAreaSystem;
            return new LevelSavePoint()
            {
                LevelID = (int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected,
                SavePoint = savePoint,
                Time = Timestamp.Current,
                deadTimes = registerSys.register.deadCount,
                passTick = TimeCounter.TickID + prevTick,
                challengeCnt = challenge.GetChallengeCount(),
                challengeScore = challenge.GetTotalScore()
            };
        }

        public static void Reset()
        {
            lastSaveIdx = 0;
            lastSaveLevel = 0;
            prevDead = 0;
            prevTick = 0;
            TargetLoadIndx = 0;
            loadIndex = 0; 
            prevChallengeCnt = 0;
            prevChallengeScore = 0;
        }

        /// <summary>
        /// True while a load is pending, or after a load has run in this level, because LevelInit
        /// clears loadIndex but not TargetLoadIndx.
        /// </summary>
        public static bool isLoadFromSave
        {
            get
            {
                return TargetLoadIndx > 0 || loadIndex != 0;
            }
        }

        public override void LevelInit(Level level)
        {
            base.LevelInit(level);
            // Clears the previous level's loaded index but keeps TargetLoadIndx, so a load
            // requested before the level starts still runs in Tick.
            loadIndex = 0;
            registerSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
            challenge = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChallengeAreaSystem) as ChallengeAreaSystem;
        }

        public override void LevelDestory(Level level)
        {
            base.LevelDestory(level);
            Reset();
        }
        public override void OnPendingComment(SortedDictionary<EntityID, EntityComponent>[] pendingComoents)
        {
            // The pending array is indexed by component type, so this slot holds only the newly
            // added Area components.
            SortedDictionary<EntityID, EntityComponent> newAreaComponent = pendingComoents[(int)EntityComponentType.ECT_Area];
            if (newAreaComponent.Count > 0)
            {
                foreach (KeyValuePair<EntityID, EntityComponent> pair in newAreaComponent)
                {
                    Area area = pair.Value as Area;
                    if (area.areaType == AreaType.SAVEPOINT)
                    {
                        savePointList.Add(area as SavePointArea);
                    }
                }
            }
        }

        public override void Tick(int tickID)
        {
            // The test reads as TickID >= AOIStart. With AOIStart 10, a pending load runs on tick
            // 10, and the save checks below start on tick 11 because of the return at the end of
            // this block.
            if (TimeCounter.TickID > AOISystem.AOIStart - 1 && TargetLoadIndx > 0)
            {
                for (int i = 0; i < savePointList.Count; i++)
                {
                    SavePointArea save = savePointList[i];
                    // The bool test on the area skips entries whose Unity object has been
                    // destroyed.
                    if (save && save.uniqueIdx == TargetLoadIndx)
                    {
                        LoadTargetSaveData((int)TargetLoadIndx);

                        var playerIt = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
                        while (playerIt.MoveNext())
                        {
                            var creature = playerIt.Current as Creature;
                            if (creature.IsPlayer)
                            {
                                // Players are moved to the save point's sub-level only when it has
                                // one above zero.
                                if (save.subLv > 0)
                                {
                                    SubLevelSystem.UpdateCreatureSubLevel(creature, save.subLv);
                                }
                            }
                        }

                        if(save.loadcamera)
                        {
                            save.loadcamera.ActiveCamera(save.loadcamera.time);
                        }


                        if (save.onLoad != null)
                        {
                            save.onLoad.Invoke(1);
                        }
                        // Stamps saveFrame with the load tick, the same field the save path sets
                        // when it records a save.
                        save.saveFrame = TimeCounter.TickID;
                    }
                }
                // This runs even when no area matched, so isLoadFromSave stays true for the rest
                // of the level.
                loadIndex = TargetLoadIndx;
                TargetLoadIndx = 0;

                return;
            }

            if (TimeCounter.TickID > AOISystem.AOIStart)
            {
                for (int i = 0; i < registerSys.register.players.Count; i++)
                {
                    Creature creature = registerSys.register.players[i];
                    // The save-point area the player currently stands in, or null if there is
                    // none.
                    SavePointArea save = (SavePointArea)creature.GetArea(AreaType.SAVEPOINT);
                    if (save != null)
                    {
                        // Already saved points are skipped, so one visit writes only one record.
                        if (!save.Saved)
                        {
                            save.saveFrame = TimeCounter.TickID;
                            lastSaveIdx = save.uniqueIdx;
                            lastSaveLevel = (int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
                            // With game authority the save also moves the player to the save
                            // point's sub-level. Without it the record is still written to the
                            // archive, but the sub-level is left unchanged.
                            if (EntitySystem.gameAuthority)
                            {
                                Save(save.uniqueIdx);
                                if (save.subLv > 0)
                                {
                                    SubLevelSystem.UpdateCreatureSubLevel(creature, save.subLv);
                                }
                            }
                            else
                            {
                                LevelSavePoint sp = CreateGetSaveData(save.uniqueIdx);
                                SimpleSingleton<ArchiveManager>.Instance.AddSavePoint(sp);
                                ArchiveManager.data.collectData.Commit();
                                SimpleSingleton<ArchiveManager>.Instance.Save();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the record to the archive, commits the collected data and then writes the archive,
        /// in that order.
        /// </summary>
        public void Save(int savePoint)
        {
            ECS.Current.GetEntitySystem(EntitySystemType.EST_ChallengeAreaSystem);
            LevelSavePoint sp = CreateGetSaveData(savePoint);
            SimpleSingleton<ArchiveManager>.Instance.AddSavePoint(sp);
            ArchiveManager.data.collectData.Commit();
            SimpleSingleton<ArchiveManager>.Instance.Save();
        }
    }
}
