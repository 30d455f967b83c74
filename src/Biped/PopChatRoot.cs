/*
 * Holds the parent objects for overlay and world-space pop chats.
 */
using UnityEngine;

namespace Biped
{
    public class PopChatRoot : MonoBehaviour
    {
        public GameObject overlayObj;
        public GameObject worldSpaceObj;
    }
}
