/*
 * Shares one sound setup across child CollisionSoundEffect components and throttles their
 * playback. Awake pushes its hit sound name, matcher and threshold into each child and registers
 * itself as their group. Play then sounds only when delayTimer has finished and the target is not
 * in ignoreRbs, and restarts the timer after each sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class CollisionSoundGroupEffect : AOIBehaviour
	{
		public string hitSoundName = "";

		public GameObjectMatcher matcher = new GameObjectMatcher();

		public float hitVelocityThrelhold = 0.6f;

		public List<Rigidbody> ignoreRbs = new List<Rigidbody>();

		public List<PhycisMaterialSoundDescription> triggerInfo = new List<PhycisMaterialSoundDescription>();

		public FloatTimer delayTimer;

		private List<CollisionSoundEffect> soundEffects = new List<CollisionSoundEffect>();

		private void Awake()
		{
			CollisionSoundEffect[] childEffects = base.GetComponentsInChildren<CollisionSoundEffect>();
			for (int i = 0; i < childEffects.Length; i++)
			{
				CollisionSoundEffect collisionSoundEffect = childEffects[i];
				if (collisionSoundEffect)
				{
					collisionSoundEffect.hitSoundName = this.hitSoundName;
					collisionSoundEffect.matcher = this.matcher;
					collisionSoundEffect.hitVelocityThrelhold = this.hitVelocityThrelhold;
					collisionSoundEffect.groupEffect = this;
					this.soundEffects.Add(collisionSoundEffect);
				}
			}
		}

		/// <summary>
		/// Missing or destroyed rigidbodies are skipped. The cooldown is shared by the whole group,
		/// so two children hitting within the delay produce one sound.
		/// </summary>
		public void Play(Rigidbody souce, Rigidbody target, string triggerName)
		{
			if (!souce || !target)
			{
				return;
			}
			if (this.delayTimer.Finish && !this.ignoreRbs.Contains(target))
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(triggerName, souce.gameObject);
				this.delayTimer.Reset();
			}
		}

		private void Update()
		{
			// The timer is advanced by frame time, so the cooldown keeps running between hits.
			this.delayTimer.Tick(Time.deltaTime);
		}
	}
}
