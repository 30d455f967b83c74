/*
 * Queues a chat message of the configured type and duration (`time`) with the chat system, once
 * for each registered local player.
 */
using System.CodeDom.Compiler;
using UnityEngine;

namespace Biped {
public class ChatMsgHandle : MonoBehaviour
{
    public MessageChatType type;
    public float time = 2f;

    public void Send()
    {
        CreatureRegister register = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
        ChatSystem chatSystem = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChatSystem) as ChatSystem;
        // Each local player gets its own queued message, so two local players produce two entries;
        // with no local players nothing is queued.
        for (int playerIndex = 0; playerIndex < register.localPlayers.Count; playerIndex++)
        {
            Creature creature = register.localPlayers[playerIndex];
            chatSystem.QueueMessage(type, creature,time);
        }
    }
}
}
