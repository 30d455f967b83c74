/*
 * Plays a short scale pulse on an anchor each time Tremble is called. For scaleTrembleTime
 * seconds, the scale is the base from Awake times a factor lerped from 1 to scaleTrembleMultiplier
 * by the curve. When the time runs out, the pending flag clears and the last scale written stays
 * in place.
 */
using System;
using SRF;
using UnityEngine;


namespace Biped
{
	public class SimpleDisplayScaleTremble : MonoBehaviour
	{
		public Transform anchorTrans;

		[Header("Limit")]
		public bool axisXLimitTag;
		public bool axisYLimitTag;
		public bool axisZLimitTag;


		[System.NonSerialized]
		bool scaleUpdateTag = true;

		[Header("Tremble")]
		public AnimationCurve scaleTrembleCurve = new AnimationCurve();


		public float scaleTrembleTime = 0.12f;
		public float scaleTrembleMultiplier = 1.25f;

		[System.NonSerialized]
		Vector3 scaleBase = Vector3.zero;
		[System.NonSerialized]
		bool scaleUpdatePendingTag;
		[System.NonSerialized]
		float scaleTrembleTimeRuntime;

		void Awake()
		{
			scaleBase = anchorTrans.localScale;
		}

		void Update()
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
			if (anchorTrans == null) {
				return;
			}
			if (scaleUpdatePendingTag == false) {
				return;
			}

			var scaleMultiplier = 1.0f;
			if (scaleTrembleTimeRuntime < scaleTrembleTime) {
				scaleTrembleTimeRuntime += Time.deltaTime;
				// Time is added before dividing, so the last frame can push lerp past 1: with 0.12
				// s and 0.05 s frames, lerp is about 0.42, 0.83, then 1.25.
				var lerp = scaleTrembleTimeRuntime / scaleTrembleTime;
				scaleMultiplier = Mathf.Lerp(1.0f, scaleTrembleMultiplier, scaleTrembleCurve.Evaluate(lerp));
				if (scaleTrembleTimeRuntime >= scaleTrembleTime) {
					scaleUpdatePendingTag = false;
				}
			}

			var scale = scaleMultiplier;

			// A limited axis stays at its base scale.
			anchorTrans.localScale = new Vector3((axisXLimitTag ? 1.0f : scale) * scaleBase.x, (axisYLimitTag ? 1.0f : scale) * scaleBase.y, (axisZLimitTag ? 1.0f : scale) * scaleBase.z);

		}

		public void SetScaleUpdateTag(bool b)
		{
			scaleUpdateTag = b;
		}

		public void Tremble()
		{
			scaleUpdatePendingTag = true;
			scaleTrembleTimeRuntime = 0.0f;

		}
	}
}
