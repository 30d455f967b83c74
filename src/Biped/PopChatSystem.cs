/*
 * Creates, reuses, times and disposes of pop chats keyed by the Transform they follow. Init must
 * run first: it instantiates the manager prefab and takes its PopChatRoot, whose two objects
 * parent overlay and world-space chats. GetPopChat returns the chat registered for a target or
 * spawns one. DisplayPopChat fills and shows that chat and starts a timed hide, which ends in
 * DestoryPopChat. DestoryPopChat puts the chat to sleep, unregisters it at once and queues its
 * object; Update destroys the object when its tick timer reports done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Pairs an object with the timer that delays its destruction.
    /// </summary>
    class DestoryTick
    {
        public GameObject obj;
        public TickTimer ticker;
    };
    
    public class PopChatSystem : MonoBehaviour
    {
        private GameObject objRoot;


        #region Single

        public static PopChatSystem Instance;
        private PopChatRoot popChatRoot;

        #endregion


        #region 

        /// <summary>
        /// One chat per target; SpawnPopChat overwrites an existing entry, while GetPopChat reuses
        /// it.
        /// </summary>
        private Dictionary<Transform, PopChat> dicPopchat = new Dictionary<Transform, PopChat>();
        private List<Transform> remList = new List<Transform>();
        /// <summary>
        /// At most one hide coroutine per target, so a newer display can cancel the older timer.
        /// </summary>
        private Dictionary<Transform, Coroutine> dicHideRoutine = new Dictionary<Transform, Coroutine>();
        

        #endregion 

        public void Init()
        {
            GameObject t = Instantiate(Resources.Load("Prefab/Express/PopChatMgr") as GameObject,new Vector3(0, 0, 0),Quaternion.identity, this.transform);
            objRoot = t;
            popChatRoot = objRoot.GetComponent<PopChatRoot>();
        }


        private List<DestoryTick> pendingRemoveList = new List<DestoryTick>();
        public const int DelayDestoryTickCount = 120;
        /// <summary>
        /// Unknown targets are ignored. The entry is removed right away, so a later GetPopChat for
        /// the same target spawns a new chat while this one plays its sleep until the delay ends.
        /// </summary>
        public void DestoryPopChat(Transform targetTransform, int delayFrame = DelayDestoryTickCount)
        {
            PopChat popChat = null;
            if (!dicPopchat.TryGetValue(targetTransform, out popChat))
            {
                return;
            }
            Logger.Assert(popChat != null);
            popChat.Sleep();

            DestoryTick tick = new DestoryTick();
            tick.obj = popChat.gameObject;
            tick.ticker.Reset(delayFrame);
            pendingRemoveList.Add(tick);
            dicPopchat.Remove(targetTransform);
        }

        public const string DIRECTORY_OVERLAY_POPCHATOBJECT = "Prefab/Express/BubblePopChatObject";
        public const string DIRECTORY_WORLD_POPCHATOBJECT = "Prefab/Express/WorldSpacePopChatObject";

        private PopChat curPopChat = null;
        /// <summary>
        /// The two branches differ only in parent and default prefab. The last spawned chat is also
        /// kept in curPopChat. Only the world-space branch checks for a missing PopChat component
        /// before use.
        /// </summary>
        public PopChat SpawnPopChat(Transform targetTransform, GameObject prefabPopChat = null, PopChatType type = PopChatType.PopChatType_Overlay)
        {
            if (type == PopChatType.PopChatType_Overlay)
            {
                if (prefabPopChat != null)
                {
                    GameObject obj = GameObject.Instantiate(prefabPopChat, popChatRoot.overlayObj.transform);
                    curPopChat = obj.GetComponent<PopChat>();
                    dicPopchat[targetTransform] = curPopChat;
                }
                else
                {
                    GameObject obj = GameObject.Instantiate(Resources.Load(DIRECTORY_OVERLAY_POPCHATOBJECT) as GameObject, popChatRoot.overlayObj.transform);
                    curPopChat = obj.GetComponent<PopChat>();
                    dicPopchat[targetTransform] = curPopChat;
                }
                curPopChat.SetTargetTransform(targetTransform);
                return curPopChat;
            }
            else
            {
                if (prefabPopChat != null)
                {
                    GameObject obj = GameObject.Instantiate(prefabPopChat, popChatRoot.worldSpaceObj.transform);
                    curPopChat = obj.GetComponent<PopChat>();
                    dicPopchat[targetTransform] = curPopChat;
                }
                else
                {
                    GameObject obj = GameObject.Instantiate(Resources.Load(DIRECTORY_WORLD_POPCHATOBJECT) as GameObject, popChatRoot.worldSpaceObj.transform);
                    curPopChat = obj.GetComponent<PopChat>();
                    dicPopchat[targetTransform] = curPopChat;
                }
                if (curPopChat != null)
                {
                    curPopChat.SetTargetTransform(targetTransform);
                }
                return curPopChat;
            }
        }
        
        /// <summary>
        /// The prefab and type matter only when nothing is registered yet; an existing chat is
        /// returned as it is.
        /// </summary>
        public PopChat GetPopChat(Transform targetTransform, GameObject prefabPopChat = null, PopChatType type = PopChatType.PopChatType_Overlay)
        {
            PopChat popChat = null;
            if (dicPopchat.TryGetValue(targetTransform, out popChat))
            {
                return popChat;
            }
            else
            {
                return SpawnPopChat(targetTransform, prefabPopChat, type);
            }
        }

        /// <summary>
        /// Spawns with the default overlay prefab and casts the result to BubblePopChat. The hide
        /// timer restarts on every call: shown at 0 s for 3 s and again at 2 s for 3 s, the chat
        /// hides at 5 s.
        /// </summary>
        public void DisplayPopChat(Transform targetTransform, PopChatContentType expressionType, string expressionKey, Vector2 displayOffset, float displayTime)
        {
            BubblePopChat bubblePopChat = GetPopChat(targetTransform) as BubblePopChat;
            bubblePopChat.SetExpression(expressionType, expressionKey);
            bubblePopChat.SetPixelOffset(displayOffset);
            bubblePopChat.Display();
            Coroutine hide;
            if (dicHideRoutine.TryGetValue(targetTransform, out hide) && hide != null)
            {
                StopCoroutine(hide);
            }
            dicHideRoutine[targetTransform] = StartCoroutine(HideAfter(targetTransform, bubblePopChat, displayTime));
        }

        /// <summary>
        /// Checks that the same chat is still registered, so a timer started for a chat that was
        /// since destroyed and replaced does not hide the newer one.
        /// </summary>
        private IEnumerator HideAfter(Transform targetTransform, PopChat popChat, float displayTime)
        {
            yield return new WaitForSeconds(displayTime);
            dicHideRoutine.Remove(targetTransform);
            PopChat current;
            if (dicPopchat.TryGetValue(targetTransform, out current) && current == popChat)
            {
                DestoryPopChat(targetTransform);
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries that are still to be visited.
        /// </summary>
        private void PendingDestoryTick()
        {
            for (int i = pendingRemoveList.Count - 1; i >= 0; i--)
            {
                if (pendingRemoveList[i].ticker.Tick())
                {
                    GameObject.Destroy(pendingRemoveList[i].obj);

                    pendingRemoveList.RemoveAt(i);
                }
            }
        }


        #region Unity hook

        public void Update()
        {
            PendingDestoryTick();
        }
        #endregion 

        /// <summary>
        /// Maps a world point to coordinates centered on the canvas rect: viewport 0 to 1 is scaled
        /// by sizeDelta and shifted by half of it. For example, on a 1920 by 1080 canvas, viewport
        /// (0.75, 0.5) gives (480, 0). Without a camera, Camera.current is tried, then Camera.main.
        /// </summary>
        public Vector2 WorldToCanvas(RectTransform canvasRT, Vector3 world_position, Camera camera = null)
        {
            if (camera == null)
            {
                camera = Camera.current;
                if (camera == null)
                {
                    camera = Camera.main;
                }
            }

            Vector3 viewport_position = camera.WorldToViewportPoint(world_position);
            RectTransform rectTransform = canvasRT;
            return new Vector2((viewport_position.x * rectTransform.sizeDelta.x) - rectTransform.sizeDelta.x * 0.5f,
                               (viewport_position.y * rectTransform.sizeDelta.y) - rectTransform.sizeDelta.y * 0.5f);
        }
    }
}
