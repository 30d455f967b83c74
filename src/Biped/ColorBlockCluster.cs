/*
 * Runs a five-state cycle, ASLEEP to APPEAR to AWAKE to PREVANISH to VANISH and back to ASLEEP,
 * for a group of child color blocks. Waking enables their solid colliders and sets their attach
 * materials to SUPPORT; vanishing removes both. Each Tick runs StateFixedUpdate, then
 * TagFixedUpdate, then TimeFixedUpdate, so a transition uses gate flags and frame counts computed
 * on the previous tick. WakeUp and Sleep only set request flags. Waking also requires every
 * block's box to be clear of the DynamicScene and Creature layers, and a timer can wake the
 * cluster without a request.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Biped
{
    public class ColorBlockCluster : EntityLogicComponent
    {
        /// <summary>
        /// Ticks spent asleep before the cluster wakes on its own; a negative value turns the timer
        /// off, leaving WakeUp as the only way to wake it.
        /// </summary>
        [Header("Basic")]
        public int sleepFrame = 120;
        /// <summary>
        /// appearFrame, preVanishFrame and vanishFrame are the minimum tick counts spent in APPEAR,
        /// PREVANISH and VANISH; at 15 each, a Sleep spends roughly 15 ticks in each of the last
        /// two.
        /// </summary>
        public int appearFrame = 15;
        public int preVanishFrame = 15;
        public int vanishFrame = 15;

        [NonSerialized]
        public List<ColorBlock> colorBlockList;
        [NonSerialized]
        public LayerMask wakeUpCollideMask;

        /// <summary>
        /// Backing store for the state property, starting at ASLEEP.
        /// </summary>
        public HistoryProperty<ColorBlockClusterState> stateHistoryProperty = new HistoryProperty<ColorBlockClusterState>(3, ColorBlockClusterState.ASLEEP);
        /// <summary>
        /// One counter per state, indexed by the state's int value; the five states must map to
        /// 0..4 for their counters to advance.
        /// </summary>
        [NonSerialized]
        public int[] stateActiveFrames = new int[5];
        [NonSerialized]
        public int[] stateInactiveFrames = new int[5];

        /// <summary>
        /// Gate set by TagFixedUpdate: true only while ASLEEP with no block overlapping the wake-up
        /// layers.
        /// </summary>
        [NonSerialized]
        public bool canWakeUpTag;
        /// <summary>
        /// A WakeUp request stays set while the gate is closed, so a request made while awake or
        /// blocked wakes the cluster at the first clear ASLEEP tick.
        /// </summary>
        [NonSerialized]
        public bool wakeUpTag;
        /// <summary>
        /// True in APPEAR or AWAKE. A Sleep made during APPEAR stays pending and is acted on once
        /// AWAKE.
        /// </summary>
        [NonSerialized]
        public bool canSleepTag;
        [NonSerialized]
        public bool sleepTag;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_ColorBlockCluster; }
        }

        public ColorBlockClusterState state
        {
            get { return stateHistoryProperty.Value; }
            set { stateHistoryProperty.Value = value; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            colorBlockList = new List<ColorBlock>(GetComponentsInChildren<ColorBlock>());
            wakeUpCollideMask = LayerMask.GetMask("DynamicScene", "Creature");
        }

        public override void Tick(int tickID)
        {
            StateFixedUpdate();
            TagFixedUpdate();
            TimeFixedUpdate();
        }

        void StateFixedUpdate()
        {
            if (state == ColorBlockClusterState.ASLEEP)
            {
                // && binds tighter than ||, so the cluster wakes on a request or on the timer, and
                // either way only if the gate is open. With sleepFrame 120, it wakes after 120
                // asleep ticks at the next clear tick.
                if (canWakeUpTag && (wakeUpTag || sleepFrame >= 0 && stateActiveFrames[(int)ColorBlockClusterState.ASLEEP] >= sleepFrame))
                {
                    state = ColorBlockClusterState.APPEAR;

                    foreach (var colorBlock in colorBlockList)
                    {
                        // Turns on the solid box that ColorBlock.Init disabled; blocks without an
                        // attach material still get their collider.
                        colorBlock.boxCol.enabled = true;
                        if(colorBlock.attachMat)
                        {
                            colorBlock.attachMat.type = CreatureAttachMaterialType.SUPPORT;
                        }
                    }

                    wakeUpTag = false;
                }
            }
            else
            {
                if (state == ColorBlockClusterState.APPEAR)
                {
                    if (stateActiveFrames[(int)ColorBlockClusterState.APPEAR] >= appearFrame)
                    {
                        state = ColorBlockClusterState.AWAKE;
                    }
                }
                else
                {
                    if (state == ColorBlockClusterState.AWAKE)
                    {
                        // Only consumed here, so a request made during APPEAR is still pending
                        // when AWAKE is reached.
                        if (canSleepTag && sleepTag)
                        {
                            state = ColorBlockClusterState.PREVANISH;

                            sleepTag = false;
                        }
                    }
                    else
                    {
                        if (state == ColorBlockClusterState.PREVANISH)
                        {
                            if (stateActiveFrames[(int)ColorBlockClusterState.PREVANISH] >= preVanishFrame)
                            {
                                state = ColorBlockClusterState.VANISH;

                                foreach (var colorBlock in colorBlockList)
                                {
                                    colorBlock.boxCol.enabled = false;
                                    if (colorBlock.attachMat)
                                    {
                                        colorBlock.attachMat.type = CreatureAttachMaterialType.NONE;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Remaining branch, reached in VANISH: after vanishFrame ticks the
                            // cluster returns to ASLEEP and the timer restarts from 0.
                            if (stateActiveFrames[(int)ColorBlockClusterState.VANISH] >= vanishFrame)
                            {
                                state = ColorBlockClusterState.ASLEEP;
                            }
                        }
                    }
                }
            }
        }

        void TagFixedUpdate()
        {
            // Read by next tick's StateFixedUpdate, so it reflects the state after this tick's
            // transition.
            canSleepTag = (state == ColorBlockClusterState.APPEAR || state == ColorBlockClusterState.AWAKE);

            canWakeUpTag = (state == ColorBlockClusterState.ASLEEP);
            if(canWakeUpTag)
            {
                foreach (var colorBlock in colorBlockList)
                {
                    // Half extents are shrunk by 0.001 per axis, so a block that only touches a
                    // neighbour is not treated as blocked; a 1x1x1 box tests 0.499. Triggers are
                    // ignored, and a single blocked block keeps the whole cluster asleep.
                    if (Physics.CheckBox(colorBlock.rig.position, 0.5f * colorBlock.boxCol.size - 0.001f * Vector3.one, colorBlock.rig.rotation, wakeUpCollideMask, QueryTriggerInteraction.Ignore))
                    {
                        canWakeUpTag = false;
                        break;
                    }
                }
            }
        }

        void TimeFixedUpdate()
        {
            for (int i = 0; i < stateInactiveFrames.Length; i++)
            {
                stateInactiveFrames[i] = (int)state == i ? 0 : stateInactiveFrames[i] + 1;
            }

            for (int i = 0; i < stateActiveFrames.Length; i++)
            {
                stateActiveFrames[i] = (int)state == i ? stateActiveFrames[i] + 1 : 0;
            }
        }

        /// <summary>
        /// Takes effect at the next ASLEEP check. A value at or below the current asleep count
        /// wakes the cluster at the next clear tick.
        /// </summary>
        public void SetSleepFrame(int targetSleepFrame)
        {
            sleepFrame = targetSleepFrame;
        }

        public void Sleep()
        {
            sleepTag = true;
        }

        public void WakeUp()
        {
            wakeUpTag = true;
        }
    }
}
