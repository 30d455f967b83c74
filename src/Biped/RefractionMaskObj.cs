using UnityEngine;

namespace Biped
{
	/// <summary>
	/// Registers every MeshRenderer under this object with RefractionSystem while enabled.
	/// </summary>
	public class RefractionMaskObj : MonoBehaviour
	{

		void OnEnable()
		{
			var renderers = GetComponentsInChildren<MeshRenderer>();
			foreach (var r in renderers)
			{
				RefractionSystem.AddMaskMesh(r);
			}
		}
	
		void OnDisable()
		{
			// Child renderers are looked up again here, so a renderer added after OnEnable is also
			// passed to RemoveMaskMesh.
			var renderers = GetComponentsInChildren<MeshRenderer>();
			foreach (var r in renderers)
			{
				RefractionSystem.RemoveMaskMesh(r);
			}
		}
	}

}
