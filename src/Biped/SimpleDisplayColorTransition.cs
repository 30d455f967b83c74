/*
 * Eases the colour and alpha of the listed images, texts, text meshes, mesh renderers and
 * projection renderers toward targets set with SetColor and SetAlpha. Awake starts both the
 * runtime and target values at colorStart and alphaStart. updatePendingTag starts false, so
 * nothing is written until a setter raises it. Each pending frame moves RGB by a fixed fraction
 * and alpha by a fixed step, then writes the combined colour to every target. The flag clears once
 * all four channels are within 0.001 of their targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class SimpleDisplayColorTransition : MonoBehaviour
    {

        #region Reference

        //  image for color fade
        public List<Image>  imageList = new List<Image>();
        //  text for color fade
        public List<Text>   textList = new List<Text>();
        //  MeshRenderer for color fade
        public List<MeshRenderer>  meshRendererList = new List<MeshRenderer>();
        //  Text Mesh for color fade
        public List<TextMesh> textMeshList = new List<TextMesh>();
        //  Projection Renderer for color fade
        public List<PelbeRa.Decals.ProjectionRenderer> projectionRendererList = new List<PelbeRa.Decals.ProjectionRenderer>();

        #endregion
        #region Base

        [Header("Base")]
        //  Base color.
        public Color    colorStart = Color.white;
        //  Base color lerp.
        [NonSerialized]
        public float    colorLerp   = 0.2f;

        #endregion
        #region Alpha

        //  Alpha Start value.
        public float    alphaStart;
        //  Alpha per frame.
        [NonSerialized]
        public float    alphaStep   = 0.12f;

        #endregion

        #region Instance Field

        [NonSerialized]
        public bool     updateTag   = true;
        [NonSerialized]
        public bool     updatePendingTag;

        [NonSerialized]
        private Color   colorTarget = Color.white;
        [NonSerialized]
        private Color   colorRuntime = Color.white;
        [NonSerialized]
        private float   alphaTarget = 0f;
        [NonSerialized]
        private float   alphaRuntime = 0f;

        #endregion

        #region Static Field

        private static int  _Color   = Shader.PropertyToID("_Color");

        #endregion

        #region Private Field

        private MaterialPropertyBlock materialBlock;
        private Color curColor;

        #endregion

        #region Event Function

        private void Awake()
        {
            // Runtime and target start equal, so no transition runs until a setter changes a
            // target.
            colorTarget = colorStart;
            colorRuntime = colorStart;
            alphaTarget = alphaStart;
            alphaRuntime = alphaStart;
            materialBlock = new MaterialPropertyBlock();
        }

        private void Update()
        {
            OnUpdate();
        }

        #endregion

        #region Update Function

        private void OnUpdate()
        {
            ColorUpdate();
        }

        #endregion

        #region Function

        private void ColorUpdate()
        {
            if (!updateTag)
            {
                return;
            }

            if (!updatePendingTag)
            {
                return;
            }

            if (imageList.Count == 0 && textList.Count == 0 && meshRendererList.Count == 0 && textMeshList.Count == 0 && projectionRendererList.Count == 0)
            {
                return;
            }

            colorRuntime = Color.Lerp(colorRuntime, colorTarget, colorLerp);
            alphaRuntime = Mathf.MoveTowards(alphaRuntime, alphaTarget, alphaStep);

            curColor = colorRuntime;
            // Alpha comes only from the separate alpha channel, so the alpha of colorStart or of a
            // SetColor colour never reaches the targets.
            curColor.a = alphaRuntime;

            for (int i = 0; i < imageList.Count; i++)
            {
                imageList[i].color = curColor;
            }

            for (int i = 0; i < textList.Count; i++)
            {
                textList[i].color = curColor;
            }

            for (int i = 0; i < textMeshList.Count; i++)
            {
                textMeshList[i].color = curColor;
            }

            for (int i = 0; i < meshRendererList.Count; i++)
            {
                meshRendererList[i].GetPropertyBlock(materialBlock);
                materialBlock.SetColor(_Color, curColor);
                meshRendererList[i].SetPropertyBlock(materialBlock);
            }

            for (int i = 0; i < projectionRendererList.Count; i++)
            {
                projectionRendererList[i].SetColor(0, curColor);
                projectionRendererList[i].UpdateProperties();
            }

            // Only the RGB of this difference is checked below; alpha is compared through a.
            var c = colorTarget - colorRuntime;
            var a = alphaTarget - alphaRuntime;

            // Checked after the write, so the frame that reaches the tolerance still pushes its
            // colour before updates stop.
            if (Mathf.Abs(c.r) < 0.001f && Mathf.Abs(c.g) < 0.001f && Mathf.Abs(c.b) < 0.001f && Mathf.Abs(a) < 0.001f)
            {
                updatePendingTag = false;
            }
        }

        public void SetColor(Color targetColor)
        {
            colorTarget = targetColor;
            updatePendingTag = true;
        }

        public void SetAlpha(float targetAlpha)
        {
            // Negative values clamp to 0; values above 1 are passed on unchanged.
            alphaTarget = Mathf.Max(0f, targetAlpha);
            updatePendingTag = true;

        }

        #endregion
    }
}
