/*
 * Plays the gate-down sound once, a set delay after the child collider becomes disabled.
 * SoundUpdate runs before RecordUpdate each frame, so colEnabledTag still holds the previous
 * frame's collider state when the moment of disabling is stamped.
 */
using System;
using UnityEngine;

namespace Biped
{
	public class SluiceEffect : MonoBehaviour
	{
		#region Const Settings
		[Header("Sound")]
		public string sluiceDownSound = "Play_obj_Gate_Down";
		#endregion

		#region Members
		public float sluiceDownSoundDelayTime;

		[NonSerialized]
		public Collider col;
		#endregion

		#region Record
		[NonSerialized]
		public bool colEnabledTag = true;
		[NonSerialized]
		public float colEnabledTime;

		[NonSerialized]
		public bool sluiceDownSoundPlayTag;
		#endregion

		void Awake()
		{
			col = GetComponentInChildren<Collider>();
		}

		void Update()
		{
			SoundUpdate();
			RecordUpdate();
		}

		void SoundUpdate()
		{
			if (sluiceDownSoundPlayTag)
				return;

			if (!col)
				return;

			// Stamps the time on the first frame the collider is seen disabled; because
			// colEnabledTag starts true, a collider that is already disabled is stamped on the
			// first frame.
			if(!col.enabled && colEnabledTag)
			{
				colEnabledTime = TimeCounter.TotalTime;
			}

			if(!col.enabled && TimeCounter.TotalTime - colEnabledTime > sluiceDownSoundDelayTime)
			{
				MonoSingleton<SoundManager>.Instance.PlaySoundEffect(sluiceDownSound, gameObject);
				sluiceDownSoundPlayTag = true;
			}
		}

		void RecordUpdate()
		{
			if (!col)
				return;

			colEnabledTag = col.enabled;
		}
	}
}
