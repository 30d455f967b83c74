/*
 * Publishes this object's world position through the static AvatarPreview.position when it wakes.
 */
using UnityEngine;
namespace Biped
{
	public class AvatarPreviewPosition : MonoBehaviour
	{
		void Awake()
		{
			AvatarPreview.position = transform.position;
		}
	}
}
