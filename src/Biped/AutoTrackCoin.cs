/*
 * A coin that flies to the creature which took its ItemArea and then plays pickup feedback.
 * FixedUpdate drives an Idle, Prepare, Track, Taken state machine, with stateFrame counting
 * physics steps since the last ChangeState. Tracking sets the rigidbody's velocity toward the
 * creature's ragdoll core. Taken shrinks the spin transform and, on one frame, sends an event,
 * vibrates, plays VFX and sound, and may destroy the object. Update spins the visual each rendered
 * frame, separately from the physics steps.
 */
using UnityEngine;
using Biped;
using DG.Tweening;
using System;
using Random = System.Random;
using System.Linq;

namespace Biped {
	public class AutoTrackCoin : MonoBehaviour {
		
		/// <summary>
		/// Entity index of the creature being followed, with 0 meaning none. When an area is
		/// assigned, it is overwritten every physics step from area.takenCreatureIndex.
		/// </summary>
		public uint TrackIdx;
		
		public ItemArea area;
		public VFXTrigger vfx;
		public Rigidbody Rig;

		public string takenSound = "Play_HUD_get_twinkle_lit";

		public Transform spinTran;
		public AnimationCurve scaleCurve;
		public Vector3 spinSpeed = new Vector3(0, 1, 0);
		/// <summary>
		/// Number of physics steps spent in Prepare before the rigidbody turns non-kinematic and
		/// starts tracking.
		/// </summary>
		public int pepareFrame = 6;
		/// <summary>
		/// Shrinking runs while stateFrame is at most scaleFrame. For example, with 10, step 5
		/// samples scaleCurve at 0.5.
		/// </summary>
		public int scaleFrame = 10;
		public int vibrationFrame = 6;
		public float vibrationLevel = 0.4f;
		public float takenDistance = 0.2f;
		/// <summary>
		/// Taken-state step on which the pickup feedback fires. The check is an exact match, so it
		/// fires once per entry into Taken.
		/// </summary>
		public int effectFrame;
		private Vector3 defaultScale = new Vector3(1, 1, 1);

		/// <summary>
		/// Spawn pose captured in Awake and restored when the area stops reporting a taker.
		/// </summary>
		private Vector3 defaultPos;
		private Quaternion defaultRot;

		public AnimationCurve speedCure;
		public float maxSpeed = 5;
		public float speedAccFrame = 20;
		private TrackState state;
		/// <summary>
		/// Incremented at the start of each FixedUpdate before the state checks, so a state entered
		/// during a step is first processed at 0.
		/// </summary>
		private int stateFrame;

		public bool destoryFlag = true;
		public float delayDestory = 2f;

		
		private Vector3 GetTrackTargetPostion(){
			var creature = ECS.Current.GetEntityComponent(new EntityID(TrackIdx),EntityComponentType.ECT_Creature) as Creature;
			if(creature && creature.creatureStatus.isNormal){
				return creature.ragdoll.corePart.rigidbody.position;
			}

			return Vector3.zero;
		}


		/// <summary>
		/// Reads spinTran.localScale, so spinTran must be assigned before Awake runs.
		/// </summary>
		public void Awake(){
			vfx = GetComponent<VFXTrigger>();
			defaultPos = transform.position;
			defaultRot = transform.rotation;
			defaultScale = spinTran.localScale;
		}

		


		private void ChangeState(TrackState ts){
			state = ts;
			stateFrame = 0;
		}

		/// <summary>
		/// Returns true at once if the tracked creature is dead. Otherwise the coin counts as
		/// reached when the core rigidbody is closer than takenDistance, e.g. 0.15 &lt; 0.2.
		/// Returns false when TrackIdx has no creature component.
		/// </summary>
		public bool CanTaken(){
			var creature = ECS.Current.GetEntityComponent(new EntityID(TrackIdx),EntityComponentType.ECT_Creature) as Creature;
			if(creature){
				if(creature.creatureStatus.isDead){
					return true;
				}
				return Vector3.Distance(creature.ragdoll.corePart.rigidbody.position,Rig.position)<takenDistance;
			}
			return false;
		}

		/// <summary>
		/// The checks are sequential ifs rather than else-ifs, so one step can move Track into
		/// Taken and run the first DoTakenUpdate at stateFrame 0.
		/// </summary>
		public void FixedUpdate(){
			stateFrame ++;
			if(area != null){
				// A coin that had a target whose area is no longer taken is reset to its spawn
				// pose and Idle, so it can be collected again.
				if (TrackIdx != 0 && !area.IsTaken())
				{
					spinTran.localScale = defaultScale;
					transform.position = defaultPos;
					transform.rotation = defaultRot;
					Rig.isKinematic = true;
					ChangeState(TrackState.Idle);
				}
				TrackIdx = (uint)area.takenCreatureIndex;
			}
			
			if(state == TrackState.Idle && TrackIdx > 0){
				ChangeState(TrackState.Prepare);
			}
			if(state == TrackState.Prepare && stateFrame >= pepareFrame){
				ChangeState(TrackState.Track);
				// Gravity is turned off so that only DoTrack's velocity moves the coin.
				Rig.isKinematic = false;
				Rig.useGravity = false;
			}
			if(state == TrackState.Track){
				DoTrack();
				if(CanTaken()){
					// Becoming kinematic again holds the coin in place while it shrinks.
					Rig.isKinematic = true;
					ChangeState(TrackState.Taken);
				}
			}
			if(state == TrackState.Taken){
				DoTakenUpdate();
			}
		}

		public void Update(){
			if(spinTran){
				var old_ = spinTran.localRotation.eulerAngles;
				// Adds spinSpeed degrees per rendered frame, so the spin rate follows the frame
				// rate.
				spinTran.localRotation = Quaternion.Euler(old_.x + spinSpeed.x, old_.y+spinSpeed.y, old_.z+spinSpeed.z);
			}
		}

		public void DoTakenUpdate(){
			if(stateFrame <= scaleFrame && spinTran){
				
				
				// Scale factor is 1 minus the curve value, so a curve rising from 0 to 1 shrinks
				// the coin to nothing by scaleFrame.
				var s_ = 1 - scaleCurve.Evaluate((float)stateFrame/scaleFrame);
				spinTran.localScale = new Vector3(defaultScale.x*s_, defaultScale.y*s_, defaultScale.z*s_);
			}

			if(stateFrame == effectFrame){
				SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EAutoTakeTrackCoin, this);
				// Vibration is sent only if the tracked entity has an InputVibration component.
				var vcr =  ECS.Current.GetEntityComponent(new EntityID(TrackIdx),EntityComponentType.ECT_InputVibration)
				as InputVibration;
				if(vcr){
					vcr.Vibrate(vibrationFrame, vibrationLevel, vibrationFrame, vibrationLevel, VibrationPriority.MEDIUM);
				}

				if(vfx){
					vfx.PlayEffect();
				}

				if(!string.IsNullOrEmpty(takenSound)){
					MonoSingleton<SoundManager>.Instance.PlaySoundEffect(takenSound, this.gameObject);
				}


				//if not have logic, destory it
				if(this.GetComponentInParent<EntityLogicComponent>() == null && destoryFlag){
					// Waits at least 5 seconds. With the default delayDestory of 2, the delay is
					// 5.
					UnityEngine.Object.DestroyObject(this.gameObject, UnityEngine.Mathf.Max(delayDestory,5f));
				}
					
			}
		}

		public void DoTrack(){
			var creature_ = 
			ECS.Current.GetEntityComponent(new EntityID(TrackIdx),EntityComponentType.ECT_CreatureRagdoll)
			as CreatureRagdoll;
			if(creature_){
				var normal_ = (creature_.corePart.position - Rig.position).normalized;
				// Speed never drops below maxSpeed, since it takes the larger of maxSpeed and
				// maxSpeed scaled by speedCure at stateFrame/speedAccFrame.
				var velocity_ = Mathf.Max(maxSpeed, maxSpeed * speedCure.Evaluate(stateFrame/speedAccFrame)) * normal_;
				// The off-target part of the old velocity keeps 97% each step. For example, a
				// target of (5,0,0) and an old velocity of (0,5,0) give (0.15,4.85,0).
				var lastvelocity_ = Rig.velocity-velocity_;
				lastvelocity_ *= 0.97f;
				Rig.velocity = velocity_ + lastvelocity_;
			}
			
		}
	}
}
