/*
 * Plays a hit sound when this body collides hard enough, and replicates that event to
 * non-authoritative peers. On the authority, a collision is filtered by matcher, relative speed
 * and optional contact collider. A passing hit plays the sound and records the tick and the other
 * collider's global index. CaptureState sends those two ints, and RecvState or ApplyState store
 * them on other peers. Tick on those peers then plays once when the recorded tick moves past the
 * last one played. When a parent CollisionSoundGroupEffect has registered itself, playback goes
 * through it rather than straight to SoundManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	[SwitchSynchronizeClass, StatusComponent(EntityComponentType.ECT_CollisionSoundEffect, StatusType.SimpleInt2)]
	public class CollisionSoundEffect : EntityLogicComponent, INetComponent
	{
		public string hitSoundName = "";

		public List<PhycisMaterialSoundDescription> triggerInfo = new List<PhycisMaterialSoundDescription>();

		public GameObjectMatcher matcher = new GameObjectMatcher();

		/// <summary>
		/// Compared with the relative velocity magnitude; with the default 0.6, a hit at 0.5 plays
		/// nothing.
		/// </summary>
		public float hitVelocityThrelhold = 0.6f;

		/// <summary>
		/// An empty list accepts any contact; otherwise a contact passes only if its other collider
		/// is listed.
		/// </summary>
		public List<Collider> filterCollider = new List<Collider>();

		[NonSerialized]
		public CollisionSoundGroupEffect groupEffect;

		private Rigidbody rb;

		/// <summary>
		/// Last replicated tick already played on this peer; it is never sent, only compared with
		/// soundPlayTick.
		/// </summary>
		[NonSerialized]
		public int soundPlayPrevTick;

		[NonSerialized]
		public int soundPlayTick;

		[NonSerialized]
		public int soundColliderIndex;

		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_CollisionSoundEffect;
			}
		}

		private void Awake()
		{
			this.rb = base.GetComponent<Rigidbody>();
		}

		public override void Tick(int tickID)
		{
			if (!base.gameAuthority)
			{
				this.ClientTick();
			}
		}

		private void ClientTick()
		{
			this.ClientSoundFixedUpdate();
		}

		/// <summary>
		/// Example: with prev at 100 and a received tick of 120, the sound plays once and prev
		/// becomes 120, so later frames with the same value stay silent. A missing collider or
		/// rigidbody skips the sound, but prev has already advanced, so that event is not retried.
		/// </summary>
		private void ClientSoundFixedUpdate()
		{
			if (this.soundPlayPrevTick < this.soundPlayTick)
			{
				this.soundPlayPrevTick = this.soundPlayTick;
				Collider collider = PhysicsGlobalContext.Instance.allCollider[this.soundColliderIndex];
				if (!collider)
				{
					return;
				}
				if (!collider.attachedRigidbody)
				{
					return;
				}
				if (this.groupEffect == null)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(this.GetSoundName(collider.material), base.gameObject);
				}
				else
				{
					this.groupEffect.Play(this.rb, collider.attachedRigidbody, this.GetSoundName(collider.material));
				}
			}
		}

		private void OnCollisionEnter(Collision collision)
		{
			if (base.gameAuthority)
			{
				this.ProcessCollisionEnter(collision);
			}
		}

		public void ProcessCollisionEnter(Collision collision)
		{
			if (!this.matcher.IsMatching(collision.gameObject))
			{
				return;
			}
			if (collision.relativeVelocity.magnitude < this.hitVelocityThrelhold)
			{
				return;
			}
			// At most one sound per collision: the loop stops at the first contact that passes the
			// filter.
			for (int i = 0; i < collision.contacts.Length; i++)
			{
				ContactPoint contactPoint = collision.contacts[i];
				if (this.filterCollider.Count == 0 || this.filterCollider.Contains(contactPoint.otherCollider))
				{
					if (this.groupEffect == null)
					{
						MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(this.GetSoundName(collision.collider.material), base.gameObject);
					}
					else
					{
						this.groupEffect.Play(this.rb, collision.rigidbody, this.GetSoundName(collision.collider.material));
					}
					// Remote peers replay the hit from these two values; without them only the
					// authority hears it.
					this.soundPlayTick = TimeCounter.TickID;
					this.soundColliderIndex = PhysicsGlobalContext.Instance.GetColliderIntIndex(collision.collider);
					break;
				}
			}
		}

		/// <summary>
		/// With an empty triggerInfo, the first call seeds an ALL entry using hitSoundName. After
		/// that, the first entry whose state shares a bit with the material's state wins, so list
		/// order matters. Returns null when no entry matches.
		/// </summary>
		private string GetSoundName(PhysicMaterial mat)
		{
			if (this.triggerInfo.Count == 0)
			{
				this.triggerInfo.Add(new PhycisMaterialSoundDescription(BipedMaterialState.ALL, this.hitSoundName));
			}
			BipedMaterialState bipedMaterialState = PhyMatConfig.Instance.Query(mat);
			for (int i = 0; i < this.triggerInfo.Count; i++)
			{
				if ((this.triggerInfo[i].state & bipedMaterialState) != 0)
				{
					return this.triggerInfo[i].trigger;
				}
			}
			return null;
		}

		public INetState CaptureState(SnapShot frameSnap)
		{
			SimpleIntState2 simpleIntState = frameSnap.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
			simpleIntState.simpleValue1 = this.soundPlayTick;
			simpleIntState.simpleValue2 = this.soundColliderIndex;
			return simpleIntState;
		}

		/// <summary>
		/// Values are taken only when the tick differs, so a repeated snapshot leaves the stored
		/// index alone.
		/// </summary>
		public override void RecvState(INetState targetNetState, int targetRemoteTick)
		{
			SimpleIntState2 simpleIntState = targetNetState as SimpleIntState2;
			if (simpleIntState.simpleValue1 != this.soundPlayTick)
			{
				this.soundPlayTick = simpleIntState.simpleValue1;
				this.soundColliderIndex = simpleIntState.simpleValue2;
			}
		}

		public void ApplyState(INetState targetNetState, int targetRemoteTick)
		{
			SimpleIntState2 simpleIntState = targetNetState as SimpleIntState2;
			if (simpleIntState.simpleValue1 != this.soundPlayTick)
			{
				this.soundPlayTick = simpleIntState.simpleValue1;
				this.soundColliderIndex = simpleIntState.simpleValue2;
			}
		}
	}
}
