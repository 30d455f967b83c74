/*
 * Shakes an anchor's local position around the value it had at Awake, for a countdown in seconds.
 * SetVibrationTimeCountdown starts a shake. Each Update then picks a random direction, removes the
 * frozen axes and scales the direction by a random amount up to the intensity.
 */
using System;
using SRF;
using UnityEngine;


namespace Biped
{
	public class SimpleDisplayPositionVibration : MonoBehaviour
	{
		public Transform anchorTrans;

		[Header("Limit")]
		public bool freezeXPositionTag;
		public bool freezeYPositionTag;
		public bool freezeZPositionTag;

		[Header("Vibrate")]
		public float vibrationIntensity = 0.0f;

		[System.NonSerialized]
		bool vibrationUpdateTag = true;

		[System.NonSerialized]
		bool vibrationFinishedTag = true;

		[System.NonSerialized]
		float vibrationTimeCountdown;

		[System.NonSerialized]
		Vector3 anchorPositionBase = Vector3.zero;

		void Awake()
		{
			OnAwake();
		}

		void OnAwake()
		{
			if (anchorTrans != null) {
				anchorPositionBase = anchorTrans.localPosition;
			}
		}

		void Update()
		{
			VibrateUpdate();
		}

		void VibrateUpdate()
		{
			if (vibrationUpdateTag == false) {
				return;
			}
			if (vibrationFinishedTag) {
				return;
			}
			vibrationTimeCountdown -= Time.deltaTime;
			// On the frame the countdown runs out, the offset is zero, so the anchor returns to
			// its base position before the shake stops.
			if (vibrationTimeCountdown <= 0.0f) {
				vibrationFinishedTag = true;
			}
			var v = Vector3.zero;
			if (vibrationTimeCountdown > 0.0f) {
				v = UnityEngine.Random.onUnitSphere;
				if (freezeXPositionTag) {
					// Projecting onto a plane removes a frozen axis: with Y frozen, (0.6, 0.8, 0)
					// becomes (0.6, 0, 0) and normalizes to (1, 0, 0). With all three frozen, the
					// vector is zero and the anchor stays at its base.
					v = Vector3.ProjectOnPlane(v, Vector3.right);
				}
				if (freezeYPositionTag) {
					v = Vector3.ProjectOnPlane(v, Vector3.up);
				}
				if (freezeZPositionTag) {
					v = Vector3.ProjectOnPlane(v, Vector3.forward);
				}
				v = v.normalized;
			}
			var shakeOffset = v * UnityEngine.Random.Range(0f, vibrationIntensity);
			anchorTrans.localPosition = anchorPositionBase + shakeOffset;
		}

		public void SetVibrationUpdateTag(bool b)
		{
			vibrationUpdateTag = b;
		}

		public void SetVibrationIntensity(float intensity)
		{
			vibrationIntensity = intensity;
		}

		public void SetVibrationTimeCountdown(float timeCountdown)
		{
			vibrationTimeCountdown = timeCountdown;
			// A countdown of zero or less marks the shake finished at once without moving the
			// anchor.
			vibrationFinishedTag = timeCountdown <= 0.0f;
		}
	}
}
