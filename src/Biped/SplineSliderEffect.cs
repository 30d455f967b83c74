/*
 * Turns a SplineSlider's per-track sync state into sound, emission flashes and controller
 * vibration each frame, once the slider is initialised. Sound events play through the shared
 * SoundManager on slideSampleObj, which is moved to the average position of the attached limbs
 * before each event. Boolean tags remember what was already posted, so start sounds fire once per
 * episode, and stop sounds and brightness changes fire only on transitions.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Biped
{
	public class SplineSliderEffect : AOIBehaviour 
	{
		#region Const Settings
		[NonSerialized]
		public string slideButtonDownSampleName = "Play_SFX_FlyTrack_Engine_Start";
		[NonSerialized]
		public string slideStartSampleName = "Play_obj_magnetic_slider_lp";
		[NonSerialized]
		public string slideStopSampleName = "Stop_obj_magnetic_slider_lp";
		[NonSerialized]
		public string slideSpeedRTPCName = "magtrack_speed";
		#endregion

		#region Members
		[Header("Slide Sound")]
		public GameObject slideSampleObj;
		[NonSerialized]
		public SplineSlider slider;

		[Header("Flash")]
		public float flashBrightness = 1.5f;
		[NonSerialized]
		public List<SimpleDisplayEmissionColorFlash> emissionColorFlashList;

		[Header("Vibration")]
		public float vibrationIntensity = 0.1f;

		[NonSerialized]
		public bool buttonDownSampleEventPostTag = false;
		[NonSerialized]
		public bool slideSampleEventPostTag = false;
		[NonSerialized]
		public bool flashBrightnessTag = false;
		#endregion 

		#region Record
		[NonSerialized]
		public List<int> slideSegmendIndexRecordList = new List<int>();
		#endregion

		void Awake()
		{
			slider = GetComponent<SplineSlider>();

			foreach(var track in slider.trackInfoList)
			{
				// One record slot for each entry in trackInfoList, all starting at segment 0.
				slideSegmendIndexRecordList.Add(0);
			}

			emissionColorFlashList = new List<SimpleDisplayEmissionColorFlash>(GetComponentsInChildren<SimpleDisplayEmissionColorFlash>());
		}

		void Update()
		{
			if (!slider.IsInit())
				return;

			ButtonSoundUpdate();
			SlideSoundUpdate();
			FlashUpdate();
			VibrationUpdate();
		}

		void ButtonSoundUpdate()
		{
			if (!slider || !slideSampleObj)
				return;

			bool packageMoveTag = false;
			int attachedCount = 0;

			Vector3 getPackagePosSum = Vector3.zero;

			foreach(var track in slider.trackList)
			{
				// Counts tracks in STARTUP that carry at least one limb. The start sound fires
				// once when the first such track appears and can fire again only after none
				// remain.
				if (track.syncState != SplineSliderTrackState.STARTUP)
					continue;

				if (track.attachMat.limbList.Count == 0)
					continue;


				packageMoveTag = true;
				attachedCount++;
				getPackagePosSum += track.attachMat.transform.position;
			}

			if (packageMoveTag)
			{
				if(!buttonDownSampleEventPostTag)
				{
					// Average of the attached tracks' positions: two tracks at x 0 and x 2 place
					// the sound at x 1.
					slideSampleObj.transform.position = getPackagePosSum / attachedCount;
					MonoSingleton<SoundManager>.Instance.PlaySoundEffect(slideButtonDownSampleName, slideSampleObj);
					buttonDownSampleEventPostTag = true;
				}
			}
			else
			{
				buttonDownSampleEventPostTag = false;
			}
		}

		void SlideSoundUpdate()
		{
			if (!slider || !slideSampleObj)
				return;

			bool packageMoveTag = false;
			int attachedCount = 0;

			Vector3 getPackagePosSum = Vector3.zero;

			foreach(var track in slider.trackList)
			{
				if (track.syncState != SplineSliderTrackState.MOVE)
					continue;

				if (track.attachMat.limbList.Count == 0)
					continue;
				
				// Tracks whose current segment is marked invisible are left out of the sound, as
				// they are in VibrationUpdate.
				if (track.segmentInfoList[track.syncMoveSegmentIndex].invisibleTag)
					continue;


				packageMoveTag = true;
				attachedCount++;
				getPackagePosSum += track.attachMat.limbList[0].ragdoll.footPart.rigidbody.position;
			}

			//Effect
			if(!packageMoveTag)
			{
				// The stop event posts only if a start event was posted before it.
				if (slideSampleEventPostTag)
				{
					MonoSingleton<SoundManager>.Instance.PlaySoundEffect(slideStopSampleName, slideSampleObj);
					slideSampleEventPostTag = false;
				}
			}
			else
			{
				//Part 1. Move Obj 3d position
				slideSampleObj.transform.position = getPackagePosSum / attachedCount;

				//Part 3. Speed Progress
				MonoSingleton<SoundManager>.Instance.SetSoundRTPC(slideSpeedRTPCName, Mathf.Clamp01(slider.trackList[0].syncSlideSpeed), slideSampleObj);

				//Part 2. Play Event
				if (!slideSampleEventPostTag)
				{
					// The speed parameter above is set every frame from track 0's speed clamped to
					// 0..1, whichever track is moving; the loop start itself posts only once.
					MonoSingleton<SoundManager>.Instance.PlaySoundEffect(slideStartSampleName, slideSampleObj);
					slideSampleEventPostTag = true;
				}
			}
		}

		void FlashUpdate()
		{
			// Starts true, so with no tracks at all the slider counts as loaded; any single track
			// with no limbs turns it false.
			bool hasPackageTag = true;

			foreach(var track in slider.trackList)
			{
				if(track.attachMat.limbCount <= 0)
				{
					hasPackageTag = false;
					break;
				}
			}

			// Brightness changes only on a transition: once every track is loaded it sets
			// flashBrightness and flashes, and losing any limb sets it to 0.
			if(hasPackageTag != flashBrightnessTag)
			{
				if (hasPackageTag)
				{
					foreach (var emissionFlash in emissionColorFlashList)
					{
						emissionFlash.SetBrightness(flashBrightness);
						emissionFlash.Flash();
					}
				}
				else
				{
					foreach (var emissionFlash in emissionColorFlashList)
					{
						emissionFlash.SetBrightness(0f);
					}
				}


				flashBrightnessTag = hasPackageTag;
			}
		}

		void VibrationUpdate()
		{
			foreach(var track in slider.trackList)
			{
				if (track.syncState != SplineSliderTrackState.MOVE)
					continue;

				if (track.attachMat.limbList.Count == 0)
					continue;

				if (track.segmentInfoList[track.syncMoveSegmentIndex].invisibleTag)
					continue;

				// Called every frame for each moving, visible, loaded track, on the first attached
				// limb's creature.
				track.attachMat.limbList[0].creature.vibration.Vibrate(4, 0f, 4, vibrationIntensity, VibrationPriority.MEDIUM);
			}
		}

		void RecordUpdate()
		{
			// Indexes slideSegmendIndexRecordList by trackList position, so trackList must not be
			// longer than trackInfoList was in Awake.
			for (int i=0;i<slider.trackList.Count;++i)
			{
				slideSegmendIndexRecordList[i] = slider.trackList[i].syncMoveSegmentIndex;
			}
		}
	}
}
