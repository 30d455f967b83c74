/*
 * Mirrors an object along local x by a sign kept in flip and syncs that sign as a SimpleInt net
 * state. The authority toggles it in DoFlip and snapshots it in CaptureState, and replicas apply
 * it through RecvState.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json.Linq;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_FlipIt, StatusType.SimpleInt)]
    public class FlipIt : EntityComponent, INetComponent
    {
        [NonSerialized] public int flip;
        [NonSerialized] public float default_;

        public void Awake()
        {
            flip = 1;
            // Captured once, so the flipped x scale is default_ times flip. For example, an
            // initial x of 2 becomes -2 after one flip.
            default_ = transform.localScale.x;
        }

        public override EntityComponentType ComponentType => EntityComponentType.ECT_FlipIt;

        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }

        public void ApplyState(INetState state, int tickID)
        {
            SimpleIntState myState = state as SimpleIntState;
            flip = myState.simpleValue;
            // Replicas rebuild the x scale from the received sign and keep y and z as they are.
            transform.localScale = new Vector3(default_ * flip, transform.localScale.y, transform.localScale.z);
        }

        public INetState CaptureState(SnapShot shot)
        {
            SimpleIntState myState = shot.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            myState.simpleValue = flip;
            return myState;
        }

        public void DoFlip()
        {
            if (gameAuthority)
            {
                flip = -flip;
                transform.localScale = new Vector3(default_ * flip, transform.localScale.y, transform.localScale.z);
            }
        }
    }
}
