/*
 * Pays out coins to the player reported by a CreatureLimbChecker. Awake resolves the sprinkler and
 * optional ItemArea, setting the area's count and disabling auto pickup. DoSprinkle pays the
 * player index and records it on the area.
 */
using UnityEngine;

namespace Biped {
	/// <summary>
	/// 统一处理CreatureLimbChecker的吐币
	/// </summary>
	[RequireComponent(typeof(CoinSprinkle))]
	class LimbMatchCoinSprinkle : AOIBehaviour {
		public CoinSprinkle sprinkler;
		public ItemArea fakeArea;
		public CreatureLimbChecker checker;
		

		public void Awake(){
			if(sprinkler == null){
				sprinkler = GetComponent<CoinSprinkle>();
			}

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
			var idx_ = checker.GetPlayerIdx();
			// A player index of 0 means no match. The sprinkler must also be active.
			if(sprinkler.activateTag && idx_ != 0){
				sprinkler.Sprinkle(idx_);
				if(fakeArea){
					fakeArea.UpdateTakeIdx(idx_);
				}
			}
		}
	}
}
