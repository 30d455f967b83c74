/*
 * Each frame, lerps the _Color of each listed renderer's material toward the colour given to
 * SetColor. For flashFrame frames after Flash, it also writes an emission colour from flashCurve
 * through a property block. The flash counts frames, not seconds, so its length depends on frame
 * rate. Because flashFrameRuntime starts at 0, a flash also plays as soon as the component begins
 * updating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class SimpleDisplayMeshRenderer : MonoBehaviour
    {
        #region Reference

        public List<MeshRenderer>  meshRendererList = new List<MeshRenderer>();

        #endregion
        #region Color

        /// <summary>
        /// Fraction of the remaining gap covered per frame; there is no stop condition, so this
        /// lerp runs every frame.
        /// </summary>
        public float        colorLerp = 0.2f;

        #endregion
        #region Flash

        public int          flashFrame = 8;
        public AnimationCurve    flashCurve = new AnimationCurve();
        public Color        flashColor = Color.white;


        #endregion

        #region Instance Field

        [NonSerialized]
        private Color colorTarget = Color.white;
        [NonSerialized]
        private int flashFrameRuntime;

        #endregion

        #region Statoc Field

        private static int _EmissionColor = Shader.PropertyToID("_EmissionColor");

        #endregion


        #region Event Function

        private void Update()
        {
            MeshRendererUpdate();
        }

        #endregion

        #region Funciton

        private void MeshRendererUpdate()
        {
            MaterialPropertyBlock mpBlock = new MaterialPropertyBlock();

            if(flashFrameRuntime < flashFrame)
			{
                flashFrameRuntime += 1;
                // With flashFrame 8, the first frame samples the curve at 0.125 and the last at
                // 1.0. That last emission stays until the next Flash.
                var percent = (float)flashFrameRuntime / flashFrame;
                // Curve value 0 gives black emission and 1 gives flashColor.
                var color = Color.Lerp(Color.black, flashColor, flashCurve.Evaluate(percent));

                foreach (MeshRenderer meshRenderer in meshRendererList)
                {
                    meshRenderer.GetPropertyBlock(mpBlock);
                    mpBlock.SetColor(_EmissionColor, color);
                    meshRenderer.SetPropertyBlock(mpBlock);
                }
			}


            foreach (MeshRenderer meshRenderer in meshRendererList)
            {
                // Reads the current material colour back each frame, so the easing continues from
                // wherever the colour was left.
                var c = meshRenderer.material.GetColor("_Color");
                meshRenderer.material.SetColor("_Color", Color.Lerp(c, colorTarget, colorLerp));
            }
        }

        public void SetColor(Color c)
        {
            colorTarget = c;
        }

        public void Flash()
        {
            // Resetting the counter is enough to restart the flash, because MeshRendererUpdate
            // plays frames while the counter is below flashFrame.
            flashFrameRuntime = 0;
        }

        #endregion
    }
}
