/*
 * AnchorBubble keeps a canvas element over a world-space transform. On each update it projects the
 * anchor through the game camera, converts the pixel point into the CanvasScaler's reference units
 * and places the RectTransform there. It also records how far the anchor is inside the screen
 * edges and within the near and far distance bands. ChatBubbleDialog adds Show and Hide, which set
 * the timed Bubble states and fire Animator triggers and DOTween animations, plus an expression
 * area that shows an emoji sprite, a material or text. Its Init, run from Awake, needs a child
 * named Bubble with an Animator.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;

namespace Biped
{
    public class AnchorBubble : Bubble
    {
        [System.NonSerialized]
        public Transform anchorTrans = null;

        [System.NonSerialized]
        public float anchorScreenOffsetWidth = 0.0f;

        [System.NonSerialized]
        public float anchorScreenOffsetHeight = 0.0f;

        [System.NonSerialized]
        public float anchorScreenExtendWidth = 20.0f;

        [System.NonSerialized]
        public float anchorScreenExtendHeight = 20.0f;

        [System.NonSerialized]
        public float anchorDistanceNearThreshold = 1.0f;

        [System.NonSerialized]
        public float anchorDistanceNearExtend = 1.5f;

        [System.NonSerialized]
        public float anchorDistanceFarThreshold = 36.0f;

        [System.NonSerialized]
        public float anchorDistanceFarExtend = 1.5f;

        [System.NonSerialized]
        public float anchorOnScreenRatio = 1.0f;

        [System.NonSerialized]
        public float anchorDistanceRatio = 1.0f;

        [System.NonSerialized]
        public Vector3 anchorScreenPoint = Vector3.zero;

        [System.NonSerialized]
        public Vector3 anchorScreenPos = Vector3.zero;

        /// <summary>
        /// An extra shift in reference units, added last. It is set through SetOffset, whose
        /// Vector2 leaves z at 0.
        /// </summary>
        [System.NonSerialized]
        public Vector3 anchorOffset = Vector2.zero;

        public override void Init()
        {
            base.Init();
        }

        public void SetAnchorTransform(Transform targetAnchorTrans)
        {
            anchorTrans = targetAnchorTrans;
        }

        public void SetOffset(Vector2 offset)
        {
            anchorOffset = offset;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            AnchorUpdate();
        }

        protected void AnchorUpdate()
        {
            if (!anchorTrans)
                return;

            var cam = Camera.main;

            // Camera.main is the fallback; when an ECS world is current and its camera config
            // lists any camera, the first one is used instead.
            if (ECS.Current != null)
            {
                var cameraConfig = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;

                if (cameraConfig.cameras.Count > 0)
                    cam = cameraConfig.cameras[0].thisCamera;
            }

            if (!cam)
                return;

            // Needs a CanvasScaler on this object or a parent; its reference resolution gives the
            // units used for anchoredPosition below.
            var scaler = GetComponentInParent<CanvasScaler>();

            anchorScreenPoint = cam.WorldToScreenPoint(anchorTrans.position);

            // Only the width ratio is used, for both axes; e.g. a reference width of 1920 on a
            // 3840-pixel screen gives 0.5.
            var screenScale = scaler.referenceResolution.x / Screen.width;

            // Pixels from the nearest left or right edge, divided by the extend width and clamped
            // to 0..1. On a 1920-wide screen, x = 10 gives (960 - 950) / 20 = 0.5, and any
            // off-screen point gives 0.
            float widthRatio = Mathf.Clamp01(((Screen.width * 0.5f) - Mathf.Abs(Screen.width * 0.5f - anchorScreenPoint.x)) / (anchorScreenExtendWidth));

            float heightRatio = Mathf.Clamp01(((Screen.height * 0.5f) - Mathf.Abs(Screen.height * 0.5f - anchorScreenPoint.y)) / (anchorScreenExtendHeight));

            anchorOnScreenRatio = Mathf.Min(widthRatio, heightRatio);

            // z is the distance in front of the camera. Below the far threshold the ratio rises
            // from 0 at near + nearExtend to 1 at near + 2 × nearExtend; e.g. z = 3 gives (3 - 1 -
            // 1.5) / 1.5 ≈ 0.33. From the threshold on it falls from 1 at 36 to 0 at 37.5. Points
            // behind the camera give 0.
            anchorDistanceRatio = anchorScreenPoint.z < anchorDistanceFarThreshold ?
                Mathf.Clamp01((anchorScreenPoint.z - anchorDistanceNearThreshold - anchorDistanceNearExtend) / (anchorDistanceNearExtend)) :
                Mathf.Clamp01(((anchorDistanceFarThreshold + anchorDistanceFarExtend) - anchorScreenPoint.z) / (anchorDistanceFarExtend));

            // The scaled point, minus the reference size times the pivot, plus the offsets. With a
            // 1920×1080 reference and pivot (0.5, 0.5), a scaled point of (960, 540) maps to (0,
            // 0). z is dropped when this is assigned to anchoredPosition.
            anchorScreenPos = anchorScreenPoint * screenScale
                + Vector3.right * (anchorScreenOffsetWidth - scaler.referenceResolution.x * baseRectTrans.pivot.x)
                + Vector3.up * (anchorScreenOffsetHeight - scaler.referenceResolution.y * baseRectTrans.pivot.y)
                + anchorOffset;

            baseRectTrans.anchoredPosition = anchorScreenPos;
        }
    }

    public class ChatBubbleDialog : AnchorBubble
    {
        public Image emoji;
        public TextMeshProUGUI text;
        public DOTweenAnimation shakeAnimation;

        [System.NonSerialized]
        public PopChatContentType expressionType;

        [System.NonSerialized]
        public string expressionKeyString = "";

        [System.NonSerialized]
        public PopChatContentType targetExpressionType;

        [System.NonSerialized]
        public string targetExpressionKeyString = "";

        [System.NonSerialized]
        public Animator bubbleAnimator;

        List<DOTweenAnimation> animations = new List<DOTweenAnimation>();

        public override void Init()
        {
            base.Init();

            var bubble = transform.Find("Bubble");

            bubbleAnimator = bubble.GetComponent<Animator>();


            // Replaces the base 0.4 s, so after Hide the state reaches HIDE after about one second
            // in DISAPPEAR.
            disappearTime = 1.0f;

            // GetComponentsInChildren includes this object and, by default, skips inactive
            // children; every DOTweenAnimation found is later restarted by id in PlayAnimation.
            foreach (var trans in GetComponentsInChildren<Transform>())
            {
                var animation = trans.GetComponent<DOTweenAnimation>();

                if (animation != null)
                    animations.Add(animation);
            }
        }

        void PlayAnimation(string id)
        {
            for (int i = 0; i < animations.Count; i++)
            {
                // Restarts the tweens whose id matches on each collected animation; tweens with
                // other ids are left as they are.
                animations[i].DORestartById(id);
            }
        }

        public void Show()
        {
            // Starts the timed appear phase. Its clock was zeroed by TimeUpdate while another
            // state was current, so it runs a full appearTime, unless Show is called again during
            // APPEAR, when the clock keeps running.
            state = BubbleDialogState.APPEAR;

            bubbleAnimator.SetTrigger("Show");

            PlayAnimation("display");

            // Places the bubble right away instead of waiting for the next unpaused LateUpdate.
            AnchorUpdate();
        }

        public void Hide()
        {
            state = BubbleDialogState.DISAPPEAR;

            bubbleAnimator.SetTrigger("Hide");

            PlayAnimation("sleep");
        }

        public void SetExpression(PopChatContentType t, string s)
        {
            // Target and current expression get the same values, and the content is reloaded at
            // once.
            targetExpressionType = t;

            targetExpressionKeyString = s;

            expressionType = t;

            expressionKeyString = s;

            LoadExpression();
        }

        protected void LoadExpression()
        {
            // Each branch leaves exactly one of text and emoji active, except the last, which
            // hides both; Resources.Load gives null when nothing exists at the path.
            if (expressionType == PopChatContentType.EXP_TYPE_EMOJI)
            {
                text.text = "";

                text.gameObject.SetActive(false);

                emoji.sprite = Resources.Load<Sprite>("Art/ExpressionIcon/" + expressionKeyString);

                emoji.material = Resources.Load<Material>("Sprites-Default");

                emoji.gameObject.SetActive(true);
            }
            else if (expressionType == PopChatContentType.EXP_TYPE_MAT)
            {
                text.text = "";

                text.gameObject.SetActive(false);

                emoji.sprite = null;

                // For a material expression the sprite is cleared and the key picks a material
                // under Art/UI/Materials.
                emoji.material = Resources.Load<Material>("Art/UI/Materials/" + expressionKeyString);

                emoji.gameObject.SetActive(true);
            }
            else if (expressionType == PopChatContentType.EXP_TYPE_TEXT)
            {
                text.text = expressionKeyString;

                text.gameObject.SetActive(true);

                emoji.sprite = null;

                emoji.material = Resources.Load<Material>("Sprites-Default");

                emoji.gameObject.SetActive(false);
            }
            else if (expressionType == PopChatContentType.EXP_TYPE_NUM)
            {
                // Numbers are shown exactly like text.
                text.text = expressionKeyString;

                text.gameObject.SetActive(true);

                emoji.sprite = null;

                emoji.material = Resources.Load<Material>("Sprites-Default");

                emoji.gameObject.SetActive(false);
            }
            else
            {
                text.text = "";

                text.gameObject.SetActive(false);

                emoji.sprite = null;

                emoji.material = Resources.Load<Material>("Sprites-Default");

                emoji.gameObject.SetActive(false);
            }
        }
    }
}
