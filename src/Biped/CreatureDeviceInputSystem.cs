/*
 * Turns device input into per-creature limb input each tick and tracks idle and active frame
 * counts. Local devices are read and, on a client, batched into one FrameInput message. Net
 * devices replay the last message RecvPlayerInput stored for them. Input can be switched off for
 * all devices, either indefinitely or until a tick timer runs out, and switched off for a single
 * creature for a time in seconds. Tick advances the disable timer before it reads any device, so a
 * timer that expires re-enables input in that same tick.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [GameMessageSink]
    public class CreatureDeviceInputSystem : EntityLogicSystem
    {
        /// <summary>
        /// Static and shared by every instance. It is bumped once for each local frame input and
        /// once more for each outgoing message, so message seq values only grow within a run.
        /// </summary>
        public static int seq = 1;

        /// <summary>
        /// Counts ticks for a timed disable; TickController re-enables all input when it finishes.
        /// </summary>
        private TickTimer inputDisableTimer;

        /// <summary>
        /// Per-creature delayed re-enable entries. They are built once by InitCreatureInputListData
        /// and then counted down in Tick.
        /// </summary>
        private List<CreatureInputData> listCreatureInputData = new List<CreatureInputData>();

        private int disableCounter;
        private int lastDisableCounter = -1;

        /// <summary>
        /// Overwritten by each enabled, valid net device in Tick, so it holds the time of the last
        /// one iterated.
        /// </summary>
        public static float RemoteInputTime = 0f;

        /// <summary>
        /// Cleared at the start of each Tick and filled with that tick's local frame inputs before
        /// they are sent.
        /// </summary>
        private List<EntityFrameInput> frameInput = new List<EntityFrameInput>();

        public override void LevelInit(Level level)
        {
            // The handler is removed again in LevelDestory, so it fires only while the level is
            // live.
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelUIFinish, _ONFinishUI);
        }

        public override void LevelDestory(Level level)
        {
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELevelUIFinish, _ONFinishUI);
        }

        private void _ONFinishUI(object e)
        {
            // This goes through the -1 overload, so besides disabling input it kills any running
            // disable timer. Stick values are left as they were.
            this.DisableInput(false);
        }

        /// <summary>
        /// Disables one creature's input and re-enables it after fTime seconds. The countdown runs
        /// in Tick with Time.deltaTime. Only the first entry whose creature equals cr is changed; a
        /// creature that is not in the list is ignored.
        /// </summary>
        public void Delay_ActiveInput(Creature cr, float fTime)
        {
            // Fills the list on the first call only, so it holds the creatures that had an input
            // device at that moment.
            this.InitCreatureInputListData();
            for (int i = 0; i < listCreatureInputData.Count; i++)
            {
                if (listCreatureInputData[i].cr.Equals(cr))
                {
                    listCreatureInputData[i].state = CreatureInputState.Creature_Input_Disable;
                    listCreatureInputData[i].fTimeDelay.Reset(fTime);
                    listCreatureInputData[i].input.enabled = false;
                    listCreatureInputData[i].input.inputEnable = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Passing -1 takes the tickCount &lt;= 0 branch, which kills the disable timer, so input
        /// stays off until EnableInput is called.
        /// </summary>
        public void DisableInput(bool resetInput)
        {
            this.DisableInput(-1, resetInput);
        }
        /// <summary>
        /// Re-enables local and net devices on client and server alike, then stops the disable
        /// timer so it cannot fire EnableInput a second time.
        /// </summary>
        public void EnableInput()
        {
            ECS.EntityComponentIterator i = this.ecs.GetComponentIterator(EntityComponentType.ECT_InputDevice);
            while (i.MoveNext())
            {
                EntityInputDevice c = (EntityInputDevice)i.Current;
                CreatureInput input = (CreatureInput)i.GetSibling(EntityComponentType.ECT_CreatureInput);
                input.inputEnable = true;
            }
            i = this.ecs.GetComponentIterator(EntityComponentType.ECT_NetInputDevice);
            while (i.MoveNext())
            {
                EntityNetInputDevice c = (EntityNetInputDevice)i.Current;
                CreatureInput input = (CreatureInput)i.GetSibling(EntityComponentType.ECT_CreatureInput);
                input.inputEnable = true;
            }

            KillInputDisableTimer();
        }
        /// <summary>
        /// tickCount &gt; 0 disables input for that many ticks; zero or less disables it until
        /// EnableInput is called. With resetInput, limb input is zeroed and camera forward is kept,
        /// so the creature does not keep acting on its last stick values while input is off.
        /// </summary>
        public void DisableInput(int tickCount, bool resetInput)
        {
            ECS.EntityComponentIterator i = this.ecs.GetComponentIterator(EntityComponentType.ECT_InputDevice);
            while (i.MoveNext())
            {
                EntityInputDevice c = (EntityInputDevice)i.Current;
                CreatureInput input = (CreatureInput)i.GetSibling(EntityComponentType.ECT_CreatureInput);
                input.inputEnable = false;
                if (resetInput)
                {
                    Creature cr = (Creature)i.GetSibling(EntityComponentType.ECT_Creature);
                    EntityFrameInput ef = default;
                    // With no camera, cameraForward stays at its default zero, and normalizing it
                    // in FillLimbInputInfo leaves it zero.
                    if (cr.attachedCamera)
                    {
                        ef.cameraForward = cr.attachedCamera.MoveForwardDirection;
                    }
                    ef.Left_ = new CreatureLimbInputInfo(Vector2.zero, 0f, 0f);
                    ef.Right_ = new CreatureLimbInputInfo(Vector2.zero, 0, 0);
                    this.FillLimbInputInfo(input, ef, cr);
                }
            }
            // Net devices are disabled only on the server; a client leaves remote creatures' input
            // as it is.
            if (Game.isServer)
            {
                i = this.ecs.GetComponentIterator(EntityComponentType.ECT_NetInputDevice);
                while (i.MoveNext())
                {
                    EntityNetInputDevice c = (EntityNetInputDevice)i.Current;
                    CreatureInput input = (CreatureInput)i.GetSibling(EntityComponentType.ECT_CreatureInput);
                    input.inputEnable = false;
                    if (resetInput)
                    {
                        Creature cr = (Creature)i.GetSibling(EntityComponentType.ECT_Creature);
                        EntityFrameInput ef = default;
                        if (cr.attachedCamera)
                        {
                            ef.cameraForward = cr.attachedCamera.MoveForwardDirection;
                        }
                        ef.Left_ = new CreatureLimbInputInfo(Vector2.zero, 0f, 0f);
                        ef.Right_ = new CreatureLimbInputInfo(Vector2.zero, 0, 0);
                        this.FillLimbInputInfo(input, ef, cr);
                    }
                }
            }
            // A new timed disable can only lengthen the wait. With 30 ticks remaining, a request
            // for 20 keeps 30, while a request for 50 resets the timer to 50.
            if (tickCount > 0 && tickCount > this.inputDisableTimer.RemainTime)
            {
                this.inputDisableTimer.Reset(tickCount);
            }
            else if (tickCount <= 0)
            {
                this.inputDisableTimer.KillTimer();
            }
        }
        /// <summary>
        /// Stops the timer only while it is still running, so a finished timer is left alone.
        /// </summary>
        public void KillInputDisableTimer()
        {
            if (!this.inputDisableTimer.Finish)
            {
                this.inputDisableTimer.KillTimer();
            }
        }

        /// <summary>
        /// Advances the timer only while ticks remain; on the tick it finishes, all input is
        /// re-enabled.
        /// </summary>
        private void TickController()
        {
            if (this.inputDisableTimer.RemainTime > 0)
            {
                this.inputDisableTimer.Tick();
                if (this.inputDisableTimer.Finish)
                {
                    this.EnableInput();
                }
            }
        }
        public override void Tick(int tickID)
        {
            this.TickController();
            // Cleared first so the message sent below holds only this tick's inputs.
            this.frameInput.Clear();
            ECS.EntityComponentIterator i = this.ecs.GetComponentIterator(EntityComponentType.ECT_InputDevice);
            while (i.MoveNext())
            {
                EntityInputDevice c = (EntityInputDevice)i.Current;

                Creature creature = c.creature;
                CreatureInput input = c.creature.input;
                // A device that is disabled, invalid or has no attached camera counts as idle for
                // the tick. Its stick values are not read and it is not sent.
                if (!input.inputEnable || !c.IsValid || creature.attachedCamera == null)
                {
                    input.IdleFrame++;
                    input.ActivatedFrame = 0;
                    input.StickIdleFrame[0]++;
                    input.StickIdleFrame[1]++;
                    input.StickActivatedFrame[0] = 0;
                    input.StickActivatedFrame[1] = 0;
                    continue;
                }
                // A local copy; the tickID, camera and seq written below go into this copy, which
                // is what gets sent.
                EntityFrameInput frameInput = c.GetFrameInput();
                frameInput.tickID = tickID;
                // IdleFrame and ActivatedFrame are run lengths. For example, three ticks in a row
                // with either stick active give ActivatedFrame 3 and IdleFrame 0, and the first
                // inactive tick after that gives IdleFrame 1 and ActivatedFrame 0.
                if (frameInput.Left_.StickIsActive || frameInput.Right_.StickIsActive)
                {
                    input.IdleFrame = 0;
                    input.ActivatedFrame++;
                }
                else
                {
                    input.IdleFrame++;
                    input.ActivatedFrame = 0;
                }

                // The same run lengths are kept per stick: index 0 for the left stick and index 1
                // for the right.
                if (frameInput.Left_.StickIsActive)
                {
                    input.StickActivatedFrame[0]++;
                    input.StickIdleFrame[0] = 0;
                }
                else
                {
                    input.StickActivatedFrame[0] = 0;
                    input.StickIdleFrame[0]++;
                }
                if (frameInput.Right_.StickIsActive)
                {
                    input.StickActivatedFrame[1]++;
                    input.StickIdleFrame[1] = 0;
                }
                else
                {
                    input.StickActivatedFrame[1] = 0;
                    input.StickIdleFrame[1]++;
                }

                if (creature.attachedCamera != null)
                {
                    frameInput.cameraForward = creature.attachedCamera.MoveForwardDirection;
                }

                this.FillLimbInputInfo(input, frameInput, creature);
                frameInput.seq = ++seq;
                this.frameInput.Add(frameInput);
            }
            // Only a client sends, and only when at least one local device produced input this
            // tick. The whole batch goes in one message stamped with the tick, a fresh seq and the
            // real time.
            if (Game.isClient && this.frameInput.Count > 0)
            {
                FrameInputMessage fmsg = Message.CreateMessage(NetMsgId.FrameInput, true) as FrameInputMessage;
                fmsg.inputData.Clear();
                fmsg.frame = tickID;
                fmsg.seq = ++seq;
                fmsg.inputTime = Time.realtimeSinceStartup;
                for (int fmsg_i = 0; fmsg_i < this.frameInput.Count; fmsg_i++)
                {
                    fmsg.inputData.Add(this.frameInput[fmsg_i]);
                }
                GameNetWorkSystem.SendMessage(fmsg);
            }
            i = this.ecs.GetComponentIterator(EntityComponentType.ECT_NetInputDevice);
            while (i.MoveNext())
            {
                EntityNetInputDevice c = (EntityNetInputDevice)i.Current;
                CreatureInput input = (CreatureInput)i.GetSibling(EntityComponentType.ECT_CreatureInput);
                Creature creature = (Creature)i.GetSibling(EntityComponentType.ECT_Creature);
                // Disabled or invalid net devices advance the idle counts just as local ones do.
                if (!input.inputEnable || !c.isVaild)
                {
                    input.StickIdleFrame[0]++;
                    input.StickIdleFrame[1]++;
                    input.IdleFrame++;
                    input.ActivatedFrame = 0;
                    input.StickActivatedFrame[0] = 0;
                    input.StickActivatedFrame[1] = 0;
                    continue;
                }
                // Net devices are filled before their counts are updated, so activity is judged
                // from the limb info just written instead of the raw frame.
                EntityFrameInput frameInput = c.GetFrameInput();
                RemoteInputTime = frameInput.time;
                this.FillLimbInputInfo(input, frameInput, creature);
                if (input.leftLimb.info.StickIsActive || input.rightLimb.info.StickIsActive)
                {
                    input.IdleFrame = 0;
                    input.ActivatedFrame++;
                }
                else
                {
                    input.IdleFrame++;
                    input.ActivatedFrame = 0;
                }

                if (input.leftLimb.info.StickIsActive)
                {
                    input.StickActivatedFrame[0]++;
                    input.StickIdleFrame[0] = 0;
                }
                else
                {
                    input.StickActivatedFrame[0] = 0;
                    input.StickIdleFrame[0]++;
                }
                if (input.rightLimb.info.StickIsActive)
                {
                    input.StickActivatedFrame[1]++;
                    input.StickIdleFrame[1] = 0;
                }
                else
                {
                    input.StickActivatedFrame[1] = 0;
                    input.StickIdleFrame[1]++;
                }
            }
            // Counts down each delayed re-enable by this frame's deltaTime. When the timer's Tick
            // returns true for an entry that is still disabled, input is switched back on and the
            // delay is reset to zero.
            for (int j = 0; j < listCreatureInputData.Count; j++)
            {
                if (listCreatureInputData[j].fTimeDelay.Tick(Time.deltaTime))
                {
                    if (listCreatureInputData[j].state == CreatureInputState.Creature_Input_Disable)
                    {
                        listCreatureInputData[j].state = CreatureInputState.Creature_Input_Enable;
                        listCreatureInputData[j].fTimeDelay.Reset(0);
                        listCreatureInputData[j].input.enabled = true;
                        listCreatureInputData[j].input.inputEnable = true;
                    }
                }
            }
        }
        private void InitCreatureInputListData()
        {
            // Runs only while the list is empty, so later calls do not add duplicates or pick up
            // creatures created afterwards.
            if (listCreatureInputData.Count.Equals(0))
            {
                ECS.EntityComponentIterator itera = ECS.Current.GetComponentIterator(EntityComponentType.ECT_InputDevice);
                while (itera.MoveNext())
                {
                    CreatureInput input = (CreatureInput)itera.GetSibling(EntityComponentType.ECT_CreatureInput);
                    Creature c = (Creature)itera.GetSibling(EntityComponentType.ECT_Creature);
                    CreatureInputData cData = new CreatureInputData();
                    cData.cr = c;
                    cData.input = input;
                    cData.fTimeDelay.Reset();
                    listCreatureInputData.Add(cData);
                }
            }
        }

        /// <summary>
        /// Called for each FrameInput message received from a host. It stores each entity's input
        /// on that entity's net input device, and Tick reads it from there.
        /// </summary>
        [GameMessageHandler(NetMsgId.FrameInput)]
        public static void RecvPlayerInput(NetHost host, Message msg)
        {
            if (ECS.IsCurrentNull)
            {
                return;
            }
            FrameInputMessage fmsg = msg as FrameInputMessage;
            // Messages older than the last seq the host has used are logged and dropped.
            if (fmsg.seq < host.lastUseInput)
            {
                Logger.LogInfo("discard received input frame : " + fmsg.frame + " seq: " + fmsg.seq + " last_use_seq: " + host.lastUseInput + " svr_frame:" + TimeCounter.LastTick);
                return;
            }
            // lastRecvInput only moves forward, whatever order messages arrive in.
            if (host.lastRecvInput < fmsg.seq)
            {
                host.lastRecvInput = fmsg.seq;
            }
            for (int i = 0; i < fmsg.inputData.Count; ++i)
            {
                EntityFrameInput pInput = fmsg.inputData[i];
                // Every entry takes the message's seq and send time, which Tick later reads as
                // RemoteInputTime.
                pInput.seq = fmsg.seq;
                pInput.time = fmsg.inputTime;

                Entity entity = ECS.Current.GetEntity(new EntityID(pInput.entityID));
                if (entity == null)
                {
                    continue;
                }
                EntityNetInputDevice inputDevice = entity.GetEntityComponent(EntityComponentType.ECT_NetInputDevice) as EntityNetInputDevice;
                if (inputDevice == null)
                {
                    continue;
                }
                // Messages for entities that are missing or have no net input device are skipped.
                // Otherwise the device records which host sent it and on which tick.
                inputDevice.host = host;
                inputDevice.lastInputTick = TimeCounter.TickID;
                // Newer input replaces the stored input. Older input replaces it only when it is
                // more than 120 below the stored seq. With lastRecvSeq 500, seq 300 is taken (300
                // < 380) but seq 450 is ignored.
                if (inputDevice.lastRecvSeq < fmsg.seq)
                {
                    inputDevice.lastRecvSeq = fmsg.seq;
                    inputDevice.LastRecv = pInput;
                }
                else if (fmsg.seq < inputDevice.lastRecvSeq - 120)
                {
                    inputDevice.lastRecvSeq = fmsg.seq;
                    inputDevice.LastRecv = pInput;
                }
            }
        }

        /// <summary>
        /// Both limbs are copied as they are. Camera forward is normalized, so a zero direction
        /// stays zero.
        /// </summary>
        protected void FillLimbInputInfo(CreatureInput input, EntityFrameInput inputInfo, Creature creature)
        {
            input.leftLimb.info = inputInfo.Left_;
            input.rightLimb.info = inputInfo.Right_;
            input.cameraForward = inputInfo.cameraForward.normalized;
        }

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_CreatureDeviceSystem;
        }

        public static int ClearInputBeforeSeq(int seq)
        {
            return 0;
        }

        /// <summary>
        /// One entry per creature for Delay_ActiveInput: the creature, its input, the countdown and
        /// whether input is currently held disabled.
        /// </summary>
        public class CreatureInputData
        {
            public FloatTimer fTimeDelay;
            public Creature cr;
            public CreatureInput input;
            public CreatureInputState state;
        }
        public enum CreatureInputState
        {
            Creature_Input_Enable = 0,
            Creature_Input_Disable = 1
        }
    }
}
