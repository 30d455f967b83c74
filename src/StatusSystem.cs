/*
 * On the side where gameAuthority is set, each tick walks every EntityStatus active in AOI. NORMAL
 * statuses get the creature status tick, plus a dead-area check once a grace period since becoming
 * NORMAL has passed. Dead statuses with auto respawn go from Delay to Hatch, then from Prepare to
 * Respawn, after their frame counts elapse. The static instance is set on level init and cleared
 * on level destroy.
 */
using UnityEngine;
using Biped;

public class StatusSystem : EntityLogicSystem
{
    #region Field
    [System.NonSerialized]
    public int respawnInvisibleFrame = 12;
    #endregion

    public override EntitySystemType GetEntitySystemType()
    {
        return EntitySystemType.EST_StatusSystem;
    }

    private static StatusSystem instance_;
    public override void LevelInit(Level level)
    {
        base.LevelInit(level);
        instance_ = this;
    }

    public override void LevelDestory(Level level)
    {
        base.LevelDestory(level);
        instance_ = null;
    }

    public override void Tick(int tickID)
    {
        if (gameAuthority)
        {
            LiveTypeFixedUpdate(tickID);
        }
    }

    public AreaSensor GetTriggerAreaSensor(EntityStatus curStatus)
    {
        if (curStatus is CreatureStatus)
        {
            CreatureStatus status = curStatus as CreatureStatus;
            // Creatures use their sensor component's core sensor. Without one the result is null,
            // and both area checks below then fail.
            if (status.creature.sensor)
            {
                return status.creature.sensor.core.coreSensor;
            }
            return null;
        }
        else
        {
            return curStatus.areaSensor;
        }
    }

    public bool CheckDeadTrigger(EntityStatus status)
    {
        AreaSensor trigger = GetTriggerAreaSensor(status);
        if ((status.deadTrigger & DeadTriggerType.EnterDeadArea) != 0 && trigger && trigger.InArea(AreaType.DEAD))
        {
            return true;
        }
        if ((status.deadTrigger & DeadTriggerType.LeaveSafeArea) != 0)
        {
            if (status is CreatureStatus)
            {
                Creature creature = (status as CreatureStatus).creature;
                // An NPC whose core attach material was attached within attachDisableDeadFrame is
                // spared the leave-safe-area death.
                if (creature.IsNPC && creature.core.coreAttachMat && creature.core.coreAttachMat.IsRecentAttached(status.attachDisableDeadFrame))
                {
                    return false;
                }
            }
            if (trigger && !trigger.InArea(AreaType.SAFE))
            {
                Logger.LogInfo(status.gameObject.name + " DeadTrigger @LeaveSafeArea " + TimeCounter.TickID.ToString(), null);
                return true;
            }
        }
        return false;
    }

    public void LiveTypeFixedUpdate(int tickID)
    {
        ECS.EntityComponentIterator itr = ECS.Current.GetComponentIterator(EntityComponentType.ECT_EntityStatus);
        while (itr.MoveNext())
        {
            EntityStatus status = itr.Current as EntityStatus;
            if (!status.aoiActive)
            {
                continue;
            }
            if (status.liveType == EntityLiveType.NORMAL)
            {
                if (status is CreatureStatus)
                {
                    (status as CreatureStatus).StatusTick(tickID);
                }
                // Grace period: with respawnInvisibleFrame 12, a status that became NORMAL at tick
                // 200 is first checked at tick 212.
                if (status.ignoreDeadAreaTag == false && TimeCounter.TickID - status.liveTypeActiveTicks[(int)EntityLiveType.NORMAL] >= respawnInvisibleFrame && CheckDeadTrigger(status))
                {
                    status.Die();
                }
            }
            else if (status.autoRespawnTag)
            {
                if (status.respawnStep == RespawnStep.Delay)
                {
                    // The comparison is strict, so with respawnDelayFrame 30 and a death at tick
                    // 100, Hatch runs at tick 131. Prepare is timed the same way from its own
                    // stamp.
                    if (TimeCounter.TickID - status.respawnStepActiveTicks[(int)RespawnStep.Delay] > status.respawnDelayFrame)
                    {
                        status.Hatch();
                    }
                }
                else if (status.respawnStep == RespawnStep.Prepare)
                {
                    if (TimeCounter.TickID - status.respawnStepActiveTicks[(int)RespawnStep.Prepare] > status.respawnPrepareFrame)
                    {
                        status.Respawn();
                    }
                }
            }
        }
    }
}
