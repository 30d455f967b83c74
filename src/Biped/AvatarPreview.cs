/*
 * Renders a single avatar under a pivot with its own camera and produces an alpha-clipped copy of
 * that camera's image. Awake creates two command buffers, OnEnable attaches them to the camera and
 * OnDisable detaches them, but they stay empty until Refresh fills them. Preview parents an avatar
 * under the pivot, then Refresh moves its renderers to the Preview layer and rebuilds both
 * buffers. The mask buffer draws the avatar into a global mask texture before the G-buffer pass.
 * The clip buffer blits the finished camera image through a clip material into targetTexture.
 * AccquireTexture has to run before Refresh, or the clip buffer is left unbuilt.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Biped
{
    public class AvatarPreview : MonoBehaviour
    {
        /// <summary>
        /// Cached shader property ID, used both as the temporary render target handle and as the
        /// name of the global mask texture.
        /// </summary>
        static readonly int AlphaMaskId = Shader.PropertyToID("_AlphaMaskTexture");
        /// <summary>
        /// Shared by all instances; AvatarPreviewPosition writes its own world position here in
        /// Awake.
        /// </summary>
        public static Vector3 position;
        [HideInInspector]
        public RenderTexture targetTexture;
        public Transform pivot;
        public Material skyboxMat;

        Camera _Cam;
        Material clipMaterial;
        Material maskMaterial;
        CommandBuffer clipCommand, maskCommand;
        Creature creature;
        Renderer[] render;

        public Camera Cam
        {
            get
            {
                // Looked up from the children on first use, and again only if the cached camera
                // has been destroyed.
                if (_Cam == null)
                {
                    _Cam = GetComponentInChildren<Camera>();
                }
                return _Cam;
            }
        }

        Material ClipMaterial
        {
            get
            {
                if (clipMaterial == null)
                {
                    // Loaded from Resources on first use; the as-cast leaves null if the asset is
                    // missing or not a Material, and the load is then retried on the next access.
                    clipMaterial = Resources.Load("Procedural/Material/Clip") as Material;
                }
                return clipMaterial;
            }
        }

        Material MaskMaterial
        {
            get
            {
                if (maskMaterial == null)
                {
                    maskMaterial = Resources.Load("Procedural/Material/Mask") as Material;
                }
                return maskMaterial;
            }
        }

        public void Awake()
        {
            // The buffers are created here, before OnEnable, because OnEnable attaches them to the
            // camera straight away.
            clipCommand = new CommandBuffer();
            clipCommand.name = "Clip Alpha";
            maskCommand = new CommandBuffer();
            maskCommand.name = "Mask Render";
        }

        public RenderTexture AccquireTexture()
        {
            // Each texture is created only when absent, at the camera's current pixel size: a
            // half-float colour target for the clipped output, and an 8-bit colour target with a
            // 16-bit depth buffer for the camera.
            if(targetTexture == null)
            {
                targetTexture = new RenderTexture(Cam.pixelWidth, Cam.pixelHeight, 0, RenderTextureFormat.ARGBHalf);
                targetTexture.filterMode = FilterMode.Point;
                targetTexture.name = "Clip Alpha";
            }
            if(Cam.targetTexture == null)
            {
                // Giving the camera a target texture stops it drawing to the screen; this texture
                // becomes the source of the clip blit.
                Cam.targetTexture = new RenderTexture(Cam.pixelWidth, Cam.pixelHeight, 16, RenderTextureFormat.ARGB32);
                Cam.targetTexture.filterMode = FilterMode.Point;
            }

            return targetTexture;
        }

        public void ReleaseTexture()
        {
            // Release frees the GPU memory and Destroy frees the texture object; the fields are
            // nulled so the next AccquireTexture call allocates fresh ones and the camera renders
            // to the screen again.
            if (targetTexture)
            {
                targetTexture.Release();
                Destroy(targetTexture);
            }
            targetTexture = null;

            if (Cam.targetTexture)
            {
                Cam.targetTexture.Release();
                Destroy(Cam.targetTexture);
            }
            Cam.targetTexture = null;

        }

        public void OnEnable()
        {
            CreateCommandBuffer();
            // Each enabled preview replaces the scene-wide skybox with its own material.
            RenderSettings.skybox = skyboxMat;
        }

        public void OnDisable()
        {
            DestroyCommandBuffer();
        }

        void CreateCommandBuffer()
        {
            // AfterEverything runs once the frame is finished, so the blit copies the final image;
            // the mask is drawn before the G-buffer pass.
            Cam.AddCommandBuffer(CameraEvent.AfterEverything, clipCommand);
            Cam.AddCommandBuffer(CameraEvent.BeforeGBuffer, maskCommand);
        }

        void ConstructCommandBuffer()
        {
            // mask command 
            if (maskCommand != null)
            {
                // Clearing first makes each Refresh rebuild the buffer instead of appending
                // another copy of the commands.
                maskCommand.Clear();
                maskCommand.GetTemporaryRT(AlphaMaskId, Cam.pixelWidth, Cam.pixelHeight, 0, FilterMode.Point, RenderTextureFormat.ARGBHalf);
                // Negating z turns the world-to-local matrix into the view-space convention that
                // projection matrices expect, where the camera looks down negative z.
                var trs = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1f, 1f, -1f));
                maskCommand.SetRenderTarget(AlphaMaskId);
                // Clearing to white gives every pixel the avatar does not cover a white mask
                // value.
                maskCommand.ClearRenderTarget(true, true, Color.white);
                maskCommand.SetViewProjectionMatrices(trs * Cam.transform.worldToLocalMatrix, Cam.projectionMatrix);
                if (render != null)
                {
                    for (int i = 0; i < render.Length; i++)
                    {
                        var skinnedMeshRenderer = render[i] as SkinnedMeshRenderer;
                        if (skinnedMeshRenderer)
                        {
                            // One draw per submesh, so every part of a multi-material skinned mesh
                            // reaches the mask; renderers that are neither skinned nor mesh
                            // renderers are not drawn.
                            for (int j = 0; j < skinnedMeshRenderer.sharedMesh.subMeshCount; j++)
                            {
                                maskCommand.DrawRenderer(render[i], MaskMaterial, j);
                            }
                        }
                        else
                        {
                            var meshRenderer = render[i] as MeshRenderer;
                            if (meshRenderer)
                            {
                                // Mesh renderers get one draw per shared material, with the
                                // material count used as the submesh index range.
                                for (int m = 0; m < meshRenderer.sharedMaterials.Length; m++)
                                {
                                    maskCommand.DrawRenderer(render[i], MaskMaterial, m);
                                }
                            }
                        }
                    }
                }
                // Exposes the mask as a global texture, so any shader drawn later in the frame can
                // sample it.
                maskCommand.SetGlobalTexture("_AlphaMaskTexture", AlphaMaskId);
                // Restores the camera's own colour target and resolved depth so the normal pass
                // draws where it would without the mask step.
                maskCommand.SetRenderTarget(BuiltinRenderTextureType.CameraTarget, BuiltinRenderTextureType.ResolvedDepth);
            }

            // blit command buffer
            if (clipCommand != null && targetTexture != null)
            {
                // Built only once targetTexture exists; the clip material is applied while copying
                // the camera's target texture into it.
                clipCommand.Clear();
                clipCommand.SetRenderTarget(targetTexture);
                // Only colour is cleared, to black; depth is left alone.
                clipCommand.ClearRenderTarget(false, true, Color.black);
                clipCommand.Blit(Cam.targetTexture, targetTexture, ClipMaterial);
            }
        }

        void DestroyCommandBuffer()
        {
            Cam.RemoveCommandBuffer(CameraEvent.AfterEverything, clipCommand);
            Cam.RemoveCommandBuffer(CameraEvent.BeforeGBuffer, maskCommand);
        }

        public void Preview(string filePath)
        {
            // Instantiates a new copy of the prefab at that Resources path on every call.
            Preview(Instantiate(Resources.Load<GameObject>(filePath)));
        }

        public void Preview(GameObject obj)
        {
            // Unparents everything currently under the pivot before the new avatar is attached.
            pivot.DetachChildren();
            if (creature != null)
            {
                creature.gameObject.SetActive(false);
                // The previous avatar is hidden and parked under the suit manager's pool instead
                // of being destroyed.
                creature.transform.parent = SimpleSingleton<SuitManager>.GetInstance().pool.transform;
            }
            var avatarGo = obj;
            avatarGo.gameObject.SetActive(true);
            avatarGo.transform.parent = pivot;
            avatarGo.transform.localPosition = Vector3.zero;
            avatarGo.transform.localEulerAngles = Vector3.zero;
            // If the object has no Creature component, creature becomes null and Refresh keeps the
            // renderer list of the previous avatar.
            creature = avatarGo.GetComponent<Creature>();
            Refresh();
        }

        public void Lock()
        {
            // Disabling the child camera stops it rendering, and with it both command buffers.
            GetComponentInChildren<Camera>().enabled = false;
        }

        public void Free()
        {
            GetComponentInChildren<Camera>().enabled = true;
        }

        public void Rotate(float d)
        {
            // Accumulates a turn of d degrees about the pivot's up vector, so repeated calls add
            // up.
            pivot.transform.rotation *= Quaternion.AngleAxis(d, pivot.transform.up);
        }

        public void Refresh()
        {
            if (creature)
            {
                render = creature.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < render.Length; i++)
                {
                    // Putting every renderer on the Preview layer lets camera culling masks
                    // include or exclude the avatar.
                    render[i].gameObject.layer = LayerMask.NameToLayer("Preview");
                }
            }
            // Runs even with no creature, so the buffers are rebuilt from whatever renderer list
            // is still held.
            ConstructCommandBuffer();
        }

        public Creature GetPreviewedAvatar()
        {
            return creature;
        }
    }

}
