/*
 * Stores a pose relative to its own transform: a position in local space, Euler angles read as
 * local or world depending on worldEulerTag, and a scale used as it is. worldPosition converts
 * through the object's matrices, while the worldRotation setter always stores a rotation relative
 * to the transform.
 */
using UnityEngine;

namespace Biped
{
	public class SimpleMoveTransform : MonoBehaviour
	{
		public Vector3 position = Vector3.zero;
		public Vector3 eulerAngle = Vector3.zero;
		public Vector3 scale = Vector3.one;

		public bool worldEulerTag;

		public Vector3 worldPosition
		{
			get
			{
				return transform.localToWorldMatrix.MultiplyPoint(position);
			}
			set
			{
				position = transform.worldToLocalMatrix.MultiplyPoint(value);
			}
		}

		public Quaternion rotation
		{
			get
			{
				return Quaternion.Euler(eulerAngle);
			}
		}
		public Quaternion worldRotation
		{
			get
			{
				if (worldEulerTag) { return Quaternion.Euler(eulerAngle); }
				else { return transform.rotation * Quaternion.Euler(eulerAngle); }
			}
			set
			{
				eulerAngle = (Quaternion.Inverse(transform.rotation) * value).eulerAngles;
			}
		}


	}
}
