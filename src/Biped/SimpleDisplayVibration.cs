/*
 * Jitters a list of transforms around the local positions captured at Awake, for a countdown
 * counted in frames. It can also ask every input vibration component to rumble the controller. The
 * starting intensity and countdown come from the inspector fields, and the setters retune or
 * restart a shake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
	public class SimpleDisplayVibration : AOIBehaviour
	{
		public List<Transform> transList = new List<Transform>();

		public float startVibrationIntensity = 0.02f;

		public bool freezeXPositionTag;
		public bool freezeYPositionTag;
		public bool freezeZPositionTag;

		public int startVibrationFrameCountdown;

		[System.NonSerialized]
		public float vibrationIntensity = 0.0f;

		[System.NonSerialized]
		public int vibrationFrameCountdown;

		[System.NonSerialized]
		List<Vector3> positionBaseList;


		//控制手柄震动
		//时间
		public int leftMotorFrame = 5;
		//强度
		public float leftMotorIntensity = 1;
		//时间
		public int rightMotorFrame = 5;
		//强度
		public float rightMotorIntensity = 1;
		public bool stickVibration = false;

		void Awake()
		{
			OnAwake();
		}

		void OnAwake()
		{
			vibrationIntensity = startVibrationIntensity;
			vibrationFrameCountdown = startVibrationFrameCountdown;
			positionBaseList = new List<Vector3>();
			foreach (var trans in transList) {
				positionBaseList.Add(trans != null ? trans.localPosition : Vector3.zero);
			}
		}

		void Update()
		{
			VibrateUpdate();

		}

		void VibrateUpdate()
		{
			if (vibrationFrameCountdown <= 0) {
				return;
			}
			// The countdown drops before a direction is chosen. A countdown of 3 therefore gives
			// two shaking frames, then one frame where every transform returns to its base
			// position.
			vibrationFrameCountdown--;
			for (var i = 0; i < transList.Count; ++i) {
				var v = Vector3.zero;
				if (vibrationFrameCountdown > 0) {
					v = UnityEngine.Random.onUnitSphere;
					if (freezeXPositionTag) {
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
				// The distance is uniform between 0 and vibrationIntensity along the chosen
				// direction, which is zero on the final frame.
				var v2 = v * UnityEngine.Random.Range(0f, vibrationIntensity);
				// positionBaseList keeps one entry per transList slot, so its indices line up with
				// transList; empty slots are skipped.
				if (transList[i] == null) {
					continue;
				}
				transList[i].localPosition = positionBaseList[i] + v2;
			}

            // Rumble is requested on every frame that starts with a positive countdown, including
            // the final resetting frame. It goes to all InputVibration components at MEDIUM
            // priority.
            if (stickVibration)
            {
				ECS.EntityComponentIterator ecms = ECS.Current.GetComponentIterator(EntityComponentType.ECT_InputVibration);
				while (ecms.MoveNext())
				{
					(ecms.Current as InputVibration).Vibrate(
						leftMotorFrame, leftMotorIntensity,
						rightMotorFrame, rightMotorIntensity,
						VibrationPriority.MEDIUM);
				}
			}
			
		}

		public void SetVibrationIntensity(float intensity)
		{
			vibrationIntensity = intensity;
		}

		public void SetVibrationFrameCountdown(int countdown)
		{
			vibrationFrameCountdown = countdown;
		}
	}
}
