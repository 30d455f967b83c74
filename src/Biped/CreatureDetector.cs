/*
 * Makes an NPC copy the stick input of matching player creatures that enter a trigger on its core
 * part. Init finds a DetectObj under the core part, makes its collider a trigger and hooks up the
 * enter and leave handlers. Those handlers map colliders to creatures through PhysicsGlobalContext
 * and add creatures to listDetector or remove them from it. A creature is added only if it passes
 * CheckCondition. Update writes the first listed creature's sticks into this creature's input,
 * with the axes flipped and the limbs swapped as the mirAction bits ask. When the last creature
 * leaves, both limb inputs are set to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(CreatureAIInput))]
    public class CreatureDetector : CreatureComponent
    {
        /// <summary>
        /// Each detected creature appears in this list at most once.
        /// </summary>
        List<Creature> listDetector = new List<Creature>();
        Collider sphCo;

        DetectObj triggerEvtHandler = null;
        public float fRadius = 1.0f;

        [BitMask(typeof(MirrorAction))] public MirrorAction mirAction = 0u;

        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_Detector; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            GameObject gObj = null;
            if (creature != null && creature.ragdoll.corePart != null)
            {
                gObj = creature.ragdoll.corePart.transform.gameObject;
            }

         
            if (gObj != null)
            {
                triggerEvtHandler = gObj.GetComponentInChildren<DetectObj>();

                if (triggerEvtHandler != null)
                {
                    GameObject go = triggerEvtHandler.gameObject;
                    if (go != null)
                    {
                        sphCo = go.GetComponent<Collider>();
                        if (sphCo != null)
                        {
                            sphCo.isTrigger = true;
                        }

                        // These assignments replace any handlers DetectObj already held.
                        triggerEvtHandler.handleTriggerEnter = new DetectObj.HandleTriggerEvt(HandleTriggerEnter);
                        triggerEvtHandler.handleTriggerLeave = new DetectObj.HandleTriggerEvt(HandleTriggerLeave);
                    }
                }
            }
        }

        public void HandleTriggerEnter(Collider o)
        {
            // Colliders without a parent transform are ignored.
            if (o.gameObject.transform.parent != null)
            {
                if (PhysicsGlobalContext.Instance.ColliderCreatureMap.TryGetValue(o, out var det))
                {
                    if (CheckCondition(det))
                    {
                        // Checking for an existing entry means a creature whose colliders enter
                        // more than once is listed only once.
                        if (listDetector.Find(item => item.Equals(det)) == null)
                        {
                            listDetector.Add(det);
                            Logger.LogInfo($"HandleTriggerEnter {det.gameObject.name}");
                        }
                    }
                }
            }
        }

        public void HandleTriggerLeave(Collider o)
        {
            if (o.gameObject.transform.parent != null)
            {
                if (PhysicsGlobalContext.Instance.ColliderCreatureMap.TryGetValue(o, out var det))
                {
                    // A creature is removed whether or not it still meets CheckCondition, but only
                    // if it is listed.
                    if (listDetector.Find(item => item.Equals(det)) != null)
                    {
                        listDetector.Remove(det);
                        Logger.LogInfo($"HandleTriggerLeave {det.gameObject.name}");
                        
                        // Inputs are zeroed only when the list becomes empty. While other
                        // creatures remain, Update keeps copying from the new first entry.
                        if (listDetector.Count <= 0)
                        {
                            CreatureInput creatureInput = creature.input;
                            if (creatureInput != null)
                            {
                                creatureInput.leftLimb.info = new CreatureLimbInputInfo(Vector2.zero, 0, 0);
                                creatureInput.rightLimb.info = new CreatureLimbInputInfo(Vector2.zero, 0, 0);
                            }

                        }
                    }
                }
            }
        }

        // 做一些限制 , 比如同一队伍 
        bool CheckCondition(Creature dect)
        {
            // Both sides must share a FlagId and it must be positive, so an NPC and a player that
            // both have FlagId 0 never match.
            if (dect != null && creature.playerType == PlayerType.PT_NPC &&
                dect.playerType == PlayerType.PT_Player && dect.FlagId == creature.FlagId && creature.FlagId > 0)
            {
                return true;
            }

            return false;
        }

        private void Update()
        {
            // The return below ends Update after the first entry, so only listDetector[0] drives
            // the input. A creature that is not an NPC copies nothing.
            for (int i = 0; i < listDetector.Count; i++)
            {
                if (creature.playerType == PlayerType.PT_NPC)
                {
                    CreatureInput creatureInput = creature.input;
                    if (creatureInput == null)
                    {
                        break;
                    }
                    Vector2 lfInput = listDetector[i].input.leftLimb.info.stick;
                    Vector2 rgInput = listDetector[i].input.rightLimb.info.stick;
                    // mir action 
                    if ((mirAction & MirrorAction.MIRROR_N_LEFT_X) == MirrorAction.MIRROR_N_LEFT_X)
                    {
                        lfInput.x = -lfInput.x;
                    }

                    if ((mirAction & MirrorAction.MIRROR_N_LEFT_Z) == MirrorAction.MIRROR_N_LEFT_Z)
                    {
                        lfInput.y = -lfInput.y;
                    }

                    if ((mirAction & MirrorAction.MIRROR_N_RIGHT_X) == MirrorAction.MIRROR_N_RIGHT_X)
                    {

                        rgInput.x = -rgInput.x;
                    }

                    if ((mirAction & MirrorAction.MIRROR_N_RIGHT_Z) == MirrorAction.MIRROR_N_RIGHT_Z)
                    {

                        rgInput.y = -rgInput.y;
                    }

                    // The swap runs after the flips, so the axis bits apply to the source limbs
                    // before they trade places.
                    if ((mirAction & MirrorAction.MIRROR_SWITCH) == MirrorAction.MIRROR_SWITCH)
                    {

                        var tmp = rgInput;
                        rgInput = lfInput;
                        lfInput = tmp;
                    }

                    creatureInput.leftLimb.info = new CreatureLimbInputInfo(lfInput, 0, 0);
                    creatureInput.rightLimb.info = new CreatureLimbInputInfo(rgInput, 0, 0);
                    return;
                }
            }
        }

        private void OnDestroy()
        {
            if (triggerEvtHandler)
            {
                // Clearing the enter delegate stops DetectObj from calling this destroyed
                // component when something enters.
                triggerEvtHandler.handleTriggerEnter = null;
            }
        }
    }
}
