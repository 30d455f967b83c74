/*
 * A collectable coin with a SLEEP, APPEAR, AWAKE, VANISH cycle built around an ItemArea. It
 * enables the area after appearFrame steps and vanishes when the area is taken or disabled. It can
 * add a constant anti-gravity force and keeps its collider on only while awake with physics.
 * Per-state frame counters time the transitions, and the network methods carry only the area's
 * taker index.
 */
using UnityEngine;
using System;

namespace Biped {
    [SelectionBase]
    public class GoodCoin : MonoBehaviour {

		#region 状态

		public HistoryProperty<GoodGoinState> stateHistoryProperty = new HistoryProperty<GoodGoinState>(3, GoodGoinState.SLEEP);
        public GoodGoinState state {
            get { return stateHistoryProperty.Value; } 
            set { stateHistoryProperty.Value = value; }
        }
		/// <summary>
		/// Five counters, one per state, indexed by the state's integer value.
		/// </summary>
		[NonSerialized] public int[] stateActiveFrames = new int[5];
		[NonSerialized] public int[] stateInactiveFrames = new int[5];

		#endregion

		public int appearFrame = 12;
		[Header("State")]
		public bool startSleepTag = false;
		public int vanishFrame = 18;

		[Header("Physics")]
		public bool physicsTag = false;
		public float physicsGravity = 20;

		[Header("Collect")]
		public float collectImpulse = 8;
		public float collectVelocity = 4;

		public bool loadSave = true;

		[NonSerialized] public bool wakeUpTag = false;

		[NonSerialized] public ItemArea itemArea;
		[NonSerialized] public Rigidbody rig;
		[NonSerialized] public Collider col;


		private void StateFixedUpdate(){
			if(state == GoodGoinState.SLEEP){
				// A sleeping coin starts appearing when woken or when its area is enabled, but
				// never while the area is taken.
				if((wakeUpTag || itemArea.isEnabled)&&!itemArea.IsTaken()){
					state = GoodGoinState.APPEAR;
				}
			}else if(state == GoodGoinState.APPEAR){
				// The area is enabled only after the appear phase, so the coin can't be collected
				// during it.
				if(stateActiveFrames[(int)GoodGoinState.APPEAR] >= appearFrame){
					itemArea.SetEnabled(true);
					
					state = GoodGoinState.AWAKE;
				}
			}else if(state == GoodGoinState.AWAKE){
				if(itemArea.IsTaken()||!itemArea.isEnabled){
					state = GoodGoinState.VANISH;

					if(physicsTag){
						// Freezes a physics coin in place for the vanish phase.
						rig.isKinematic = true;
					}
				}
			}else if(state == GoodGoinState.VANISH){
				if(stateActiveFrames[(int)GoodGoinState.VANISH] >= vanishFrame){
					state = GoodGoinState.SLEEP;
				}
			}
		}

		/// <summary>
		/// 物理
		/// </summary>
		private void PhysicsFixedUpdate(){
			
			// The collider is enabled only while AWAKE with physics on, and is disabled in every
			// other case.
			if(state == GoodGoinState.AWAKE && physicsTag){
				if(!col.enabled){
					col.enabled = true;
				}
			}else{
				if(col.enabled){
					col.enabled = false;
				}
			}
			if(physicsTag){
				var gravityNormal_ = Physics.gravity.normalized;
				// Force of size physicsGravity applied against the direction of Physics.gravity.
				rig.AddForce(gravityNormal_ * -physicsGravity);
			}
		}

		private void TimeFixedUpdate(){
			for(var i_ = 0; i_ < stateInactiveFrames.Length; i_++){
				stateInactiveFrames[i_] = (int)state == i_ ? 0:stateInactiveFrames[i_]+1;
			}
			for(var i_ = 0; i_ < stateActiveFrames.Length; i_++){
				stateActiveFrames[i_] = (int)state == i_ ? stateActiveFrames[i_]+1:0;
			}
		}

		

		#region 网络
		public INetState CaptureState(SnapShot frameSnap) {
			var state_ = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
			// Taker index, or 0 when no area is set.
			state_.simpleValue = (itemArea == null ? 0 : itemArea.takenCreatureIndex);
			return state_;
		}
		public void RecvState(INetState instate, int remoteTick) {
			if(itemArea != null)
			{
				itemArea.UpdateTakeIdx(((SimpleIntState)instate).simpleValue);
			}
		}
		public void ApplyState(INetState instate, int remoteTick) {
			if(itemArea != null)
			{
				// An authoritative instance applies a received state only when loadSave is set.
				// Others always apply it.
				if(Game.hasAuthority)
				{
					if(loadSave)
					{
						itemArea.UpdateTakeIdx(((SimpleIntState)instate).simpleValue);
					}
				}
				else
				{
					itemArea.UpdateTakeIdx(((SimpleIntState)instate).simpleValue);
				}
			}
		}

		#endregion

		/// <summary>
		/// 使用wake唤醒金币，该方法可以多次调用，若金币已经被吃了
		/// 则一直为睡眠状态
		/// </summary>
		public void WakeUp(){
			// Has no effect outside SLEEP.
			if(state == GoodGoinState.SLEEP){
				wakeUpTag = true;
			}
		}

		public void SetPhysicsTag(bool targetPhysicsTag){
			this.physicsTag = targetPhysicsTag;
		}
		
	}
}
