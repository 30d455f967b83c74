/*
 * Plays a colour flash on the listed mesh and skinned mesh renderers. It samples a gradient over
 * flashTime and writes the result as _Color through a material property block. Awake arms the
 * flash when updateOnStart is set, and Anim restarts it from the beginning at any time. A
 * non-looping flash stops updating once its elapsed time reaches flashTime, leaving the gradient's
 * last colour on the renderers. A looping flash wraps its elapsed time and keeps running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class SimpleDisplayColorAnim : MonoBehaviour
    {

        #region Reference

        [Header("Reference")]
        //  Renderer for Flash.
        public List<MeshRenderer> meshRendererList = new List<MeshRenderer>();
        public List<SkinnedMeshRenderer> skinnedMeshRendererList = new List<SkinnedMeshRenderer>();

        #endregion
        #region Flash

        [Header("Flash")]
        //  Flash: color
        public Gradient colorAnim = new Gradient();
        //  Flash: duration
        public float flashTime;
        //  Flash: update on start
        public bool updateOnStart = true;
        //  Flash: loop
        public bool isLoop;

        #endregion

        #region Instance Field

        [NonSerialized]
        private bool updateTag = true;
        [NonSerialized]
        private bool updatePendingTag;
        [NonSerialized]
        private float flashTimeRuntime;

        #endregion

        #region Static Field

        /// <summary>
        /// Shader property ID resolved once for all instances, so the per-frame SetColor calls skip
        /// the string lookup.
        /// </summary>
        private static int _Color = Shader.PropertyToID("_Color");

        #endregion

        #region Event Function
        private void Awake()
        {
            updatePendingTag = updateOnStart;
        }

        private void Update()
        {
            OnUpdate();
        }

        #endregion

        #region Update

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

            flashTimeRuntime += Time.deltaTime;
            // Progress from 0 to 1; for example, flashTime 0.5 after 0.2 s gives 0.4, and the
            // gradient is sampled at 40%.
            var percent = Mathf.Clamp01(flashTimeRuntime / flashTime);
            var color = colorAnim.Evaluate(percent);

            // GetPropertyBlock fills this block with each renderer's existing overrides, so
            // overrides on other properties survive and only _Color is replaced.
            MaterialPropertyBlock mpBlock = new MaterialPropertyBlock();

            for (int i = 0; i < meshRendererList.Count; i++)
            {
                meshRendererList[i].GetPropertyBlock(mpBlock);
                mpBlock.SetColor(_Color, color);
                meshRendererList[i].SetPropertyBlock(mpBlock);
            }

            for (int i = 0; i < skinnedMeshRendererList.Count; i++)
            {
                skinnedMeshRendererList[i].GetPropertyBlock(mpBlock);
                mpBlock.SetColor(_Color, color);
                skinnedMeshRendererList[i].SetPropertyBlock(mpBlock);
            }

            if (isLoop)
            {
                // Wrapping happens after the colour is applied, so the frame that passes the end
                // still shows the gradient's last colour; with flashTime 1, an elapsed 1.1 becomes
                // 0.1 for the next frame.
                flashTimeRuntime = Mathf.Repeat(flashTimeRuntime, flashTime);
            }

            if (!isLoop)
            {
                if (flashTimeRuntime >= flashTime)
                {
                    // The final frame has already written the end colour above, so stopping here
                    // leaves that colour on the renderers.
                    updatePendingTag = false;
                }
            }
        }

        /// <summary>
        /// Restarts from time zero even if a flash is mid-way, so repeated calls replay the
        /// gradient from its start.
        /// </summary>
        public void Anim()
        {
            flashTimeRuntime = 0;
            updatePendingTag = true;
        }

        #endregion
    }
}
