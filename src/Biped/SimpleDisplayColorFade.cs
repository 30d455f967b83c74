/*
 * Fades UI images, texts, text meshes, mesh renderers and projection renderers in and out by
 * alpha, using the fade state machine inherited from SimpleDisplayFade. It also eases their RGB
 * toward a colour given to SetColor. Each frame StateUpdate advances the state, ColorUpdate
 * computes and pushes the colour, and TimeUpdate then adds the frame's time. Alpha is therefore
 * read from the time spent in a state before this frame is counted. Updating pauses once values
 * settle in SUSTAIN or SLEEP, until Appear, Disappear or SetColor raise colorUpdatePendingTag
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class SimpleDisplayColorFade : SimpleDisplayFade
    {

        #region Reference

        //  Image for color fade.
        public List<Image> imageList = new List<Image>();
        //  Text for color fade.
        public List<Text> textList = new List<Text>();
        //  MeshRenderer for color fade.
        public List<MeshRenderer> meshRendererList = new List<MeshRenderer>();
        //  Mesh Text for color fade.
        public List<TextMesh> textMeshList = new List<TextMesh>();
        //  Projection Renderer for color fade.
        public List<PelbeRa.Decals.ProjectionRenderer> projectionRendererList = new List<PelbeRa.Decals.ProjectionRenderer>();

        #endregion
        #region Base

        [Header("Base")]
        //  Base color.
        public Color colorStart = Color.black;
        //  Base color lerp.
        [NonSerialized]
        public float colorLerp  = 0.2f;

        #endregion
        #region Alpha

        [Header("Alpha")]
        // Alpha FadeIn start value.
        public float    alphaFadeIn;
        // Alpha FadeOut target value.
        public float    alphaFadeOut = 1f;
        // Alpha FadeOut per frame.
        [NonSerialized]
        public float    alphaStep = 0.4f;

        #endregion

        #region Instance Field

        [NonSerialized]
        public bool colorUpdatePendingTag = true;

        [NonSerialized]
        private Color colorTarget = Color.black;
        [NonSerialized]
        private Color colorRuntime = Color.black;
        [NonSerialized]
        private float alphaTarget = 0f;
        [NonSerialized]
        private float alphaRuntime = 0f;

        #endregion

        #region Static Field

        private static int _Color = Shader.PropertyToID("_Color");
        private static int _TintColor = Shader.PropertyToID("_TintColor");

        #endregion

        #region Private Field

        /// <summary>
        /// Reused for every mesh renderer; it is created in Init, which Awake runs before any
        /// Update.
        /// </summary>
        private MaterialPropertyBlock block;
        /// <summary>
        /// Last colour written to the targets; comparing against it skips writes when nothing
        /// changed.
        /// </summary>
        private Color prevColor;

        #endregion

        #region Inherit

        public override void Init()
        {
            // base.Init may call Appear or Disappear, and those overrides only raise the pending
            // flag, so resetting the colours afterwards is harmless.
            base.Init();
            colorTarget = colorStart;
            colorRuntime = colorStart;
            alphaTarget = 0f;
            alphaRuntime = 0f;
            block = new MaterialPropertyBlock();
            // Out-of-range value so the first computed colour is always written to the targets.
            prevColor = new Color(-1f, -1f, -1f, -1f);
        }

        public override void Appear()
        {
            base.Appear();
            colorUpdatePendingTag = true;
        }

        public override void Disappear()
        {
            base.Disappear();
            colorUpdatePendingTag = true;
        }

        #endregion

        #region Event Function
        private void Update()
        {
            OnUpdate();
        }

        #endregion

        #region Update

        private void OnUpdate()
        {
            StateUpdate();
            ColorUpdate();
            TimeUpdate();
        }

        #endregion

        #region Function

        private void ColorUpdate()
        {
            if (!updateTag)
            {
                return;
            }

            if (!colorUpdatePendingTag)
            {
                return;
            }

            if (imageList.Count == 0 && textList.Count == 0 && meshRendererList.Count == 0 && textMeshList.Count == 0 && projectionRendererList.Count == 0)
            {
                return;
            }

            colorRuntime = Color.Lerp(colorRuntime, colorTarget, colorLerp);

            if (state == SimpleDisplayFadeState.FADEIN)
            {
                // Alpha moves from alphaFadeIn to alphaFadeOut along fadeInCurve by the elapsed
                // fraction; with fadeInTime 0.2 after 0.1 s, the curve is sampled at 0.5.
                // LerpUnclamped lets curve values outside 0 to 1 overshoot.
                alphaTarget = Mathf.LerpUnclamped(alphaFadeIn, alphaFadeOut, fadeInCurve.Evaluate(Mathf.Clamp01(stateActiveTimes[(int)SimpleDisplayFadeState.FADEIN] / fadeInTime)));
            }
            else if (state == SimpleDisplayFadeState.SUSTAIN)
            {
                alphaTarget = alphaFadeOut;
            }
            else if (state == SimpleDisplayFadeState.FADEOUT)
            {
                // The same endpoints are used here, so the fade comes only from fadeOutCurve: the
                // curve must fall from 1 to 0 to take alpha from alphaFadeOut back to alphaFadeIn.
                alphaTarget = Mathf.LerpUnclamped(alphaFadeIn, alphaFadeOut, fadeOutCurve.Evaluate(Mathf.Clamp01(stateActiveTimes[(int)SimpleDisplayFadeState.FADEOUT] / fadeOutTime)));
            }
            else
            {
                // SLEEP, and any other state, rests at alphaFadeIn.
                alphaTarget = alphaFadeIn;
            }
            alphaRuntime = Mathf.MoveTowards(alphaRuntime, alphaTarget, alphaStep);
            
            Color c = new Color(colorRuntime.r, colorRuntime.g, colorRuntime.b, alphaRuntime);

            if (prevColor != c)
            {
                for (int i = 0; i < imageList.Count; i++)
                {
                    imageList[i].color = c;
                }

                for (int i = 0; i < textList.Count; i++)
                {
                    textList[i].color = c;
                }

                for (int i = 0; i < textMeshList.Count; i++)
                {
                    textMeshList[i].color = c;
                }

                for (int i = 0; i < meshRendererList.Count; i++)
                {
                    meshRendererList[i].GetPropertyBlock(block);
                    block.SetColor(_Color, c);
                    // Both _Color and _TintColor are set, so materials whose shader reads either
                    // property fade.
                    block.SetColor(_TintColor, c);
                    meshRendererList[i].SetPropertyBlock(block);
                }

                for (int i = 0; i < projectionRendererList.Count; i++)
                {
                    // Slot 0 of the projection renderers takes this colour; UpdateProperties is
                    // called afterwards to apply it.
                    projectionRendererList[i].SetColor(0, c);
                    projectionRendererList[i].UpdateProperties();
                }

                prevColor = c;
            }

            // Updates stop only once alpha and colour settle in a resting state; fade states keep
            // running until they end.
            if (Mathf.Abs(alphaRuntime - alphaTarget) < 0.001f && colorRuntime == colorTarget)
            {
                if (state == SimpleDisplayFadeState.SUSTAIN || state == SimpleDisplayFadeState.SLEEP)
                {
                    colorUpdatePendingTag = false;
                }
            }
        }

        /// <summary>
        /// Sets the target colour and the pending flag so the change is applied.
        /// </summary>
        public void SetColor(Color targetColor)
        {
            colorTarget = targetColor;
            colorUpdatePendingTag = true;
        }

        #endregion
    }
}
