/*
 * Pays out coins once, to the first player that interacts with a Screw. Awake takes the local
 * CoinSprinkle and sets up the optional ItemArea. DoSprinkle records the player on the area,
 * sprinkles if the sprinkler is active, then latches sprinkedFlag.
 */
using UnityEngine;

namespace Biped {
	public class ScrewCoinSprinkle : MonoBehaviour {
		public ItemArea fakeArea;
		public CoinSprinkle sprinkler;
		public Screw screwSpin;
		/// <summary>
		/// Set after the first player interaction, so later calls do nothing.
		/// </summary>
		private bool sprinkedFlag;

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
		public void DoSprinkle(){
			if(!sprinkedFlag){
				var creature = screwSpin.GetInteractiveCreature();
				if(creature && creature.IsPlayer){

					//吐金币使用特效
					if(fakeArea){
						// The area is updated even when the sprinkler is inactive.
						fakeArea.UpdateTakeIdx((int)creature.creatureIdx);
					}
					if(sprinkler.activateTag){
						sprinkler.Sprinkle((int)creature.creatureIdx);
					}
					sprinkedFlag = true;
				}
			}
		}
	}
}
