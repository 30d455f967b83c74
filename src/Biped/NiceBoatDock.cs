/*
 * Docks boats at a child named "Port" that holds a Rigidbody, a ForceZone and solid colliders.
 * Register adds a fully free ConfigurableJoint from the port body to a boat's plate and makes the
 * boat's solid colliders ignore the port's. Port then limits that joint's z axis, which counts the
 * boat as docked, up to portCapacity. On the authoritative side each tick copies portedCount into
 * syncPortedCount. syncPortedCount is the value captured for the network, overwritten from
 * received state and read by the dock effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_NiceBoatDock,StatusType.NiceBoatDock)]
    public class NiceBoatDock : EntityLogicComponent, INetComponent
    {
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_NiceBoatDock;
            }
        }

        public override void Init(EntityID id,int tickID)
        {
            base.Init(id,tickID);

            //get zone
            Transform portTrans = transform.Find("Port");
            portRig = portTrans.GetComponent<Rigidbody>();
            portZone = portTrans.GetComponentInChildren<ForceZone>();
            portZone.colliderFilterTag = false;

            portColliderList = new List<Collider>();
            Collider[] colliderList = portTrans.GetComponentsInChildren<Collider>();
            // Only non-trigger colliders are kept, and these are the ones Register makes each boat
            // ignore.
            for(int tempI = 0; tempI < colliderList.Length; tempI++)
            {
                if(!colliderList[tempI].isTrigger)
                {
                    portColliderList.Add(colliderList[tempI]);
                }
            }

            // These two lists run in parallel: the joint at index i belongs to the boat at index
            // i, and Port relies on this through IndexOf.
            portJointList = new List<ConfigurableJoint>();
            portBoatList = new List<NiceBoat>();
        }

        public override void Tick(int tickID)
        {
            // Only the authoritative side updates the synced count; other sides receive it through
            // RecvState or ApplyState.
            if (gameAuthority)
            {
                ServerTick(tickID);
                
            }
        }

        void ServerTick(int tickID)
        {
            

            SyncFixedUpdate();
        }

        void SyncFixedUpdate()
        {
            if(syncPortedCount != portedCount)
            {
                syncPortedCount = portedCount;
            }
        }

        public ConfigurableJoint Register(NiceBoat nB)
        {
            // Each call adds a new joint and a new list entry, so registering the same boat twice
            // makes two joints, and Port finds only the first.
            ConfigurableJoint joint = portRig.gameObject.AddComponent<ConfigurableJoint>();
            // With every axis Free the joint holds nothing yet; the linear limit set below acts
            // only on axes that are switched to Limited.
            joint.xMotion = ConfigurableJointMotion.Free;
            joint.yMotion = ConfigurableJointMotion.Free;
            joint.zMotion = ConfigurableJointMotion.Free;
            joint.angularXMotion = ConfigurableJointMotion.Free;
            joint.angularYMotion = ConfigurableJointMotion.Free;
            joint.angularZMotion = ConfigurableJointMotion.Free;

            SoftJointLimit sjl = new SoftJointLimit();
            // With linearLimit 0.6, once z is Limited the plate's anchor can move 0.6 units from
            // the port body along the joint's z axis.
            sjl.limit = linearLimit;
            sjl.bounciness = 0.0f;
            sjl.contactDistance = 0.0f;
            joint.linearLimit = sjl;

            // The connected anchor is pinned to the plate's own origin rather than worked out from
            // the pose at connect time.
            joint.autoConfigureConnectedAnchor = false;
            joint.connectedAnchor = Vector3.zero;
            joint.connectedBody = nB.plateRig;

            //record
            portJointList.Add(joint);
            portBoatList.Add(nB);

            //ignore collider
            Collider[] boatColliderList = nB.GetComponentsInChildren<Collider>();
            for(int tempI = 0; tempI < boatColliderList.Length; tempI++)
            {
                if(!boatColliderList[tempI].isTrigger)
                {
                    for(int tempJ = 0; tempJ < portColliderList.Count; tempJ++)
                    {
                        Physics.IgnoreCollision(boatColliderList[tempI], portColliderList[tempJ],true);
                    }
                    
                }
            }

            return joint;
        }

        public void Port(NiceBoat nB)
        {
            // Three checks come in order: the dock is full, the boat is already docked, or the
            // boat was never registered. Any of them ends the call with no change.
            if(portedCount >= portCapacity)
            {
                return;
            }

            if(portedBoatList.Contains(nB))
            {
                return;
            }

            if(!portBoatList.Contains(nB))
            {
                return;
            }

            portedCount++;
            portedBoatList.Add(nB);
            // Limiting only z engages the joint, while x, y and all rotation stay Free.
            portJointList[portBoatList.IndexOf(nB)].zMotion = ConfigurableJointMotion.Limited;
        }

        public int portCapacity = 1;

        [NonSerialized]
        public Rigidbody portRig;
        [NonSerialized]
        public ForceZone portZone;
        [NonSerialized]
        public float linearLimit = 0.6f;
        [NonSerialized]
        public List<Collider> portColliderList;

        [NonSerialized]
        public List<ConfigurableJoint> portJointList;
        [NonSerialized]
        public List<NiceBoat> portBoatList;
        [NonSerialized]
        public List<NiceBoat> portedBoatList = new List<NiceBoat>();
        [NonSerialized]
        public int portedCount;
        [NonSerialized]
        public int syncPortedCount;

        /// <summary>
        /// Captures syncPortedCount rather than portedCount, so the network sees the value copied
        /// in the last authoritative tick.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            NiceBoatDockNetState nbdns = frameSnap.AllocStatus(StatusType.NiceBoatDock) as NiceBoatDockNetState;
            nbdns.portedCount = syncPortedCount;
            return nbdns;
        }

        /// <summary>
        /// Both receiving paths overwrite only syncPortedCount and leave portedCount as it is.
        /// </summary>
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            NiceBoatDockNetState nbdns = targetNetState as NiceBoatDockNetState;
            syncPortedCount = nbdns.portedCount;
        }

        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            NiceBoatDockNetState nbdns = targetNetState as NiceBoatDockNetState;
            syncPortedCount = nbdns.portedCount;
        }
    }
}
