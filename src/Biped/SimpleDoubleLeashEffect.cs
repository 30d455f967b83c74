/*
 * Drives the per-frame visuals and swing audio for a double leash. It finds one graphics transform
 * per rope segment and stretches each one to match that segment's physics gap. It plays a swing
 * sound and sets a speed RTPC from the synced swing values that SimpleDoubleLeash keeps in its
 * infos array. Update runs the steps in a fixed order: segment visuals start only after the
 * transform lookup succeeds, and sound also waits for the leash's own initializeTag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Biped
{
	public class SimpleDoubleLeashEffect : MonoBehaviour
	{
		[NonSerialized]
		public SimpleDoubleLeash leash;

		[NonSerialized]
		public SimpleRope rope;

		[NonSerialized]
		public List<Transform> segmentTransList;

		[NonSerialized]
		public bool initializeTag;

		[NonSerialized]
		[Header("Swing Sound")]
		public string swingBoySound = "Play_Ono_Aku_Swing";

		[NonSerialized]
		public string swingGirlSound = "Play_Ono_Sila_Swing";

		[NonSerialized]
		public string swingSpeedRTPC = "Swing_Angle";

		[NonSerialized]
		public int swingSoundTriggerNumber = 3;

		[NonSerialized]
		public float swingSoundDotThresholdMin = -1f;

		[NonSerialized]
		public float swingSoundDotThresholdMax = -0.9f;

		[NonSerialized]
		public float swingSoundExtendRatioThreshold = 0.98f;

		[NonSerialized]
		public float swingSoundCooldownTime = 1f;

		[NonSerialized]
		public float swingSoundSpeedThresholdMin = 4.8f;

		[NonSerialized]
		public float swingSoundSpeedThresholdMax = 7.2f;

		/// <summary>
		/// TimeCounter.TotalTime of the last counted swing. The cooldown is measured from here, and
		/// every counted swing refreshes it, whether or not that swing played a sound.
		/// </summary>
		[NonSerialized]
		public float swingSoundPlayTime;

		/// <summary>
		/// Smoothed RTPC value, held as one value shared by every entry of leash.infos.
		/// </summary>
		[NonSerialized]
		public float swingSoundSpeedRatio;

		[NonSerialized]
		public float swingSoundSpeedRatioStep = 0.12f;

		/// <summary>
		/// Counts qualifying swings since the last sound. With swingSoundTriggerNumber 3 it goes 1,
		/// 2, 3, 4, and the fifth qualifying swing plays the sound and resets it to 0.
		/// </summary>
		[NonSerialized]
		public int swingSoundTriggerCount;

		/// <summary>
		/// Captured once when the field is initialised, so later changes to Physics.gravity are not
		/// picked up.
		/// </summary>
		[NonSerialized]
		public Vector3 gravityDirection = Physics.gravity.normalized;

		private void Awake()
		{
			leash = GetComponent<SimpleDoubleLeash>();
			rope = GetComponent<SimpleRope>();
		}

		private void Update()
		{
			InitializeUpdate();
			SegmentUpdate();
			SwingSoundUpdate();
		}

		private void InitializeUpdate()
		{
			// Returns early until the rope has segments. Because initializeTag is set only after
			// the Graphics child is found, the lookup is retried every frame until then.
			if (initializeTag || !rope || rope.segmentList.Count <= 0)
			{
				return;
			}
			Transform graphicsTrans = base.transform.Find("Graphics");
			if (graphicsTrans)
			{
				Transform segmentGroupTrans = graphicsTrans.Find("SegmentGroup");
				segmentTransList = new List<Transform>();
				for (int i = 0; i < rope.segmentList.Count; i++)
				{
					// Child names use a 1-based index, so rope segment 0 maps to "Segment
					// (1)/Segment". The list order must match rope.segmentList for SegmentUpdate's
					// index pairing.
					segmentTransList.Add(segmentGroupTrans.Find("Segment (" + (i + 1) + ")").Find("Segment"));
				}
				initializeTag = true;
			}
		}

		private void SegmentUpdate()
		{
			if (initializeTag)
			{
				for (int i = 0; i < segmentTransList.Count; i++)
				{
					// Visual length is the capsule plus the segment's gap, never shorter than the
					// capsule diameter. Example: height 1, gap 0.2, radius 0.3 gives max(1.2, 0.6)
					// = 1.2, an offset of capsuleCenter + 0.1, and a z scale of 1 + 2·0.2/1 = 1.4.
					float length = Mathf.Max(rope.capsuleHeight + rope.segmentList[i].gap, rope.capsuleRadius * 2f);
					float offset = rope.capsuleCenter + 0.5f * (length - rope.capsuleHeight);
					segmentTransList[i].localPosition = new Vector3(0f, offset, 0f);
					segmentTransList[i].localScale = new Vector3(0.5f, 0.5f, 1f + 2f * (length - rope.capsuleHeight) / rope.capsuleHeight);
				}
			}
		}

		private void SwingSoundUpdate()
		{
			if (!initializeTag || !leash.initializeTag)
			{
				return;
			}
			for (int i = 0; i < leash.infos.Length; i++)
			{
				float speedRatio;
				// Only a fully extended swing (ratio above 0.98) with the actor's gravity force
				// nearly aligned to gravity counts. Any other case drives the target RTPC to 0.
				if (leash.infos[i].syncSwingTag && leash.infos[i].syncSwingExtendRatio > swingSoundExtendRatioThreshold && leash.infos[i].syncSwingActorGravityRatio >= 0.98f)
				{
					// Maps the tangential speed onto 0..1 between 4.8 and 7.2. Example: a speed of
					// 6.0 gives (6.0 − 4.8) / 2.4 = 0.5, and speeds of 4.8 or below give 0.
					speedRatio = Mathf.Clamp01((Vector3.Dot(leash.infos[i].syncSwingVelocity, leash.infos[i].syncSwingTangentDirection) - swingSoundSpeedThresholdMin) / (swingSoundSpeedThresholdMax - swingSoundSpeedThresholdMin));
					if (TimeCounter.TotalTime - swingSoundPlayTime > swingSoundCooldownTime)
					{
						float gravityDot = Vector3.Dot(leash.infos[i].syncSwingTangentDirection, gravityDirection);
						// Accepts tangents pointing almost straight against gravity (dot strictly
						// between −1 and −0.9), that is, the swing is heading upward.
						if (gravityDot > swingSoundDotThresholdMin && gravityDot < swingSoundDotThresholdMax && speedRatio > 0f)
						{
							if (swingSoundTriggerCount > swingSoundTriggerNumber)
							{
								swingSoundTriggerCount = 0;
								MonoSingleton<SoundManager>.Instance.PlaySoundEffect((leash.infos[i].creature.playerGender == PlayerGender.PG_Boy) ? swingBoySound : swingGirlSound, leash.infos[i].creature.core.coreRig.gameObject);
								swingSoundSpeedRatio = speedRatio;
								swingSoundPlayTime = TimeCounter.TotalTime;
							}
							else
							{
								swingSoundTriggerCount++;
								swingSoundSpeedRatio = speedRatio;
								swingSoundPlayTime = TimeCounter.TotalTime;
							}
						}
					}
				}
				else
				{
					speedRatio = 0f;
				}
				// Eases the shared RTPC toward the target by at most 0.12 per frame. Going from 0
				// to 0.5 takes five frames (0.12·4 = 0.48, then 0.5).
				if (Mathf.Abs(swingSoundSpeedRatio - speedRatio) > 0.001f)
				{
					swingSoundSpeedRatio = Mathf.MoveTowards(swingSoundSpeedRatio, speedRatio, swingSoundSpeedRatioStep);
					MonoSingleton<SoundManager>.Instance.SetSoundRTPC(swingSpeedRTPC, swingSoundSpeedRatio, leash.infos[i].creature.core.coreRig.gameObject);
				}
			}
		}
	}
}
