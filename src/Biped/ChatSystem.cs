/*
 * Shows quick-chat messages above creatures on the game authority and copies them to clients. Each
 * authority tick first scans local input devices, then network input devices, for a quick-message
 * bit. It applies a per-device cooldown, looks the bit's index up in the quick-message table and
 * shows it through the creature's CreatureChat. After that it drains two static slots filled by
 * QueueMessage. ShowMessage is the single display path: it checks the table entry, shows the
 * content and, on a server, broadcasts a QuickChat message whose handler calls ShowMessage again
 * on the receiving side.
 */
using UnityEngine;

namespace Biped
{
/// <summary>
/// One pending queued message. A messageID of -1 marks the slot empty; QueuedMessageTick checks for
/// it before showing and writes it back after showing, so each queued message shows once.
/// </summary>
internal class MessageSlot
{
    public int messageID;
    public uint creatureIdx;
    public float time;
    public TickTimer messageTime;
}

[GameMessageSink]
public class ChatSystem : EntityLogicSystem
{
    CreatureRegister register;

    public override EntitySystemType GetEntitySystemType()
    {
        return EntitySystemType.EST_ChatSystem;
    }

    public override void LevelInit(Level level)
    {
        // The slot array and coopMode are static, so every ChatSystem instance shares them, and
        // each LevelInit replaces the slots with empty ones, dropping anything still queued.
        coopMode = level.levelMode as CoopMode;

        for (int i = 0; i < messageSlot.Length; ++i)
        {
            messageSlot[i] = new MessageSlot();
            messageSlot[i].messageID = -1;
        }

        register = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
    }

    /// <summary>
    /// Cooldown compared against TimeCounter.TickID. Because the test is lastTick + 60 &lt;
    /// current, a message shown at tick 100 blocks the next one until tick 161.
    /// </summary>
    public readonly int QuickCD = 60; //frames
    static MessageSlot[] messageSlot = new MessageSlot[2];
    static CoopMode coopMode = null;

    public void QueueMessage(MessageChatType type, Creature creature, float time = 2.0f)
    {
        if (EntitySystem.gameAuthority)
        {
            // The slot is the creature index modulo 2, so creatures 0 and 2 share slot 0. A newer
            // queued message overwrites an older one in the same slot instead of waiting behind
            // it.
            uint slot = creature.creatureIdx % 2; //2p2slot
            messageSlot[slot].messageID = (int)type;
            messageSlot[slot].time = time;
            messageSlot[slot].creatureIdx = creature.creatureIdx;
        }
    }

    public override void Tick(int tickID)
    {
        if (EntitySystem.gameAuthority)
        {
            QuickChatTick(tickID);
            QueuedMessageTick(tickID);
        }
    }

    public void QueuedMessageTick(int tickID)
    {
        for (int i = 0; i < messageSlot.Length; ++i)
        {
            // Tick() is the left operand, so it is called on every pass even while the slot is
            // empty. A message is shown only when the timer reports true and a message is stored.
            if (messageSlot[i].messageTime.Tick() && messageSlot[i].messageID >= 0)
            {
                var creature = ECS.Current.GetEntityComponent(new EntityID(messageSlot[i].creatureIdx), EntityComponentType.ECT_Creature) as Creature;
                CreatureChat chat = creature.GetCreatureComponent(CreatureComponentType.CCT_Chat) as CreatureChat;

                ShowMessage((uint)messageSlot[i].messageID, chat);
                messageSlot[i].messageID = -1;
            }
        }
    }

    public void QuickChatTick(int tickID)
    {
        var entityInputDeviceIt = ECS.Current.GetComponentIterator(EntityComponentType.ECT_InputDevice);
        while (entityInputDeviceIt.MoveNext())
        {
            EntityInputDevice entityInputDevice = entityInputDeviceIt.Current as EntityInputDevice;
            Creature creature = entityInputDeviceIt.GetSibling(EntityComponentType.ECT_Creature) as Creature;
            CreatureInput creatureInput = creature.input;

            bool bCheck = true;
            // A device is handled only when the creature's input exists and is enabled, the device
            // is valid and the creature has an attached camera.
            if (!creatureInput || (creatureInput && !creatureInput.inputEnable) || //input not enabled
                (!entityInputDevice || (entityInputDevice && !entityInputDevice.IsValid)) || //inputDevice not vaild
                creature.attachedCamera == null) //not owned, no camera
            {
                bCheck = false;
            }

            if (bCheck)
            {
                //不在CD且上报了输入按钮快速标志
                if (Game.isLocal || entityInputDevice.quickMessageTick + QuickCD < TimeCounter.TickID)
                {
                    // Bits 0 to 7 are scanned from the lowest and only the first set bit is used:
                    // for 0b0110, bit 1 wins and record 1 is shown. A missing record also ends the
                    // scan, so higher bits are not tried.
                    for (uint i = 0; i < 8; ++i)
                    {
                        if ((entityInputDevice.quickMessage & (1 << (int)i)) > 0)
                        {
                            QuickMessageDataTableItem item = ExcelDataManager.GetInstance().GetQuickMessageDataTableReader().GetSheetRecord((int)i);
                            if (item == null)
                            {
                                break;
                            }
                            uint messageDataID = i;
                            float messageShowTime = item.MessageTime;
                            entityInputDevice.quickMessageTick = TimeCounter.TickID;
                            CreatureChat chat = creature.GetCreatureComponent(CreatureComponentType.CCT_Chat) as CreatureChat;
                            ShowMessage(messageDataID, chat, messageShowTime);
                            break;
                        }
                    }
                }
            }
            // The flags are cleared on every pass whether or not a message was shown, so a press
            // blocked by the cooldown or a failed check is dropped, not retried.
            entityInputDevice.quickMessage = 0;
        }

        var entityNetInputIt =
            ECS.Current.GetComponentIterator(EntityComponentType.ECT_NetInputDevice);
        while (entityNetInputIt.MoveNext())
        {
            EntityNetInputDevice netInput = entityNetInputIt.Current as EntityNetInputDevice;
            Creature creature = entityNetInputIt.GetSibling(EntityComponentType.ECT_Creature) as Creature;
            CreatureInput creatureInput = creature.input;

            bool bCheck = true;
            if (!creatureInput || (creatureInput && !creatureInput.inputEnable) || //input not enabled
                !netInput ||//netInputDevice not valid
                creature.attachedCamera == null) //not owned, no camera
            {
                bCheck = false;
            }

            // A missing chat component ends the bit scan the same way a missing table record does.
            CreatureChat chat = creature.GetCreatureComponent(CreatureComponentType.CCT_Chat) as CreatureChat;

            //不在CD且上报了输入按钮快速标志
            if (bCheck && netInput.lastQuickTick + QuickCD < TimeCounter.TickID)
            {
                for (int i = 0; i < 8; ++i)
                {
                    if ((netInput.frameInput.quickMsg & (1 << i)) > 0)
                    {
                        QuickMessageDataTableItem item =
                            ExcelDataManager.GetInstance().GetQuickMessageDataTableReader()
                                .GetSheetRecord(i);
                        if (item == null || chat == null)
                        {
                            break;
                        }

                        int messageDataID = i;
                        float messageShowTime = item.MessageTime;
                        netInput.lastQuickTick = TimeCounter.TickID;
                        ShowMessage((uint)messageDataID, chat, messageShowTime);
                        break;
                    }
                }
            }
        }
    }

    static void ShowMessage(uint messageID, CreatureChat chat, float time = 2.0f)
    {
        QuickMessageDataTableReader reader = ExcelDataManager.GetInstance().GetQuickMessageDataTableReader();
        Logger.Assert(reader != null);
        QuickMessageDataTableItem item = reader.GetSheetRecord((int)messageID);

        // An index at or beyond the table length, or an entry with empty content, shows nothing
        // and broadcasts nothing.
        if (messageID < reader.GetSheetDataLength() && item.MessageContent != "")
        {
            string content = item.MessageContent;
            float messageShowTime = time;
            chat.ShowContent(item.MesssaeType, content, messageShowTime, item.MessageShakeMode, item.PopchatPrefab,
                item.BoySound, item.GirlSound);

            //广播换到客户端
            if (Game.isServer)
            {
                QuickChatMessage msg = Message.CreateMessage(NetMsgId.QuickChat, true) as QuickChatMessage;
                msg.userID = chat.entityID.id;
                msg.quickChatMessageID = messageID;
                msg.showTime = time;
                GameNetWorkSystem.BroadcastMessage(msg);
            }
        }
    }


    /// <summary>
    /// Each lookup from entity id to entity, creature and chat component returns silently when it
    /// fails, so a message for an entity this peer lacks is ignored.
    /// </summary>
    [GameMessageHandler(NetMsgId.QuickChat)]
    public static void OnQuickChatMessage(NetHost host, Message msg)
    {
        QuickChatMessage qc = msg as QuickChatMessage;
        Entity uEntity = ECS.Current.GetEntity(new EntityID(qc.userID));
        if (!uEntity)
        {
            return;
        }

        var creatureComponent = uEntity.GetEntityComponent(EntityComponentType.ECT_Creature);
        if (!creatureComponent)
        {
            return;
        }
        Creature creature = creatureComponent as Creature;
        if (!creature)
        {
            return;
        }
        CreatureChat chat = creature.GetCreatureComponent(CreatureComponentType.CCT_Chat) as CreatureChat;
        if (!chat)
        {
            return;
        }

        ShowMessage(qc.quickChatMessageID, chat);
    }
}
}
