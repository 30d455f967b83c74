/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Biped
{
	public class ColliderDefaultLayerChecker : MonoBehaviour
	{

	}
}
