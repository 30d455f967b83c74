/*
 * Builds a camera command buffer that runs after the skybox. It copies the camera's color target
 * into an HDR texture through an alpha-mask material, then draws every registered mask mesh into
 * that texture with the mask material. The result is published as the global shader texture
 * _RefractionGrabTexture. Mask meshes register through static methods that all instances share,
 * and each change bumps a static version counter. OnPreRender rebuilds a camera's buffer when that
 * counter differs from the version it last built or the static dirty flag is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Biped
{
    [ExecuteInEditMode]
    public class RefractionSystem : MonoBehaviour
    {
        /// <summary>
        /// Shared by all instances and cleared by whichever instance rebuilds first, so the other
        /// instances notice mask changes through maskVersion.
        /// </summary>
        static bool dirty = false;

        static int maskVersion = 0;

        /// <summary>
        /// Version this instance's buffer was last built for; -1 never equals the counter, which
        /// starts at 0 and only grows, so the first OnPreRender always builds.
        /// </summary>
        int builtVersion = -1;

        Camera cam;

        /// <summary>
        /// Created lazily at the first build, at the screen size of that moment, and kept until
        /// OnDestroy.
        /// </summary>
        RenderTexture refractionTexture;

        static List<MeshRenderer> masks = new List<MeshRenderer>();

        /// <summary>
        /// A duplicate is ignored and leaves the version unchanged; a new mesh makes every instance
        /// rebuild before its next render.
        /// </summary>
        public static void AddMaskMesh(MeshRenderer mesh)
        {
            if (masks.Contains(mesh) == false)
            {
                masks.Add(mesh);
                dirty = true;
                maskVersion++;
            }
        }

        public static void RemoveMaskMesh(MeshRenderer mesh)
        {
            if (masks.Contains(mesh))
            {
                masks.Remove(mesh);
                dirty = true;
                maskVersion++;
            }
        }

        Material maskMaterial;

        Material alphaMaskMaterial;

        /// <summary>
        /// Loaded from Resources on first use; if the asset is missing or is not a Material, the
        /// field stays null and the load is retried on every access.
        /// </summary>
        private Material MaskMaterial
        {
            get
            {
                if (maskMaterial == null)
                {
                    UnityEngine.Object obj = Resources.Load("Procedural/Material/Mask");
                    maskMaterial = obj as Material;
                }
                return maskMaterial;
            }
        }

        private Material AlphaMaskMaterial
        {
            get
            {
                if (alphaMaskMaterial == null)
                {
                    UnityEngine.Object obj = Resources.Load("Procedural/Material/AlphaMask");
                    alphaMaskMaterial = obj as Material;
                }
                return alphaMaskMaterial;
            }
        }

        public Camera SceneCamera { get { return null; } }

        public Camera Cam
        {
            get
            {
                if (cam == null)
                {
                    cam = GetComponent<Camera>();
                }
                return cam;
            }
        }

        bool masked;

        public void OnEnable()
        {
            CreateCommandBuffer();
            dirty = true;
        }

        private void OnDisable()
        {
            DestroyCommandBuffer();
        }

        /// <summary>
        /// Releases the GPU memory before destroying the texture object, then empties the static
        /// mask list that all instances share.
        /// </summary>
        private void OnDestroy()
        {
            if (refractionTexture != null)
            {
                refractionTexture.Release();
                DestroyImmediate(refractionTexture);
            }
            masks.Clear();
        }

        void DestroyCommandBuffer()
        {
            Cam.RemoveCommandBuffer(CameraEvent.AfterSkybox, MaskCommand);
        }

        CommandBuffer maskCommand;

        public CommandBuffer MaskCommand
        {
            get
            {
                if (maskCommand == null)
                {
                    maskCommand = new CommandBuffer();
                    maskCommand.name = "Grab screen";
                }
                return maskCommand;
            }
        }

        /// <summary>
        /// Runs before this camera renders, so a rebuilt buffer applies in the same frame; Clear
        /// comes first because ConstructCommandBuffer only appends commands.
        /// </summary>
        private void OnPreRender()
        {
            if (dirty || builtVersion != maskVersion)
            {
                MaskCommand.Clear();
                ConstructCommandBuffer(MaskCommand, Screen.width, Screen.height, BuiltinRenderTextureType.CameraTarget, BuiltinRenderTextureType.ResolvedDepth);
                builtVersion = maskVersion;
                dirty = false;
            }
        }

        /// <summary>
        /// When dest is null, the commands copy the scene color into refractionTexture; when dest
        /// is given, nothing is copied and the masks draw straight into dest, which then becomes
        /// the global texture.
        /// </summary>
        void ConstructCommandBuffer(CommandBuffer commandBuffer, int w, int h, RenderTargetIdentifier currentSceneColor, RenderTargetIdentifier depthColor, RenderTexture dest = null)
        {
            var renderTarget = dest;
            if (dest == null)
            {
                if (refractionTexture == null)
                {
                    refractionTexture = new RenderTexture(w, h, 0, RenderTextureFormat.DefaultHDR, RenderTextureReadWrite.sRGB);
                    refractionTexture.filterMode = FilterMode.Bilinear;
                    refractionTexture.Create();
                }
                renderTarget = refractionTexture;
            }

            masked = masks.Count > 0;

            if (dest == null)
            {
                commandBuffer.Blit(currentSceneColor, renderTarget, AlphaMaskMaterial);
            }

            if (masked)
            {
                // Pairs the copied color with the camera's resolved depth so mask materials can
                // depth-test against the scene.
                commandBuffer.SetRenderTarget(renderTarget, depthColor);
                Matrix4x4 mat = Matrix4x4.identity;
                for (int i = 0; i < masks.Count; i++)
                {
                    // The pose is captured when the buffer is built, so a mask that moves
                    // afterwards is drawn at its old place until a rebuild; each mask also needs a
                    // MeshFilter on its GameObject.
                    mat = Matrix4x4.TRS(masks[i].transform.position, masks[i].transform.rotation, masks[i].transform.localScale);
                    commandBuffer.DrawMesh(masks[i].GetComponent<MeshFilter>().sharedMesh, mat, MaskMaterial);
                }
            }

            commandBuffer.SetGlobalTexture("_RefractionGrabTexture", renderTarget);
        }

        void CreateCommandBuffer()
        {
            Cam.AddCommandBuffer(CameraEvent.AfterSkybox, MaskCommand);
        }
    }
}
