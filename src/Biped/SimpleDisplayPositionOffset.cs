/*
 * Makes an anchor follow a target at a fixed offset. Each frame the anchor covers 80% of the
 * remaining distance, while SetTargetTransform snaps it into place at once.
 */
using System;
using SRF;
using UnityEngine;


namespace Biped
{
	public class SimpleDisplayPositionOffset : AOIBehaviour
	{
		[Header("Reference")]
		public Transform targetTrans;
		public Transform anchorTrans;

		[Header("Position")]
		public bool offsetInWorldSpaceTag;
		public Vector3 offset = Vector3.zero;

		[System.NonSerialized]
		public float positionLerp = 0.8f;

		[System.NonSerialized]
		bool positionUpdateTag = true;

		void Update()
		{
			OnUpdate();
		}
		void OnUpdate()
		{
			PositionUpdate();
		}

		void PositionUpdate()
		{
			// As in the camera-offset version, this check honours positionUpdateTag, so
			// SetPositionUpdateTag(false) pauses following here.
			if (!positionUpdateTag || anchorTrans == null || targetTrans == null) {
				return;
			}
			var targetPoint = GetTargetPosition();
			var posNow = Vector3.Lerp(anchorTrans.position, targetPoint, positionLerp);
			anchorTrans.position = posNow;
			
		}

		public void SetPositionUpdateTag(bool b)
		{
			this.positionUpdateTag = b;
		}

		public void SetTargetTransform(Transform t)
		{
			this.targetTrans = t;
			anchorTrans.position = GetTargetPosition();
		}

		Vector3 GetTargetPosition()
		{
			// With the tag off, the offset is in the target's local space and turns and scales
			// with it: a target scaled by 2 with offset (0,1,0) and no rotation puts the anchor 2
			// units above it. With the tag on, the offset is added in world units.
			if (offsetInWorldSpaceTag == false) {
				return targetTrans.transform.localToWorldMatrix.MultiplyPoint(offset);
			}
			return targetTrans.transform.position + offset;

		}
	}
}
