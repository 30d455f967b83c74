/*
 * Runs the challenge logic for a level. On the authority, each Tick counts which players stand in
 * which challenge areas, starts a challenge whose start areas are all filled, completes end areas
 * as they fill, and ends the running challenge once all its end areas are complete. Only one
 * challenge runs at a time, held in the static currentChallenge, which LevelInit and LevelDestory
 * reset. EndChallenge scores the run from deaths, elapsed minutes and ChallengeItem results, keeps
 * the first score per group in challengeRecord, saves it through ArchiveManager, and raises events
 * and player reactions. Challenge components join and leave the searchable list through the
 * pending and destroy component callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace Biped
{
    public class CreatureChallengeStatus
    {
        public CreatureChallengeState state;
        public CreatureAreaState areaState = CreatureAreaState.Creature_OutArea;
        public float fProcessTime;
        public int nDeadCount;
        public int nDeadCountTotal;
        public float fScore;
        public int nChallengeGroupId;
        public ChallengeArea challengeArea;
    }
    public class ChallengeAreaSystem : EntityLogicSystem
    {
        /// <summary>
        /// Advanced on every LevelInit, e.g. 1 for the first level loaded and 2 for the next;
        /// nextEpochId holds the following value.
        /// </summary>
        public static int epochId = 0;
        public static int nextEpochId = 1;

        Dictionary<Creature, CreatureChallengeStatus> dicCreatureChallengeState = new Dictionary<Creature, CreatureChallengeStatus>();
        HashSet<ChallengeArea> areaList = new HashSet<ChallengeArea>();

        /// <summary>
        /// Static, so shared by every instance; EndChallenge reads it without a null check, so it
        /// must be set before that call.
        /// </summary>
        public static Challenge currentChallenge = null;
        List<Challenge> challenges = new List<Challenge>();

        private CreatureRegisterSystem registerSys;

        CreatureRegister register;

        ChatSystem chatSys;

        /// <summary>
        /// Score per groupID for this level; only the first score recorded for a group is kept.
        /// </summary>
        public Dictionary<int, float> challengeRecord = new Dictionary<int, float>();
        /// <summary>
        /// Added on top of challengeRecord by GetTotalScore and GetChallengeCount.
        /// </summary>
        public float loadChallengeScore = 0f;
        public int loadChallengeCnt = 0;

        /// <summary>
        /// Per-tick working lists, cleared at the start of each authority Tick.
        /// </summary>
        List<ChallengeArea> frameActiveArea = new List<ChallengeArea>();
        List<Challenge> frameStartChallenge = new List<Challenge>();
        List<Challenge> frameEndChallenge = new List<Challenge>();

        /// <summary>
        /// Tuning read by CalcChallengeScore; the numbers here are the defaults passed to
        /// ConfigVar.
        /// </summary>
        public ConfigVar deathRatio = new ConfigVar("challenge.deathratio", 0.2f, "", ConfigVar.Flags.Save | ConfigVar.Flags.Level);
        public ConfigVar timeRatio = new ConfigVar("challenge.timeratio", 0.4f, "", ConfigVar.Flags.Save | ConfigVar.Flags.Level);
        public ConfigVar deathWrap = new ConfigVar("challenge.deathwrap", 3, "", ConfigVar.Flags.Save | ConfigVar.Flags.Level);
        public ConfigVar secWrap = new ConfigVar("challenge.secwrap", 2, "", ConfigVar.Flags.Save | ConfigVar.Flags.Level);
        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_ChallengeAreaSystem;
        }

        public override void Init(ECS _ecs)
        {
            base.Init(_ecs);
        }

        /// <summary>
        /// Resolves the register and systems used by Tick, EndChallenge and OnChallengeComplete,
        /// and resets the per-level record and current challenge, so it must run before those.
        /// </summary>
        public override void LevelInit(Level level)
        {
            base.LevelInit(level);
            registerSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
            register = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
            chatSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChatSystem) as ChatSystem;
            challengeRecord = new Dictionary<int, float>();

            currentChallenge = null;
            epochId = nextEpochId++;

        }
        public override void LevelDestory(Level level)
        {
            base.LevelDestory(level);
            if(challengeRecord != null)
                challengeRecord.Clear();
            currentChallenge = null;
        }

        /// <summary>
        /// Adds each Challenge from the ECT_Challenge slot of the pending maps to challenges, which
        /// GetChallenge searches.
        /// </summary>
        public override void OnPendingComment(SortedDictionary<EntityID, EntityComponent>[] pendingComoents)
        {
            {
                {
                    for (int i = 0; i < pendingComoents.Length; ++i)
                    {
                        SortedDictionary<EntityID, EntityComponent> componentMap = pendingComoents[(int)EntityComponentType.ECT_Challenge];
                        if (componentMap.Count > 0)
                        {
                            foreach (KeyValuePair<EntityID, EntityComponent> kv in componentMap)
                            {
                                var challenge = kv.Value as Challenge;
                                if (challenge)
                                {
                                    challenges.Add(challenge);
                                }
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Removes destroyed Challenge components from challenges.
        /// </summary>
        public override void OnDestroyComponents(SortedDictionary<EntityID, EntityComponent>[] pendingComoents)
        {
            {
                {
                    for (int i = 0; i < pendingComoents.Length; ++i)
                    {
                        SortedDictionary<EntityID, EntityComponent> componentMap = pendingComoents[(int)EntityComponentType.ECT_Challenge];
                        if (componentMap.Count > 0)
                        {
                            foreach (KeyValuePair<EntityID, EntityComponent> kv in componentMap)
                            {
                                var challenge = kv.Value as Challenge;
                                if (challenge)
                                {
                                    challenges.Remove(challenge);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first challenge with the groupID, or null.
        /// </summary>
        public Challenge GetChallenge(int groupid)
        {
            foreach(var challenge in challenges)
            {
                if (challenge.groupID == groupid)
                    return challenge;
            }
            return null;
        }

        /// <summary>
        /// A running challenge is ended and scored before the new one becomes current. The event is
        /// sent before OnChallengeStart, which acts only if ch is still CS_NULL, but
        /// currentChallenge is set either way.
        /// </summary>
        public void StartChallenge(Challenge ch)
        {
            Logger.LogInfo("challenge start " + ch.groupID, ch.gameObject);
            if (currentChallenge)
                EndChallenge();
            currentChallenge = ch;
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EChallengeStart, currentChallenge);
            ch.OnChallengeStart(register.curDeadCnt);
        }

        /// <summary>
        /// The authority computes the score. Other peers record the score already received, because
        /// RecvState and ApplyState assign fScore before calling here. currentChallenge is cleared
        /// last, so it stays valid for logging, saving and the event.
        /// </summary>
        public void EndChallenge()
        {
            currentChallenge.OnChallengeEnd(register.curDeadCnt);

            if (gameAuthority == true)
            {
                CalcChallengeScore();
            }
            else
            {
                if(challengeRecord.ContainsKey(currentChallenge.groupID) == false)
                {
                    challengeRecord.Add(currentChallenge.groupID, currentChallenge.fScore);
                }
            }
            Logger.LogInfo("challenge end " + currentChallenge.groupID + " score:" + currentChallenge.fScore, currentChallenge.gameObject);
            OnChallengeComplete();
            ArchiveManager.data.UpdateLevelChallenge((int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected , currentChallenge.groupID, currentChallenge.fScore);
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EChallengeOver, currentChallenge);
            currentChallenge = null;
        }

        /// <summary>
        /// All counting and transitions happen on the authority; other peers follow through
        /// Challenge.RecvState and ApplyState.
        /// </summary>
        public override void Tick(int tickID)
        {
            if(gameAuthority)
            {
                frameActiveArea.Clear();
                frameStartChallenge.Clear();
                frameEndChallenge.Clear();
                foreach (var player in register.players)
                {
                    // A dead player leaves the running challenge's incomplete end areas and is not
                    // counted this tick. With no running challenge, a dead player falls through to
                    // the area check.
                    if (player.creatureStatus.isDead && currentChallenge)
                    {
                        currentChallenge.RemoveDeadPlayer(player);
                    }
                    else
                    {
                        ChallengeArea area = player.GetArea(AreaType.CHALLENGE) as ChallengeArea;
                        if (area)
                        {
                            // Areas of completed challenges and areas already complete are
                            // ignored; each list holds a player only once.
                            if(area.Challenge_.state != ChallengeState.CS_COMPLETE && area.state_ != ChallengeAreaState.ChallengeArea_Complete)
                            {
                                if (area.accessPlayerList.Contains(player) == false)
                                    area.accessPlayerList.Add(player);
                                if (frameActiveArea.Contains(area) == false)
                                    frameActiveArea.Add(area);
                            }
                        }
                    }
                }

                //request start or complete challenge
                foreach(var area in frameActiveArea)
                {
                    // Start areas only nominate their challenge; the start check runs below, after
                    // every player has been counted.
                    if (area.challengeAreaType == ChallengeAreaType.Challenge_Start_Area &&  frameStartChallenge.Contains(area.Challenge_) == false)
                    {
                        frameStartChallenge.Add(area.Challenge_);
                    }
                    else if (area.challengeAreaType == ChallengeAreaType.Challenge_End_Area && currentChallenge == area.Challenge_)
                    {
                        // End areas count only for the running challenge. This area's players are
                        // first taken out of other unfinished end areas, then the area completes
                        // when its count equals numArchieve exactly.
                        currentChallenge.RemoveDumpedEndPlayer(area);
                        if (area.accessPlayerList.Count == area.numArchieve)
                        {
                            currentChallenge.EndPart(area);
                            if (frameEndChallenge.Contains(area.Challenge_) == false)
                                frameEndChallenge.Add(area.Challenge_);
                        }
                    }
                }
                
                // A challenge starts only when all its start areas are filled and no creature
                // overlaps its sense boxes. Otherwise every start area list is emptied, so
                // counting begins again from whoever is inside on later ticks.
                for(int i = 0; i < frameStartChallenge.Count; ++i)
                {
                    if (frameStartChallenge[i].CheckAllStart() && !frameStartChallenge[i].CheckOverlap())
                        StartChallenge(frameStartChallenge[i]);
                    else if (frameStartChallenge[i].startArea != null)
                    {
                        for (int j = 0; j < frameStartChallenge[i].startArea.Count; ++j)
                        {
                            frameStartChallenge[i].startArea[j].accessPlayerList.Clear();
                        }
                    }
                }

                // Only the running challenge can end, and at most once per tick.
                for (int i = 0; i < frameEndChallenge.Count; ++i)
                {
                    if (frameEndChallenge[i].IsGroupComplete() && currentChallenge == frameEndChallenge[i])
                    {
                        EndChallenge();
                        break;
                    }
                }
                // Unfinished ArchNow areas forget their players every tick, so all required
                // players must be inside during the same tick; other arch types keep their
                // accumulated list.
                foreach (var area in frameActiveArea)
                {
                    if (area.state_ != ChallengeAreaState.ChallengeArea_Complete && area.archType == ChallengeArchType.ArchNow)
                    {
                        area.accessPlayerList.Clear();
                    }
                }
            }
            
        }

        /// <summary>
        /// Queues a Like message for each present player and plays a reaction sound on each. p1
        /// counts as the boy if it is one, otherwise p2 does and p1 takes the girl's sound; e.g.
        /// with no p1, p2 gets the boy sound and no girl sound plays.
        /// </summary>
        void OnChallengeComplete()
        {
            Creature p1 = registerSys.GetCreatureByControllerType(PlayerControllerType.PLAYER_CONTROLLER_P1);
            Creature p2 = registerSys.GetCreatureByControllerType(PlayerControllerType.PLAYER_CONTROLLER_P2);
            if(p1 != null)
            {
                chatSys.QueueMessage(MessageChatType.Like, p1, 2f);
            }
            if(p2 != null)
            {
                chatSys.QueueMessage(MessageChatType.Like, p2, 2f);
            }

            Creature boyCreature = (p1 != null && p1.playerGender == PlayerGender.PG_Boy) ? p1 : p2;
            Creature girlCreature = (boyCreature == p1) ? p2 : p1;
            if(boyCreature != null)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_Ono_Aku_Excited", boyCreature.core.corePart.transform.gameObject);
            }
            if(girlCreature != null)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_Ono_Sila_Excited", girlCreature.core.corePart.transform.gameObject);
            }
        }

        /// <summary>
        /// Score = base + (100 - base) × ratio, where base sums the matching ChallengeItems'
        /// points. The ratio is 1 until deaths exceed deathWrap or whole minutes exceed secWrap,
        /// then shrinks. With the defaults, 5 deaths and 3 minutes give 1 / ((1 + 0.2×2) × (1 +
        /// 0.4×1)) ≈ 0.51, so with base 20 the score is 80 × 0.51 + 20 ≈ 60.8.
        /// </summary>
        public void CalcChallengeScore()
        {
            int base_score = 0;
            int max_score = 100;
            int nDeadCount;
            int nProcessMinute;

            // Deaths during this run only, as the difference from the baseline taken at start or
            // by Reset.
            nDeadCount = currentChallenge.nCurrentTotalDeadCount - currentChallenge.nLastTotalDeadCount;
            // Whole minutes, rounded down: 179 s counts as 2.
            nProcessMinute = Mathf.FloorToInt(currentChallenge.fProcessTime / 60f);

            var iterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_ChallengeItem);
            while (iterator.MoveNext() && gameAuthority)
            {
                ChallengeItem item = iterator.Current as ChallengeItem;
                if(item && item.groupID == currentChallenge.groupID)
                {
                    // An item with score 30 and mistake 10 adds 20. A mistake above 30 adds 0, and
                    // a negative one adds the full 30.
                    base_score += Mathf.Max(0, item.score - Mathf.Clamp(item.mistake, 0, item.score));
                }
            }

            max_score -= base_score;
            // Deaths and minutes below the allowance are raised to it so they carry no penalty,
            // e.g. 1 death with deathWrap 3 counts as 3.
            int wrapDeathCount = Mathf.Max(nDeadCount, deathWrap.IntValue);
            int wrapMinute = Mathf.Max(nProcessMinute, secWrap.IntValue);
            float resultRatio = 1f / ((1 + deathRatio.FloatValue * (wrapDeathCount - deathWrap.IntValue)) * (1 + timeRatio.FloatValue * (wrapMinute - secWrap.IntValue)));
            float fScore1 =  max_score * resultRatio + base_score;
            currentChallenge.fScore = fScore1;

            if(challengeRecord.ContainsKey(currentChallenge.groupID) == false)
            {
                challengeRecord.Add(currentChallenge.groupID, fScore1);
            }
        }

        /// <summary>
        /// Best score in this level's record, floored. Loaded scores are not considered, and an
        /// empty record gives 0.
        /// </summary>
        public int CalcHighestScore()
        {
            float heightScore = 0f;
            foreach(var kv in challengeRecord)
            {
                if(kv.Value > heightScore)
                {
                    heightScore = kv.Value;
                }
            }
            return Mathf.FloorToInt(heightScore);
        }

        /// <summary>
        /// Total including loaded scores over the combined count, floored. E.g. records 80 and 60,
        /// plus a loaded score of 100 over 2 challenges, give 240 / 4 = 60. Returns 0 when there is
        /// nothing to count.
        /// </summary>
        public int CalcAverageScore()
        {
            float averageScore = 0f;
            if(GetChallengeCount() > 0)
            {
                averageScore = GetTotalScore() / GetChallengeCount();
            }
            return Mathf.FloorToInt(averageScore);
        }

        public int GetChallengeCount()
        {
            return challengeRecord.Count + loadChallengeCnt;
        }

        public float GetTotalScore()
        {
            float totalScore = 0f;
            foreach(var kv in challengeRecord)
            {
                totalScore += kv.Value;
            }

            return totalScore + loadChallengeScore;
        }
    }
}
