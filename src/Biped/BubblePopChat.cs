/*
 * Drives one chat bubble over a world target. Each frame it checks whether the main camera can see
 * the target, turns that into a DISPLAY or SLEEP state, and shows or hides the bubble, text and
 * emoji parts to match. OnUpdate runs the camera test first, so the state step always reads flags
 * computed in the same frame. SetExpression only records the wanted content. DisplayUpdate
 * switches to it once the old text and emoji have finished disappearing, and LoadExpression fills
 * them from Resources.
 */
using UnityEngine;
using DG.Tweening;

namespace Biped
{
    public class BubblePopChat : PopChat
    {
        [Header("Time")]
        public float expressionDisplayDelayTime = 0.1f;

        [Header("Camera")]
        public float cameraDistanceMin = 4f;
        public float cameraDistanceMax = 24f;

        [Header("Reference")]
        public PopChatBubble bubble;
        public PopChatText text;
        public PopChatEmoji emoji;

        public Transform tipsTransform;
        public Transform zoomTransform;
        public Transform baseTransform;
        public DOTweenAnimation positionShake;
        public DOTweenAnimation scaleShake;
        public DOTweenAnimation rotateShake;

        /// <summary>
        /// Widens the distance range while the bubble is already shown. With 4 and 24, a shown
        /// bubble stays up from 3 to 25, so it does not flicker at the edges.
        /// </summary>
        [System.NonSerialized] public float cameraDistanceDisplayExtend = 1f;
        /// <summary>
        /// Margin in pixels beyond each screen edge before the target counts as off screen.
        /// </summary>
        [System.NonSerialized] public float cameraTargetOffScreenPixelExtend = 20f;
        /// <summary>
        /// Set in Awake to the StaticScene layer, so only that layer can block the line of sight.
        /// </summary>
        [System.NonSerialized] public LayerMask cameraTargetRaycastLayerMask;

        /// <summary>
        /// The current key and type are what is loaded; the target ones are what SetExpression
        /// asked for. They differ only while a swap is pending.
        /// </summary>
        [System.NonSerialized] public string expressionKeyString = "";
        [System.NonSerialized] public string targetExpressionKeyString = "";

        [System.NonSerialized] public PopChatContentType expressionType;
        [System.NonSerialized] public PopChatContentType targetExpressionType;

        [System.NonSerialized] public Transform cameraTargetTrans;
        [System.NonSerialized] public float cameraTargetDistance;
        /// <summary>
        /// Visibility results written by CameraUpdate and read by StateUpdate; any true flag puts
        /// the bubble to sleep.
        /// </summary>
        [System.NonSerialized] public bool cameraTargetOutOfRangeTag;
        [System.NonSerialized] public bool cameraTargetOffScreenTag;
        [System.NonSerialized] public bool cameraTargetRaycastBlockTag;

        private void Awake()
        {
            cameraTargetRaycastLayerMask = LayerMask.GetMask("StaticScene");

            // Raises the shared counter and stores the new value, so each bubble created gets a
            // different id.
            uniqueID = nextID = nextID + 1;
        }

        private void Update()
        {
            OnUpdate();
        }

        protected virtual void OnUpdate()
        {
            // Order matters: the state step reads the camera flags, and the display step reads the
            // state.
            CameraUpdate();
            StateUpdate();
            DisplayUpdate();
            TimeUpdate();
        }

        private void CameraUpdate()
        {
            // When there is no target, no camera, or the target state is SLEEP, the flags are not
            // recomputed and keep their last values.
            if (!cameraTargetTrans)
            {
                return;
            }

            if (targetState == PopChatDisplayState.SLEEP)
            {
                return;
            }

            // Uses the first camera in the global camera config.
            Camera camera = (ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig).cameras[0].thisCamera;

            if (!camera)
            {
                return;
            }

            // Screen position in pixels, with z as the depth in world units in front of the
            // camera.
            Vector3 defaultNDC = camera.WorldToScreenPoint(cameraTargetTrans.position);

            cameraTargetOutOfRangeTag = false;
            cameraTargetRaycastBlockTag = false;
            cameraTargetOffScreenTag = false;
            cameraTargetDistance = defaultNDC.z;

            // Example: at depth 24.5, a displayed bubble is still in range (limit 25), but a
            // sleeping one does not wake (limit 24).
            if (state == PopChatDisplayState.DISPLAY)
            {
                cameraTargetOutOfRangeTag = cameraTargetDistance > cameraDistanceMax + cameraDistanceDisplayExtend || cameraTargetDistance < cameraDistanceMin - cameraDistanceDisplayExtend;
            }
            else
            {
                cameraTargetOutOfRangeTag = cameraTargetDistance > cameraDistanceMax || cameraTargetDistance < cameraDistanceMin;
            }

            if (!cameraTargetOutOfRangeTag)
            {
                // The off-screen test runs only for a target within distance range.
                cameraTargetOffScreenTag = defaultNDC.x < -cameraTargetOffScreenPixelExtend || defaultNDC.x > Screen.width + cameraTargetOffScreenPixelExtend || defaultNDC.y < -cameraTargetOffScreenPixelExtend || defaultNDC.y > Screen.height + cameraTargetOffScreenPixelExtend;
            }

            if (!cameraTargetOutOfRangeTag && !cameraTargetOffScreenTag)
            {
                // Zeroing z gives the world point for this pixel at zero depth from the camera.
                // The ray runs from there to the target over the full distance, so any StaticScene
                // hit in between marks the target as hidden.
                Vector3 src = camera.ScreenToWorldPoint(Vector3.ProjectOnPlane(defaultNDC, Vector3.forward));
                Vector3 dir = (cameraTargetTrans.position - src).normalized;
                float dist = (cameraTargetTrans.position - src).magnitude;

                cameraTargetRaycastBlockTag = Physics.Raycast(src, dir, dist, cameraTargetRaycastLayerMask);
            }
        }

        protected override void StateUpdate()
        {
            bool cameraOff = cameraTargetOutOfRangeTag || cameraTargetOffScreenTag || cameraTargetRaycastBlockTag;

            // The non-short-circuit | evaluates both sides, and either a sleep request or a camera
            // flag forces SLEEP. DISPLAY is reached only when requested and nothing blocks; any
            // other target state leaves the state unchanged.
            if (targetState == PopChatDisplayState.SLEEP | cameraOff)
            {
                state = PopChatDisplayState.SLEEP;
            }
            else if (targetState == PopChatDisplayState.DISPLAY && !cameraOff)
            {
                state = PopChatDisplayState.DISPLAY;
            }
        }

        protected override void DisplayUpdate()
        {
            if (bubble != null)
            {
                if (state == PopChatDisplayState.DISPLAY)
                {
                    bubble.Display();
                }
                else
                {
                    bubble.Sleep();
                }
            }

            if (emoji != null && text != null)
            {
                if (state == PopChatDisplayState.DISPLAY)
                {
                    // While the content differs, both parts are told to sleep. The new content is
                    // committed and loaded only after both report that they have finished
                    // disappearing, so the old content is swapped out only once it is gone. On the
                    // next frame the content matches and the delay branch takes over.
                    if (expressionType != targetExpressionType || expressionKeyString != targetExpressionKeyString)
                    {
                        emoji.Sleep();
                        text.Sleep();

                        if (emoji.disappearFinishTag && text.disappearFinishTag)
                        {
                            expressionType = targetExpressionType;
                            expressionKeyString = targetExpressionKeyString;

                            LoadExpression();
                        }
                    }
                    else
                    {
                        if (stateActiveTimes[1] >= expressionDisplayDelayTime)
                        {
                            // NUM and TEXT appear in the text part, EMOJI and MAT in the emoji
                            // part; any other type shows neither.
                            if (expressionType == PopChatContentType.EXP_TYPE_NUM || expressionType == PopChatContentType.EXP_TYPE_TEXT)
                            {
                                text.Display();
                            }
                            else if (expressionType == PopChatContentType.EXP_TYPE_EMOJI || expressionType == PopChatContentType.EXP_TYPE_MAT)
                            {
                                emoji.Display();
                            }
                        }
                        else
                        {
                            // Until the delay is reached, both parts stay hidden.
                            text.Sleep();
                            emoji.Sleep();
                        }
                    }
                }
                else
                {
                    text.Sleep();
                    emoji.Sleep();
                }
            }
        }

        public override void Display()
        {
            base.Display();
        }

        public override void Sleep()
        {
            base.Sleep();
        }

        public override void SetTargetTransform(Transform t)
        {
            // The bubble gets the same transform for its own placement, and the camera tests use
            // it too.
            cameraTargetTrans = t;
            bubble.SetTargetTransform(t);
        }

        public void SetPixelOffset(Vector2 o)
        {
            bubble.SetPixelOffset(o);
        }

        /// <summary>
        /// Only records the request; DisplayUpdate applies it on a later frame while the bubble is
        /// displayed.
        /// </summary>
        public void SetExpression(PopChatContentType t, string s)
        {
            targetExpressionType = t;
            targetExpressionKeyString = s;
        }

        public void SetColor(Color c)
        {
            text.SetColor(c);
            emoji.SetColor(c);
        }

        public void SetScale(float s)
        {
            bubble.SetScale(s);
        }

        protected void LoadExpression()
        {
            // Each branch sets text, sprite and material together so nothing from the previous
            // expression remains. EMOJI loads a sprite by key from Art/ExpressionIcon with the
            // default sprite material. MAT clears the sprite and loads a material by key from
            // Art/UI/Materials. TEXT and NUM show the key itself as text. Any other type clears
            // both.
            if (expressionType == PopChatContentType.EXP_TYPE_EMOJI)
            {
                text.SetText("");
                emoji.SetSprite(Resources.Load<Sprite>("Art/ExpressionIcon/" + expressionKeyString));
                emoji.SetMaterial(Resources.Load<Material>("Sprites-Default"));
            }
            else if (expressionType == PopChatContentType.EXP_TYPE_MAT)
            {
                text.SetText("");
                emoji.SetSprite(null);
                emoji.SetMaterial(Resources.Load<Material>("Art/UI/Materials/" + expressionKeyString));
            }
            else if (expressionType == PopChatContentType.EXP_TYPE_TEXT)
            {
                text.SetText(expressionKeyString);
                emoji.SetSprite(null);
                emoji.SetMaterial(Resources.Load<Material>("Sprites-Default"));
            }
            else if (expressionType == PopChatContentType.EXP_TYPE_NUM)
            {
                text.SetText(expressionKeyString);
                emoji.SetSprite(null);
                emoji.SetMaterial(Resources.Load<Material>("Sprites-Default"));
            }
            else
            {
                text.SetText("");
                emoji.SetSprite(null);
                emoji.SetMaterial(Resources.Load<Material>("Sprites-Default"));
            }
        }
    }
}
