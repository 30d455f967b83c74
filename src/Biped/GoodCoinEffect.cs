/*
 * Presentation for a GoodCoin on the same GameObject. Each frame, and only within 20 units of
 * AOISystem's reference, it scales the graphics in or out by state. On the frame a taken coin
 * enters VANISH it plays VFX, vibrates the taker and plays a sound. goodCoinStateRecord holds the
 * state seen last frame, and RecordUpdate runs last so the three transition checks compare the old
 * and new states.
 */
using UnityEngine;
using System;

namespace Biped {
	/// <summary>
	/// 好金币特效
	/// </summary>
	public class GoodCoinEffect : MonoBehaviour {
		[Header("TempSound")]
		[NonSerialized] public GameObject tempSoundObjPrefab;


		[Header("Sound")]
		[NonSerialized] public string takenSampleName = "Play_HUD_get_twinkle_lit";
		[NonSerialized] public float tempSoundVolumeBase = 0.6f;
		[NonSerialized] public float tempSoundVolumeFluctuation = 0.1f;
		[NonSerialized] public float tempSoundPitchBase = 1;
		[NonSerialized] public float tempSoundPitchFluctuation = 0.1f;

		[Header("Vibration")]
		public int vibrationFrame = 12;

		[Header("Reference")]
		public SimpleMoveObject spinMove;
		public SimpleMoveObject scaleMove;
		public GameObject graphicsNode;
		public VFXTrigger vfx;
		[NonSerialized]
		public GoodCoin goodCoin;
		[NonSerialized]
		public GoodGoinState goodCoinStateRecord;

		private void Awake() {
			goodCoin = GetComponent<GoodCoin>();
			vfx = GetComponent<VFXTrigger>();
		}

		private void Update() {
			if(AOISystem.IsNearBy(transform.position, 20.0f)) {
				ScaleUpdate();
				ParticleUpdate();
				VibrationUpdate();
				SoundUpdate();
				RecordUpdate();
			}
		}

		private void ScaleUpdate(){
			if(!goodCoin || !scaleMove)
				return;

			if(goodCoin.state == GoodGoinState.APPEAR || goodCoin.state == GoodGoinState.AWAKE){
				// Scales up during APPEAR and AWAKE. Any other state reverses the scale with
				// moveSpeed set to 2.
				if(scaleMove.moveCurrentDirection != 1)
					scaleMove.SetMoveDirection(1);
			}else{
				if(scaleMove.moveCurrentDirection != -1){
					scaleMove.moveSpeed = 2;
					scaleMove.SetMoveDirection(-1);
				}
			}

		}

		private void ParticleUpdate() {
			if(!goodCoin)
				return;
			if(goodCoinStateRecord != goodCoin.state) {
				// Fires only when the change lands on VANISH while the area is taken, not when it
				// vanishes because it was disabled.
				if(goodCoin.state == GoodGoinState.VANISH && goodCoin.itemArea.IsTaken()) {
					if(vfx)
						vfx.PlayEffect();
				}
			}
		}

		private void VibrationUpdate(){
			if(goodCoinStateRecord != goodCoin.state) {
				if(goodCoin.state == GoodGoinState.VANISH && goodCoin.itemArea.IsTaken()) {
					// Looks up the taker's creature by the area's taken index and vibrates it.
					var creature_ = ECS.Current.GetEntity(new EntityID((uint)goodCoin.itemArea.takenCreatureIndex)).GetEntityComponent(EntityComponentType.ECT_Creature) as Creature;
					creature_.vibration.Vibrate(12,0,12,1,VibrationPriority.MEDIUM);
				}
			}
		}

		private void SoundUpdate(){
			if(goodCoinStateRecord != goodCoin.state) {
				if(goodCoin.state == GoodGoinState.VANISH && goodCoin.itemArea.IsTaken()) {
					MonoSingleton<SoundManager>.Instance.PlaySoundEffect(takenSampleName, goodCoin.gameObject);
				}
			}
		}

		/// <summary>
		/// Must run after the transition checks or they would never see a change.
		/// </summary>
		private void RecordUpdate(){
			if(goodCoinStateRecord != goodCoin.state) {
				goodCoinStateRecord = goodCoin.state;
			}
		}

	}
}
