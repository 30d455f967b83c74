using UnityEngine;

namespace Biped
{
	public class ForceCubeZone : global::Biped.ForceZone
	{
		public float length = 1f;
		public float height = 1f;
		public float width = 1f;
		public Vector3 offset = Vector3.zero;

		private void Awake()
		{
			rig = base.transform.GetComponentInParent<Rigidbody>();
			colliderList = new System.Collections.Generic.List<Collider>();
			Collider[] componentsInChildren = base.transform.parent.GetComponentsInChildren<Collider>();
			foreach (Collider collider in componentsInChildren)
			{
				if (!collider.isTrigger)
				{
					colliderList.Add(collider);
				}
			}
			foreach (Collider extendCollider in extendColliderList)
			{
				if (!extendCollider.isTrigger)
				{
					colliderList.Add(extendCollider);
				}
			}
		}

		/// <summary>
		/// Returns a direction that pulls the point toward the box centred at offset. Inside the
		/// box the result is world down.
		/// </summary>
		public override Vector3 CalculateForceDirection(Vector3 point)
		{
			Vector3 vector = point - (base.transform.position + base.transform.TransformVector(offset));
			float num = Vector3.Dot(vector, base.transform.right);
			float num2 = Vector3.Dot(vector, base.transform.up);
			float num3 = Vector3.Dot(vector, base.transform.forward);
			Vector3 zero = Vector3.zero;
			int num4 = 0;
			// Counts the axes on which the point lies outside the half-extent; the clamp
			// accumulates the matching face offsets.
			if (num > 0.5f * length || num < -0.5f * length)
			{
				zero += base.transform.right * 0.5f * length * Mathf.Sign(num);
				num4++;
			}
			if (num2 > 0.5f * height || num2 < -0.5f * height)
			{
				zero += base.transform.up * 0.5f * height * Mathf.Sign(num2);
				num4++;
			}
			if (num3 > 0.5f * width || num3 < -0.5f * width)
			{
				zero += base.transform.forward * 0.5f * width * Mathf.Sign(num3);
				num4++;
			}
			// Outside on two or more axes, the pull is toward the nearest edge or corner. With
			// length and height 2 and the point at (2,2,0), the pull points toward (1,1,0).
			if (num4 >= 2)
			{
				return -(vector - zero).normalized * inverseDirection;
			}
			if (num4 == 1)
			{
				// Outside on one axis only, the pull is straight toward that face's normal.
				return (-zero).normalized * inverseDirection;
			}
			return -Vector3.up * inverseDirection;
		}
	}
}
