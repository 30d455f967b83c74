/*
 * Pays out coins to the creature that broke a CreatureAttachJoint. Awake resolves any unset
 * references locally and sets up the optional ItemArea with the sprinkler's count and no auto
 * pickup. DoSprinkle pays the breaker and records it on the area.
 */
using UnityEngine;

namespace Biped {
	/// <summary>
	/// 统一处理CreatureAttachJoint的吐币
	/// </summary>
	[RequireComponent(typeof(CoinSprinkle))]
	class CreatureAttachJointCoinSprinkle : AOIBehaviour {
		public CoinSprinkle sprinkler;
		public ItemArea fakeArea;
		public CreatureAttachJoint checker;
		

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

			if(checker == null){
				checker = GetComponent<CreatureAttachJoint>();
			}
		}

		[SwitchSynchronizeMethod]
		public void DoSprinkle() {
			// A breakCreatureID of 0 or less means nothing has broken the joint. No player check
			// is made here.
			if(checker.breakCreatureID>0
			&&sprinkler.activateTag){
				sprinkler.Sprinkle(checker.breakCreatureID);
				if(fakeArea){
					fakeArea.UpdateTakeIdx(checker.breakCreatureID);
				}
			}
		}
	}
}
