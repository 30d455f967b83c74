/*
 * Renders the depth of registered objects into an off-screen depth map and uses it in a
 * full-screen pass over the camera image. Objects join and leave a static list, shared by every
 * instance, through AddRenderer and RemoveRenderer. Each frame OnPreRender rebuilds a command
 * buffer that the camera runs before its G-buffer pass, drawing those objects into the map.
 * OnRenderImage then blits the frame through a material that reads the map and occludeColor. Awake
 * must run first, since it creates the map, materials and buffers the other methods use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;

namespace Biped
{
	public class CustomDepthSystem : PostEffectsBase
	{
		/// <summary>
		/// Handed to the post-process material as _OccludeColor on every OnRenderImage call.
		/// </summary>
		public Color occludeColor;
	
		private RenderTexture depthMap;
	
		private Shader depthShader;
		private Material depthMaterial;
	
		private Shader customDepthPostProcessShader;
		private Material customDepthPostProcessMaterial;
	
		private CommandBuffer customDepthCmd;
		private CommandBuffer customDepthPostEffectCmd;
	
		#region Static
		/// <summary>
		/// Shared by all instances and read each frame by ConstructCustomDepth. AddRenderer doesn't
		/// check for duplicates, so a renderer added twice is drawn twice.
		/// </summary>
		private static List<CustomDepthRenderer> DepthRenderers = new List<CustomDepthRenderer>();
		private static readonly int CustomDepthTextureId = Shader.PropertyToID("_CustomDepthBuffer");
		private static readonly int CustomColorBufferId = Shader.PropertyToID("_ColorBuffer");
		#endregion
	
		#region Properties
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
		#endregion

		public void Awake()
		{
			// Sized once from the camera's pixel size when Awake runs and not resized afterwards.
			// The map uses 16-bit depth, and point filtering reads single texels without blending.
			depthMap = new RenderTexture(Cam.pixelWidth, Cam.pixelHeight, 16, RenderTextureFormat.Depth, RenderTextureReadWrite.Linear);
			depthMap.filterMode = FilterMode.Point;

			depthShader = Shader.Find("Biped/GenerateDepth");
			depthMaterial = new Material(depthShader);
		
			customDepthCmd = new CommandBuffer();
			customDepthCmd.name = "CustomDepthBuffer";

			customDepthPostProcessShader = Shader.Find("Biped/CustomDepthPostProcess");
			customDepthPostProcessMaterial = new Material(customDepthPostProcessShader);

			customDepthPostEffectCmd = new CommandBuffer();
			customDepthPostEffectCmd.name = "CustomDepthPostEffect";
		
			// Set as a global as well as on the post material, so any shader reading
			// _CustomDepthBuffer gets this map.
			Shader.SetGlobalTexture(CustomDepthTextureId, depthMap);
		}
	
		public void OnEnable()
		{
			if (Cam && customDepthCmd != null && customDepthPostEffectCmd != null)
			{
				Cam.AddCommandBuffer(CameraEvent.BeforeGBuffer, customDepthCmd);
				Cam.AddCommandBuffer(CameraEvent.BeforeImageEffects, customDepthPostEffectCmd);
			}
		}
	
		public void OnDisable()
		{
			if (Cam && customDepthCmd != null && customDepthPostEffectCmd != null)
			{
				Cam.RemoveCommandBuffer(CameraEvent.BeforeGBuffer, customDepthCmd);
				Cam.RemoveCommandBuffer(CameraEvent.BeforeImageEffects, customDepthPostEffectCmd);
			}
		}
	
		private void ConstructCustomDepth()
		{
			if (customDepthCmd == null)
			{
				return;
			}
			// Cleared every frame so draws don't pile up. With no registered renderers the buffer
			// stays empty, and the map is neither cleared nor redrawn that frame.
			customDepthCmd.Clear();

			if (DepthRenderers == null || DepthRenderers.Count == 0)
			{
				return;
			}

			customDepthCmd.SetRenderTarget(depthMap, depthMap);
			// Depth is reset to 1, the far end, so only the registered objects write nearer
			// values.
			customDepthCmd.ClearRenderTarget(true, true, Color.black, 1f);

			for (int k = 0; k < DepthRenderers.Count; k++)
			{
				var oRenderer = DepthRenderers[k];
				for (int i = 0; i < oRenderer.renderers.Length; i++)
				{
					// Entries that aren't MeshRenderers are skipped. Each draw takes a submesh
					// index, so a mesh with 3 submeshes gets 3 draws with the depth material.
					var r = oRenderer.renderers[i] as MeshRenderer;
					if (r != null)
					{
						MeshFilter meshFilter = r.GetComponent<MeshFilter>();
						for (int j = 0; j < meshFilter.sharedMesh.subMeshCount; j++)
						{
							customDepthCmd.DrawRenderer(r, depthMaterial, j);
						}
					}
				}
			}
		}

		private void ConstructPostEffect()
		{
			if (customDepthPostEffectCmd == null)
			{
				return;
			}

			customDepthPostEffectCmd.Clear();
		}
	
		/// <summary>
		/// Runs before the camera renders, so the buffers hold this frame's registry when the
		/// camera executes them.
		/// </summary>
		public void OnPreRender()
		{
			ConstructCustomDepth();
			ConstructPostEffect();
		}

		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			customDepthPostProcessMaterial.SetTexture(CustomDepthTextureId, depthMap);
			customDepthPostProcessMaterial.SetColor("_OccludeColor", occludeColor);
		
			// Copies source to destination through pass 0 of the post material, using the map and
			// colour set just above.
			Graphics.Blit(source, destination, customDepthPostProcessMaterial, 0);
		}
		
		public static void AddRenderer(CustomDepthRenderer renderer)
		{
			if (DepthRenderers == null)
			{
				DepthRenderers = new List<CustomDepthRenderer>();
			}
			DepthRenderers.Add(renderer);
		}
		
		public static void RemoveRenderer(CustomDepthRenderer renderer)
		{
			if (DepthRenderers == null)
			{
				return;
			}
			DepthRenderers.Remove(renderer);
		}
	}

}
