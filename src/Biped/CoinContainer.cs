/*
 * Runs a two-state open/close container on the game-authority side and publishes its state as a
 * single int. Open and Close only raise request flags. Each authoritative Tick then runs
 * StateFixedUpdate, JointFixedUpdate, TimeFixedUpdate and SyncFixedUpdate in that order. As a
 * result, a request is acted on at the next tick, the frame counters see the new state, and
 * syncState mirrors it before CaptureState reads it. RecvState and ApplyState write syncState
 * directly from a received SimpleIntState, and CoinContainerEffect reads syncState rather than
 * state.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Biped
{
    [SwitchSynchronizeClass]
    [StatusComponent(EntityComponentType.ECT_CoinContainer, StatusType.SimpleInt)]
    public class CoinContainer : EntityLogicComponent, INetComponent
    {
        /// <summary>
        /// Stress increment given to the attach joint only while every attach material has at least
        /// one limb on it; at all other times the joint gets 0.
        /// </summary>
        [NonSerialized]
        public float accumulationStressIncrement = 0.015f;

        [NonSerialized]
        public SimpleMoveObject move;
        [NonSerialized]
        public CreatureAttachJoint attachJoint;
        [NonSerialized]
        public List<CreatureAttachMaterial> attachMatList;

        /// <summary>
        /// Backing store for the state property, starting at CLOSE.
        /// </summary>
        public HistoryProperty<CoinContainerState> stateHistoryProperty = new HistoryProperty<CoinContainerState>(3, CoinContainerState.CLOSE);
        /// <summary>
        /// Per-state frame counters indexed by the state's int value. stateActiveFrames[s] counts
        /// consecutive ticks spent in s and is 0 otherwise. A state whose int falls outside 0..2
        /// matches no slot.
        /// </summary>
        [NonSerialized]
        public int[] stateActiveFrames = new int[3];
        /// <summary>
        /// Mirror of stateActiveFrames: counts consecutive ticks spent outside each state and is 0
        /// while in it.
        /// </summary>
        [NonSerialized]
        public int[] stateInactiveFrames = new int[3];
        /// <summary>
        /// Networked copy of state: copied from state at the end of each authoritative tick, or set
        /// from received snapshots. CaptureState sends this value.
        /// </summary>
        [NonSerialized]
        public CoinContainerState syncState = CoinContainerState.CLOSE;

        /// <summary>
        /// Pending requests raised by Open and Close; each is cleared only when StateFixedUpdate
        /// performs the matching transition.
        /// </summary>
        [NonSerialized]
        public bool openTag;
        [NonSerialized]
        public bool closeTag;
        /// <summary>
        /// Result of the last JointFixedUpdate, kept so the joint is only touched when the attached
        /// condition changes.
        /// </summary>
        [NonSerialized]
        public bool attachTag;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CoinContainer; }
        }

        public CoinContainerState state
        {
            get { return stateHistoryProperty.Value; }
            set { stateHistoryProperty.Value = value; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            move = GetComponentInChildren<SimpleMoveObject>();

            attachJoint = GetComponentInChildren<CreatureAttachJoint>();
            // Starts with no stress accumulation, matching attachTag's initial false, so
            // JointFixedUpdate only has to act on changes.
            attachJoint.SetAccumulationStressIncrement(0f);
            attachMatList = new List<CreatureAttachMaterial>(GetComponentsInChildren<CreatureAttachMaterial>());
        }

        public override void Tick(int tickID)
        {
            // Only the authority advances the state machine; elsewhere only syncState changes,
            // through received state.
            if (gameAuthority)
            {
                ServerTick();
            }
        }

        void ServerTick()
        {
            StateFixedUpdate();
            JointFixedUpdate();
            TimeFixedUpdate();
            SyncFixedUpdate();
        }

        void StateFixedUpdate()
        {
            // Any state other than CLOSE takes the else branch, so there only closeTag is checked.
            if (state == CoinContainerState.CLOSE)
            {
                if (openTag)
                {
                    state = CoinContainerState.OPEN;

                    // The open move uses direction 1 and the close move uses -1. StartMove is
                    // issued once per transition, not every tick.
                    move.SetMoveDirection(1);
                    move.StartMove();

                    openTag = false;
                }
            }
            else
            {
                if (closeTag)
                {
                    state = CoinContainerState.CLOSE;

                    move.SetMoveDirection(-1);
                    move.StartMove();

                    closeTag = false;
                }
            }
        }

        void JointFixedUpdate()
        {
            // Starts true, so an empty attachMatList counts as attached. With two materials whose
            // limbCounts are 2 and 0, the result is false.
            bool newAttachTag = true;
            for (int i = 0; i < attachMatList.Count; i++)
            {
                if (attachMatList[i].limbCount == 0)
                {
                    newAttachTag = false;
                    break;
                }
            }
            // Acts only on change: false to true sets the increment to accumulationStressIncrement
            // (0.015 by default), and true to false sets it back to 0.
            if (newAttachTag != attachTag)
            {
                attachJoint.SetAccumulationStressIncrement(newAttachTag ? accumulationStressIncrement : 0f);

                attachTag = newAttachTag;
            }
        }

        void TimeFixedUpdate()
        {
            for (int i = 0; i < stateInactiveFrames.Length; i++)
            {
                // Example: while state has int 1 for five ticks, stateActiveFrames[1] runs 1..5
                // and stateInactiveFrames[1] stays 0, while the other slots hold 0 active and keep
                // counting inactive ticks.
                stateInactiveFrames[i] = (int)state == i ? 0 : stateInactiveFrames[i] + 1;
            }

            for (int i = 0; i < stateActiveFrames.Length; i++)
            {
                stateActiveFrames[i] = (int)state == i ? stateActiveFrames[i] + 1 : 0;
            }
        }

        void SyncFixedUpdate()
        {
            if (state != syncState)
            {
                syncState = state;
            }
        }

        /// <summary>
        /// Only records the request; the state change and mover start happen in the next
        /// authoritative StateFixedUpdate. Calls on non-authority peers, or when state is not
        /// CLOSE, do nothing.
        /// </summary>
        [SwitchSynchronizeMethod]
        public void Open()
        {
            if (gameAuthority)
            {
                if (state == CoinContainerState.CLOSE)
                {
                    openTag = true;
                }
            }
        }

        /// <summary>
        /// Mirrors Open: sets closeTag only on the authority and only when state is exactly OPEN.
        /// </summary>
        [SwitchSynchronizeMethod]
        public void Close()
        {
            if (gameAuthority)
            {
                if (state == CoinContainerState.OPEN)
                {
                    closeTag = true;
                }
            }
        }

        /// <summary>
        /// Sends syncState, not state, as the enum's int value inside a SimpleInt status allocated
        /// from the snapshot.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState newState = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;

            newState.simpleValue = (int)syncState;

            return newState;
        }

        /// <summary>
        /// Writes the received int back into syncState as the enum. state and its history are
        /// untouched, so the local state machine does not move.
        /// </summary>
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            SimpleIntState recvState = targetNetState as SimpleIntState;

            if (recvState.simpleValue != (int)syncState)
            {
                syncState = (CoinContainerState)recvState.simpleValue;
            }
        }

        /// <summary>
        /// Same effect as RecvState: only syncState changes.
        /// </summary>
        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            SimpleIntState recvState = targetNetState as SimpleIntState;

            if (recvState.simpleValue != (int)syncState)
            {
                syncState = (CoinContainerState)recvState.simpleValue;
            }
        }
    }
}
