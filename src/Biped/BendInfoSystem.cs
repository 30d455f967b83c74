/*
 * Keeps a top-down bend map and normal map of the ground square around a moving centre, and
 * rebuilds a command buffer each frame that updates both on the GPU before the G-buffer pass.
 * Objects register in a shared static list, and each frame their positions become instanced quads
 * stamped into the bend map. The bend map is first refilled from last frame's normal map, shifted
 * by how far the centre moved. After stamping it is converted back into the normal map, so both
 * textures carry state from frame to frame. Shaders then read the normal map through a global
 * texture and a world-to-UV scale and offset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Biped
{
    public class BendInfoSystem : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance. Add keeps duplicates and Remove drops only the first match, so
        /// an object added twice is stamped twice until it is removed twice.
        /// </summary>
        public static List<NormalInfoVirtualObject> bendInfoObjects = new List<NormalInfoVirtualObject>();
        private static readonly int NormalInfoMapId = Shader.PropertyToID("NormalInfoMap");
        private static readonly int NormalInfoScaleOffsetId = Shader.PropertyToID("_NormalInfoScaleOffset");
        private static readonly int RotationId = Shader.PropertyToID("rotation");
        private static readonly int MaixTexId = Shader.PropertyToID("_MainTex");

        /// <summary>
        /// Upper bound for the single instanced draw, and the size of the matrix array reused every
        /// frame.
        /// </summary>
        private static int MaxInstanceCount = 1023;

        /// <summary>
        /// Set in Awake to the most recently awakened instance.
        /// </summary>
        public static BendInfoSystem Instance = null;

        public RawImage showBendPlane;
        public RawImage showNormalPlane;
        /// <summary>
        /// Half-width in world units of the covered square; both maps span 2 * range on X and Z.
        /// </summary>
        public float range;
        /// <summary>
        /// Width and height in texels of both maps. Together with range it sets the world size of
        /// one texel.
        /// </summary>
        public int size;
        public float fadeSpeed;
        public float minDistance;

        /// <summary>
        /// Centre the maps were built for last frame. It starts at the origin and is compared with
        /// currentCenter to scroll the bend map.
        /// </summary>
        private Vector3 lastCenter;
        /// <summary>
        /// Texel-snapped centre, set through SetCenter and read when the command buffer is built.
        /// </summary>
        private Vector3 currentCenter;
        [ReadOnly] public RenderTexture bendInfoMap;
        [ReadOnly] public RenderTexture normalInfoMap;
        /// <summary>
        /// Used as assigned; unlike the stamp and copy materials, these two have no Resources
        /// fallback.
        /// </summary>
        public Material bend2NormalMat;
        public Material normal2bendMat;
        public Material bendInfoMatrial;
        public Material colorCopyMatrial;
        private Camera cam;
        private CommandBuffer bendInfoCommandBuffer;
        private Mesh bendMesh;
        private int bendInstancesBatchCount;
        private Matrix4x4[] bendInstancesMatrix = new Matrix4x4[MaxInstanceCount];

        /// <summary>
        /// Created on first access and then reused. OnPreRender clears and refills this same
        /// buffer, which stays attached to the camera.
        /// </summary>
        public CommandBuffer BendInfoCommand
        {
            get
            {
                if (bendInfoCommandBuffer == null)
                {
                    bendInfoCommandBuffer = new CommandBuffer();
                    bendInfoCommandBuffer.name = "BendInfoCommand";
                }

                return bendInfoCommandBuffer;
            }
        }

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

        Mesh BendInfoMesh
        {
            get
            {
                if (bendMesh == null)
                {
                    bendMesh = MeshUtil.CreateQuad();
                }
                return bendMesh;
            }
        }

        /// <summary>
        /// Loads the stamp material from Resources when none was assigned, and asserts if that load
        /// fails.
        /// </summary>
        Material BendInfoMaterial
        {
            get
            {
                if (bendInfoMatrial == null)
                {
                    var go = Resources.Load("Procedural/Material/Stamp");
                    bendInfoMatrial = go as Material;
                    Logger.Assert(bendInfoMatrial != null, "invalid indent materail");
                }
                return bendInfoMatrial;
            }
        }

        Material ColorCopyMaterial
        {
            get
            {
                if (colorCopyMatrial == null)
                {
                    var go = Resources.Load("Procedural/Material/ColorCopy");
                    colorCopyMatrial = go as Material;
                    Logger.Assert(colorCopyMatrial != null, "invalid colorcopy materail");
                }
                return colorCopyMatrial;
            }
        }

        public static void AddNormalInfoObject(NormalInfoVirtualObject o)
        {
            bendInfoObjects.Add(o);
        }

        public static void RemoveNormalInfoObject(NormalInfoVirtualObject o)
        {
            bendInfoObjects.Remove(o);
        }

        void Awake()
        {
            // Both maps are created at size x size and seeded from the default normal texture, so
            // the first scroll in OnPreRender reads a defined image.
            bendInfoMap = new RenderTexture(size, size,0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
            bendInfoMap.name = "bendInfoMap";
            normalInfoMap = new RenderTexture(size, size, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
            normalInfoMap.name = "normalInfoMap";
            Texture2D tex = Resources.Load("Procedural/Texture/defaultNormal") as Texture2D;
            Graphics.Blit(tex, normalInfoMap, ColorCopyMaterial);
            Graphics.Blit(tex, bendInfoMap, ColorCopyMaterial);

            Instance = this;
            InitCamera();

            if(showBendPlane)
            {
                showBendPlane.texture = bendInfoMap;
            }
            if(showNormalPlane)
            {
                showNormalPlane.texture = normalInfoMap;
            }
        }

        private void InitCamera()
        {
            // Runs before the G-buffer is filled, so deferred geometry drawn this frame can sample
            // the updated normal map.
            Cam.AddCommandBuffer(CameraEvent.BeforeGBuffer, BendInfoCommand);
        }

        /// <summary>
        /// Snaps X and Z to whole texels so the scroll offset is always a whole number of pixels.
        /// With range 16 and size 256, one texel is 0.125 units, so x = 3.3 gives 26.4, truncates
        /// to 26 and becomes 3.25. The int cast truncates toward zero, so -3.3 becomes -3.25. Y is
        /// left unchanged.
        /// </summary>
        private Vector3 ToPixelCorrectPosition(Vector3 position)
        {

            float unitPerpixel = range * 2 / size;
            position.x = (int)(position.x / unitPerpixel) * unitPerpixel;
            position.z = (int)(position.z / unitPerpixel) * unitPerpixel;
            return position;
        }

        public void SetCenter(Vector3 c)
        {
            currentCenter = ToPixelCorrectPosition(c);
        }

        private void ConstructCommandBuffer(CommandBuffer commandBuffer)
        {
            // Scroll in UV units: the movement divided by the 2 * range span, negated so content
            // stays fixed in world space. With range 10, a move of +2 on X gives an offset of
            // -0.1.
            Vector3 delta = currentCenter - lastCenter;
            Vector4 fadeOffset = Vector4.zero;
            fadeOffset.x = -delta.x;
            fadeOffset.y = -delta.z;
            fadeOffset /= (range * 2);
            normal2bendMat.SetVector("_offsetScale", fadeOffset);
            commandBuffer.Blit(normalInfoMap, bendInfoMap, normal2bendMat);
            // Updated only after the offset is computed, because the next frame measures its
            // movement from here.
            lastCenter = currentCenter;

            Vector3 center = currentCenter;
            // With an identity view and this projection, quad positions given in -1..1 land
            // directly on the render target.
            var ortho = Matrix4x4.Ortho(-1, 1, -1, 1, -1, 1);
            commandBuffer.SetViewProjectionMatrices(Matrix4x4.identity, ortho);
            bendInstancesBatchCount = 0;
            int count = 0;
            for (int i = 0; i < bendInfoObjects.Count; ++i)
            {
                NormalInfoVirtualObject infoObject = bendInfoObjects[i];
                // Size is scaled the same way as the position: a 2 by 2 object with range 10
                // scales the unit quad to 0.2 by 0.2.
                Vector2 infoSize = infoObject.size / range;
                // Position relative to the centre in units of range, so -1..1 covers the map and
                // anything beyond that on X or Z is skipped. World Z becomes the quad's Y, and
                // world Y is dropped.
                Vector3 dp = (infoObject.transform.position - center) / range;
                if (Mathf.Abs(dp.x) > 1.0f || Mathf.Abs(dp.z) > 1.0f)
                {
                    continue;
                }

                // Only the yaw is used, passed as its sine and cosine together with the unscaled
                // size.
                float radian = infoObject.transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
                float sinValue = Mathf.Sin(radian);
                float cosValue = Mathf.Cos(radian);
                commandBuffer.SetGlobalVector(RotationId, new Vector4(sinValue, cosValue, infoObject.size.x, infoObject.size.y));

                bendInstancesMatrix[count++] = Matrix4x4.TRS(new Vector3(dp.x, dp.z, 00), Quaternion.identity, new Vector3(infoSize.x, infoSize.y, 1));

            }
            // All collected quads go out in one instanced draw after the loop, with the count
            // capped by Mathf.Min.
            commandBuffer.DrawMeshInstanced(BendInfoMesh, 0, BendInfoMaterial, 0, bendInstancesMatrix, Mathf.Min(MaxInstanceCount, count));
            // Converts the stamped bend map back into the normal map, which also seeds next
            // frame's bend map.
            commandBuffer.Blit(bendInfoMap, normalInfoMap, bend2NormalMat);

            // Builds uv = world.xz * scale + offset so the covered square maps to 0..1. With range
            // 10 and the centre at the origin, scale is 0.05 and the offset 0.5, so x = -10 gives
            // 0 and x = 10 gives 1.
            Vector2 leftBottomPoint = new Vector2(currentCenter.x - range, currentCenter.z - range);
            Vector2 scale = Vector2.one / range * 0.5f;
            Vector2 offset = leftBottomPoint / range * 0.5f;
            Vector4 scaleOffset = new Vector4(scale.x, scale.y, -offset.x, -offset.y);
            commandBuffer.SetGlobalVector(NormalInfoScaleOffsetId, scaleOffset);

            commandBuffer.SetGlobalTexture(NormalInfoMapId, normalInfoMap);
        }

        /// <summary>
        /// Called for this camera before each render. The buffer is cleared first so commands do
        /// not pile up across frames.
        /// </summary>
        void OnPreRender()
        {
            BendInfoCommand.Clear();
            ConstructCommandBuffer(BendInfoCommand);
        }
    }
}
