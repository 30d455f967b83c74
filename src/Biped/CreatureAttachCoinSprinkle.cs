/*
 * Pays out coins to the player whose limb is attached to a CreatureAttachMaterial. Awake fills any
 * unset references from the same GameObject and sets up an optional ItemArea to mirror the
 * sprinkler's count and stay out of auto pickup. DoSprinkle sprinkles to the first attached
 * creature and records it as the area's taker.
 */
using UnityEngine;

namespace Biped {
	/// <summary>
	/// 统一处理CreatureAttachMaterial的吐币
	/// </summary>
	[RequireComponent(typeof(CoinSprinkle))]
	class CreatureAttachCoinSprinkle : AOIBehaviour {
		public CoinSprinkle sprinkler;
		public ItemArea fakeArea;
		public CreatureAttachMaterial checker;
		

		public void Awake(){
			if(sprinkler == null){
				sprinkler = GetComponent<CoinSprinkle>();
			}

			if(fakeArea == null){
				fakeArea = GetComponent<ItemArea>();
			}
			if(fakeArea){
				fakeArea.CanAutoTaken = false;
				// Uses sprinkler.count, so the sprinkler has to be resolved first.
				fakeArea.takenCount = sprinkler.count;
			}

			if(checker == null){
				checker = GetComponent<CreatureAttachMaterial>();
			}
		}

		[SwitchSynchronizeMethod]
		public void DoSprinkle() {
			// Requires at least one attached limb and an active sprinkler. Only the first limb's
			// creature is checked, and it must be a player.
			if(checker.limbList.Count>0
			&&sprinkler.activateTag
			&& checker.limbList[0].creature.IsPlayer){
				var idx_ = (int)checker.limbList[0].creature.creatureIdx;
				sprinkler.Sprinkle(idx_);
				if(fakeArea){
					fakeArea.UpdateTakeIdx(idx_);
				}
			}
		}
	}
}
