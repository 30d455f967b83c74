/*
 * Watches a ring of limb trigger checkers for a creature stepping across them one after another,
 * and raises a match event once every checker has been consumed. On the authority side, each Tick
 * takes at most one new hit, learns a walking direction from the first two hits, and disables each
 * checker as it is hit. The whole ring resets on an out-of-order step, or when the other limb of
 * the creature on the attached material leaves the ground. A completed match bumps matchSeq, which
 * CaptureState packs with the last matching creature into one int. Remote copies unpack it in
 * RecvState and fire the same event in Tick when the sequence changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_SequenceTriggerMatch, StatusType.SimpleInt)]
    public class SequenceTriggerMatch : EntityLogicComponent, INetComponent
    {
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_SequenceTriggerMatch; } }

        public CreatureAttachMaterial material;
        
        /// <summary>
        /// Index order is the ring order that direction and targetIndex step through, wrapping at
        /// both ends.
        /// </summary>
        public List<CreatureLimbTriggerChecker> checkers = new List<CreatureLimbTriggerChecker>();
        /// <summary>
        /// Checker indices in hit order since the last Reset; only the last two are read, to derive
        /// direction.
        /// </summary>
        List<int> hitted = new List<int>();
        /// <summary>
        /// Stays 0 until two hits are seen, then is +1 or -1.
        /// </summary>
        int direction;
        /// <summary>
        /// Checker that must be hit next; -1 while no direction is known, so any checker is
        /// accepted.
        /// </summary>
        int targetIndex = -1;

        [Header("State Event")]
        public SwitchEvent onMatchEvent;

        public uint LastMatchCreature;

        /// <summary>
        /// Sequence last received from the authority; non-authority Ticks compare it with matchSeq
        /// to detect a new match.
        /// </summary>
        int targetSeq;
        public int matchSeq;
        public int resetSeq;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // An empty inspector list is filled from children, including inactive ones, and their
            // hierarchy order becomes the ring order.
            if (checkers.Count == 0)
            {
                checkers = new List<CreatureLimbTriggerChecker>(GetComponentsInChildren<CreatureLimbTriggerChecker>(true));
            }
        }

        /// <summary>
        /// Returns the ring to its start: forgets hits and direction, empties the collector of any
        /// checker still reporting limbs, and reactivates every checker.
        /// </summary>
        public void Reset()
        {
            direction = 0;
            targetIndex = -1;
            hitted.Clear();
            for (int n = 0; n < checkers.Count; ++n)
            {
                if (checkers[n].limbCount > 0)
                {
                    checkers[n].triggerCollector.Clear();
                }
                checkers[n].gameObject.SetActive(true);
            }
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            var intState = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            // Creature index goes in the upper 16 bits and matchSeq in the lower: creature 3 with
            // matchSeq 5 gives 3 << 16 | 5 = 196613. RecvState reads back only the low 16 bits as
            // the sequence.
            intState.simpleValue = ((int)LastMatchCreature << 16) | matchSeq;
            return intState;
        }

        public override void RecvState(INetState instate, int remoteTick)
        {
            SimpleIntState intState = instate as SimpleIntState;
            
            LastMatchCreature = (uint)(intState.simpleValue >> 16);
            // Only targetSeq is stored here; matchSeq catches up in Tick, which raises the event.
            targetSeq = intState.simpleValue & 0x0000ffff;
        }

        public void ApplyState(INetState instate, int remoteTick)
        {
            RecvState(instate, remoteTick);
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);

            // Runs before the active check below, so remote copies still pick up a new sequence on
            // ticks where this object is inactive.
            if(!gameAuthority)
            {
                if(targetSeq != matchSeq)
                {
                    matchSeq = targetSeq;
                    Logger.LogInfo("seq match trigger:" + gameObject.name + " " + TimeCounter.TickID, gameObject);
                    onMatchEvent.SetEventState(true);
                    
                }
            }
            
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (material != null && material.limbCount > 0)
            {
                var limb = material.limbList[0];
                // Takes the other limb of the creature owning the first limb on the material; if
                // that limb has no ground contact, progress is dropped.
                var other = limb.creature.leftLimb == limb ? limb.creature.rightLimb : limb.creature.leftLimb;
                if (other.groundChecker.contactType == GroundCheckerContactType.NONE)
                {
                    Reset();
                    return;
                }

                // Counts checkers already consumed, meaning disabled yet still reporting a limb;
                // it reaches checkers.Count only when no fresh hit breaks the loop.
                int end = 0;
                for (int n = 0; n < checkers.Count; ++n)
                {
                    if(checkers[n].gameObject.activeInHierarchy && checkers[n].limbCount > 0)
                    {
                        hitted.Add(n);

                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_HUD_Coin_Tri", gameObject);
                        if (targetIndex < 0)
                        {
                            if (hitted.Count > 1)
                            {
                                // With 4 checkers, hits 1 then 2 give +1. Hits 3 then 0 give -3; a
                                // magnitude over one marks a wrap across the ends, so it becomes
                                // -sign(-3) = +1. Hits 0 then 3 likewise become -1.
                                direction = hitted[hitted.Count - 1] - hitted[hitted.Count - 2];
                                if (Mathf.Abs(direction) > 1)
                                {
                                    direction = (int)(Mathf.Sign(direction) * -1);
                                }
                            }
                        }
                        else if (targetIndex != n)
                        {
                            // A direction is known and a different checker was hit, so the
                            // sequence starts over.
                            Reset();
                            return;
                        }

                        if (direction != 0)
                        {
                            // Wraps around the ring: with 4 checkers, n = 3 and +1 give (3+1+4)%4
                            // = 0, and n = 0 and -1 give 3.
                            targetIndex = (n + direction + checkers.Count) % checkers.Count;
                        }

                        // A disabled checker no longer counts as a fresh hit; from now on its limb
                        // count feeds end instead.
                        checkers[n].gameObject.SetActive(false);

                        if (checkers[n].creatureList.Count > 0)
                        {
                            LastMatchCreature = checkers[n].creatureList[0].creatureIdx;
                        }
                        break;
                    }
                    else
                    {
                        if (checkers[n].limbCount > 0)
                        {
                            end++;
                        }
                    }
                }

                if (end == checkers.Count)
                {
                    // Only the authority raises the event and bumps matchSeq; remote copies
                    // receive it through CaptureState.
                    if (gameAuthority)
                    {
                        onMatchEvent.SetEventState(true);
                        matchSeq++;
                    }
                }
            }
            else
            {
                Reset();
            }
            
        }
    }
}
