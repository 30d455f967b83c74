/*
 * Draws registered objects a second time after the camera's lighting pass, with an outline
 * material and optionally an occlusion material. OutlineRenderer components join a static list
 * shared by all instances. Each frame OnPreRender clears and refills two command buffers from that
 * list, and the camera runs both at AfterLighting. Below quality level 2 the component removes
 * itself in Awake and leaves both buffers null, which the methods that use the buffers check for.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;


namespace Biped
{
	public class OutlineSystem : MonoBehaviour
	{
		private CommandBuffer outlineCmd;
		private CommandBuffer occlusionCmd;
	
		public Material outlineMaterial;
		public bool occlusionEffect;
		/// <summary>
		/// Sent to the occlusion material as _OcclusionColor each time its buffer is rebuilt.
		/// </summary>
		public Color occlusionColor = Color.black;
		public Material occlusionMaterial;
	
	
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

		#region Static
		/// <summary>
		/// Shared by all instances. OnDestroy of any instance empties it, and a renderer returns
		/// only when its OnEnable runs again.
		/// </summary>
		private static List<OutlineRenderer> OutlineRenderers = new List<OutlineRenderer>();
		private static List<MeshRenderer> OutlineMeshRenderer = new List<MeshRenderer>();

		private static bool needUpdate = false;

		private static bool needRebuildPass = false;
		#endregion

		private void Awake()
		{
			// On this path the buffers are never created and stay null, which the checks in
			// OnEnable, OnDisable and the Construct methods handle.
			if (QualitySettings.GetQualityLevel() < 2)
			{
				Destroy(this);
				return;
			}
			outlineCmd = new CommandBuffer();
			outlineCmd.name = "OutlineCmd";
			
			occlusionCmd = new CommandBuffer();
			occlusionCmd.name = "OcclusionCmd";
			// Occlusion stays off when no material is assigned, so ConstructOcclusionCmd never
			// sets a colour on a null material.
			occlusionEffect = occlusionEffect && occlusionMaterial != null;
		}
	
		public void OnEnable()
		{
			if (Cam)
			{
				if (outlineCmd != null)
				{
					Cam.AddCommandBuffer(CameraEvent.AfterLighting, outlineCmd);
				}
				if (occlusionCmd != null)
				{
					Cam.AddCommandBuffer(CameraEvent.AfterLighting, occlusionCmd);
				}
			}
		}
	
		public void OnDisable()
		{
			if (Cam)
			{
				if (outlineCmd != null)
				{
					Cam.RemoveCommandBuffer(CameraEvent.AfterLighting, outlineCmd);
				}
				if (occlusionCmd != null)
				{
					Cam.RemoveCommandBuffer(CameraEvent.AfterLighting, occlusionCmd);
				}
			}
		}

		public void OnDestroy()
		{
			OutlineRenderers.Clear();
			OutlineMeshRenderer.Clear();
			needUpdate = false;
		}
	
		public void OutlineEffectGenerate(CommandBuffer cmd, Material mat, int passID)
		{
			if (OutlineRenderers == null || OutlineRenderers.Count == 0)
			{
				return;
			}

			for (int k = 0; k < OutlineRenderers.Count; k++)
			{
				var oRenderer = OutlineRenderers[k];
				for (int i = 0; i < oRenderer.renderers.Length; i++)
				{
					MeshRenderer r = oRenderer.renderers[i];
					if (r != null)
					{
						MeshFilter meshFilter = r.GetComponent<MeshFilter>();
						// One draw per submesh with the given pass, so a renderer whose mesh has 2
						// submeshes gets 2 draws.
						for (int j = 0; j < meshFilter.sharedMesh.subMeshCount; j++)
						{
							cmd.DrawRenderer(r, mat, j, passID);
						}
					}
				}
			}
		}

		public void OcclusionEffectGenerate(CommandBuffer cmd, Material mat, int stencilPassID, int passID)
		{
			if (OutlineRenderers == null || OutlineRenderers.Count == 0)
			{
				return;
			}

			for (int k = 0; k < OutlineRenderers.Count; k++)
			{
				var oRenderer = OutlineRenderers[k];
				for (int i = 0; i < oRenderer.renderers.Length; i++)
				{
					MeshRenderer r = oRenderer.renderers[i];
					if (r != null)
					{
						MeshFilter meshFilter = r.GetComponent<MeshFilter>();
						for (int j = 0; j < meshFilter.sharedMesh.subMeshCount; j++)
						{
							cmd.DrawRenderer(r, mat, j, stencilPassID);
						}
					}
				}
			}
		
			// Because this loop starts only after the first has finished, every passID draw comes
			// after all the stencilPassID draws. Merging the two loops would interleave the passes
			// renderer by renderer.
			for (int k = 0; k < OutlineRenderers.Count; k++)
			{
				var oRenderer = OutlineRenderers[k];
				for (int i = 0; i < oRenderer.renderers.Length; i++)
				{
					MeshRenderer r = oRenderer.renderers[i];
					if (r != null)
					{
						MeshFilter meshFilter = r.GetComponent<MeshFilter>();
						for (int j = 0; j < meshFilter.sharedMesh.subMeshCount; j++)
						{
							cmd.DrawRenderer(r, mat, j, passID);
						}
					}
				}
			}
		}

	
	
		private void CollectMeshRenderer()
		{
			OutlineMeshRenderer.Clear();
			for (int i = 0; i < OutlineRenderers.Count; i++)
			{
				OutlineRenderer outlineRender = OutlineRenderers[i];
				for (int j = 0; j < outlineRender.renderers.Length; j++)
				{
					MeshRenderer renderer = outlineRender.renderers[j];
					if (renderer != null)
					{
						OutlineMeshRenderer.Add(renderer);
					}
				}
			}
			needRebuildPass = true;
		}
	
		void ConstructOutlineCmd()
		{
			if (outlineCmd == null)
			{
				return;
			}
			outlineCmd.Clear();

			// Draws every registered submesh with pass 0 of the outline material.
			OutlineEffectGenerate(outlineCmd, outlineMaterial, 0);
		}
	
		void ConstructOcclusionCmd()
		{
			if (occlusionCmd == null || !occlusionEffect)
			{
				return;
			}
			occlusionCmd.Clear();

			occlusionMaterial.SetColor("_OcclusionColor", occlusionColor);
			// Pass 0 is given as the stencil pass and pass 1 as the following pass.
			OcclusionEffectGenerate(occlusionCmd, occlusionMaterial, 0, 1);
		}
	
		/// <summary>
		/// There is no duplicate check: a renderer added twice is drawn twice, and List.Remove
		/// takes out only one entry per call.
		/// </summary>
		public static void AddRenderer(OutlineRenderer renderer)
		{
			if (OutlineRenderers == null)
			{
				OutlineRenderers = new List<OutlineRenderer>();
			}
			OutlineRenderers.Add(renderer);
			needUpdate = true;
		}

		public static void RemoveRenderer(OutlineRenderer renderer)
		{
			if (OutlineRenderers == null)
			{
				return;
			}
			OutlineRenderers.Remove(renderer);
			needUpdate = true;
		}
	
		/// <summary>
		/// Rebuilt before every render, so the buffers follow the registry as renderers are enabled
		/// and disabled.
		/// </summary>
		public void OnPreRender()
		{
			ConstructOutlineCmd();
			ConstructOcclusionCmd();
		}
	}
}
