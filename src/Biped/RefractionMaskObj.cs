using UnityEngine;

namespace Biped
{
	/// <summary>
	/// Registers every MeshRenderer under this object with RefractionSystem while enabled.
	/// </summary>
	public class RefractionMaskObj : MonoBehaviour
	{
		MeshRenderer[] renderers;

		void OnEnable()
		{
			renderers = GetComponentsInChildren<MeshRenderer>();
			foreach (var r in renderers)
			{
				RefractionSystem.AddMaskMesh(r);
			}
		}
	
		void OnDisable()
		{
			// The renderers registered in OnEnable are removed, even those since deactivated or destroyed.
			foreach (var r in renderers)
			{
				RefractionSystem.RemoveMaskMesh(r);
			}
		}
	}

}
