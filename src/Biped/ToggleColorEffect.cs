using UnityEngine;

namespace Biped
{
	/// <summary>
	/// Component with no members.
	/// </summary>
	public class ToggleColorEffect : MonoBehaviour
	{
	}
}
