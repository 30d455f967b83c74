/*
 * Keeps the global CreatureRegister's lists of players, local players, other players and NPCs in
 * step with the ECS. Each tick it scans every creature, and any whose init or remove tick equals
 * the current tick is added to or removed from both the level and the register. A controller type
 * is an index into the players list, so the order in which players are added decides which
 * controller each maps to.
 */
using UnityEngine;
using Biped;

public class PlayerControllerTypeEqualityCompare : System.Collections.Generic.IEqualityComparer<PlayerControllerType>
{
    /// <summary>
    /// Compares by enum value and hashes by the enum's integer value.
    /// </summary>
    public bool Equals(PlayerControllerType first, PlayerControllerType second)
    {
        return first == second;
    }

    public int GetHashCode(PlayerControllerType instance)
    {
        return (int)instance;
    }
}


public class CreatureRegisterSystem : EntityLogicSystem
{
    public CreatureRegister register;

    public override void Init(ECS _ecs)
    {
        base.Init(_ecs);
    }

    public override void LevelInit(Level level)
    {
        // The register is fetched here, so Tick and the lookups need LevelInit to run first, and
        // both death counters restart at zero each level.
        register = ecs.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
        register.loadDeadCnt = 0;
        register.curDeadCnt = 0;
    }

    public override EntitySystemType GetEntitySystemType()
    {
        return EntitySystemType.EST_CreatureRegisterSystem;
    }

    public override void Tick(int tickID)
    {
        // Creatures are scanned every tick: an add and a remove within the same tick leave the
        // total entity count unchanged, so the count cannot tell when to scan.
        ECS.EntityComponentIterator itr = ecs.GetComponentIterator(EntityComponentType.ECT_Creature);
        while (itr.MoveNext())
        {
            Creature creature = itr.Current as Creature;
            // A creature whose init and remove ticks are both this tick is added and then removed
            // in the same pass.
            if (creature.initTick == tickID)
            {
                Level.CurLevel.AddCreature(creature);
                AddCreature(creature);
            }
            if (creature.removeTick == tickID)
            {
                Level.CurLevel.RemoveCreature(creature);
                RemoveCreature(creature);
            }
        }
    }

    /// <summary>
    /// Each player goes into players and into exactly one of localPlayers or otherPlayers, and
    /// every other creature goes into npcs.
    /// </summary>
    public void AddCreature(Creature creature)
    {
        if (creature.IsPlayer)
        {
            register.players.Add(creature);
            if (creature.IsLocalPlayer)
            {
                register.localPlayers.Add(creature);
            }
            else
            {
                register.otherPlayers.Add(creature);
            }
        }
        else
        {
            register.npcs.Add(creature);
        }
    }

    public void RemoveCreature(Creature creature)
    {
        if (creature.IsPlayer)
        {
            register.players.Remove(creature);
            if (creature.IsLocalPlayer)
            {
                register.localPlayers.Remove(creature);
            }
            else
            {
                register.otherPlayers.Remove(creature);
            }
        }
        else
        {
            register.npcs.Remove(creature);
        }
    }

    /// <summary>
    /// Returns the type whose integer value equals the creature's index in players.
    /// PLAYER_CONTROLLER_NUM means not found, which also covers null input, a missing register, or
    /// an index past the last controller type.
    /// </summary>
    public PlayerControllerType GetControllerTypeByCreature(Creature cr)
    {
        if (cr != null && register != null && register.players != null)
        {
            for (PlayerControllerType type = PlayerControllerType.PLAYER_CONTROLLER_P1; type < PlayerControllerType.PLAYER_CONTROLLER_NUM; ++type)
            {
                if ((int)type < register.players.Count && cr.Equals(register.players[(int)type]))
                {
                    return type;
                }
            }
        }
        return PlayerControllerType.PLAYER_CONTROLLER_NUM;
    }

    public Creature GetCreatureByControllerType(PlayerControllerType type)
    {
        // Returns null when the register is missing or the index is past the end of players.
        if (register != null && register.players != null && (int)type < register.players.Count)
        {
            return register.players[(int)type];
        }
        return null;
    }
}
