/*
 * Captures networked component state into snapshots on the server and applies received snapshots
 * on the client. At tick 1, SendNetSnap gives every client a full frame-0 capture. Later ticks
 * capture, for each in-level client with a positive ack, the components changed since prevTick,
 * with that ack as the base frame, and queue the shots with SnapShotMgr. On the client,
 * ProcSnapShot applies a snapshot outright when it is the first or more than 25 frames past the
 * last one; otherwise it passes states to components, interpolating between two shots when given a
 * pair. OnSnapAck tracks each client's highest acked frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Biped
{
    [GameMessageSink]
    public class SnapShotSystem : EntityLogicSystem
    {
        private static bool levelGoing = false;

        private static float avatarStart = 0;
        /// <summary>
        /// Tick of the last capture; 0 makes the next capture a full one over all components.
        /// </summary>
        public static int prevTick = 0;
        /// <summary>
        /// Set only by the single-snapshot ProcSnapShot; a positive value is what hasInitFromServer
        /// reports.
        /// </summary>
        public static int recentFrame = 0;
        public static int ackSeq = 0;
        /// <summary>
        /// 0 until the first snapshot is processed, which makes that snapshot a hard apply and
        /// starts the client clock.
        /// </summary>
        static int LastProcFrame = 0;

        public override void LevelInit(Level level)
        {
            base.LevelInit(level);
            recentFrame = 0;
            LastProcFrame = 0;
            ackSeq = 0;
            levelGoing = true;
            prevTick = 0;
            avatarStart = 0;
        }
        public override void LevelDestory(Level level)
        {
            recentFrame = 0;
            ackSeq = 0;
            levelGoing = false;
        }


        /// <summary>
        /// With a previous tick it captures only recently changed components; with none it captures
        /// every networked component. Global components are captured in both cases. Each entity
        /// state is tagged with its componentIdx, which the client uses to look it up.
        /// </summary>
        private static void _CaptureNetStatus(SnapShot snap, int ack, int tickID)
        {
            if (prevTick > 0)
            {
                for (int j = 0; j < ECS.entityNetStatusComponentList.Length; ++j)
                {
                    EntityComponentType type = ECS.entityNetStatusComponentList[j];

                    RecentChange recent = ECS.recentChangeComponents[(int)type];
                    ComponentStateList stateList = snap.allComponentState[j];

                    int length = stateList.states.Count;

                    for (int i = 0; i < recent.chList.Count; ++i)
                    {
                        // On slow levels, alternate entries of the change list are captured per
                        // tick: tickID 7 takes indices 1, 3, 5 and so on. The listed types are
                        // captured every tick.
                        if (i % 2 == tickID % 2 || Level.IsSlowLevelForNet == false || type == EntityComponentType.ECT_NetPlayer || type == EntityComponentType.ECT_SimpleMoveObject || type == EntityComponentType.ECT_Balloon || type == EntityComponentType.ECT_CreatureAttachJoint || type == EntityComponentType.ECT_EntityStatus)
                        {
                            EntityComponent ch = recent.chList[i];
                            INetState nstate = (ch as INetComponent).CaptureState(snap);
                            nstate.SetIdx(ch.componentIdx);
                            stateList.AppendState(nstate);
                        }
                    }
                }
                snap.prevframe = prevTick;
            } else
            {
                // Full capture covers every component of each networked type, not only the changed
                // ones.
                ECS.EntityComponentIterator cntAll = ECS.Current.iterator;
                for (int j = 0; j < ECS.entityNetStatusComponentList.Length; ++j)
                {
                    ComponentStateList stateList = snap.allComponentState[j];
                    EntityComponentType type = ECS.entityNetStatusComponentList[j];
                    SortedComponentMap cmap = ECS.Current.components[(int)type];
                    for (int i = 0; i < cmap.components.Count; ++i)
                    {
                        EntityComponent ch = cmap.components[i];
                        INetState nstate = (ch as INetComponent).CaptureState(snap);
                        nstate.SetIdx(ch.componentIdx);
                        stateList.AppendState(nstate);
                    }
                }
                snap.prevframe = 0;
            }

            // prevTick is shared by all clients, so SendNetSnap restores it before each client's
            // capture within one tick.
            prevTick = tickID;

            GComponentStateList statList = snap.globalCompontState;
            for (int j = 0; j < ECS.globalNetStatusComponentList.Length; ++j)
            {
                GlobalComponentType ctype = ECS.globalNetStatusComponentList[j];
                // Absent global components and those that are not INetComponent leave their slot
                // unset.
                if (ECS.Current.globalComponents[(int)ctype] != null)
                {
                    INetComponent ncomp = ECS.Current.globalComponents[(int)ctype] as INetComponent;
                    if (ncomp != null)
                    {
                        INetState nstate = ncomp.CaptureState(snap);
                        statList.states[(int)ctype] = nstate;
                    }
                }
            }
        }

        public override void Tick(int tickID)
        {
        }

        /// <summary>
        /// Resetting ackFrame to 0 makes SendNetSnap skip this client until it acks the full
        /// snapshot. prevTick 0 forces a full capture.
        /// </summary>
        public static void InitSnapShotSend(NetHost client)
        {
            SnapShot ss = SimpleSingleton<SnapShotMgr>.Instance.Alloc();
            ss.svrframe = 0;

            client.ackFrame = 0;
            ss.baseframe = -1;
            prevTick = 0;

            _CaptureNetStatus(ss, 0, 0);
            SimpleSingleton<SnapShotMgr>.Instance.SvrSendSS(ss);
        }

        public static void SendNetSnap(int tickID)
        {

            // Tick 1 sends only full snapshots, one per client, whether or not the client is in
            // the level.
            if (tickID == 1)
            {
                for (int j = 0; j < GameNetWorkSystem.clients.Count; ++j)
                {
                    NetHost client = GameNetWorkSystem.clients[j];
                    InitSnapShotSend(client);
                }
                return;
            }
            // When more than 15 shots are waiting for the send thread, this tick is skipped for
            // every client.
            if (SnapShotMgr.svrSendSSQueue.Count > 15)
            {
                UnityEngine.Debug.Log(string.Format("qwe Skip Send SS Queue:{0}", SnapShotMgr.svrSendSSQueue.Count));
                return;
            }

            int tickBefore = prevTick;
            for (int j = 0; j < GameNetWorkSystem.clients.Count; ++j)
            {

                NetHost client = GameNetWorkSystem.clients[j];
                if (client.inLevel == false) continue;

                // A client with no ack yet has no base frame to build a delta against.
                if (client.ackFrame <= 0) continue;

                SnapShot ss = SimpleSingleton<SnapShotMgr>.Instance.Alloc();

                prevTick = tickBefore;
                _CaptureNetStatus(ss, client.ackFrame, tickID);
                ss.svrframe = tickID;
                ss.baseframe = client.ackFrame;
                
                ss.inputTime = CreatureDeviceInputSystem.RemoteInputTime;

                // avatarStart is only ever set to 0, so this equals realtimeSinceStartup.
                ss.avatarTimeOffset = Time.realtimeSinceStartup - avatarStart;

                SimpleSingleton<SnapShotMgr>.Instance.SvrSendSS(ss);
            }
        }

        public static bool hasInitFromServer
        {
            get
            {
                return recentFrame > 0;
            }
        }
        public static bool hasApplied()
        {
            return LastProcFrame != 0;
        }

        static RecentStat avgRecvProc = new RecentStat(64, false);
        static RecentStat avgGap = new RecentStat(64, false);
        static RecentStat avgInputDelay = new RecentStat(64, false);
        static EntityComponentType[] jitSyncList = new EntityComponentType[] { EntityComponentType.ECT_NetPlayer };

        /// <summary>
        /// Always returns 0. With LastProcFrame 100 and end frame 130, 125 &lt; 130, so end is
        /// applied outright instead of interpolated.
        /// </summary>
        public static int ProcSnapShot(SnapShot begin, SnapShot end, float mix)
        {

            if (LastProcFrame == 0 || (LastProcFrame + 25) < end.svrframe)
            {
                if (LastProcFrame == 0)
                {
                    TimeCounter.ClientInit(end.svrframe);
                    // Adds the seconds since the snapshot arrived (ms / 1000) so the client clock
                    // accounts for time already elapsed.
                    TimeCounter.RemainTime += (Timestamp.CurrentRealtimeMs - end.recvTime) / 1000f;
                }
                ApplySnapShot(end);
                // LastProcFrame is taken from end, as this overload never updates recentFrame.
                LastProcFrame = end.svrframe;
            }
            else
            {
                RecvSnap(begin, end, mix);
                LastProcFrame = end.svrframe;
            }

            return 0;
        }

        /// <summary>
        /// Same hard-apply rule as the pair overload, but it also records recentFrame and takes
        /// LastProcFrame from it.
        /// </summary>
        public static void ProcSnapShot(SnapShot snap)
        {
            recentFrame = snap.svrframe;

            if (LastProcFrame == 0 || (LastProcFrame + 25) < snap.svrframe)
            {
                if (LastProcFrame == 0)
                {
                    TimeCounter.ClientInit(snap.svrframe);
                    TimeCounter.RemainTime += (Timestamp.CurrentRealtimeMs - snap.recvTime) / 1000f;
                }
                ApplySnapShot(snap);
                LastProcFrame = SnapShotSystem.recentFrame;
            }
            else
            {
                RecvSnap(snap);
                LastProcFrame = SnapShotSystem.recentFrame;
            }
        }
        

        /// <summary>
        /// Global states are blended only where snap2 has one. Entity components come from the
        /// recent-change list, skipping those with local authority, and both states are read at the
        /// component's componentIdx.
        /// </summary>
        static void RecvSnap(SnapShot snap1, SnapShot snap2, float mix)
        {

            for (int k = 0; k < snap2.globalCompontState.states.Length; ++k)
            {
                if (snap2.globalCompontState.states[k] != null)
                {
                    INetComponent ncomp = ECS.Current.globalComponents[k] as INetComponent;
                    ncomp.RecvLerpState(snap1.globalCompontState.states[k], snap2.globalCompontState.states[k], snap1.svrframe, snap2.svrframe, mix);
                }
            }
            for (int j = 0; j < ECS.entityNetStatusComponentList.Length; ++j)
            {

                RecentChange recent = ECS.recentChangeComponents[(int)ECS.entityNetStatusComponentList[j]];
                ComponentStateList stateList1 = snap1.allComponentState[j];
                ComponentStateList stateList2 = snap2.allComponentState[j];
                EntityComponentType type = ECS.entityNetStatusComponentList[j];
                int length = recent.chList.Count;
                for (int i = 0; i < length; ++i)
                {
                    EntityComponent ch = recent.chList[i];
                    INetComponent nr = ch as INetComponent;
                    if (nr != null && !ch.NetLocalAuthority)
                    {
                        INetState nstate1 = stateList1.states[ch.componentIdx];
                        INetState nstate2 = stateList2.states[ch.componentIdx];
                        nr.RecvLerpState(nstate1, nstate2, snap1.svrframe, snap2.svrframe, mix);
                    }
                }
            }
        }
        /// <summary>
        /// Same traversal as the pair overload, passing a single state per component.
        /// </summary>
        static void RecvSnap(SnapShot snap)
        {
            for (int k = 0; k < snap.globalCompontState.states.Length; ++k)
            {
                if (snap.globalCompontState.states[k] != null)
                {
                    INetComponent ncomp = ECS.Current.globalComponents[k] as INetComponent;
                    ncomp.RecvState(snap.globalCompontState.states[k], snap.svrframe);
                }
            }
            for (int j = 0; j < ECS.entityNetStatusComponentList.Length; ++j)
            {

                RecentChange recent = ECS.recentChangeComponents[(int)ECS.entityNetStatusComponentList[j]];
                ComponentStateList stateList = snap.allComponentState[j];
                EntityComponentType type = ECS.entityNetStatusComponentList[j];
                int length = recent.chList.Count;
                for (int i = 0; i < length; ++i)
                {
                    EntityComponent ch = recent.chList[i];
                    INetComponent nr = ch as INetComponent;
                    if (nr != null && !ch.NetLocalAuthority)
                    {
                        INetState nstate = stateList.states[ch.componentIdx];
                        nr.RecvState(nstate, snap.svrframe);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike RecvSnap, this walks every component of each type, not just the recent changes,
        /// so a hard apply covers the whole world.
        /// </summary>
        static void ApplySnapShot(SnapShot snap)
        {
            if (ECS.IsCurrentNull) return;
            for (int k = 0; k < snap.globalCompontState.states.Length; ++k)
            {
                if (snap.globalCompontState.states[k] != null)
                {
                    INetComponent ncomp = ECS.Current.globalComponents[k] as INetComponent;
                    ncomp.ApplyState(snap.globalCompontState.states[k], snap.svrframe);
                }
            }
            for (int j = 0; j < ECS.entityNetStatusComponentList.Length; ++j)
            {

                RecentChange recent = ECS.recentChangeComponents[(int)ECS.entityNetStatusComponentList[j]];
                ComponentStateList stateList = snap.allComponentState[j];
                EntityComponentType type = ECS.entityNetStatusComponentList[j];
                SortedComponentMap cmap = ECS.Current.components[(int)type];
                int length = cmap.components.Count;
                for (int i = 0; i < length; ++i)
                {

                    EntityComponent ch = cmap.components[i];
                    INetComponent nr = ch as INetComponent;
                    if (nr != null && !ch.NetLocalAuthority)
                    {
                        INetState nstate = stateList.states[ch.componentIdx];
                        nr.ApplyState(nstate, snap.svrframe);
                    }
                }

            }
        }


        #region Message
        
        /// <summary>
        /// Only a higher ack is taken, so late or duplicate acks are ignored. frameGap is the acked
        /// server frame minus the client's local tick.
        /// </summary>
        [GameMessageHandler(NetMsgId.SnapAck)]
        public static void OnSnapAck(NetHost host, Message msg)
        {
            SnapAckMessage ack = msg as SnapAckMessage;
            if (host.ackFrame < ack.ackFrame)
            {
                host.ackFrame = ack.ackFrame;
                host.frameGap = ack.ackFrame - ack.localFrame;
            }
        }
        #endregion
        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_SnapShotSystem;
        }
    }

}
