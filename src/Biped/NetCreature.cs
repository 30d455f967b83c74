/*
 * Network component for a non-player creature's ragdoll, staged through remoteRagdoll. The server
 * copies the local ragdoll into remoteRagdoll each tick, and CaptureState snapshots it. A client
 * fills remoteRagdoll from received states; once one has arrived, each tick it calls LerpAssign
 * with the local ragdoll and the two Lerp weights. ApplyState also pushes the received state
 * straight onto the local ragdoll.
 */
using UnityEngine;
using System;
using Rewired;
namespace Biped
{
    [DisallowMultipleComponent]
    [StatusComponentAttribute(EntityComponentType.ECT_NetNPC, StatusType.NetCreature)]
    public class NetCreature : CreatureLogicComponent
    ,INetComponent
    {
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
        }

        public bool loadSave = true;

        public bool selfChanged_ = false;

        public float Lerp1 = 0.85f;
        public float Lerp2 = 0.7f;

        private bool shadowShow = false;

        [NonSerialized]
        public ShadowRagdoll remoteRagdoll = new ShadowRagdoll();

        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_NetNPC;
            }
        }


        public override void UpdateAOIFlag(bool flag)
        {
            base.UpdateAOIFlag(flag);
        }

        public Vector3 GetPos()
        {
            return creature.localRagdoll.GetPart(0).position;
        }

        public override void Tick(int tickID)
        {
            if (Game.isServer)
            {
                remoteRagdoll.CopyFrom(creature.localRagdoll);
            }
            else if (Game.isClient)
            {
                // selfChanged_ stays false until the first RecvState or ApplyState, so before any
                // server data arrives the client leaves both ragdolls alone.
                if(selfChanged_)
                {
                    remoteRagdoll.LerpAssign(creature.localRagdoll,Lerp1,Lerp2); 
                }
            }
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            var st = frameSnap.AllocStatus(StatusType.NetCreature) as NetCreatureState;
            remoteRagdoll.CaptureState(ref st.state_);
            return st;
        }

        public override void RecvState(INetState state, int svrTick)
        {
            remoteRagdoll.ApplyState(ref (state as NetCreatureState).state_);
            selfChanged_ = true;
        }

        public void ApplyState(INetState instate, int svrTick)
        {
            // On the authority a full state is applied only when loadSave is set; otherwise the
            // local simulation is kept as it is.
            if (gameAuthority && !loadSave)
                return;

            remoteRagdoll.ApplyState(ref (instate as NetCreatureState).state_);
            selfChanged_ = true;
            remoteRagdoll.Assign(creature.localRagdoll);
        }
    }
}
