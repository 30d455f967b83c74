/*
 * Scales an anchor by the target's depth in front of the main camera, so the anchor appears larger
 * when the target is near.
 */
using System;
using SRF;
using UnityEngine;


namespace Biped
{
	public class SimpleDisplayScaleCameraZoom : AOIBehaviour
	{
		[Header("Reference")]
		public Transform targetTrans;
		public Transform anchorTrans;

		[System.NonSerialized]
		bool scaleUpdateTag = true;

		[Header("Scale: Camera")]
		public float scaleCamMultiplierMin = 0.5f;
		public float scaleCamMultiplierMax = 1.0f;
		public float scaleCamDistMin = 16.0f;
		public float scaleCamDistMax = 24.0f;

		public void Update()
		{
			OnUpdate();
		}

		void OnUpdate()
		{
			ScaleUpdate();
		}

		void ScaleUpdate()
		{
			if (scaleUpdateTag == false) {
				return;
			}
			if (targetTrans == null || anchorTrans == null) {
				return;
			}
			if (Camera.main != null) {
				var cam = Camera.main;

				// Depth is measured along the camera's forward axis, not as a straight-line
				// distance.
				var dist = Vector3.Dot(targetTrans.position - cam.transform.position, cam.transform.forward);
				// With the defaults, depth 20 gives lerp 1 - (20 - 16) / 8 = 0.5 and scale 0.75. A
				// depth of 16 or less gives 1.0, and 24 or more gives 0.5.
				var lerp = 1.0f - Mathf.Clamp01((dist - scaleCamDistMin) / (scaleCamDistMax - scaleCamDistMin));
				var scale = Mathf.Lerp(scaleCamMultiplierMin, scaleCamMultiplierMax, lerp);
				anchorTrans.localScale = new Vector3(scale, scale, scale);
			}
		}

		public void SetScaleUpdateTag(bool b)
		{
			this.scaleUpdateTag = b;
		}

		public void SetTargetTransform(Transform t)
		{
			this.targetTrans = t;
		}
	}
}
