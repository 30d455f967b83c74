/*
 * World-space speech bubble that, each frame, moves its display state toward a requested target,
 * shows or hides its anchor, and switches between text and emoji content. SetExpression only
 * records a target. While the bubble is displayed, the old text and emoji are put to sleep first.
 * The new values are committed and loaded from Resources only after both parts report that their
 * disappear has finished. Content then shows once the bubble has been in the display state for
 * expressionDisplayDelayTime.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class WorldSpacePopChat : PopChat
    {
        [Header("Reference")]
        public PopChatAnchor anchor;
        public PopChatText text;
        public PopChatEmoji emoji;

        public Animator anim;

        [NonSerialized]
        public PopChatContentType expressionType;
        [NonSerialized]
        public PopChatContentType targetExpressionType;
        [NonSerialized]
        public string expressionKeyString = "";
        [NonSerialized]
        public string targetExpressionKeyString = "";

        [Header("Time")]
        public float expressionDisplayDelayTime = 0.1f;


        private void Awake()
        {
        }

        void Update() {
            OnUpdate();
        }

        /// <summary>
        /// State must update before display so the anchor and content follow this frame's state;
        /// TimeUpdate is inherited.
        /// </summary>
        protected virtual void OnUpdate()
        {
            StateUpdate();
            DisplayUpdate();
            TimeUpdate();
        }

        /// <summary>
        /// State only crosses the DISPLAY boundary: from DISPLAY it moves only to SLEEP, and from
        /// any other state only to DISPLAY. Any other target leaves state unchanged.
        /// </summary>
        protected override void StateUpdate()
        {
            if (state == PopChatDisplayState.DISPLAY)
            {
                if (targetState == PopChatDisplayState.SLEEP)
                {
                    state = PopChatDisplayState.SLEEP;
                }
            }
            else
            {
                if (targetState == PopChatDisplayState.DISPLAY)
                {
                    state = PopChatDisplayState.DISPLAY;
                }
            }
        }

        protected override void DisplayUpdate()
        {
            if (anchor != null)
            {
                if (state == PopChatDisplayState.DISPLAY)
                {
                    anchor.Display();
                }
                else
                {
                    anchor.Sleep();
                }
            }

            if (emoji != null && text != null)
            {
                if (state == PopChatDisplayState.DISPLAY)
                {
                    // A pending change is committed only while displayed; a change set while
                    // sleeping waits until the bubble next displays.
                    if (expressionType != targetExpressionType || expressionKeyString != targetExpressionKeyString)
                    {
                        emoji.Sleep();
                        text.Sleep();

                        // Both parts must finish fading out before the swap, so old content never
                        // shows with the new values; this can take several frames.
                        if (emoji.disappearFinishTag && text.disappearFinishTag)
                        {
                            expressionType = targetExpressionType;
                            expressionKeyString = targetExpressionKeyString;

                            LoadExpression();
                        }
                    }
                    else
                    {
                        // Content stays hidden until the DISPLAY entry of stateActiveTimes reaches
                        // the delay: with the default 0.1, a value of 0.05 keeps text and emoji
                        // asleep.
                        if (stateActiveTimes[(int)PopChatDisplayState.DISPLAY] < expressionDisplayDelayTime)
                        {
                            text.Sleep();
                            emoji.Sleep();
                            return;
                        }

                        // Display remained expression
                        if (expressionType == PopChatContentType.EXP_TYPE_NUM || expressionType == PopChatContentType.EXP_TYPE_TEXT)
                        {
                            // Number and text types use only the text part, emoji and material
                            // types use only the emoji part, and any other type shows neither.
                            text.Display();
                        }
                        else if (expressionType == PopChatContentType.EXP_TYPE_EMOJI || expressionType == PopChatContentType.EXP_TYPE_MAT)
                        {
                            emoji.Display();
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

        public void Tremble()
        {
            anchor.Tremble();
        }

        public void SetPivot(Vector2 p)
        {
            anchor.SetPivot(p);
        }

        public override void SetTargetTransform(Transform t)
        {
            anchor.SetTargetTransform(t);
        }

        /// <summary>
        /// DisplayUpdate performs the fade-out and the load on later frames.
        /// </summary>
        public void SetExpression(PopChatContentType t, string s)
        {
            targetExpressionType = t;
            targetExpressionKeyString = s;
        }

        /// <summary>
        /// Tints both parts, so the color holds whichever part is showing.
        /// </summary>
        public void SetColor(Color c)
        {
            text.SetColor(c);
            emoji.SetColor(c);
        }

        public void SetScaleFadeIn(float s)
        {
            anchor.SetScaleFadeIn(s);
        }

        public void SetScaleFadeOut(float s)
        {
            anchor.SetScaleFadeOut(s);
        }

        /// <summary>
        /// Emoji types load a sprite from Art/ExpressionIcon with the default sprite material.
        /// Material types load a material from Art/UI/Materials and no sprite. Text and number
        /// types show the key string itself. Every branch clears the part not in use, so stale
        /// content is not left behind. Resources.Load returns null when a path is missing.
        /// </summary>
        protected void LoadExpression()
        {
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
