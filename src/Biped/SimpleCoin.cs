/*
 * A spinning coin whose visibility and pickup effect follow an ItemArea. Each rendered frame
 * RefreshAreaEnable hides or shows the coin as the area is toggled. While enabled, it spins until
 * taken, then plays feedback once and shrinks over EffectFrame frames. It restores its scale if
 * the area is released.
 */
using UnityEngine;

namespace Biped {
	/// <summary>
	/// 最简易的金币
	/// </summary>
	public class SimpleCoin : AOIBehaviour {
		public string takenSound = "Play_HUD_get_twinkle_lit";
		public ItemArea area;
		public Transform spinTran;
		public Vector3 spinSpeed = new Vector3(0, 1, 0);
		private Vector3 defaultScale = new Vector3(1, 1, 1);
		public AnimationCurve scaleCurve;
		public int EffectFrame = 5;

		/// <summary>
		/// Taken state seen on the previous frame, used to detect when the coin is taken and when
		/// it is released.
		/// </summary>
		private bool isLastTaken;
		private Vector3 rot;
		private int takeFrame;
		private float speed = 1;
		private bool lastAreaIsEnable = false;
		/// <summary>
		/// Grows by speed each frame, and the rotation is rot plus spinSpeed times angle.
		/// </summary>
		private float angle = 0;
		public int vibrationFrame = 6;
		public float vibrationLevel = 0.4f;
		public VFXTrigger fxTrigger;

		public void OnDisable(){
			RefreshAreaEnable();
		}

        new public void Awake(){
		    fxTrigger = GetComponent<VFXTrigger>();
            defaultScale = spinTran.localScale;
            rot = spinTran.localRotation.eulerAngles;
            // Starts as the opposite of the area's state so the first refresh always applies a
            // scale.
            lastAreaIsEnable = !area.isEnabled;
            RefreshAreaEnable();
        }

		public void RefreshAreaEnable(){
			if(lastAreaIsEnable != area.isEnabled){
				if(area.isEnabled){
					spinTran.localScale = defaultScale;
				}else{
					spinTran.localScale = Vector3.zero;
				}
				lastAreaIsEnable = area.isEnabled;
			}
		}
		
		public bool hasBeTaken(){
			// A missing area counts as taken.
			return area == null || area.IsTaken();
		}
		public uint GetTakenEntityIdx(){
			if(area){
				return (uint)area.takenCreatureIndex;
			}
			return 0;
		}
		public void Update(){
			RefreshAreaEnable();
			if(lastAreaIsEnable ){
				if(!isLastTaken && hasBeTaken()){
					OnTaken();
					takeFrame = 0;
				}else if(isLastTaken && !hasBeTaken()){
					spinTran.localScale = defaultScale;
					takeFrame = 0;
				}


				if(hasBeTaken()){
					isLastTaken = true;
					takeFrame ++;
					if(takeFrame < EffectFrame + 1){
						// With EffectFrame 5, frames 1 to 5 sample the curve at 0.2 up to 1.0.
						// From frame 6 on, the scale is zero.
						var s_ = 1 - scaleCurve.Evaluate(Mathf.Clamp(takeFrame/(float)EffectFrame, 0, 1));
						spinTran.localScale = new Vector3(defaultScale.x*s_, defaultScale.y*s_, defaultScale.z*s_);
					}else{
						spinTran.localScale = Vector3.zero;
					}
					// Skips spinning while the coin is taken.
					return;
				}

				takeFrame = 0;
				isLastTaken = false;
				angle += speed;
				spinTran.localEulerAngles = rot + spinSpeed * angle;
			}
		}

		public void OnTaken(){
			// Vibrates the taker only if it has an InputVibration component.
			var vcr =  ECS.Current.GetEntityComponent(new EntityID(GetTakenEntityIdx()),EntityComponentType.ECT_InputVibration) as InputVibration;
			if(vcr){
				vcr.Vibrate(vibrationFrame, vibrationLevel, vibrationFrame, vibrationLevel, VibrationPriority.MEDIUM);
			}

			if(fxTrigger){
				fxTrigger.PlayEffect();
			}

			if(!string.IsNullOrEmpty(takenSound)){
				MonoSingleton<SoundManager>.Instance.PlaySoundEffect(takenSound, this.gameObject);
			}
		}
	}
}
