/*
 * Creature-specific entity status. Die, Hatch and Respawn move the creature through its live types
 * and respawn steps. Each move stamps the tick it left one state and entered the next, for
 * StatusSystem to time against, and notifies CreatureRespawn. StatusTick counts down stun and
 * tracks whether a player is held up by limb attachment. It also records core positions at least
 * one unit apart while a foot is off the ground, and clears that history after a fall or respawn.
 * Init must run first to fetch the creature and its respawn component.
 */
using UnityEngine;
using Biped;

#region AI & Creature
public class CreatureStatus : EntityStatus
{
    public RecordHistoryProperty<Vector3> positionHistory = new RecordHistoryProperty<Vector3>(5, Vector3.zero);

    [ReadOnlyAttribute]
    public Creature creature;

    [System.NonSerialized]
    private CreatureRespawn creatureRespawn;

    [System.NonSerialized]
    public int stunFrameCountDown = 0;

    [System.NonSerialized]
    public int nDeadTimes;

    [System.NonSerialized]
    public bool bClearPos = false;

    [System.NonSerialized]
    public LocationStatus location;

    [System.NonSerialized]
    public bool isSwing = false;

    [System.NonSerialized]
    public bool isSupport = false;

    [System.NonSerialized]
    public int swingFrame = 0;

    public bool isNormal
    {
        get { return playStatus == CreaturePlayStatus.NORMAL && liveType == EntityLiveType.NORMAL; }
    }

    // Methods

    // Controls
    public override void Die()
    {
        // Dying while already dead does nothing, so counters and events fire once per death.
        if (liveType == EntityLiveType.DEAD) { return; }
        // StatusSystem times the respawn delay from the Delay step's entry stamp, and the
        // post-respawn grace period from NORMAL's entry stamp.
        liveTypeInactiveTicks[(int)EntityLiveType.NORMAL] = TimeCounter.TickID;
        liveTypeActiveTicks[(int)EntityLiveType.DEAD] = TimeCounter.TickID;
        liveType = EntityLiveType.DEAD;
        if (respawnStep != RespawnStep.Delay)
        {
            respawnStepInactiveTicks[(int)respawnStep] = TimeCounter.TickID;
            respawnStepActiveTicks[(int)RespawnStep.Delay] = TimeCounter.TickID;
            respawnStep = RespawnStep.Delay;
            creatureRespawn.OnDelay();
        }
        if (deactiveOnDead)
        {
            gameObject.SetActive(false);
        }

        onDieEvent.Invoke();
        creature.OnDie();

        // StatusTick runs only while NORMAL, so a player's position history is cleared on the
        // first status tick after respawn.
        bClearPos = true;

        nDeadTimes++;
        // Only player deaths before the level is complete add to the register's current dead
        // count.
        if (creature.IsPlayer && !Level.CurLevel.IsLevelComplete)
        {
            CreatureRegister crReigster = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
            crReigster.curDeadCnt++;
        }
        DisableAttach();
    }

    public override void Hatch()
    {
        // Check requirement
        if (liveType == EntityLiveType.NORMAL) { return; }
        // Action
        if (respawnStep != RespawnStep.Prepare)
        {
            // Hatch only moves a non-normal creature into the Prepare step, and liveType stays
            // unchanged until Respawn.
            respawnStepInactiveTicks[(int)respawnStep] = TimeCounter.TickID;
            respawnStepActiveTicks[(int)RespawnStep.Prepare] = TimeCounter.TickID;
            respawnStep = RespawnStep.Prepare;
            creatureRespawn.OnPrepare();
        }
    }

    public override void Respawn()
    {
        if (liveType == EntityLiveType.NORMAL) { return; }
        liveTypeInactiveTicks[(int)EntityLiveType.DEAD] = TimeCounter.TickID;
        liveTypeActiveTicks[(int)EntityLiveType.NORMAL] = TimeCounter.TickID;
        liveType = EntityLiveType.NORMAL;
        if (deactiveOnDead)
        {
            gameObject.SetActive(true);
        }
        if (respawnStep != RespawnStep.Idle)
        {
            respawnStepInactiveTicks[(int)respawnStep] = TimeCounter.TickID;
            respawnStepActiveTicks[(int)RespawnStep.Idle] = TimeCounter.TickID;
            respawnStep = RespawnStep.Idle;
            creatureRespawn.OnIdle();
        }

        {
            // Players queue a chat message on respawn when the chat system exists.
            if (creature.IsPlayer)
            {
                ChatSystem chatSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChatSystem) as ChatSystem;
                if (chatSys != null)
                {
                    chatSys.QueueMessage(MessageChatType.Unhappy, creature, 2);
                }
            }
        }

        onRespawnEvent.Invoke();
        creature.OnRespawn();
        EnableAttach();
    }

    public int GetDeadTimes()
    {
        return nDeadTimes;
    }

    public override void Init(EntityID entityID, int tickID)
    {
        base.Init(entityID, tickID);
        creature = GetComponent<Creature>();
        creatureRespawn = GetComponent<CreatureRespawn>();
    }

    public void StatusTick(int tickID)
    {
        // 眩晕机制
        if (playStatus == CreaturePlayStatus.STUNNED)
        {
            // 倒计时结束恢复正常状态
            stunFrameCountDown = Mathf.Max(stunFrameCountDown - 1, 0);
            // The countdown clamps at zero, so Stun(3) keeps the creature STUNNED for three status
            // ticks, and Stun(0) ends it on the next tick.
            if (stunFrameCountDown == 0)
            {
                playStatus = CreaturePlayStatus.NORMAL;
            }
        }

        // I. 正常运动
        if (liveType == EntityLiveType.NORMAL)
        {
            if (creature.IsPlayer)
            {
                // The player counts as supported while it has an attach component and either
                // limb's attach state is not NONE. Losing support sets bClearPos, so the history
                // restarts from the current position.
                if (creature.attach && ((creature.rightLimb.attach != null && creature.rightLimb.attach.state != CreatureLimbAttachState.NONE)
                       || (creature.leftLimb.attach != null && creature.leftLimb.attach.state != CreatureLimbAttachState.NONE)))
                {
                    isSupport = true;
                }
                else if (isSupport)
                {
                    bClearPos = true;
                    isSupport = false;
                }

                // 摔倒恢复
                if (bClearPos)
                {
                    ClearHistoryPos();
                    bClearPos = false;
                }

                // Record Position
                if (creature.leftLimb.groundChecker && creature.rightLimb.groundChecker)
                {
                    // && binds tighter than ||, so a position is recorded when the right foot has
                    // no contact, or when the player is unsupported and the left foot has no
                    // contact.
                    if ((!isSupport && creature.leftLimb.groundChecker.contactType == GroundCheckerContactType.NONE)
                      || creature.rightLimb.groundChecker.contactType == GroundCheckerContactType.NONE)
                    {
                        // Only moves of at least one unit from the latest recorded position are
                        // stored; a move from (0,0,0) to (0,0.6,0) is skipped.
                        if (Vector3.Distance(positionHistory.Value, creature.core.coreRig.transform.position) >= 1)
                        {
                            positionHistory.Value = creature.core.coreRig.transform.position;
                        }
                    }
                }
            }
        }
    }

    public void ClearHistoryPos()
    {
        for (int i = 0; i < positionHistory.Count; i++)
        {
            positionHistory.Value = this.creature.core.coreRig.transform.position;
        }
    }

    public void Stun(int targetStunFrame)
    {
        // The second if is the body of the first. Stun applies only from NORMAL, and only when
        // there is no attach component or each limb has either no attach material or a detachable
        // one.
        if(playStatus == CreaturePlayStatus.NORMAL)
        if (!this.creature.attach || 
            (!this.creature.attach.leftLimb.attachMaterial || this.creature.attach.leftLimb.attachMaterial.detachableTag)
            && (!this.creature.attach.rightLimb.attachMaterial || this.creature.attach.rightLimb.attachMaterial.detachableTag))
        {
            playStatus = CreaturePlayStatus.STUNNED;
            stunFrameCountDown = targetStunFrame;
        }
    }
}
#endregion
