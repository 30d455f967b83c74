/*
 * Pays out coins to whatever broke a GoodTape. Awake sets up the sprinkler and optional ItemArea,
 * with the area's count matching and auto pickup off. Update mirrors tape.breakTriggerIdx onto the
 * area each frame and resets the sprinkler while that index is 0. DoSprinkle pays the breaker and
 * records it.
 */
using UnityEngine;

namespace Biped {
	/// <summary>
	/// 统一处理tape的吐币
	/// </summary>
	[RequireComponent(typeof(CoinSprinkle))]
	class TapeCoinSprinkle : AOIBehaviour {
		public CoinSprinkle sprinkler;
		public GoodTape tape;
		public ItemArea fakeArea;
		private int prevIdx;

		public void Awake(){
			sprinkler = GetComponent<CoinSprinkle>();
			if(fakeArea == null){
				fakeArea = GetComponent<ItemArea>();
			}
			if(fakeArea){
				fakeArea.CanAutoTaken = false;
				fakeArea.takenCount = sprinkler.count;
			}
		}

		[SwitchSynchronizeMethod]
		public void DoSprinkle() {

			// Requires a break index above 0 and an active sprinkler.
			if(tape.breakTriggerIdx > 0
			&&sprinkler.activateTag ){
				//吐金币使用特效
				sprinkler.Sprinkle((int)tape.breakTriggerIdx);
				if(fakeArea){
					fakeArea.UpdateTakeIdx((int)tape.breakTriggerIdx);
				}
			}
		}

		public void Update(){
			if(fakeArea){
				// Runs every frame, so the area's taker follows the tape's break index, including
				// a return to 0.
				fakeArea.UpdateTakeIdx((int)tape.breakTriggerIdx);
			}

			//始终可以吐金币
			if(tape.breakTriggerIdx == 0){
				sprinkler.Reset();
			}
		}
	}
}
