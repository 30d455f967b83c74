/*
 * Keeps an anchor at the target's screen position plus a pixel offset, as seen by the first camera
 * in the global CameraConfig. Each Update moves the anchor 80% of the remaining way to that point,
 * while SetTargetTransform jumps straight there. SetPositionUpdateTag(false) stops the following.
 */
using System;
using SRF;
using UnityEngine;


namespace Biped
{
	public class SimpleDisplayPositionCameraOffset : MonoBehaviour
	{
		[Header("Reference")]
		public Transform targetTrans;
		public Transform anchorTrans;

		[Header("Position")]
		public Vector2 positionPixelOffset = Vector2.zero;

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
			if (anchorTrans == null || targetTrans == null || positionUpdateTag == false) {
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
			var mainCameraConfig = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
			// With no registered camera the target point is Vector3.zero, so the anchor eases
			// toward the origin.
			var cam = mainCameraConfig.cameras.Count > 0 ? mainCameraConfig.cameras[0].thisCamera : null;
			if (cam != null) {
				var screenPoint = cam.WorldToScreenPoint(targetTrans.position);
				// x and y are screen pixels from WorldToScreenPoint shifted by
				// positionPixelOffset; z is always 0.
				return new Vector3(screenPoint.x + positionPixelOffset.x, screenPoint.y + positionPixelOffset.y, 0.0f);
			}
			return Vector3.zero;
		}
	}
}
