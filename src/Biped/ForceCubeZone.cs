/*
 * A box-shaped force zone. Awake records the parent rigidbody and gathers the non-trigger
 * colliders under the parent, plus the non-trigger colliders in extendColliderList, as the
 * colliders a zone raycast must hit. CalculateForceDirection points from a point toward the box:
 * at the nearest face, edge or corner when outside, and world down when inside. Every result is
 * scaled by inverseDirection.
 */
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
			// Reads base.transform.parent, so the zone object needs a parent.
			foreach (Collider collider in base.transform.parent.GetComponentsInChildren<Collider>())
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

		public override Vector3 CalculateForceDirection(Vector3 point)
		{
			// The offset is given in local space. TransformVector applies the box's rotation and
			// scale before the point is measured from the box centre.
			Vector3 offsetFromCentre = point - (base.transform.position + base.transform.TransformVector(offset));
			float alongRight = Vector3.Dot(offsetFromCentre, base.transform.right);
			float alongUp = Vector3.Dot(offsetFromCentre, base.transform.up);
			float alongForward = Vector3.Dot(offsetFromCentre, base.transform.forward);
			Vector3 faceOffset = Vector3.zero;
			int outsideAxisCount = 0;
			// Half-extents are measured along the local axes: length on right, height on up, width
			// on forward.
			if (alongRight > 0.5f * length || alongRight < -0.5f * length)
			{
				faceOffset += base.transform.right * 0.5f * length * Mathf.Sign(alongRight);
				outsideAxisCount++;
			}
			if (alongUp > 0.5f * height || alongUp < -0.5f * height)
			{
				faceOffset += base.transform.up * 0.5f * height * Mathf.Sign(alongUp);
				outsideAxisCount++;
			}
			if (alongForward > 0.5f * width || alongForward < -0.5f * width)
			{
				faceOffset += base.transform.forward * 0.5f * width * Mathf.Sign(alongForward);
				outsideAxisCount++;
			}
			if (outsideAxisCount >= 2)
			{
				// Outside on two or more axes: the face offsets are removed from the outside
				// components, and the negated result points toward that edge or corner. For
				// example, with a unit box and the point at local (1,1,0), faceOffset is
				// (0.5,0.5,0) and the direction is about (-0.707,-0.707,0).
				return -(offsetFromCentre - faceOffset).normalized * inverseDirection;
			}
			if (outsideAxisCount == 1)
			{
				// Outside on one axis: the direction points straight at that face. A point at
				// local (0,2,0) gives local down.
				return (-faceOffset).normalized * inverseDirection;
			}
			// Inside the box on all axes, the direction falls back to world down.
			return -Vector3.up * inverseDirection;
		}
	}
}
