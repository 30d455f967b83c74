/*
 * A component whose only method, Init, does nothing.
 */
using UnityEngine;

namespace Biped
{
	public class NPCRoot : MonoBehaviour
	{
		public void Init()
		{
		}
	}

}
