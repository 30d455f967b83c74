/*
 * Drives an anchor's scale from the fade state kept by SimpleDisplayFade. Each frame, the current
 * state and its elapsed time choose a ratio from the fade-in or fade-out curve. The ratio maps
 * between scaleFadeIn and scaleFadeOut, and the applied scale moves toward that target by at most
 * scaleStep. Work stops once the scale settles in SUSTAIN or SLEEP; Appear, Disappear and the two
 * setters restart it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SRF;
using UnityEngine;

namespace Biped
{
	public class SimpleDisplayScaleFade : SimpleDisplayFade
	{
		[Header("Scale")]
		public float scaleFadeIn = 0.0f;

		public float scaleFadeOut = 1.0f;

		[System.NonSerialized]
		public float scaleStep = 0.4f;

		[Header("Reference")]
		public Transform anchorTrans;

		public bool defaultAppear = true;

		[Header("Limit")]
		public bool axisXLimitTag;
		public bool axisYLimitTag;
		public bool axisZLimitTag;

		[System.NonSerialized]
		public Vector3 scaleBase = Vector3.zero;

		[System.NonSerialized]
		public bool scaleUpdatePendingTag = true;

		[System.NonSerialized]
		public float scaleRuntime = 1.0f;

		/// <summary>
		/// These transforms receive exactly the anchor's final scale, not a scale relative to their
		/// own starting scale.
		/// </summary>
		public List<Transform> batchSacle = new List<Transform>();

		[ReadOnly]
		public float curTargetScaleRatio = 1.0f;

		/// <summary>
		/// The last scale written; transforms are touched only when the new value differs from it
		/// by more than 0.001.
		/// </summary>
		float prevScale = 1.0f;

		public override void Init()
		{
			scaleBase = anchorTrans.localScale;
			base.Init();
		}

		// Update is called once per frame
		public void Update()
		{
			OnUpdate();
		}

		void OnUpdate()
		{
			StateUpdate();
			ScaleUpdate();
			TimeUpdate();
		}

		void ScaleUpdate()
		{
			if (updateTag == false) {
				return;
			}
			if (anchorTrans == null) {
				return;
			}
			if (scaleUpdatePendingTag == false) {
				return;
			}
			if (state == SimpleDisplayFadeState.FADEIN) {
				curTargetScaleRatio = fadeInCurve.Evaluate( Mathf.Clamp01( stateActiveTimes[(int)SimpleDisplayFadeState.FADEIN] / fadeInTime));
				
			} else if (state == SimpleDisplayFadeState.SUSTAIN) {
				curTargetScaleRatio = 1.0f;
				
			} else if (state == SimpleDisplayFadeState.FADEOUT) {
				curTargetScaleRatio = fadeOutCurve.Evaluate(Mathf.Clamp01(stateActiveTimes[(int)SimpleDisplayFadeState.FADEOUT] / fadeOutTime));
			} else {
				curTargetScaleRatio = 0.0f;
			}

			// LerpUnclamped lets curve values outside 0..1 overshoot. From scaleRuntime 1.0 toward
			// a target of 0.5 with step 0.4, the scale goes 0.6, then 0.5.
			var scaleTarget = Mathf.LerpUnclamped(scaleFadeIn, scaleFadeOut, curTargetScaleRatio);
			scaleRuntime = Mathf.MoveTowards(scaleRuntime, scaleTarget, scaleStep);
			if (Mathf.Abs(scaleRuntime - scaleTarget) < 0.001f) {
				// Only these resting states clear the pending flag. During a fade the target keeps
				// moving, so updating goes on.
				if (state == SimpleDisplayFadeState.SUSTAIN || state == SimpleDisplayFadeState.SLEEP) {
					scaleRuntime = scaleTarget;
					scaleUpdatePendingTag = false;
				}
			}
			if (Mathf.Abs(prevScale - scaleRuntime) > 0.001f) {

				// A limited axis uses 1.0 instead of scaleRuntime and so keeps its base scale.
				var finalScale = new Vector3((axisXLimitTag ? 1.0f : scaleRuntime) * scaleBase.x, (axisYLimitTag ? 1.0f : scaleRuntime) * scaleBase.y, (axisZLimitTag ? 1.0f : scaleRuntime) * scaleBase.z);
				anchorTrans.localScale = finalScale;
				for (var i = 0; i < batchSacle.Count; ++i) {
					batchSacle[i].localScale = finalScale;
				}

				prevScale = scaleRuntime;
			}
		}

		public override void Appear()
		{
			base.Appear();
			scaleUpdatePendingTag = true;
		}

		public override void Disappear()
		{
			base.Disappear();
			scaleUpdatePendingTag = true;
		}

		public void SetScaleFadeIn(float targetScaleFadeIn)
		{
			this.scaleFadeIn = Mathf.Max(0.0f, targetScaleFadeIn);
			scaleUpdatePendingTag = true;
		}

		public void SetScaleFadeOut(float targetScaleFadeOut)
		{
			this.scaleFadeOut = Mathf.Max(0.0f, targetScaleFadeOut);
			scaleUpdatePendingTag = true;
		}
	}
}
