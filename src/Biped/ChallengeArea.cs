/*
 * Defines the areas a challenge is built from and how they are shown. A ChallengeArea holds the
 * players currently counted in it and its completion state, and packs both into one int for the
 * network through Capture and Apply. ChallengeAreaDisplay reads its challenge's state every frame,
 * fires animator triggers when it changes, and feeds the area's player count to a decal.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Biped
{
    [SwitchSynchronizeClass]
    [BipedGizmo(typeof(ChallengeArea), 1, 0.5f, 0.5f, "CheckError")]

    public class ChallengeArea : Area
    {
        public Challenge Challenge_;
        public ChallengeAreaType challengeAreaType;
        [ReadOnly]
        public ChallengeAreaState state_;
        public SwitchEvent triggerEvent_;
        public SwitchEvent groupEndEvent_;
        public ChallengeArchType archType;
        /// <summary>
        /// Players needed: CheckAllStart requires at least this many in each start area, while Tick
        /// completes an end area only when its count equals it exactly.
        /// </summary>
        public int numArchieve = 2;

        /// <summary>
        /// Filled by ChallengeAreaSystem.Tick on the authority and trimmed by the Challenge
        /// helpers; other peers only see its count.
        /// </summary>
        public List<Creature> accessPlayerList = new List<Creature>();

        private int accVal;
        /// <summary>
        /// Player count for display: the live list size on the authority, and the value stored by
        /// Apply elsewhere.
        /// </summary>
        public int accessNum { 
            get
            {
                if (gameAuthority)
                    return accessPlayerList.Count;
                else
                    return accVal;
            }
            set
            {
                accVal = value;
            }
        }

        /// <summary>
        /// State goes in the upper bits and the count in the low 16, e.g. a state valued 1 with 2
        /// players gives 0x10002. A count must stay under 65536 to come back intact.
        /// </summary>
        public int Capture()
        {
            return ((int)state_ << 16) | (accessPlayerList.Count);
        }

        public bool IsEnd()
        {
            return state_ == ChallengeAreaState.ChallengeArea_Complete;
        }

        /// <summary>
        /// Reverses Capture and reports whether the state changed. triggerEvent fires only on a
        /// change into Complete, so reapplying the same status fires nothing.
        /// </summary>
        public bool Apply(int status)
        {
            accessNum = status & 0xFFFF;
            ChallengeAreaState newState = (ChallengeAreaState)(status >> 16);
            if(state_ != newState)
            {
                state_ = newState;
                if(state_ == ChallengeAreaState.ChallengeArea_Complete)
                {
                    triggerEvent_.Invoke(1);
                }
                return true;
            }
            return false;
        }
        public override AreaType areaType
        {
            get
            {
                return AreaType.CHALLENGE;
            }
        }
    }
    /// <summary>
    /// Start fetches the Animator, the nearest ChallengeArea on this object or a parent (replacing
    /// any inspector value), and the decal component.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class ChallengeAreaDisplay : AOIBehaviour
    {
        public Challenge challenge;
        public ChallengeArea displayArea;
        Animator animator;

        public string initTrigger;
        public string activeTrigger;
        public string completeTrigger;

        /// <summary>
        /// Wait between the challenge completing and completeTrigger firing; restarted on each
        /// change into CS_COMPLETE.
        /// </summary>
        public FloatTimer completeDelay;
        /// <summary>
        /// State seen on the previous frame; triggers fire only when the challenge's state differs
        /// from it.
        /// </summary>
        private ChallengeState lastState;

        PelbeRa.Decals.Sliced9Projection slice9Decals;
        void Start()
        {
            animator = GetComponent<Animator>();
            animator.SetTrigger(initTrigger);
            displayArea = GetComponentInParent<ChallengeArea>();
            slice9Decals = GetComponent<PelbeRa.Decals.Sliced9Projection>();
        }

        /// <summary>
        /// Start-side display: init trigger on CS_NULL and active trigger on CS_START. On
        /// CS_COMPLETE, decal colour updates stop at once while completeTrigger waits for the
        /// delay.
        /// </summary>
        private void UpdateStart()
        {
            if(lastState != challenge.state)
            {
                this.lastState = challenge.state;
                switch(lastState)
                {
                    case ChallengeState.CS_NULL:
                        animator.SetTrigger(initTrigger);
                        break;
                    case ChallengeState.CS_START:
                        animator.SetTrigger(activeTrigger);
                        break;
                    case ChallengeState.CS_COMPLETE:
                        completeDelay.Reset();
                        break;
                }
            }

            if(lastState == ChallengeState.CS_COMPLETE)
            {
                completeDelay.Tick(Time.deltaTime);
                slice9Decals.ColorUpdate = false;
                if (completeDelay.JustFinish)
                {
                    animator.SetTrigger(completeTrigger);

                }
            }
        }

        /// <summary>
        /// End-side display: no trigger on CS_START. It goes active only when the challenge
        /// completes, and decal colour updates stop together with completeTrigger once the delay
        /// ends.
        /// </summary>
        private void UpdateEnd()
        {
            if (lastState != challenge.state)
            {
                this.lastState = challenge.state;
                switch (lastState)
                {
                    case ChallengeState.CS_NULL:
                        animator.SetTrigger(initTrigger);
                        break;
                    case ChallengeState.CS_COMPLETE:
                        animator.SetTrigger(activeTrigger);
                        completeDelay.Reset();
                        break;
                }
            }

            if (lastState == ChallengeState.CS_COMPLETE)
            {
                completeDelay.Tick(Time.deltaTime);
                if (completeDelay.JustFinish)
                {
                    slice9Decals.ColorUpdate = false;
                    animator.SetTrigger(completeTrigger);

                }
            }
        }
        void Update()
        {
            if (challenge == null)
                return;
            if (slice9Decals && displayArea)
            {
                // The decal's count follows accessNum every frame, on every peer.
                slice9Decals.activeCnt = displayArea.accessNum;
            }
            // A display on an end-zone area follows the challenge's end; any other follows its start.
            if (displayArea && displayArea.challengeAreaType == ChallengeAreaType.Challenge_End_Area)
                UpdateEnd();
            else
                UpdateStart();
        }

        
    }

}
