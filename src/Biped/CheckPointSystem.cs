/*
 * Turns creature and vehicle contact with checkpoint areas into respawn assignments, and runs only
 * on the side with game authority. Each Tick first scans sensors: living creatures and vehicles
 * inside an accepting checkpoint join that area's access lists, the area is queued in
 * frameCheckArea, and dead creatures are queued for removal. The queued areas are then tested
 * against their trigger count. Areas that pass write respawn area, position and rotation into
 * players, NPCs, vehicles and entity respawns. Finally the removal queues are applied to every
 * registered area and emptied, while the static lastActiveArea is reset at each level start.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Biped
{
    public class CheckPointSystem : EntityLogicSystem
    {
        /// <summary>
        /// Every checkpoint area handed in through OnPendingComment; only ListFixedUpdate walks it,
        /// to purge the clear lists from each area's access lists.
        /// </summary>
        private List<CheckPointArea> areaList = new List<CheckPointArea>();
        /// <summary>
        /// Removal queues filled during a tick (dead players and NPCs from the sensor scan,
        /// vehicles whose respawn was just set) and emptied at the end of ListFixedUpdate; a
        /// creature that stays dead is queued again on every tick.
        /// </summary>
        public List<Creature> clearPlayerList = new List<Creature>();
        public List<Creature> clearNPCList = new List<Creature>();
        public List<Vehicle> clearVehicleList = new List<Vehicle>();
        /// <summary>
        /// Areas to evaluate this tick, rebuilt from empty at the start of SensorFixedUpdate;
        /// Contains checks keep each area in it once.
        /// </summary>
        private List<CheckPointArea> frameCheckArea = new List<CheckPointArea>();

        /// <summary>
        /// Raised with the area's nCkpAreaIndex once per creature reassigned, so one area firing
        /// for three creatures raises it three times.
        /// </summary>
        public static Action<int> OnCheckpoint;

        public bool initializeTag = false;
        /// <summary>
        /// Static, so it is shared by all instances; it holds the most recent area that met its
        /// trigger count and is reset to null in LevelInit.
        /// </summary>
        public static CheckPointArea lastActiveArea;

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_CheckPointSystem;
        }

        public override void Init(ECS _ecs)
        {
            base.Init(_ecs);
        }

        public override void LevelInit(Level level)
        {
            base.LevelInit(level);
            lastActiveArea = null;
        }

        /// <summary>
        /// Registers new checkpoint areas from the pending-component array, indexed by component
        /// type. Only areas whose areaType is CHECKPOINT are kept, and no duplicate check is made;
        /// OnDestroyComponents mirrors this with List.Remove, which removes one matching entry.
        /// </summary>
        public override void OnPendingComment(SortedDictionary<EntityID, EntityComponent>[] pendingComoents)
        {
            var areaList = pendingComoents[(int)EntityComponentType.ECT_Area];
            if (areaList.Count > 0)
            {
                using (var iter = areaList.GetEnumerator())
                {
                    while (iter.MoveNext())
                    {
                        Area area = iter.Current.Value as Area;
                        if (area.areaType == AreaType.CHECKPOINT)
                        {
                            this.areaList.Add(area as CheckPointArea);
                        }
                    }
                }
            }
        }

        public override void OnDestroyComponents(SortedDictionary<EntityID, EntityComponent>[] pendingComoents)
        {
            var areaList = pendingComoents[(int)EntityComponentType.ECT_Area];
            if (areaList.Count > 0)
            {
                using (var iter = areaList.GetEnumerator())
                {
                    while (iter.MoveNext())
                    {
                        Area area = iter.Current.Value as Area;
                        if (area.areaType == AreaType.CHECKPOINT)
                        {
                            this.areaList.Remove(area as CheckPointArea);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The three steps depend on this order: the sensor scan fills frameCheckArea and the
        /// player and NPC clear lists, the trigger pass reads frameCheckArea and adds vehicles to
        /// clearVehicleList, and the list pass applies and empties all clear lists in the same
        /// tick.
        /// </summary>
        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                SensorFixedUpdate();
                CreatureFixedUpdate();
                ListFixedUpdate();
            }
        }

        private void SensorFixedUpdate()
        {
            frameCheckArea.Clear();

            ECS.EntityComponentIterator iterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
            Creature crt;
            CreatureSensor sensor;
            List<Area> areas;
            Area area1;
            CheckPointArea area;
            while (iterator.MoveNext())
            {
                crt = iterator.Current as Creature;

                // Only creatures that are aoiActive and have a sensor are scanned; creatures of
                // other player types fall through both branches below without effect.
                if (crt != null && crt.aoiActive)
                { 
                    sensor = crt.sensor;
                    if (sensor != null)
                    {
                        // Dead creatures are queued for removal and skip the area checks, so they
                        // are not added to any access list while dead.
                        if (crt.creatureStatus.isDead)
                        {
                            if (crt.playerType == PlayerType.PT_Player)
                            {
                                clearPlayerList.Add(crt);
                            }
                            else if (crt.playerType == PlayerType.PT_NPC)
                            {
                                clearNPCList.Add(crt);
                            }
                            continue;
                        }

                        areas = sensor.core.coreSensor.GetAreaList(AreaType.CHECKPOINT);
                        for (int j = 0; j < areas.Count; ++j)
                        {
                            area1 = areas[j];
                            if (area1 && area1.aoiActive)
                            {
                                area = area1 as CheckPointArea;
                                // A player counts for an area that accepts either player flag;
                                // gender is not checked here. The area is queued on every tick a
                                // player stands in it, even when the player is already listed, so
                                // the area is re-evaluated while occupied.
                                if (crt.playerType == PlayerType.PT_Player
                                    && (area.accessMode & (CheckPointAreaAccessMode.PLAYER_BOY | CheckPointAreaAccessMode.PLAYER_GIRL)) != 0)
                                {
                                    if (!area.accessPlayerList.Contains(crt))
                                    {
                                        area.accessPlayerList.Add(crt);
                                    }
                                    if (!frameCheckArea.Contains(area))
                                    {
                                        frameCheckArea.Add(area);
                                    }
                                }
                                else if (crt.playerType == PlayerType.PT_NPC && (area.accessMode & CheckPointAreaAccessMode.NPC) > 0)
                                {
                                    // An NPC counts only if it is in the area's own npcList, and
                                    // the area is queued only on the tick the NPC is first added.
                                    if (area.npcList.Contains(crt) && !area.accessNPCList.Contains(crt))
                                    {
                                        area.accessNPCList.Add(crt);
                                        if (!frameCheckArea.Contains(area))
                                        {
                                            frameCheckArea.Add(area);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            Vehicle vehicle;
            AreaSensor areaSensor;
            Area area2;
            iterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Vehicle);
            while (iterator.MoveNext() && gameAuthority)
            {
                vehicle = iterator.Current as Vehicle;
                if (vehicle != null && vehicle.aoiActive)
                {
                    areaSensor = vehicle.sensor;
                    if (areaSensor != null)
                    {
                        // A vehicle sensor yields a single checkpoint area; vehicles already
                        // respawning at it are ignored, so a vehicle is not re-queued for the area
                        // it was last assigned.
                        area2 = areaSensor.GetArea(AreaType.CHECKPOINT);
                        if (area2 != null)
                        {
                            area = area2 as CheckPointArea;
                            if (vehicle.respawn.respawnArea != area)
                            {
                                if ((area.accessMode & CheckPointAreaAccessMode.VEHICLE) != 0)
                                {
                                    if (!area.accessVehicleList.Contains(vehicle))
                                    {
                                        area.accessVehicleList.Add(vehicle);
                                        if (!frameCheckArea.Contains(area))
                                        {
                                            frameCheckArea.Add(area);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void VehicleFixedUpdate()
        { 
           
        }

        /// <summary>
        /// Returns the creature's current core rigidbody rotation; the area argument does not
        /// change the result.
        /// </summary>
        private Quaternion GetCreatureRespawnRot(Creature c, CheckPointArea area)
        {
            return c.core.corePart.rigidbody.rotation;
        }

        /// <summary>
        /// Players at a BIRTH_POINT area respawn at the area position plus the girl offset if their
        /// gender is PG_Girl and the boy offset otherwise; at other point types they keep their
        /// current rigidbody position.
        /// </summary>
        private Vector3 GetCreatureRespawnPoint(Creature c, CheckPointArea area)
        {
            if (c.IsPlayer)
            {
                if (area.pointType == CheckPointType.BIRTH_POINT)
                {
                    if (c.playerGender != PlayerGender.PG_Girl)
                    {
                        return area.transform.position + area.boyOffset;
                    }
                    else
                    {
                        return area.transform.position + area.girlOffset;
                    }
                }
                else
                {
                    return c.core.corePart.rigidbody.position;
                }
            }
            else
            {
                // NPC offsets are paired with npcList by index, so the NPC must be in npcList and
                // npcOffsetList must have an entry at that index.
                return area.transform.position + area.npcOffsetList[area.npcList.IndexOf(c)];
            }
        }

        /// <summary>
        /// Moves a creature's respawn to curArea. It first removes the creature from its previous
        /// area's access list, so that area no longer counts it toward a trigger; entries in the
        /// new area's access list stay until death or a later reassignment. The stored rotation
        /// comes from corePart.rotation rather than GetCreatureRespawnRot.
        /// </summary>
        private void AssignCreatureRespawnArea(Creature c, CheckPointArea curArea)
        {
            if (c.respawn.respawnArea)
            {
                if (c.IsPlayer)
                {
                    c.respawn.respawnArea.accessPlayerList.Remove(c);
                }
                else
                {
                    c.respawn.respawnArea.accessNPCList.Remove(c);
                }
            }

            c.respawn.respawnPos = GetCreatureRespawnPoint(c, curArea);
            c.respawn.respawnRot = c.core.corePart.rotation;
            c.respawn.respawnArea = curArea;

            if (c.IsPlayer)
            {
                SubLevelSystem subLvSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
                // A player is moved into the area's sub-level only when it has none yet: current 0
                // and area subLv 3 gives sub-level 3, while current 2 is left alone.
                if (subLvSys.GetCreatureCurrentSubLevelNo(c) <= 0 && curArea.subLv > 0)
                {
                    SubLevelSystem.UpdateCreatureSubLevel(c, curArea.subLv);
                }
            }

            OnCheckpoint?.Invoke(curArea.nCkpAreaIndex);
        }

        private void CreatureFixedUpdate()
        {
            for (int i = 0; i < frameCheckArea.Count; ++i)
            {
                var curArea = frameCheckArea[i];
                // An area fires when players plus NPCs in its access lists reach
                // triggerCreatureCount; vehicles do not count. With a count of 2, one player and
                // one NPC are enough.
                if (curArea.aoiActive && curArea.accessPlayerList.Count + curArea.accessNPCList.Count >= curArea.triggerCreatureCount)
                {
                    // In ALL mode every registered player is moved to this area, inside it or not,
                    // provided the area accepts players; otherwise only players in its access list
                    // are moved.
                    if (curArea.triggerMode == CheckPointAreaTriggerMode.ALL)
                    {
                        if ((curArea.accessMode & (CheckPointAreaAccessMode.PLAYER_BOY | CheckPointAreaAccessMode.PLAYER_GIRL)) != 0)
                        {
                            CreatureRegister crtReg = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
                            for (int j = 0; j < crtReg.players.Count; ++j)
                            {
                                Creature c = crtReg.players[j];
                                if (c.respawn.respawnArea != curArea)
                                {
                                    AssignCreatureRespawnArea(c, curArea);
                                }
                            }
                        }                      
                    }
                    else
                    {
                        for (int j = 0; j < curArea.accessPlayerList.Count; ++j)
                        {
                            Creature c = curArea.accessPlayerList[j];
                            if (c.respawn.respawnArea != curArea)
                            {
                                AssignCreatureRespawnArea(c, curArea);
                            }
                        }
                    }
                    // Set whenever the area fires, even if every creature already respawned here.
                    lastActiveArea = curArea;
                    Creature c_;
                    // Only initialized NPCs from the area's roster are reassigned: all of them in
                    // ALL mode, else only those that reached the area.
                    for (int j = 0; j < curArea.npcList.Count; ++j)
                    {
                        c_ = curArea.npcList[j];
                        if (c_.IsInit())
                        {
                            if (curArea.triggerMode == CheckPointAreaTriggerMode.ALL || curArea.accessNPCList.Contains(c_))
                            {
                                if (curArea != c_.respawn.respawnArea)
                                {
                                    AssignCreatureRespawnArea(c_, curArea);
                                }
                            }
                        }
                    }

                    Vehicle vehicle;
                    // Vehicles are scanned over all vehicle components with no aoiActive check,
                    // and their respawn data is rewritten each time the area fires. Each one is
                    // queued in clearVehicleList, which removes it from every area's
                    // accessVehicleList at the end of the tick.
                    if ((curArea.accessMode & CheckPointAreaAccessMode.VEHICLE) != 0)
                    {
                        ECS.EntityComponentIterator iter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Vehicle);
                        while (iter.MoveNext())
                        {
                            vehicle  = iter.Current as Vehicle;
                            if (curArea.triggerMode == CheckPointAreaTriggerMode.ALL || curArea.accessVehicleList.Contains(vehicle))
                            {
                                vehicle.respawn.respawnArea = curArea;
                                vehicle.respawn.respawnPos = curArea.transform.position + curArea.vehicleOffset;
                                vehicle.respawn.respawnDirection = curArea.vehicleDirection;
                                if (!clearVehicleList.Contains(vehicle))
                                {
                                    clearVehicleList.Add(vehicle);
                                }
                            }
                        }

                    }

                    // Entity respawns move only in ALL mode. Each entity's target transform is
                    // found at the same index in entityTransformList via IndexOf, which returns
                    // the first match if the entity appears twice; a null transform leaves the
                    // entity unchanged.
                    if ((curArea.accessMode & CheckPointAreaAccessMode.ENTITY) != 0)
                    {
                        Transform tranc;
                        for (int k = 0; k < curArea.entityRespawnList.Count; ++k)
                        {
                            EntityRespawn e = curArea.entityRespawnList[k];
                            if (e && curArea.triggerMode == CheckPointAreaTriggerMode.ALL)
                            {
                                tranc = curArea.entityTransformList[curArea.entityRespawnList.IndexOf(e)];
                                if (tranc)
                                {
                                    e.respawnArea = curArea;
                                    e.respawnPos = tranc.position;
                                    e.respawnRot = tranc.rotation;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes each queued player, NPC and vehicle from the access lists of every registered
        /// area that accepts that kind, then empties the queues; removing an item not in a list has
        /// no effect.
        /// </summary>
        private void ListFixedUpdate()
        {
            for (int i = 0; i < areaList.Count; ++i)
            {
                var curArea = areaList[i];
                
                if ((curArea.accessMode & (CheckPointAreaAccessMode.PLAYER_BOY | CheckPointAreaAccessMode.PLAYER_GIRL)) != 0)
                {
                    foreach (Creature c in clearPlayerList)
                    {
                        curArea.accessPlayerList.Remove(c);
                    }
                }
                if ((curArea.accessMode & CheckPointAreaAccessMode.NPC) != 0 && clearNPCList.Count > 0)
                {
                    foreach (Creature c in clearNPCList)
                    {
                        curArea.accessNPCList.Remove(c);
                    }
                }
                if ((curArea.accessMode & CheckPointAreaAccessMode.VEHICLE) != 0 && clearVehicleList.Count > 0)
                {
                    foreach (Vehicle c in clearVehicleList)
                    {
                        curArea.accessVehicleList.Remove(c);
                    }
                }
            }

            clearPlayerList.Clear();
            clearNPCList.Clear();
            clearVehicleList.Clear();
        }
    }
}
