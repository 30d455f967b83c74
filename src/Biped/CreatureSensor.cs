/*
 * Gathers a creature's area sensors (one core and a leg and a foot for each of two limbs) into one
 * list and answers area queries over that list. Init must run first, because it creates the core
 * and limb sensor objects, collects their non-null sensors and tags any ItemCollector on them with
 * this creature's id. InArea and GetArea check the sensors in list order, and Clear resets the
 * area mask of every sensor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class CreatureSensor : CreatureComponent
    {
        [NonSerialized]
        public CreatureCoreSensor core;
        [NonSerialized]
        public CreatureLimbSensor leftLimb;
        [NonSerialized]
        public CreatureLimbSensor rightLimb;
        [NonSerialized]
        public CreatureLimbSensor[] limbs;
        [NonSerialized]
        public List<AreaSensor> sensorList;
        public CreatureRagdoll ragdoll { get { return creature.ragdoll; } }

        /// <summary>
        /// Sets every collected sensor's areaMask to NONE.
        /// </summary>
        public void Clear()
        {
            foreach (var sensor in sensorList)
            {
                sensor.areaMask = AreaMask.NONE;
            }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            core = new CreatureCoreSensor(this);
            leftLimb = new CreatureLimbSensor(this, 0);
            rightLimb = new CreatureLimbSensor(this, 1);
            limbs = new CreatureLimbSensor[2] { leftLimb, rightLimb };
            sensorList = new List<AreaSensor>();
            // Sensors are added in a fixed order: core, left leg, left foot, right leg, right
            // foot. Absent ones are skipped, so later sensors shift down in the list.
            if(core.coreSensor)
            {
                sensorList.Add(core.coreSensor);
            }
            if(leftLimb.legSensor)
            {
                sensorList.Add(leftLimb.legSensor);
            }
            if(leftLimb.footSensor)
            {
                sensorList.Add(leftLimb.footSensor);
            }
            if(rightLimb.legSensor)
            {
                sensorList.Add(rightLimb.legSensor);
            }
            if(rightLimb.footSensor)
            {
                sensorList.Add(rightLimb.footSensor);
            }
            foreach(var sensor in sensorList)
            {
                var ic = sensor.GetComponent<ItemCollector>();
                if(ic)
                {
                    // Locks each collector to this creature's index so its owner cannot be
                    // switched later.
                    ic.canChangeRelativeCreature = false;
                    ic.relativeCreatureIdx = (int)id.id;
                }
            }
        }

        public override CreatureComponentType ComponentType { get { return CreatureComponentType.CCT_Sensor; } }
        /// <summary>
        /// True as soon as any sensor reports the area type.
        /// </summary>
        public bool InArea(AreaType aT)
        {
            foreach(var sensor in sensorList)
            {
                if(sensor.InArea(aT))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first matching area in sensor order, or null if no sensor has one.
        /// </summary>
        public Area GetArea(AreaType aT)
        {
            foreach (var sensor in sensorList)
            {
                var area = sensor.GetArea(aT);
                if (area)
                {
                    return area;
                }
            }
            return null;
        }
        /// <summary>
        /// i is a position in sensorList, not a fixed body part. If the left leg sensor is absent,
        /// index 1 is the left foot.
        /// </summary>
        public List<Area> GetAreas(AreaType aT, int i)
        {
            return sensorList[i].GetAreaList(aT);
        }
    }
}
