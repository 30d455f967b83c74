/*
 * Shows a screen bubble that follows a world target and displays an emoji sprite, a material or a
 * text string. Each frame it measures the target from the first camera in the ECS camera config:
 * distance, on-screen position and a scene raycast. It then lets those measurements gate the state
 * requested through Display and Sleep, and finally advances the base timers. Display and Sleep
 * also switch the attached camera zoom and offset helpers on or off and restart DOTween animations
 * by id. A target must be set with SetTargetTransform before the bubble can show, because the
 * absence tags start true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Biped
{
    public class CommonPopChat : PopChat
    {

        [Header("Reference")]
        public Image bubble;
        public Text text;
        public Image emoji;
        public DOTweenAnimation shakeAnimation;

        /// <summary>
        /// Filled once in Awake with the first DOTweenAnimation found on this object and on each
        /// active descendant; PlayAnimation walks this list.
        /// </summary>
        private List<DOTweenAnimation> animations = new List<DOTweenAnimation>();

        [Header("Time")]
        public float expressionDisplayDelayTime = 0.1f;
        
        [Header("Camera")]
        public float cameraDistanceMin = 4f;
        public float cameraDistanceMax = 24f;
        /// <summary>
        /// Hysteresis margin in world units. With the range 4 to 24, a shown bubble sleeps only
        /// when the target is beyond 25 or under 3, while a sleeping bubble wakes only inside 4 to
        /// 24.
        /// </summary>
        [System.NonSerialized] public float cameraDistanceDisplayExtend = 1f;
        /// <summary>
        /// Pixels the target may lie past any screen edge before it counts as off screen.
        /// </summary>
        [System.NonSerialized] public float cameraTargetOffScreenPixelExtend = 20f;
        [System.NonSerialized] public LayerMask cameraTargetRaycastLayerMask;

        [System.NonSerialized] public string expressionKeyString = "";
        [System.NonSerialized] public PopChatContentType expressionType = PopChatContentType.EXP_TYPE_EMOJI;
        [System.NonSerialized] public string targetExpressionKeyString = "";
        [System.NonSerialized] public PopChatContentType targetExpressionType = PopChatContentType.EXP_TYPE_EMOJI;
        [System.NonSerialized] public Transform cameraTargetTrans;
        [System.NonSerialized] public float cameraTargetDistance = 0f;
        /// <summary>
        /// These tags start true so StateUpdate treats the target as absent until CameraUpdate has
        /// measured it at least once.
        /// </summary>
        [System.NonSerialized] public bool cameraTargetOutOfRangeTag = true;
        [System.NonSerialized] public bool cameraTargetOffScreenTag = true;
        [System.NonSerialized] public bool cameraTargetRaycastBlockTag = true;
        [System.NonSerialized] public SimpleDisplayPositionCameraOffset displayPositionCameraOffset;
        [System.NonSerialized] public SimpleDisplayScaleCameraZoom displayScaleCameraZoom;

        void Awake()
        {
            // Raycasts only consider the StaticScene and DynamicScene layers.
            cameraTargetRaycastLayerMask = LayerMask.GetMask("StaticScene", "DynamicScene");

            // GetComponentsInChildren also returns this object's own Transform, so a
            // DOTweenAnimation on the root is collected too.
            Transform[] transChildList = GetComponentsInChildren<Transform>();
            foreach (var child in transChildList)
            {
                var animation = child.GetComponent<DOTweenAnimation>();
                if (animation != null)
                {
                    animations.Add(animation);
                }
            }
            displayScaleCameraZoom = GetComponent<SimpleDisplayScaleCameraZoom>();
            displayPositionCameraOffset = GetComponent<SimpleDisplayPositionCameraOffset>();
        }

        void Update()
        {
            OnUpdate();
        }
        /// <summary>
        /// Order matters: the camera tags must be fresh before StateUpdate reads them, and
        /// TimeUpdate then times whichever state was chosen this frame.
        /// </summary>
        protected virtual void OnUpdate()
        {
            CameraUpdate();
            StateUpdate();
            DisplayUpdate();
            TimeUpdate();
        }

        void CameraUpdate()
        {
            // With no target, or while sleep is requested, nothing is measured and the tags keep
            // their last values.
            if (!cameraTargetTrans || targetState == PopChatDisplayState.SLEEP)
            {
                return;
            }
            var cameraConfig = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
            // Only the first configured camera is used.
            var mainCamera = cameraConfig.cameras[0].thisCamera;
            if (!mainCamera)
            {
                return;
            }
            Vector3 cameraScreenPoint = mainCamera.WorldToScreenPoint(cameraTargetTrans.position);
            // The z of a screen point is the depth in front of the camera, and it is used here as
            // the distance.
            cameraTargetDistance = cameraScreenPoint.z;
            // The range used depends on the current state, not on the requested state.
            if (state == PopChatDisplayState.DISPLAY)
            {
                cameraTargetOutOfRangeTag =
                    (cameraTargetDistance > (cameraDistanceMax + cameraDistanceDisplayExtend))
                    || (cameraTargetDistance < (cameraDistanceMin - cameraDistanceDisplayExtend));
            }
            else
            {
                cameraTargetOutOfRangeTag =
                    (cameraTargetDistance > cameraDistanceMax)
                    || (cameraTargetDistance < cameraDistanceMin);
            }
            // Screen.width and Screen.height are in pixels. For example, at 1920 wide, x must be
            // below -20 or above 1940 to count as off screen.
            cameraTargetOffScreenTag =
                (cameraScreenPoint.x < -cameraTargetOffScreenPixelExtend)
                || (cameraScreenPoint.x > Screen.width + cameraTargetOffScreenPixelExtend)
                || (cameraScreenPoint.y < -cameraTargetOffScreenPixelExtend)
                || (cameraScreenPoint.y > Screen.height + cameraTargetOffScreenPixelExtend);

            // Zeroing z and converting back gives the world point at depth zero under the same
            // screen position. The ray runs from there to the target, so only colliders between
            // them on the chosen layers set the block tag.
            Vector3 rayOrigin = mainCamera.ScreenToWorldPoint(
                Vector3.ProjectOnPlane(cameraScreenPoint, Vector3.forward));
            Vector3 rayDirection = (cameraTargetTrans.position - rayOrigin).normalized;
            float rayDistance = (cameraTargetTrans.position - rayOrigin).magnitude;
            cameraTargetRaycastBlockTag = Physics.Raycast(rayOrigin, rayDirection, rayDistance, cameraTargetRaycastLayerMask);
        }

        /// <summary>
        /// Replaces the base rule that copies targetState into state. A displayed bubble sleeps
        /// when asked to or when the target is out of range or off screen. A sleeping bubble wakes
        /// only when asked to and the target is present.
        /// </summary>
        protected override void StateUpdate()
        {
            var absenceTag = cameraTargetOutOfRangeTag || cameraTargetOffScreenTag;
            if (state == PopChatDisplayState.DISPLAY)
            {
                if ((targetState == PopChatDisplayState.SLEEP) || absenceTag)
                {
                    state = PopChatDisplayState.SLEEP;
                }
            }
            else
            {
                if ((targetState == PopChatDisplayState.DISPLAY) && (!absenceTag))
                {
                    state = PopChatDisplayState.DISPLAY;
                }
            }
        }

        protected override void DisplayUpdate()
        {
           return;
        }

        void PlayAnimation(string id)
        {
            for (int index = 0; index < animations.Count; ++index)
            {
                animations[index].DORestartById(id);
            }
        }

        public override void Display()
        {
            // Compares the current state, so the display animation restarts only while the bubble
            // is not yet displayed; repeated calls while shown do not restart it.
            if (state != PopChatDisplayState.DISPLAY)
            {
                PlayAnimation("display");
            }
            base.Display();
            // The camera helpers are optional here and are checked for presence.
            if (displayScaleCameraZoom)
            {
                displayScaleCameraZoom.SetScaleUpdateTag(true);
            }
            if (displayPositionCameraOffset)
            {
                displayPositionCameraOffset.SetPositionUpdateTag(true);
            }
        }

        public override void Sleep()
        {
            // Mirrors Display: the sleep animation plays only if the bubble is not already asleep,
            // and the camera helpers stop updating.
            if (state != PopChatDisplayState.SLEEP)
            {
                PlayAnimation("sleep");
            }
            base.Sleep();
            if (displayScaleCameraZoom)
            {
                displayScaleCameraZoom.SetScaleUpdateTag(false);
            }
            if (displayPositionCameraOffset)
            {
                displayPositionCameraOffset.SetPositionUpdateTag(false);
            }
        }

        /// <summary>
        /// Both camera helpers are used without a presence check, so both must be on the same
        /// object.
        /// </summary>
        public override void SetTargetTransform(Transform t)
        {
            cameraTargetTrans = t;
            displayPositionCameraOffset.SetTargetTransform(t);
            displayScaleCameraZoom.SetTargetTransform(t);
        }

        public void SetPixelOffset(Vector2 o)
        {
            displayPositionCameraOffset.positionPixelOffset = o;
        }
        
        /// <summary>
        /// Sets the requested and the current expression to the same values and applies them at
        /// once.
        /// </summary>
        public void SetExpression(PopChatContentType t, string s)
        {
            targetExpressionType = t;
            targetExpressionKeyString = s;
            expressionType = t;
            expressionKeyString = s;
            LoadExpression();
        }

        /// <summary>
        /// For the known types, shows exactly one of the text and the emoji image; for any other
        /// type, hides both. EMOJI loads a sprite by key from Art/ExpressionIcon with the default
        /// sprite material. MAT shows the image with no sprite and a material loaded by key from
        /// Art/UI/Materials. TEXT and NUM put the key itself into the text. Resources.Load returns
        /// null for an unknown key.
        /// </summary>
        protected void LoadExpression()
        {
            if (expressionType == PopChatContentType.EXP_TYPE_EMOJI)
            {
                text.text = "";
                text.gameObject.SetActive(false);
                emoji.sprite = Resources.Load<Sprite>("Art/ExpressionIcon/" + expressionKeyString);
                emoji.material = Resources.Load<Material>("Sprites-Default");
                emoji.gameObject.SetActive(true);
            }
            else
            if (expressionType == PopChatContentType.EXP_TYPE_MAT)
            {
                text.text = "";
                text.gameObject.SetActive(false);
                emoji.sprite = null;
                emoji.material = Resources.Load<Material>("Art/UI/Materials/" + expressionKeyString);
                emoji.gameObject.SetActive(true);
            }
            else
            if (expressionType == PopChatContentType.EXP_TYPE_TEXT)
            {
                text.text = expressionKeyString;
                text.gameObject.SetActive(true);
                emoji.sprite = null;
                emoji.material = Resources.Load<Material>("Sprites-Default");
                emoji.gameObject.SetActive(false);
            }
            else
            if (expressionType == PopChatContentType.EXP_TYPE_NUM)
            {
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
