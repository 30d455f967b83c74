/*
 * Drives a platform whose active color is a tag index of 0 or 1 held in vanishObject.CurTagIndex.
 * The color flips when a creature of the current color steps on, and a 2x2 grid of sensor boxes is
 * kept under the feet of creatures of the other color. ColorFixedUpdate flips the color on the
 * authority, TriggerFixedUpdate enables or disables the boxes, and PositionFixedUpdate moves them
 * to the feet. RecordFixedUpdate stores CurTagIndex last. TriggerFixedUpdate compares against the
 * value from the previous tick, so a flip made this tick is handled in the same tick.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Biped
{
    [SelectionBase]
    public class ColorPlatform : EntityLogicComponent
    {
        /// <summary>
        /// Initial color written to vanishObject in Init. It is written only when the ProjectSensor
        /// child exists, because Init returns before this otherwise.
        /// </summary>
        public int startPlayerTagIndex;

        /// <summary>
        /// Minimum ticks between two flips caused by the same creature.
        /// </summary>
        [NonSerialized]
        public int playerTagIndexSwitchFrame = 8;
        /// <summary>
        /// Parallel with playerTagIndexSwitchTickList: the tick at index k is the last flip tick of
        /// the creature at index k. Entries are added here but not removed.
        /// </summary>
        [NonSerialized]
        public List<Creature> playerTagIndexSwitchCreatureList = new List<Creature>();
        [NonSerialized]
        public List<int> playerTagIndexSwitchTickList = new List<int>();

        [NonSerialized]
        public ColorVanishObject vanishObject;
        /// <summary>
        /// Indexed [tag index, limb index]: the row is a creature's color and the column is its
        /// limb, each 0 or 1.
        /// </summary>
        [NonSerialized]
        public BoxCollider[,] projectSenseBoxTriggerMatrix;
        /// <summary>
        /// Tick of the most recent flip caused by any creature.
        /// </summary>
        [NonSerialized]
        public int playerTagIndexSwitchTick;

        /// <summary>
        /// CurTagIndex as of the end of the previous Tick.
        /// </summary>
        [NonSerialized]
        public int playerTagIndexRecord;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_ColorPlatform; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            vanishObject = GetComponent<ColorVanishObject>();

            projectSenseBoxTriggerMatrix = new BoxCollider[2, 2];
            var sensor = transform.Find("ProjectSensor");
            if (!sensor)
            {
                return;
            }

            BoxCollider[] boxColliders = sensor.GetComponentsInChildren<BoxCollider>();
            // Fills the grid row by row from the child boxes with index = i*2 + j, so box 2 goes
            // to [1,0]. With fewer than four boxes the remaining cells stay null, and SensorsReady
            // keeps the trigger and position updates off.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    int index = i * 2 + j;
                    if (index >= boxColliders.Length)
                    {
                        break;
                    }
                    projectSenseBoxTriggerMatrix[i, j] = boxColliders[index];
                }
            }

            vanishObject.CurTagIndex = startPlayerTagIndex;
        }

        public override void Tick(int tickID)
        {
            ColorFixedUpdate();
            TriggerFixedUpdate();
            PositionFixedUpdate();

            RecordFixedUpdate();
        }

        void ColorFixedUpdate()
        {
            // Only the authority flips the color, and only while AWAKE.
            if (!vanishObject || !gameAuthority)
            {
                return;
            }

            if (vanishObject.state == ColorVanishObjectState.AWAKE)
            {
                int curTagIndex = vanishObject.CurTagIndex;
                // Walks the valid limbs by index, reading the parallel active and inactive frame
                // lists at the same index.
                for (int i = 0; i < vanishObject.awakeValidLimbInactiveFrameList.Count; i++)
                {
                    var limb = vanishObject.awakeValidLimbList[i];
                    var targetTagIndex = Creature.GetTagIndex(limb.creature.core.coreRig.gameObject);
                    // A limb qualifies when its creature has the platform's current color and both
                    // of its frame counters are 0.
                    if (curTagIndex == targetTagIndex && vanishObject.awakeValidLimbInactiveFrameList[i] == 0 && vanishObject.awakeValidLimbActiveFrameList[i] == 0)
                    {
                        var targetCreature = vanishObject.awakeValidLimbList[i].creature;

                        if (!playerTagIndexSwitchCreatureList.Contains(targetCreature))
                        {
                            playerTagIndexSwitchCreatureList.Add(targetCreature);
                            playerTagIndexSwitchTickList.Add(0);
                        }
                        var listIndex = playerTagIndexSwitchCreatureList.IndexOf(targetCreature);
                        // Example: with playerTagIndexSwitchFrame 8, a creature that flipped at
                        // tick 100 can flip again from tick 108. A newly added creature starts at
                        // 0, so it passes once TickID reaches 8.
                        int deltaRuntimeFrame = TimeCounter.TickID - playerTagIndexSwitchTickList[listIndex];
                        if (deltaRuntimeFrame >= playerTagIndexSwitchFrame)
                        {
                            playerTagIndexSwitchTickList[listIndex] = TimeCounter.TickID;
                            playerTagIndexSwitchTick = TimeCounter.TickID;
                            // 1 - curTagIndex toggles between 0 and 1. The break allows at most
                            // one flip per tick.
                            vanishObject.CurTagIndex = 1 - curTagIndex;
                            break;
                        }
                    }
                }
            }
        }

        void TriggerFixedUpdate()
        {
            if (!vanishObject || !SensorsReady())
            {
                return;
            }

            // use one time trigger to reduce trigger frame
            // as soon as no creature stand on the platform, its side trigger will return inactive
            // because of there is not player tag index changed
            if (vanishObject.state == ColorVanishObjectState.APPEAR)
            {
                // Runs only when stateHistoryProperty.Prev is not APPEAR. It turns off the row of
                // the current color and turns on the other row.
                if(vanishObject.stateHistoryProperty.Prev != ColorVanishObjectState.APPEAR)
                {
                    int curTagIndex = vanishObject.CurTagIndex;
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            projectSenseBoxTriggerMatrix[i, j].enabled = curTagIndex == i ? false : true;
                        }
                    }
                }
            }
            else if(vanishObject.state == ColorVanishObjectState.AWAKE)
            {
                int curTagIndex = vanishObject.CurTagIndex;
                // On a flip, the current color's row is turned off and the opposite row turned
                // back on.
                if(curTagIndex != playerTagIndexRecord)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            projectSenseBoxTriggerMatrix[i, j].enabled = curTagIndex == i ? false : true;
                        }
                    }
                }
                // Then each enabled box in the other-color row is switched off once no valid limb
                // with that color and limb index remains. It stays off until the next flip or
                // APPEAR.
                for (int i = 0; i < 2; i++)
                {
                    if(curTagIndex != i)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            if(projectSenseBoxTriggerMatrix[i, j].enabled)
                            {
                                bool tag = false;
                                foreach (var limb in vanishObject.awakeValidLimbList)
                                {
                                    if(Creature.GetTagIndex(limb.creature.core.coreRig.gameObject) == i && limb.limbIndex == j)
                                    {
                                        tag = true;
                                        break;
                                    }
                                }
                                if(!tag)
                                {
                                    projectSenseBoxTriggerMatrix[i, j].enabled = false;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Any state other than APPEAR and AWAKE turns all four boxes off.
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        projectSenseBoxTriggerMatrix[i, j].enabled = false;
                    }
                }
            }
        }

        private void PositionFixedUpdate()
        {
            if (!vanishObject || !SensorsReady())
            {
                return;
            }
            if (vanishObject.state == ColorVanishObjectState.AWAKE)
            {
                // Valid and error limbs alike move the box at [creature color, limb index] to the
                // foot rigidbody with identity rotation; both indices must be 0 or 1 to address
                // the grid.
                foreach (var limb in vanishObject.awakeValidLimbList)
                {
                    int tagIndex = Creature.GetTagIndex(limb.creature.core.coreRig.gameObject);
                    Vector3 position = limb.footPart.rigidbody.position;
                    Quaternion rotation = Quaternion.identity;
                    projectSenseBoxTriggerMatrix[tagIndex, limb.limbIndex].transform.position = position;
                    projectSenseBoxTriggerMatrix[tagIndex, limb.limbIndex].transform.rotation = rotation;
                }
                foreach (var limb in vanishObject.awakeErrorLimbList)
                {
                    int tagIndex = Creature.GetTagIndex(limb.creature.core.coreRig.gameObject);
                    Vector3 position = limb.footPart.rigidbody.position;
                    Quaternion rotation = Quaternion.identity;
                    projectSenseBoxTriggerMatrix[tagIndex, limb.limbIndex].transform.position = position;
                    projectSenseBoxTriggerMatrix[tagIndex, limb.limbIndex].transform.rotation = rotation;
                }
            }
        }

        /// <summary>
        /// False while any grid cell is still null.
        /// </summary>
        private bool SensorsReady()
        {
            foreach (var box in projectSenseBoxTriggerMatrix)
            {
                if (box == null)
                {
                    return false;
                }
            }
            return true;
        }

        void RecordFixedUpdate()
        {
            if(!vanishObject)
            {
                return;
            }

            playerTagIndexRecord = vanishObject.CurTagIndex;
        }
    }
}
