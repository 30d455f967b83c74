/*
 * A two-cover coin dispenser driven once per tick by Tick, which runs the state, torque and time
 * updates in that order. Open and Close only set request flags. IDLE moves to OPEN on openTag,
 * unlocking both joints' angular X motion and sprinkling. OPEN moves to CLOSE on closeTag. CLOSE
 * pushes the covers back and, after closeFrame ticks, relocks the joints and returns to IDLE. All
 * three updates do nothing unless both joints and a child CoinSprinkle are present.
 */
using UnityEngine;
using System;
using Biped;

namespace Biped {
	public class CoinBot : EntityLogicComponent {
		#region 状态
		
		public HistoryProperty<CoinBotState> stateHistoryProperty = new HistoryProperty<CoinBotState>(3, CoinBotState.IDLE);
		public CoinBotState state {
			get { return stateHistoryProperty.Value; } 
			set { stateHistoryProperty.Value = value; }
		}
		/// <summary>
		/// One counter per state, indexed by the state's integer value, so the array length limits
		/// which states can be counted.
		/// </summary>
		[NonSerialized] public int[] stateActiveFrames = new int[3];
		[NonSerialized] public int[] stateInactiveFrames = new int[3];
		#endregion

		[Header("Torque")]
		public float openTorque = 40;

		[Header("Close Frame")]
		public int closeFrame = 120;

		[Header("Reference")]
		public ConfigurableJoint topCoverJoint;
		public ConfigurableJoint bottomCoverJoint;
		[NonSerialized] public CoinSprinkle coinSprinkle;
		[NonSerialized] public Rigidbody topCoverRig;
		[NonSerialized] public Rigidbody bottomCoverRig;
		/// <summary>
		/// Request flags set by Open and Close. They are mutually exclusive and are not cleared by
		/// the state machine, so after closing the bot stays IDLE until Open is called again.
		/// </summary>
		[NonSerialized] public bool openTag;
		[NonSerialized] public bool closeTag;

		public override EntityComponentType ComponentType {
			get { return EntityComponentType.ECT_CoinBot;}
		}

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			// Rigidbodies are cached only when both joints are set. Otherwise the guards in every
			// update skip all work.
			coinSprinkle = GetComponentInChildren<CoinSprinkle>();
			if(topCoverJoint && bottomCoverJoint){
				topCoverRig = topCoverJoint.GetComponent<Rigidbody>();
				bottomCoverRig = bottomCoverJoint.GetComponent<Rigidbody>();
			}
		}
        public override void Tick(int tickID)
        {
			StateFixedUpdate();
			TorqueFixedUpdate();
			TimeFixedUpdate();
        }


		private void StateFixedUpdate(){
			if(!topCoverJoint || !bottomCoverJoint || !coinSprinkle)
				return;
			if(state == CoinBotState.IDLE){
				if(openTag){
					state = CoinBotState.OPEN;

					topCoverJoint.angularXMotion = ConfigurableJointMotion.Limited;
					bottomCoverJoint.angularXMotion = ConfigurableJointMotion.Limited;

					coinSprinkle.Sprinkle(0);
				}
			}else if(state == CoinBotState.OPEN){
				if(closeTag){
					state = CoinBotState.CLOSE;
				}
			}
		}

		public void Open(){
			openTag = true;
			closeTag = false;
		}

		public void Close(){
			closeTag = true;
			openTag = false;
		}

		private void TorqueFixedUpdate(){
			if(!topCoverJoint || !bottomCoverJoint || !coinSprinkle)
				return;
			if(state == CoinBotState.OPEN){
				
				// Torque is applied about each cover's local right axis with opposite signs so the
				// two covers swing apart. CLOSE reverses both signs.
				topCoverRig.AddTorque(topCoverRig.transform.right * openTorque);
				bottomCoverRig.AddTorque(bottomCoverRig.transform.right * -openTorque);
			}
			if(state == CoinBotState.CLOSE){
				
				topCoverRig.AddTorque(topCoverRig.transform.right * -openTorque);
				bottomCoverRig.AddTorque(bottomCoverRig.transform.right * openTorque);
				// The counter was last updated by the previous tick's TimeFixedUpdate, which runs
				// after this method. With 120, CLOSE lasts about 120 ticks.
				if(stateActiveFrames[(int)CoinBotState.CLOSE]>=closeFrame){
					state = CoinBotState.IDLE;
					topCoverJoint.angularXMotion = ConfigurableJointMotion.Locked;
					bottomCoverJoint.angularXMotion = ConfigurableJointMotion.Locked;
				}
			}
		}

		private void TimeFixedUpdate(){
			if(!topCoverJoint || !bottomCoverJoint || !coinSprinkle)
				return;
			for(var i_ = 0; i_ < stateInactiveFrames.Length; i_++){
				// The current state's inactive counter is zeroed and every other state's counter
				// grows. The active counters below do the reverse.
				stateInactiveFrames[i_] = (int)state == i_ ? 0:stateInactiveFrames[i_]+1;
			}
			for(var i_ = 0; i_ < stateActiveFrames.Length; i_++){
				stateActiveFrames[i_] = (int)state == i_ ? stateActiveFrames[i_]+1:0;
			}
		}
	}
}
