/*
 * Network component for a player creature that uses two ragdoll buffers. On the server, Tick
 * copies the local ragdoll into netRagdoll, which CaptureState packs into a NetCreatureState.
 * Received states go into remoteRagdoll and then onto the local ragdoll. RecvLerpState blends two
 * snapshots into remoteRagdoll only.
 */
using System;
using UnityEngine;
using Rewired;
namespace Biped
{
    [DisallowMultipleComponent]
    [StatusComponentAttribute(EntityComponentType.ECT_NetPlayer, StatusType.NetCreature)]
    public class NetPlayerComponent : CreatureLogicComponent
    , INetComponent
    {
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_NetPlayer;
            }
        }

        public float Lerp1 = 0.8f;
        public float Lerp2 = 0.7f;

        [NonSerialized]
        public ShadowRagdoll remoteRagdoll = new ShadowRagdoll();
        public CreatureInfo info;

        /// <summary>
        /// False whenever no CreatureInfo is attached.
        /// </summary>
        public bool isLocal { get { return info != null && info.isLocal; } }
        private bool selfChanged_;
        private int recentTick;
        public float recvRenderGap;

        public float distance;

        public Vector3 GetPos()
        {
            return creature.localRagdoll.GetPart(0).position;
        }

        public void ConstCheckBegin()
        {
        }

        public void ConstCheckEnd()
        {
        }

        [NonSerialized]
        public ShadowRagdoll netRagdoll = new ShadowRagdoll();

        public INetState CaptureState(SnapShot frameSnap)
        {
            var netState = frameSnap.AllocStatus(StatusType.NetCreature) as NetCreatureState;
            netRagdoll.CaptureState(ref netState.state_);
            return netState;
        }

        public override void RecvState(INetState state, int remoteTick)
        {
            remoteRagdoll.ApplyState(ref (state as NetCreatureState).state_);
            remoteRagdoll.Assign(creature.localRagdoll);
        }

        /// <summary>
        /// Holds the most recent blended state produced by RecvLerpState.
        /// </summary>
        private CreatureStateData procState = CreatureStateData.def;

        /// <summary>
        /// Blends begin and end by mix through CreatureStateData.Interpolate and applies the result
        /// to remoteRagdoll. Unlike RecvState, it does not assign onto the local ragdoll.
        /// </summary>
        public override void RecvLerpState(INetState begin, INetState end, int beginTick, int endTick, float mix)
        {
            var s = (begin as NetCreatureState).state_;
            var e = (end as NetCreatureState).state_;

            procState = s.Interpolate(e, mix);
            remoteRagdoll.ApplyState(ref procState);
        }

        public void ApplyState(INetState instate, int remoteTick)
        {
            remoteRagdoll.ApplyState(ref (instate as NetCreatureState).state_);
            remoteRagdoll.Assign(creature.localRagdoll);
        }

        /// <summary>
        /// Only the server refreshes netRagdoll, so elsewhere CaptureState returns whatever
        /// netRagdoll last held.
        /// </summary>
        public override void Tick(int tickID)
        {
            if (Game.isServer)
            {
                netRagdoll.CopyFrom(creature.localRagdoll);
            }
        }
    }
}
