/*
 * Gathers the MeshRenderers under this object in Awake and registers itself with OutlineSystem
 * while enabled.
 */
using UnityEngine;

namespace Biped
{
	public class OutlineRenderer : MonoBehaviour
	{
		[System.NonSerialized]
		public MeshRenderer[] renderers;

		private void Awake()
		{
			renderers = GetComponentsInChildren<MeshRenderer>();
		}
		
		public void OnEnable()
		{
			OutlineSystem.AddRenderer(this);
		}
	
		public void OnDisable()
		{
			OutlineSystem.RemoveRenderer(this);
		}
	}
}
