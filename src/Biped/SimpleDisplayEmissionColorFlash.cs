/*
 * Flashes the emission colour of the listed mesh and skinned mesh renderers. Flash restarts a
 * timer that samples flashBrightnessCurve over flashTime, scaled by flashBrightness. The applied
 * brightness moves toward that value by at most flashBrightnessStep per frame. The emission
 * written is flashColor with alpha 1, multiplied by the applied brightness. Updates continue until
 * the timer reaches flashTime and the brightness has caught up, and the last emission then stays
 * on the renderers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class SimpleDisplayEmissionColorFlash : MonoBehaviour
    {

        #region Reference

        [Header("Reference")]
        //  MeshRenderer for Flash.
        public List<MeshRenderer>  meshRendererList = new List<MeshRenderer>();
        public List<SkinnedMeshRenderer> skinnedMeshRendererList = new List<SkinnedMeshRenderer>();

        #endregion
        #region Flash

        [Header("Flash")]
        //  Flash: color
        public Color flashColor = Color.white;
        //  Flash: curve
        public AnimationCurve flashBrightnessCurve = new AnimationCurve();
        //  Flash: flash time
        public float    flashTime = 0.12f;
        //  Flash: flash brightness
        public float    flashBrightness = 0.2f;
        //  Flash: flash brightness step
        [NonSerialized]
        public float    flashBrightnessStep = 0.2f;

        #endregion

        #region Instance Field

        [NonSerialized]
        private bool    updateTag        = true;
        [NonSerialized]
        private bool    updatePendingTag;

        [NonSerialized]
        private float flashTimeRuntime;
        [NonSerialized]
        private float flashBrightnessTarget;
        [NonSerialized]
        private float flashBrightnessRuntime;

        #endregion

        #region Static Field

        private static int _EmissionColor = Shader.PropertyToID("_EmissionColor");

        #endregion

		#region Private Field

		/// <summary>
		/// Created in Awake and reused; GetPropertyBlock refills it for each renderer, which keeps
		/// that renderer's other overrides.
		/// </summary>
		private MaterialPropertyBlock mpBlock;

		#endregion

		/// <summary>
		/// Does not raise updatePendingTag, so a new colour appears only on the next Flash or
		/// SetBrightness, or during a flash already running.
		/// </summary>
		public void SetFlashColor(Color c)
        {
            flashColor = c;
        }

		#region Event Function

		private void Awake()
        {
            mpBlock = new MaterialPropertyBlock();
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

            if (meshRendererList.Count == 0 && skinnedMeshRendererList.Count == 0)
            {
                return;
            }

            // Min caps the timer at flashTime, so the end check below can be met exactly and
            // percent never exceeds 1.
            flashTimeRuntime = Mathf.Min(flashTimeRuntime + Time.deltaTime, flashTime);
            // With flashTime zero the flash is treated as already at its end; Clamp01 keeps a
            // valid value in range for Evaluate.
            var percent = flashTime > 0f ? Mathf.Clamp01(flashTimeRuntime / flashTime) : 1f;

            // For example, flashBrightness 0.2 with a curve value of 0.5 gives a target of 0.1.
            flashBrightnessTarget = flashBrightness * flashBrightnessCurve.Evaluate(percent);

            flashBrightnessRuntime = Mathf.MoveTowards(flashBrightnessRuntime, flashBrightnessTarget, flashBrightnessStep);
            
            // The multiply scales all four channels, so white at brightness 0.1 becomes (0.1, 0.1,
            // 0.1, 0.1).
            Color realColor = new Color(flashColor.r, flashColor.g, flashColor.b, 1f) * flashBrightnessRuntime;


			for (int i = 0; i < meshRendererList.Count; i++)
			{
                meshRendererList[i].GetPropertyBlock(mpBlock);
                mpBlock.SetColor(_EmissionColor, realColor);
                meshRendererList[i].SetPropertyBlock(mpBlock);
			}

			for (int i = 0; i < skinnedMeshRendererList.Count; i++)
			{
				skinnedMeshRendererList[i].GetPropertyBlock(mpBlock);
				mpBlock.SetColor(_EmissionColor, realColor);
				skinnedMeshRendererList[i].SetPropertyBlock(mpBlock);
			}

			var b = flashBrightnessTarget - flashBrightnessRuntime;


            // Both conditions must hold, so the flash keeps updating after its time ends if the
            // brightness is still catching up.
            if(flashTimeRuntime >= flashTime && Mathf.Max(Mathf.Abs(b)) < 0.001f)
			{
                updatePendingTag = false;
			}
        }

        public void Flash()
        {
            flashTimeRuntime = 0f;
            updatePendingTag = true;
        }

        /// <summary>
        /// The timer is not reset: after a finished flash, percent stays 1, and the new target is
        /// targetBrightness times the curve's end value.
        /// </summary>
        public void SetBrightness(float targetBrightness)
        {
            flashBrightness = targetBrightness;
            updatePendingTag = true;
        }
        #endregion
    }
}
