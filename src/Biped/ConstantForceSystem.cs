/*
 * Applies blast and wind forces to the rigidbodies of area sensors, and only where
 * EntitySystem.gameAuthority is set. Each Tick walks every AreaSensor component that is AOI-active
 * and has a rigidbody, and for each one runs the explosive pass and then the wind pass over the
 * areas that sensor reports. The explosive pass fires once, on an area's exploreFrame tick, while
 * the wind pass pushes every tick, scaled by distance. Both passes skip a body when a coverLayer
 * raycast finds shelter, and both drive the creature's rumble motors when it has a vibration
 * component. The wind pass records the areas it visits in triggerWind, so Tick can reset their
 * per-tick creature filters at the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class ConstantForceSystem : EntityLogicSystem
    {
        public override void Init(ECS _ecs)
        {
            base.Init(_ecs);
        }

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_ConstantForceSystem;
        }

        public override void Tick(int tickID)
        {
            //不用客户端
            if (!EntitySystem.gameAuthority)
                return;
            // triggerWind is rebuilt from scratch each tick. WindArea appends every wind area it
            // visits, once per sensor that lists it, so the same area may appear more than once.
            triggerWind.Clear();
            //获得所有的AreaSensor
            ECS.EntityComponentIterator iter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_AreaSensor);
            while (iter.MoveNext())
            {
                AreaSensor sensor = iter.Current as AreaSensor;
                if (sensor.aoiActive && sensor.hasRig)
                {
                    ExplosiveArea(sensor, tickID);
                    WindArea(sensor, tickID);
                }
            }

            // Filters are cleared only after all sensors are processed. A creature whose several
            // sensors overlap one wind area therefore gets that area's push once this tick, and
            // the next tick starts with empty filters.
            for(int i = 0; i < triggerWind.Count; i++)
            {
                triggerWind[i].filterCreature.Clear();
            }
        }

        public void ExplosiveArea(AreaSensor areaSensor, int tickID)
        {
            List<Area> explosiveAreas = areaSensor.GetAreaList(AreaType.EXPLOSIVE);
            for (int i = 0; i < explosiveAreas.Count; ++i)
            {
                ExplosiveArea explosiveArea = explosiveAreas[i] as ExplosiveArea;
                //判断是否是爆炸时间
                if (tickID == explosiveArea.exploreFrame)
                {
                    // Explosions act only on the tick equal to exploreFrame. dir points from the
                    // body to the explosion centre.
                    Vector3 dir = explosiveArea.transform.position - areaSensor.rig.position;
                    if (explosiveArea.cubeArea)
                    {
                        Vector3 normal = Vector3.zero;
                        Vector3[] dirAll = new Vector3[] { explosiveArea.transform.up, -explosiveArea.transform.up, explosiveArea.transform.right, -explosiveArea.transform.right, explosiveArea.transform.forward, -explosiveArea.transform.forward };
                        float minDot = float.MaxValue;
                        // Picks the face axis that points most against dir, then reflects the
                        // reversed dir across it. With identity rotation and dir (3,4,0), the dots
                        // are 0.8, -0.8, 0.6, -0.6, 0 and 0, so normal is -up, and
                        // Reflect((-3,-4,0), (0,-1,0)) gives (-3,4,0), which mirrors the x part.
                        for (int j = 0; j < dirAll.Length; j++)
                        {
                            float dot = Vector3.Dot(dirAll[j], dir.normalized);
                            if (dot < minDot)
                            {
                                minDot = dot;
                                normal = dirAll[j];
                            }
                        }
                        if (normal.magnitude > 0)
                        {
                            dir = Vector3.Reflect(-dir, normal);
                        }
                    }

                    // The cast runs from the body along the adjusted direction, toward the
                    // explosion; anything on coverLayer within valideCoverDistance shields the
                    // body from the blast and rumble.
                    if (!Physics.Raycast(areaSensor.rig.position, dir.normalized, explosiveArea.valideCoverDistance, (int)explosiveArea.coverLayer))
                    {
                        // The blast uses explosiveArea.distance as Unity's explosion radius.
                        // Rumble runs only for bodies that were not covered.
                        areaSensor.rig.AddExplosionForce(explosiveArea.force, explosiveArea.transform.position, explosiveArea.distance);
                        if (areaSensor.creature != null && areaSensor.creature.vibration != null)
                        {
                            areaSensor.creature.vibration.Vibrate(explosiveArea.leftMotorVibrationFrame, explosiveArea.leftMotorVibrationIntensity, explosiveArea.rightMotorVibrationFrame, explosiveArea.rightMotorVibrationIntensity);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Wind areas seen during the current tick, kept only so that Tick can clear their
        /// filterCreature sets once every sensor is done.
        /// </summary>
        private List<ConstantForceArea> triggerWind = new List<ConstantForceArea>();
        public void WindArea(AreaSensor areaSensor, int tickID)
        {
            List<Area> windAreas = areaSensor.GetAreaList(AreaType.WIND);
            for (int i = 0; i < windAreas.Count; ++i)
            {
                ConstantForceArea windArea = windAreas[i] as ConstantForceArea;
                // Added before the enabled check, so disabled areas are listed as well.
                triggerWind.Add(windArea);
                if (windArea.enabled)
                {
                    // The ray starts 0.3 units toward the wind's source and is cast further toward
                    // it. A hit on coverLayer within valideCoverDistance means the body is
                    // sheltered and gets no push.
                    if (!Physics.Raycast(areaSensor.rig.position - windArea.GetForceDirection().normalized * 0.3f, -windArea.GetForceDirection(), windArea.valideCoverDistance, (int)windArea.coverLayer))
                    {
                        Vector3 dir = windArea.transform.position - areaSensor.rig.position;
                        float dist = dir.magnitude;
                        // Falloff example: with distance 10 and the body 4 units from the area's
                        // origin, rate is 1 - 0.4 = 0.6, and force is curve(0.6) times
                        // windArea.force. At 10 units or more, rate is 0.
                        float rate = 1.0f - Mathf.Clamp01(dist / windArea.distance);
                        float force = windArea.distanceForceCurve.Evaluate(rate) * windArea.force;
                        Creature creature = areaSensor.creature;
                        // A null creature skips the filter, so a plain rigidbody is pushed by
                        // every sensor that sees the area. A creature is pushed once per area per
                        // tick, on ragdoll group 0.
                        if (creature == null || !windArea.filterCreature.Contains(creature))
                        {
                            windArea.filterCreature.Add(creature);
                            if (creature == null)
                            {
                                areaSensor.rig.AddForce(windArea.GetForceDirection() * force, windArea.forceMode);
                            }
                            else
                            {
                                creature.localRagdoll.AddGroupForce(0, windArea.GetForceDirection() * force, windArea.forceMode);
                            }

                            // windRate equals the curve value, so rumble strength follows the same
                            // falloff as the force.
                            float windRate = force / windArea.force;
                            if (creature != null && creature.vibration != null)
                            {
                                creature.vibration.Vibrate(windArea.leftMotorVibrationFrame, windArea.leftMotorVibrationIntensity * windRate, windArea.rightMotorVibrationFrame, windArea.rightMotorVibrationIntensity * windRate);
                            }

                        }
                    }

                }
            }
        }
    }
}
