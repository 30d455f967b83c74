/*
 * Before the G-buffer pass, draws registered ripple objects into a 1024×1024 half-float texture
 * from a top-down orthographic view. The texture and its world footprint are published as global
 * shader values. On every OnPreRender, CalcCenter picks a target from the gameplay camera and the
 * visible core ripple objects. The capture point eases toward that target, and the view and
 * projection are rebuilt around it. RippleObj instances fill the static list through AddRipple and
 * RemoveRipple.
 */
using System;


using System.Collections.Generic;

using UnityEngine;

using UnityEngine.Rendering;

namespace Biped{
    public class RippleSystem : MonoBehaviour
    {
        private static readonly int RippleMapId = Shader.PropertyToID("_Ripplemap");
        private static readonly int RippleCenterId = Shader.PropertyToID("_RippleCenterRange");
        public int orthographicSize = 15;//投射大小
        public RenderTexture rippleTex;
        private static List<RippleObj> RippleObjs = new List<RippleObj>();
        /// <summary>
        /// For a new object, returns the list count after adding, which is its position counted
        /// from one; for an object already present, returns its zero-based index.
        /// </summary>
        public static int AddRipple(RippleObj obj)
        {
            if (RippleObjs.Contains(obj) == false)
            {
                RippleObjs.Add(obj);
                return RippleObjs.Count;
            }
            return RippleObjs.IndexOf(obj);
        }
        public static void RemoveRipple(RippleObj obj)
        {
            if (RippleObjs.Contains(obj))
            {
                RippleObjs.Remove(obj);
            }
        }
        private void OnDestroy()
        {
            RippleObjs.Clear();
            rippleTex = null;
        }

        private void Awake()
        {
            // Seeds the smoothed center so that easing on the first frame starts at the target;
            // the 3-unit lift places the capture point above the ripples.
            currentCenter = CalcCenter() + Vector3.up * 3f;
            rippleTex = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGBHalf);
            rippleTex.name = "RippeMap";
        }
        private Camera cam;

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


        private GameObject indicator;

        private CommandBuffer rippleCommand;

        public CommandBuffer RippleCommand
        {
            get
            {
                if (rippleCommand == null)
                {
                    rippleCommand = new CommandBuffer();
                    rippleCommand.name = "Grab ripple";
                }
                return rippleCommand;
            }
        }
        Vector3 currentCenter;

        void ConstructCommandBuffer(CommandBuffer commandBuffer, int w, int h, RenderTargetIdentifier currentSceneColor, RenderTargetIdentifier depthColor)
        {
            var renderTarget = rippleTex;
            var center = CalcCenter() + Vector3.up*3f;
            // Moves 85% of the way to the target on each build; e.g. with the current x at 0 and
            // the target x at 10, pos.x is 8.5, then 9.775 on the next frame if the target holds.
            var pos = Vector3.Lerp(currentCenter, center, 0.85f);
            currentCenter = pos;
            // The indicator's transform acts as the capture camera: it is placed at pos and looks
            // straight down, with world forward as its up.
            if(!indicator)
            {
                indicator = new GameObject("Ripple Target");
            }
            if (indicator)
            {
                indicator.transform.position = pos;
                indicator.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            }
            // Negates z because Unity view space looks down negative z; multiplied by the
            // indicator's worldToLocal, this forms the view matrix.
            var trs = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1f, 1f, -1f));
            Matrix4x4 view = trs;
            // A square of 2 × orthographicSize world units, e.g. 30 × 30 for the default 15, maps
            // onto the texture, with depth from 0.3 to 1000 units below the capture point.
            Matrix4x4 proj = Matrix4x4.Ortho(-orthographicSize, orthographicSize, -orthographicSize, orthographicSize, 0.3f, 1000f);
            commandBuffer.SetRenderTarget(renderTarget);
            // Clears only color, to black, so texels that no ripple covers read as zero.
            commandBuffer.ClearRenderTarget(false, true, Color.black);
            commandBuffer.SetViewProjectionMatrices(view * indicator.transform.worldToLocalMatrix, proj);
            for (int i = 0; i < RippleObjs.Count; i++)
            {
                // Accepts any renderer on the render object, particle system or mesh alike.
                var renderer = RippleObjs[i].render.GetComponent<Renderer>();
                commandBuffer.DrawRenderer(renderer, renderer.sharedMaterial);
            }
            // Packs the capture center's world x and z, plus the half-extent for both axes.
            Vector4 rippleCenter = new Vector4(pos.x, pos.z, orthographicSize, orthographicSize);
            Shader.SetGlobalVector(RippleCenterId, rippleCenter);
            Shader.SetGlobalTexture(RippleMapId, rippleTex);

        }

        /// <summary>
        /// Returns the world origin when there is no ECS world or no configured camera. Otherwise
        /// it takes a point 10 units ahead of the first camera's view center and averages the core
        /// ripple objects that lie within orthographicSize of that point and inside the viewport
        /// with a 10% margin. It returns the midpoint of that average and the point, e.g. objects
        /// at (0,0,0) and (4,0,0) with the point at (2,0,2) give (2,0,1). With no objects in range,
        /// it returns the point itself.
        /// </summary>
        private Vector3 CalcCenter()
        {
            Vector3 center = Vector3.zero;
            if (ECS.Current != null)
            {
                var tempConfig = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
                if (tempConfig.cameras.Count > 0)
                {
                    var camera = tempConfig.cameras[0].thisCamera;
                    var lookAtPoint = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10f));
                    int visibleCount = 0;
                    for (int i = 0; i < RippleObjs.Count; i++)
                    {
                        if(RippleObjs[i].coreObj)
                        {
                            var dist = Vector3.Distance(RippleObjs[i].render.transform.position, lookAtPoint);
                            var viewportPoint = camera.WorldToViewportPoint(RippleObjs[i].render.transform.position);
                            if (dist <= orthographicSize && viewportPoint.x >= -0.1f && viewportPoint.x <= 1.1f && viewportPoint.y >= -0.1f && viewportPoint.y <= 1.1f)
                            {
                                center += RippleObjs[i].render.transform.position;
                                visibleCount++;
                            }
                        }
                    }
                    if (visibleCount > 0)
                    {
                        center = center * 1.0f / (float)visibleCount;
                        center = (center + lookAtPoint) * 0.5f;
                    }
                    else
                    {
                        center = lookAtPoint;
                    }
                }
            }
            return center;
        }

        public void OnEnable()
        {
            CreateCommandBuffer();
        }

        private void OnDisable()
        {
            DestroyCommandBuffer();
        }

        private void DestroyCommandBuffer()
        {
            Cam.RemoveCommandBuffer(CameraEvent.BeforeGBuffer, RippleCommand);
        }



        private void CreateCommandBuffer()
        {
            Cam.AddCommandBuffer(CameraEvent.BeforeGBuffer, RippleCommand);
        }


        /// <summary>
        /// Rebuilt every frame because the capture center moves; Clear drops the previous frame's
        /// commands before new ones are appended.
        /// </summary>
        private void OnPreRender()
        {
            RippleCommand.Clear();
            ConstructCommandBuffer(RippleCommand, -1, -1, BuiltinRenderTextureType.CameraTarget, BuiltinRenderTextureType.Depth);
        }

    }
}
