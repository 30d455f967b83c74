/*
 * Plays a list of text or emoji entries through a BubblePopChat, one entry per interval, either
 * once up to an end index or looping over a range. Play sets the range, interval and mode and
 * restarts the clock. Each frame, PlayUpdate sends the current entry when its step begins and
 * advances after intervalTime. Stop sets mode NONE, which keeps the bubble asleep, and AOI updates
 * switch the bubble object on or off.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class SimpleBubblePopChatPlayInfo
    {
        public PopChatContentType type = PopChatContentType.EXP_TYPE_TEXT;
        public string keyString = "";
    }

    public class SimpleBubblePopChatPlayer : AOIBehaviour
    {
        [Header("Reference")]
        public Transform popChatTargetTrans;
        public GameObject popChatPrefab;

        [System.NonSerialized] public BubblePopChat popChat;

        [Header("Info")]
        public List<SimpleBubblePopChatPlayInfo> infoList = new List<SimpleBubblePopChatPlayInfo>();

        [System.NonSerialized] public float intervalTime = 0.2f;
        [System.NonSerialized] public int startInfoIndex = -1;
        [System.NonSerialized] public int endInfoIndex = -1;

        [System.NonSerialized] public SimpleBubblePopChatPlayMode mode;

        [System.NonSerialized] public int infoIndex;
        [System.NonSerialized] public float playTime;

        private void Awake()
        {
            if (!popChatTargetTrans || !popChatPrefab)
            {
                return;
            }

            // Without a target or a prefab, no bubble is created and PlayUpdate does nothing.
            popChat = PopChatSystem.Instance.GetPopChat(popChatTargetTrans, popChatPrefab, PopChatType.PopChatType_Overlay) as BubblePopChat;
        }

        public override void DoAOIUpdate(bool flag)
        {
            base.DoAOIUpdate(flag);

            if (popChat)
            {
                popChat.gameObject.SetActive(flag);
            }
        }

        private void Update()
        {
            PlayUpdate();
        }

        private void PlayUpdate()
        {
            if (!popChat)
            {
                return;
            }

            switch (mode)
            {
                case SimpleBubblePopChatPlayMode.NONE:
                {
                    popChat.Sleep();
                }
                break;

                default:
                {
                    // playTime is zero only at the start of a step, so each entry is sent once per
                    // step.
                    if (playTime <= 0f)
                    {
                        popChat.SetExpression(infoList[infoIndex].type, infoList[infoIndex].keyString);
                        popChat.Display();
                    }

                    playTime += Time.deltaTime;

                    // When a step ends without advancing (the last entry in once mode, or a
                    // single-entry loop), playTime is not reset, so that entry stays shown without
                    // being sent again.
                    if (playTime > intervalTime)
                    {
                        if (mode == SimpleBubblePopChatPlayMode.LOOP)
                        {
                            if (endInfoIndex > startInfoIndex)
                            {
                                // Wraps within start..end. For example, with start 2 and end 4,
                                // index 4 gives 2 + 3 % 3 = 2.
                                infoIndex = startInfoIndex + (infoIndex - startInfoIndex + 1) % (endInfoIndex - startInfoIndex + 1);
                                playTime = 0f;
                            }
                        }
                        else
                        {
                            if (infoIndex < endInfoIndex)
                            {
                                infoIndex += 1;
                                playTime = 0f;
                            }
                        }
                    }
                }
                break;
            }
        }

        public void Play(int targetInfoIndex, float targetIntervalTime, SimpleBubblePopChatPlayMode targetMode)
        {
            // Single-entry form: start and end are the same clamped index, so even LOOP holds one
            // entry.
            infoIndex = Mathf.Clamp(targetInfoIndex, 0, infoList.Count - 1);
            startInfoIndex = infoIndex;
            endInfoIndex = infoIndex;
            intervalTime = targetIntervalTime;
            mode = targetMode;
            playTime = 0f;
        }

        public void Play(int targetStartInfoIndex, int targetEndInfoIndex, float targetIntervalTime, SimpleBubblePopChatPlayMode targetMode)
        {
            infoIndex = Mathf.Clamp(targetStartInfoIndex, 0, infoList.Count - 1);
            startInfoIndex = infoIndex;
            // The end is clamped and never falls below the start. For example, with six entries,
            // Play(3, 1, ...) plays only entry 3.
            endInfoIndex = Mathf.Max(infoIndex, Mathf.Clamp(targetEndInfoIndex, 0, infoList.Count - 1));
            intervalTime = targetIntervalTime;
            mode = targetMode;
            playTime = 0f;
        }

        public void Stop()
        {
            mode = SimpleBubblePopChatPlayMode.NONE;
        }
    }
}
