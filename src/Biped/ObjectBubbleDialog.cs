/*
 * Drives a world-anchored speech bubble that reveals its text character by character through
 * shader parameters on its TextMeshPro materials. Init looks up the child hierarchy by fixed
 * paths. OnUpdate then plays the appear or disappear animation when the state changes, sets the
 * group alpha from the anchor's on-screen and distance ratios, and advances the typing clock while
 * the bubble is shown. DisplayText accepts new text only during APPEAR or SHOW, so callers must
 * call Show first; it then fits the text box, bubble and arrow to the text and resets the shader
 * clock. displayTextCount, advanced by TextUpdate, is the value the finish checks compare against
 * the laid-out character count.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

namespace Biped
{
    public class ObjectBubbleDialog : AnchorBubble
    {
        //logic state
        [NonSerialized]
        public float charAlphaStep = 0.12f;

        /// <summary>
        /// Seconds per revealed character; DisplayText overwrites it with its argument.
        /// </summary>
        [NonSerialized]
        public float charDisplayInterval = 0.01f;
        [NonSerialized]

        public string displayText = "";
        [NonSerialized]
        public Color displayBubbleColor = new Color(0.25f, 0.25f, 0.25f, 1f);
        [NonSerialized]
        public Color displayTextColor = Color.white;



        //ui component
        [NonSerialized]public Image bubbleImage;
        [NonSerialized]public Image arrowImage;
        [NonSerialized]public Animator bubbleAnimator;
        [NonSerialized]public CanvasGroup mainGroup;
        [NonSerialized]public CanvasGroup bubbleGroup;
        [NonSerialized]public TextMeshProUGUI tmpText;
        [NonSerialized]public Material tmpTextMat;
        [NonSerialized]public TMP_SubMeshUI tmpTextSprite;
        [NonSerialized]public Material tmpTextSpriteMat;

        //timeline
        [NonSerialized]public float displayTime = 0.0f;
        [NonSerialized]public bool displayShakeTag = false;

        [NonSerialized]public bool displayBigTag = false;
        [NonSerialized]public float displayAlpha = 0.0f;
        [NonSerialized]public int displayTextCount = 0;
        [NonSerialized]public int displayTextCountRecord = 0;
        /// <summary>
        /// Reference text box size in UI units for DisplayText's fitting; the height of 130 is the
        /// target the text must fit within.
        /// </summary>
        private int defaultTxtHeight = 130;
        private int defaultTxtWidth = 600;
        /// <summary>
        /// Marker for inline TMP sprite tags; only text containing it gets its sprite submesh
        /// material set up and driven.
        /// </summary>
        private string spriteTag = "<sprite";
        public const float SHAKE_INTENSITY = 6.4f;

        public override void Init()
        {
            base.Init();

            // The children Bubble, Bubble/BG, Bubble/Arrow and Bubble/Text must exist in the
            // prefab, or the GetComponent calls below run on a null Transform and throw.
            mainGroup = transform.GetComponent<CanvasGroup>();

            var bubbleTrans = transform.Find("Bubble");
            bubbleImage = transform.Find("Bubble/BG").GetComponent<Image>();
            bubbleAnimator = bubbleTrans.GetComponent<Animator>();
            bubbleGroup = bubbleTrans.GetComponent<CanvasGroup>();
            var arrowTrans = transform.Find("Bubble/Arrow");
            arrowImage = arrowTrans.GetComponent<Image>();

            var textTrans = bubbleTrans.Find("Text");
            tmpText = textTrans.GetComponent<TextMeshProUGUI>();
            // May be null if the text has no submesh at Init; DisplayText reads it only for text
            // containing a sprite tag.
            tmpTextSprite = textTrans.GetComponentInChildren<TMP_SubMeshUI>();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            BubbleUpdate();
            AlphaUpdate();
            TextUpdate();
        }

        void BubbleUpdate()
        {
            if (state == BubbleDialogState.APPEAR)
            {
                // Playing the clip only when state differs from stateRecord starts it from time 0
                // once, instead of restarting it every frame.
                if (stateRecord != state)
                {
                    bubbleAnimator.Play("objectdialog_appear_default", 0, 0);
                }
            }
            else if (state == BubbleDialogState.DISAPPEAR)
            {
                if (stateRecord != state)
                {
                    bubbleAnimator.Play("objectdialog_disappear_default", 0, 0);
                }
            }
        }

        void AlphaUpdate()
        {
            // anchorTag decides whether the group alpha is refreshed this frame: always while
            // appearing or shown, and otherwise only until displayAlpha has faded to 0.
            var anchorTag = false;

            if (state == BubbleDialogState.APPEAR || state == BubbleDialogState.SHOW)
            {
                if (displayAlpha < 1.0f)
                {
                    // Dividing by 0.01666666 normalises the step to a 60 fps frame; at 30 fps
                    // deltaTime is about 0.0333, so each frame moves 0.24.
                    displayAlpha = Mathf.MoveTowards(displayAlpha, 1.0f, charAlphaStep * Time.deltaTime / 0.01666666f);
                }

                anchorTag = true;
            }
            else
            {
                if (displayAlpha > 0.0f)
                {
                    displayAlpha = Mathf.MoveTowards(displayAlpha, 0.0f, charAlphaStep * Time.deltaTime / 0.01666666f);
                    anchorTag = true;
                }
            }

            if (anchorTag)
            {
                //通过锚点在屏幕位置 和 锚点离摄像机距离 叠乘来决定显示
                var alpha = anchorOnScreenRatio * anchorDistanceRatio;
                mainGroup.alpha = alpha;
            }
        }

        void TextUpdate()
        {
            if (state == BubbleDialogState.SHOW)
            {
                displayTime += Time.deltaTime;
                // The revealed count is elapsed time over the per-character interval, clamped to
                // the character count; 0.1 s at 0.02 s per character gives 5.
                displayTextCount = Mathf.Clamp(Mathf.FloorToInt(displayTime / charDisplayInterval), 0,
                    tmpText.textInfo.characterCount);
                // The shader receives the same clock, so the visible reveal stays in step with
                // displayTextCount.
                tmpTextMat.SetFloat("_TimeProgress", displayTime);
                if (tmpTextSpriteMat != null)
                {
                    tmpTextSpriteMat.SetFloat("_TimeProgress", displayTime);
                }
            }
        }

        protected override void RecordUpdate()
        {
            base.RecordUpdate();
            // Snapshot of this frame's count, taken alongside the base record step.
            displayTextCountRecord = displayTextCount;
        }


        public void Show()
        {
            // Reopening clears the previous text, so the next DisplayText call is not rejected as
            // a duplicate even when it uses the same string.
            if (state == BubbleDialogState.DISAPPEAR || state == BubbleDialogState.HIDE)
            {
                state = BubbleDialogState.APPEAR;
                displayText = "";
                tmpText.SetText("", true);
            }
        }

        public bool DisplayText(string targetText, float targetCharDisplayInterval = 0.02f, bool targetShakeTag = false)
        {
            // Text is refused while the bubble is hiding or hidden; the caller gets false and
            // nothing changes.
            if (state != BubbleDialogState.APPEAR && state != BubbleDialogState.SHOW)
            {
                return false;
            }
            
            // Repeating the current string returns false and leaves the running reveal untouched.
            if (displayText == targetText)
            {
                return false;
            }
            
            //create mat copy
            tmpTextMat = tmpText.fontMaterial;
            // Reading fontMaterial and assigning it back pins that material on this text, so the
            // SetFloat calls below act on this bubble.
            tmpText.fontMaterial = tmpTextMat;
            if (targetText.Contains(spriteTag))
            {
                tmpTextSpriteMat = tmpTextSprite.material;
                tmpTextSprite.material = tmpTextSpriteMat;
            }
            else
            {
                // Without sprite tags the sprite material is cleared, so TextUpdate and the reset
                // below skip it.
                tmpTextSpriteMat = null;
            }

            displayTime = 0.0f;
            displayText = targetText;
            charDisplayInterval = targetCharDisplayInterval;
            displayShakeTag = targetShakeTag;
            var textTrans = tmpText.GetComponent<RectTransform>();
            // Starting from the default box each time stops the previous text's widening from
            // carrying over; ForceMeshUpdate makes textBounds reflect the new text immediately.
            textTrans.sizeDelta = new Vector2(defaultTxtWidth, defaultTxtHeight);
            tmpText.SetText(targetText, true);
            tmpText.ForceMeshUpdate();

            var ratioFlag = 0f;
            //compute perfect size
            if (tmpText.textBounds.size.y < defaultTxtHeight)
            {
                // Short text shrinks the bubble: the height shortfall divided by 60, capped at 1,
                // becomes a scale between 0.7 and 1. A 70-high text gives (130-70)/60 = 1 and a
                // scale of 0.7; a 100-high text gives 0.5 and a scale of 0.85.
                ratioFlag = Mathf.Clamp01((defaultTxtHeight - tmpText.textBounds.size.y) / 60);
            }

            ratioFlag = 1 - ratioFlag * 0.3f;
            bubbleImage.rectTransform.localScale = new Vector3(ratioFlag, ratioFlag, 1);

            // Widens the text box 10 px at a time until the text fits in the default height,
            // trading lines for width. Text that never fits this way stops once its widest line
            // fits unwrapped.
            var maxTxtWidth = tmpText.preferredWidth;
            while (tmpText.textBounds.size.y > defaultTxtHeight && textTrans.sizeDelta.x < maxTxtWidth)
            {
                   textTrans.sizeDelta = new Vector2(textTrans.sizeDelta.x + 10, defaultTxtHeight);
                   tmpText.ForceMeshUpdate();
            }

            
            //update bubblesize
            bubbleImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Max(tmpText.textBounds.size.x + 100,270) / ratioFlag, bubbleImage.GetComponent<RectTransform>().sizeDelta.y);
            // The bubble width is the text width plus 100, at least 270, divided by the scale so
            // the shrunken bubble still covers the text; 200-wide text at scale 0.85 gives
            // 300/0.85 ≈ 353. The arrow sits 30 units below the scaled bubble's bottom edge.
            arrowImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-bubbleImage.GetComponent<RectTransform>().sizeDelta.y * 0.5f* ratioFlag - 30f);

            //reset material state
            tmpTextMat.SetFloat("_TimeProgress", 0);
            // The interval and shake are mirrored into the material, so the shader's per-glyph
            // timing matches the interval used for displayTextCount.
            tmpTextMat.SetFloat("_PopInterval", targetCharDisplayInterval);
            tmpTextMat.SetFloat("_ShakeIntensity", targetShakeTag ? SHAKE_INTENSITY : 0f);

            if (tmpTextSpriteMat != null)
            {
                tmpTextSpriteMat.SetFloat("_TimeProgress", 0);
                tmpTextSpriteMat.SetFloat("_PopInterval", targetCharDisplayInterval);
                tmpTextSpriteMat.SetFloat("_ShakeIntensity", targetShakeTag ? SHAKE_INTENSITY : 0f);
            }

            return true;
        }

        public bool IsTypeEffectFinished()
        {
            if (state != BubbleDialogState.SHOW)
            {
                return false;
            }

            // True only while shown and once the reveal count has reached the laid-out character
            // count; IsDisplayFinished applies the same test.
            return displayTextCount == tmpText.textInfo.characterCount;
        }

        public void Hide()
        {
            // Hide on a bubble that is already disappearing or hidden is ignored.
            if (state == BubbleDialogState.SHOW || state == BubbleDialogState.APPEAR)
            {
                state = BubbleDialogState.DISAPPEAR;
            }
        }

        public bool IsShowing()
        {
            return state == BubbleDialogState.SHOW;
        }

        public bool IsHiding()
        {
            return state == BubbleDialogState.HIDE;
        }

        public bool IsDisplayFinished()
        {
            if (state != BubbleDialogState.SHOW)
            {
                return false;
            }

            return displayTextCount == tmpText.textInfo.characterCount;
        }
    }
}
