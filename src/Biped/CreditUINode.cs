/*
 * Runs the credits screen: a looping background video plus a scrolled list of CreditUIItem rows
 * built from localized credit text. OnEnable resets the counters, parses the text into
 * role-to-names groups, lays out the rows and derives the phase lengths from the content height.
 * UpdateMenu then advances a frame counter through three phases: slide the list up into the
 * viewport, scroll the content to its end, then move the whole ScrollRect up out of view. Cancel
 * stops the video and leaves, while OnDisable and DisposeMenu release the player and the texture.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Biped
{
    public class CreditUINode : GameUIBaseNode
    {
        #region members

        public GameObject player;
        public CreditUIItem item;
        /// <summary>
        /// Frames for the middle phase, which scrolls the content from top to bottom; it also sets
        /// the pixel speed used for the other phases.
        /// </summary>
        public int scrollFrame = 2 * 60;

        public ScrollRect scrollRect;
        /// <summary>
        /// Frames of delay before the counter starts; OnEnable resets it to 120.
        /// </summary>
        public int waitFrame = 120;
        /// <summary>
        /// Replaced in ListItems by lengths derived from the scroll speed.
        /// </summary>
        int stayFrame = 10 * 60, outFrame = 10 * 60;
        /// <summary>
        /// Distance in pixels the list slides up during the first phase; InitMenu caps it at the
        /// viewport height.
        /// </summary>
        public float padding = 300;
        Dictionary<string, List<string>> dicData = new Dictionary<string, List<string>>();


        List<CreditUIItem> items = new List<CreditUIItem>();
        /// <summary>
        /// Frame at which the final move-out phase started.
        /// </summary>
        int outBegin;
        /// <summary>
        /// Viewport height captured once in InitMenu, because UpdateMenu keeps changing the
        /// viewport size.
        /// </summary>
        float viewPortSize;

        int frame;
        /// <summary>
        /// Scroll progress of the middle phase; 0 keeps the content at the top.
        /// </summary>
        float ratio;

        RenderTexture texture;
        #endregion
        #region override
        int videoSeq;

        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_Credit; } }

        public override void InitMenu()
        {
            base.InitMenu();
            viewPortSize = scrollRect.viewport.sizeDelta.y;
            padding = Mathf.Min(padding, viewPortSize);

            item.gameObject.SetActive(false);
        }

        public override void DisposeMenu()
        {
            RawImage img = player.GetComponent<RawImage>();
            if (img)
            {
                img.texture = null;
            }
            if (texture)
            {
                texture.Release();
                Destroy(texture);
            }
            texture = null;
            base.DisposeMenu();
        }

        protected override void UpdateMenu()
        {
            base.UpdateMenu();

            if (waitFrame >= 0)
            {
                waitFrame--;
            }

            // frame starts counting on the same call that waitFrame reaches 0, and keeps counting
            // while waitFrame rests at -1.
            if (waitFrame <= 0)
            {
                frame++;
            }
            if (frame > stayFrame)
            {
                // Middle phase: progress = frames since stayFrame / scrollFrame. outBegin is
                // recorded on the first frame the progress reaches 1.
                float fout = (frame - stayFrame) * 1f / scrollFrame;
                if (ratio < 1 && fout >= 1)
                {
                    outBegin = frame;
                }
                ratio = fout;

                if (ratio >= 1)
                {
                    // Final phase: moves the ScrollRect up by two viewport heights over outFrame
                    // frames.
                    float outRatio = (frame - outBegin) * 1f / outFrame;
                    float height = Mathf.Lerp(0, viewPortSize * 2, outRatio);
                    scrollRect.GetComponent<RectTransform>().anchoredPosition = new Vector2(scrollRect.GetComponent<RectTransform>().anchoredPosition.x, height);
                }
            }
            else
            {
                // First phase: y goes from -padding to 0 while the viewport height changes by the
                // same amount. With padding 300, the list starts 300 pixels lower and the visible
                // area 300 pixels shorter.
                float f = frame * 1f / stayFrame;
                float height = Mathf.Lerp(-padding, 0, f);
                scrollRect.GetComponent<RectTransform>().anchoredPosition = new Vector2(scrollRect.GetComponent<RectTransform>().anchoredPosition.x, height);
                scrollRect.viewport.sizeDelta = new Vector2(scrollRect.viewport.sizeDelta.x, viewPortSize + height);
            }
            // Until the middle phase, ratio is 0 and the content stays at the top.
            scrollRect.verticalNormalizedPosition = 1f - ratio;
        }

        public void OnDisable()
        {
            player.SetActive(false);
            // Stops the video only when a player instance exists.
            if (DefaultVideoPlayer.HasInstance())
            {
                DefaultVideoPlayer.Instance.Stop(videoSeq);
            }
        }

        public void OnEnable()
        {
            frame = 0;
            ratio = 0;
            waitFrame = 2 * 60;
            // Credits are requested for the language returned by GetExcludedLanguage, with zh and
            // en as the filter.
            var filter = new string[] { "zh", "en" };
            string credit = SimpleSingleton<LocalizationManager>.GetInstance().GetCredit(SimpleSingleton<LocalizationManager>.GetInstance().GetExcludedLanguage(filter));
            ClearItems();
            ParseCredit(credit);
            ListItems();
            PlayVideo();
        }

        private void PlayVideo()
        {
            player.SetActive(true);
            RawImage img = player.GetComponent<RawImage>();
            if (texture == null)
            {
                texture = new RenderTexture(1920, 1080, 3);
            }
            img.texture = texture;
            img.material = null;
            string url = System.IO.Path.Combine(Application.streamingAssetsPath, $"Video/Credits_Video.mp4");
            videoSeq = DefaultVideoPlayer.Instance.DoPlayURLLoop(url, texture, EndPlayVideo);
        }

        public void EndPlayVideo(GameObject ob, EndReason reason)
        {
        }


        /// <summary>
        /// Stacks rows top-down with 80 pixels between them, sets the content height to the total,
        /// and derives the speed from it. With content 2200, viewport 1000 and scrollFrame 120, the
        /// speed is 10 px per frame, so padding 300 gives stayFrame 30 and outFrame 200.
        /// </summary>
        void ListItems()
        {
            int index = 0;
            float height = 0;
            float space = 80;
            foreach (var kvp in dicData)
            {
                // ClearItems runs first in OnEnable, so each group appends a new clone, and the
                // last item is the one just added.
                if (index >= items.Count)
                {
                    items.Add(Instantiate(item, item.transform.parent));
                }
                items[items.Count - 1].gameObject.SetActive(true);
                items[items.Count - 1].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -height);
                items[items.Count - 1].SetData(kvp.Key, kvp.Value.ToArray());
                height = height + items[items.Count - 1].GetHeight() + space;
                index++;
            }
            scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, height);
            float speed = (height - viewPortSize) * 1f / scrollFrame;
            stayFrame = Mathf.RoundToInt(padding / speed);
            outFrame = Mathf.RoundToInt(viewPortSize * 2 / speed);

        }

        void ClearItems()
        {
            while (items.Count > 0)
            {
                DestroyImmediate(items[items.Count - 1].gameObject);
                items.RemoveAt(items.Count - 1);
            }
        }

        /// <summary>
        /// Each line is split on ':'. The first part is the role key and the second part is a name,
        /// or a single space when there is no colon; text after a second colon is dropped. Lines
        /// with the same key, such as Design:X and Design:Y, collect into one group.
        /// </summary>
        void ParseCredit(string value)
        {
            dicData.Clear();

            string[] values = value.Split('\n');
            foreach (var v in values)
            {
                var parts = v.Split(':');
                if (parts.Length >= 1)
                {
                    string key = parts[0];
                    string details = parts.Length >= 2 ? parts[1] : " ";

                    if (!dicData.ContainsKey(key))
                    {
                        dicData.Add(key, new List<string>());

                    }
                    dicData[key].Add(details);
                }
            }
        }


        #endregion

        #region input

        protected override bool FireInputEvent()
        {
            // Cancel skips the credits: it plays the sound, stops the video, then switches the
            // node state.
            if (BipedInputControl.isCancel)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Skip", this.gameObject);
                DefaultVideoPlayer.Instance.Stop(videoSeq);
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
                return true;
            }

            return base.FireInputEvent();
        }
        #endregion

    }
}
