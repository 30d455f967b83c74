/*
 * Eases the emission colour and brightness of the listed mesh renderers and projection renderers
 * toward targets from SetEmissionColor and SetBrightness. Awake sets the runtime and target values
 * to the start values. updatePendingTag starts false, so nothing is written until a setter is
 * called. Each pending frame first checks whether the values have already settled; if so, it
 * clears the flag without writing. Otherwise it moves the colour by a fraction and the brightness
 * by a fixed step, then writes RGB scaled by brightness to the renderers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class SimpleDisplayEmissionColorTransition : MonoBehaviour
    {

        #region Reference

        //  MeshRenderer for EmissionColor fade
        public List<MeshRenderer>  meshRendererList = new List<MeshRenderer>();
        public int meshRendererMatIndex = 0;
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
        #region Brightness

        //  Base brightness
        public float    brightnessStart = 0f;
        //  Base brightness step
        [NonSerialized]
        public float    brightnessStep = 0.08f;

        #endregion

        #region Instance Field

        [NonSerialized]
        public bool     updateTag        = true;
        [NonSerialized]
        public bool     updatePendingTag;

        [NonSerialized]
        private Color   colorTarget = Color.white;
        [NonSerialized]
        private Color   colorRuntime = Color.white;
        [NonSerialized]
        private float   brightnessTarget = 0f;
        [NonSerialized]
        private float   brightnessRuntime = 0f; 

        #endregion
            
        #region Static Field

        private static int _EmissionColor   = Shader.PropertyToID("_EmissionColor");
        #endregion

        #region Event Function

        private void Awake()
        {
            colorTarget = colorStart;
            colorRuntime = colorStart;
            brightnessTarget = brightnessStart;
            brightnessRuntime = brightnessStart;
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

        #region Funciton

        private void ColorUpdate()
        {
            if (!updateTag)
            {
                return;
            }

            if(!updatePendingTag)
            {
                return;
            }

            if(meshRendererList.Count == 0 && projectionRendererList.Count == 0)
			{
                return;
			}
            var c = colorTarget - colorRuntime;
            var b = brightnessTarget - brightnessRuntime;

            // The settle test runs before stepping: the frame that reaches the tolerance still
            // writes, and the next frame only clears the flag. The alpha difference is not
            // checked.
            if(Mathf.Max(Mathf.Abs(c.r), Mathf.Abs(c.g), Mathf.Abs(c.b), Mathf.Abs(b)) < 0.001f)
			{
                updatePendingTag = false;
                return;
			}

			colorRuntime = Color.Lerp(colorRuntime, colorTarget, colorLerp);
            // At 0.08 per frame, brightness takes 13 frames to go from 0 to 1.
            brightnessRuntime = Mathf.MoveTowards(brightnessRuntime, brightnessTarget, brightnessStep);
            // Alpha 1 is multiplied too, so the written alpha equals the brightness.
            Color c2 = new Color(colorRuntime.r, colorRuntime.g, colorRuntime.b, 1f) * brightnessRuntime;

            // GetPropertyBlock copies each renderer's existing overrides into this block, so only
            // _EmissionColor changes.
            MaterialPropertyBlock mpBlock = new MaterialPropertyBlock();
            for (int i = 0; i < meshRendererList.Count; i++)
            {
                meshRendererList[i].GetPropertyBlock(mpBlock);
                mpBlock.SetColor(_EmissionColor, c2);
                meshRendererList[i].SetPropertyBlock(mpBlock);
            }

            for (int i = 0; i < projectionRendererList.Count; i++)
            {
                // Slot 1 of the projection renderers takes the emission; the colour fades write
                // slot 0.
                projectionRendererList[i].SetColor(1, c2);
                projectionRendererList[i].UpdateProperties();
            }
        }

        public void SetEmissionColor(Color targetColor)
        {
            colorTarget = targetColor;
            updatePendingTag = true;
        }

        public void SetBrightness(float targetBrightness)
        {
            // Negative brightness clamps to 0; there is no upper limit.
            brightnessTarget = Mathf.Max(0f, targetBrightness);
            updatePendingTag = true;
        }

        #endregion
    }
}
