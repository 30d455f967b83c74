/*
 * Attaches a world-space emoji pop chat to a target transform and forwards Display, Sleep and
 * Tremble to it. The pop chat is requested from PopChatSystem and given its emoji, color and pivot
 * in Awake and again on every Update, whenever both the prefab and the target are assigned.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureWorldSpaceIcon : MonoBehaviour
    {
        [Header("Reference")]
        public GameObject popChatObjPrefab = null;
        public Transform popChatTargetTrans = null;

        [System.NonSerialized]
        public WorldSpacePopChat popChat = null;

        [Header("Basic")]
        public Color popChatColor = Color.white;
        public string popChatKeyString = "";
        public Vector2 popChatPivot = Vector2.one * 0.5f;

        void Awake()
        {
            InitPopchat();
        }

        void InitPopchat()
        {
            if (popChatObjPrefab && popChatTargetTrans)
            {
                popChat = PopChatSystem.Instance.GetPopChat(popChatTargetTrans, popChatObjPrefab, PopChatType.PopChatType_WorldSpace) as WorldSpacePopChat;
                popChat.SetExpression(PopChatContentType.EXP_TYPE_EMOJI, popChatKeyString);
                popChat.SetColor(popChatColor);
                popChat.SetPivot(popChatPivot);
            }
        }

        void Update()
        {
            InitPopchat();
        }

        /// <summary>
        /// Needs popChat, which is set only after both references are assigned and GetPopChat
        /// returns a WorldSpacePopChat.
        /// </summary>
        public void Display()
        {
            popChat.Display();
        }

        public void Sleep()
        {
            popChat.Sleep();
        }

        public void Tremble()
        {
            popChat.Tremble();
        }
    }
}
