/*
 * Tracks one challenge run for a group of areas. It moves from CS_NULL to CS_START when its start
 * areas are filled, then to CS_COMPLETE when its end areas are, recording the start tick, elapsed
 * time, death counts and score along the way. ChallengeAreaSystem drives these changes through
 * StartChallenge and EndChallenge, which call OnChallengeStart and OnChallengeEnd here; the Do
 * methods are entry points that route back through that system. On the authority, CaptureState
 * packs the state and area statuses, and other peers replay them through RecvState or ApplyState,
 * which call the same system methods so the same local effects fire on every peer. The area-list
 * helpers decide which start or end area each player counts toward.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_Challenge, StatusType.Challenge)]
    public class Challenge : EntityComponent, INetComponent
    {
        public Switch challengeStart;
        public Switch challengeEnd;
        /// <summary>
        /// Trigger boxes scanned by CheckOverlap; entries that are null or not set as triggers are
        /// skipped.
        /// </summary>
        [HideInInspector]
        public List<BoxCollider> wakeUpSenseBoxTriggerList = new List<BoxCollider>();
        /// <summary>
        /// The order of both area lists must match on every peer, because CaptureState and
        /// RecvState pair them with BeginArea and EndArea by index.
        /// </summary>
        public List<ChallengeArea> startArea;
        public List<ChallengeArea> endArea;
        /// <summary>
        /// Key for GetChallenge, challengeRecord and the saved level data; Awake logs an error when
        /// it is left at 0.
        /// </summary>
        public int groupID;
        /// <summary>
        /// Scratch buffer for OverlapBoxNonAlloc. CheckOverlap only tests whether the hit count is
        /// above zero, so the size of 16 caps the stored hits, not detection.
        /// </summary>
        [System.NonSerialized]

        public Collider[] wakeUpColliders = new Collider[16];
        [System.NonSerialized]
        public bool wakeUpOverlapTag;
        [System.NonSerialized]
        public LayerMask wakeUpCollideMask;

        public string challengeName;

        public ChallengeState state;

        /// <summary>
        /// Backing value for fProcessTime: the frozen elapsed time once complete on the authority,
        /// and the received time on other peers.
        /// </summary>
        private float usedTime;

        /// <summary>
        /// OnChallengeStart sets both counters to the register's death total, and OnChallengeEnd
        /// sets only this one. CalcChallengeScore scores their difference, e.g. 7 at start and 10
        /// at end gives 3 deaths.
        /// </summary>
        [ReadOnly]
        public int nCurrentTotalDeadCount;
        [ReadOnly]
        public int nLastTotalDeadCount;
        /// <summary>
        /// Set by CalcChallengeScore on the authority and sent as whole hundredths, so peers see it
        /// truncated, e.g. 51.0204 is sent as 5102 and read back as 51.02.
        /// </summary>
        [ReadOnly]
        public float fScore;
        /// <summary>
        /// Tick at which the run began; fProcessTime counts from it while CS_START.
        /// </summary>
        [ReadOnly]
        public int startTick;

        /// <summary>
        /// Elapsed seconds of the run. On the authority it is worked out from ticks while running,
        /// for example 600 ticks of 1/60 s are 10 s. Other peers return the value received
        /// over the network.
        /// </summary>
        public float fProcessTime
        {
            get
            {
                if (gameAuthority)
                {
                    if (state == ChallengeState.CS_COMPLETE)
                        return usedTime;
                    else if (state == ChallengeState.CS_START)
                        return (TimeCounter.TickID - startTick) * TimeUtil.ONE_DIVIDED_BY_SIXTY;
                    else
                        return 0f;
                }
                else
                {
                    return usedTime;
                }
            }
            set
            {
                usedTime = value;
            }
        }

        /// <summary>
        /// Runs on load: warns about a missing groupID and builds the mask so CheckOverlap only
        /// hits the Creature layer.
        /// </summary>
        public void Awake()
        {
            if (groupID == 0)
            {
                Logger.LogError("challenge need unique groupID >0", gameObject);
            }

            wakeUpCollideMask = LayerMask.GetMask("Creature");
        }


        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_Challenge;
            }
        }




        /// <summary>
        /// Packs this challenge into the snapshot: state as an int, score in hundredths, one packed
        /// int per start and end area from ChallengeArea.Capture, and elapsed seconds truncated to
        /// a whole number, e.g. 12.7 s is sent as 12.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            ChallengeNetState net = frameSnap.AllocStatus(StatusType.Challenge) as ChallengeNetState;
            net.challengeState_ = (int)this.state;
            net.score = (int)(fScore * 100);
            for(int i = 0; i < startArea.Count; ++i)
            {
                net.BeginArea[i] = startArea[i].Capture();
            }
            for(int i = 0; i < endArea.Count; ++i)
            {
                net.EndArea[i] = endArea[i].Capture();
            }
            
            net.processTime = (int)fProcessTime;
            return net;
        }

        /// <summary>
        /// Applies area statuses and score first, so EndChallenge on this peer records the received
        /// score. A CS_NULL to CS_START change then runs StartChallenge, and a CS_START to
        /// CS_COMPLETE change runs EndChallenge; state itself changes only through those calls.
        /// Unlike ApplyState, a CS_NULL to CS_COMPLETE change starts nothing here. The received
        /// time is written last, replacing the value OnChallengeEnd measured locally.
        /// </summary>
        public override void RecvState(INetState netstate, int remoteTickID)
        {
            ChallengeNetState net = netstate as ChallengeNetState;
            for (int i = 0; i < startArea.Count; ++i)
            {
                startArea[i].Apply(net.BeginArea[i]);
            }
            for (int i = 0; i < endArea.Count; ++i)
            {
                endArea[i].Apply(net.EndArea[i]);
            }
            fScore = net.score / 100f;
            ChallengeState nextState = (ChallengeState)net.challengeState_;
            if(this.state != nextState)
            {
                ChallengeAreaSystem areaSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChallengeAreaSystem) as ChallengeAreaSystem;
                if (this.state == ChallengeState.CS_NULL && nextState == ChallengeState.CS_START)
                {
                    areaSys.StartChallenge(this);
                }
                fScore = net.score / 100f;
                if (this.state == ChallengeState.CS_START && nextState == ChallengeState.CS_COMPLETE)
                {
                    areaSys.EndChallenge();
                }
            }
            usedTime = net.processTime;
        }
        /// <summary>
        /// Same as RecvState, except that a challenge still in CS_NULL is started when the target
        /// is CS_START or CS_COMPLETE. After StartChallenge the state is CS_START, so a CS_COMPLETE
        /// target also passes the second check and EndChallenge runs in the same call.
        /// </summary>
        public void ApplyState(INetState apply_state, int tickID)
        {
            ChallengeNetState net = apply_state as ChallengeNetState;
            for (int i = 0; i < startArea.Count; ++i)
            {
                startArea[i].Apply(net.BeginArea[i]);
            }
            for (int i = 0; i < endArea.Count; ++i)
            {
                endArea[i].Apply(net.EndArea[i]);
            }
            fScore = net.score / 100f;
            ChallengeState nextState = (ChallengeState)net.challengeState_;
            if (this.state != nextState)
            {
                ChallengeAreaSystem areaSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChallengeAreaSystem) as ChallengeAreaSystem;
                if (this.state == ChallengeState.CS_NULL)
                {
                    if(nextState == ChallengeState.CS_START || nextState == ChallengeState.CS_COMPLETE)
                        areaSys.StartChallenge(this);
                }
                fScore = net.score / 100f;
                if (this.state == ChallengeState.CS_START && nextState == ChallengeState.CS_COMPLETE)
                {
                    areaSys.EndChallenge();
                }
            }
            usedTime = net.processTime;
        }


        /// <summary>
        /// Called from ChallengeAreaSystem.EndChallenge; acts only while CS_START. Elapsed time is
        /// frozen before the state flips, because once complete the fProcessTime getter returns the
        /// stored value instead of counting ticks. Any end area not yet complete is completed with
        /// its triggerEvent fired, and the group end event fires once, from the first end area.
        /// </summary>
        public void OnChallengeEnd(int deadCount)
        {
            if(state == ChallengeState.CS_START)
            {
                nCurrentTotalDeadCount = deadCount;
                fProcessTime = (TimeCounter.TickID - startTick) * TimeUtil.ONE_DIVIDED_BY_SIXTY;
                if(endArea != null)
                {
					for (int i = 0; i < endArea.Count; ++i)
					{
                        if(endArea[i].state_ != ChallengeAreaState.ChallengeArea_Complete)
                        {
                            endArea[i].state_ = ChallengeAreaState.ChallengeArea_Complete;
							endArea[i].triggerEvent_.Invoke(1);
                        }
					}
					if (endArea.Count > 0)
						endArea[0].groupEndEvent_.Invoke(1);
				}
               
                state = ChallengeState.CS_COMPLETE;
            }
        }

        /// <summary>
        /// Completes one area and fires its trigger without touching the challenge state; callers
        /// decide whether the whole group is done.
        /// </summary>
        public void EndPart(ChallengeArea area)
        {
            area.state_ = ChallengeAreaState.ChallengeArea_Complete;
            area.triggerEvent_.Invoke(1);
        }

        /// <summary>
        /// True only when every end area is complete; a null or empty list counts as complete.
        /// </summary>
        public bool IsGroupComplete()
        {
            if(endArea != null)
            {
                for(int i = 0; i < endArea.Count; ++i)
                {
                    if (endArea[i].state_ != ChallengeAreaState.ChallengeArea_Complete)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Starts through the system so currentChallenge is set; ignored off the authority or once
        /// already started.
        /// </summary>
        public void DoStartChallenge()
        {
            if (gameAuthority && this.state == ChallengeState.CS_NULL)
            {
                (ECS.Current.GetEntitySystem(EntitySystemType.EST_ChallengeAreaSystem) as ChallengeAreaSystem).StartChallenge(this);
            }
        }

        /// <summary>
        /// Ends only the running current challenge. Unfinished end areas are completed here first,
        /// so when EndChallenge calls OnChallengeEnd its loop finds nothing left and only the group
        /// end event fires.
        /// </summary>
        public void DoEndChallenge()
        {
            ChallengeAreaSystem areaSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChallengeAreaSystem) as ChallengeAreaSystem;
            if (ChallengeAreaSystem.currentChallenge == this && this.state == ChallengeState.CS_START)
            {
                if(endArea != null)
                    for(int i = 0; i < endArea.Count; ++i)
                    {
                        if(endArea[i].state_ != ChallengeAreaState.ChallengeArea_Complete)
                        {
                            EndPart(endArea[i]);
                        }
                    }
                areaSys.EndChallenge();
            }
        }

        /// <summary>
        /// Called from StartChallenge; acts only in CS_NULL. Start areas are completed with their
        /// trigger fired, and the first area's group end event fires once. Both death counters take
        /// the current total, so deaths are counted from this point.
        /// </summary>
        public void OnChallengeStart(int deadCount)
        {
            if (state == ChallengeState.CS_NULL)
            {
                if(startArea != null)
                {
                    for(int i = 0; i < startArea.Count; ++i)
                    {
                        if(startArea[i].state_ != ChallengeAreaState.ChallengeArea_Complete)
                        {
                            startArea[i].triggerEvent_.Invoke(1);
                            startArea[i].state_ = ChallengeAreaState.ChallengeArea_Complete;
                        }
                    }
                    if (startArea.Count > 0)
                        startArea[0].groupEndEvent_.Invoke(1);
                }
                startTick = TimeCounter.TickID;
                this.nCurrentTotalDeadCount = deadCount;
                this.nLastTotalDeadCount = deadCount;
                fScore = 0f;
                state = ChallengeState.CS_START;
            }
        }

        /// <summary>
        /// Drops a dead player from incomplete end areas only, so completed areas keep their count.
        /// </summary>
        public void RemoveDeadPlayer(Creature player)
        {
            if (endArea != null)
            {
                for (int i = 0; i < endArea.Count; ++i)
                {
                    if(endArea[i].state_ != ChallengeAreaState.ChallengeArea_Complete)
                        endArea[i].accessPlayerList.Remove(player);
                }
            }
        }

        /// <summary>
        /// Removes from area any player already listed in another completed end area, so one player
        /// cannot fill two end areas. The loop runs backwards so RemoveAt does not skip entries.
        /// </summary>
        public void RemoveUsedEndPlayer(ChallengeArea area)
        {
            if (endArea != null)
            {
                for (int i = 0; i < endArea.Count; ++i)
                {
                    if(endArea[i] != area && endArea[i].state_ == ChallengeAreaState.ChallengeArea_Complete)
                    {
                        for(int j = area.accessPlayerList.Count - 1; j >= 0; --j)
                        {
                            if(endArea[i].accessPlayerList.Contains(area.accessPlayerList[j]))
                            {
                                area.accessPlayerList.RemoveAt(j);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when still CS_NULL and every start area holds at least numArchieve players, e.g.
        /// two areas needing 2 each need 2 players in each. An empty list passes and a null one
        /// fails.
        /// </summary>
        public bool CheckAllStart()
        {
            if(state == ChallengeState.CS_NULL && startArea != null)
            {
                for(int i = 0; i < startArea.Count; ++i)
                {
                    if (startArea[i].accessPlayerList.Count < startArea[i].numArchieve)
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reports whether any collider on the Creature layer sits inside any listed trigger box;
        /// ChallengeAreaSystem.Tick will not start the challenge while this is true.
        /// </summary>
        public bool CheckOverlap()
        {
            wakeUpOverlapTag = false;
            foreach (var boxTrigger in wakeUpSenseBoxTriggerList)
            {
                if (boxTrigger && boxTrigger.isTrigger)
                {
                    // Size is scaled by the local scale only, e.g. size 2 with scale 3 gives a
                    // 6-unit box, then halved for the half extents. TransformVector places the
                    // center with both rotation and scale.
                    Vector3 size = new Vector3(boxTrigger.size.x * boxTrigger.transform.localScale.x, boxTrigger.size.y * boxTrigger.transform.localScale.y, boxTrigger.size.z * boxTrigger.transform.localScale.z);
                    if (Physics.OverlapBoxNonAlloc(boxTrigger.transform.position + boxTrigger.transform.TransformVector(boxTrigger.center), size * 0.5f, wakeUpColliders, boxTrigger.transform.rotation, wakeUpCollideMask, QueryTriggerInteraction.Ignore) > 0)
                    {
                        wakeUpOverlapTag = true;
                        break;
                    }
                }
            }
            return wakeUpOverlapTag;
        }

        /// <summary>
        /// Takes the players now counted in area out of every other incomplete end area, so they
        /// count toward this one only. Tick calls this before comparing area's count with
        /// numArchieve.
        /// </summary>
        public void RemoveDumpedEndPlayer(ChallengeArea area)
        {
            if (endArea != null)
            {
                for(int i = 0; i < endArea.Count; ++i)
                {
                    if (endArea[i] != area && endArea[i].state_ != ChallengeAreaState.ChallengeArea_Complete)
                    {
                        for(int j = endArea[i].accessPlayerList.Count - 1; j >= 0; --j)
                        {
                            if (area.accessPlayerList.Contains(endArea[i].accessPlayerList[j]))
                            {
                                endArea[i].accessPlayerList.RemoveAt(j);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears time, deaths and score for a new run and keeps lastDeadCount as the baseline for
        /// the next death difference; the state is left unchanged.
        /// </summary>
        public void Reset(int lastDeadCount)
        {
            fProcessTime = 0f;
            nCurrentTotalDeadCount = 0;
            nLastTotalDeadCount = lastDeadCount;
            fScore = 0f;
        }
    }

}
