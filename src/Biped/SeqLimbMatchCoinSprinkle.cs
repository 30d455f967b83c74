/*
 * Pays out coins to the creature last matched by a SequenceTriggerMatch. Awake fills any unset
 * references locally and gives the optional ItemArea the sprinkler's count with auto pickup off.
 * DoSprinkle looks the creature up through ECS and pays it only if it is a player.
 */
using UnityEngine;

namespace Biped {
	/// <summary>
	/// 统一处理SequenceTriggerMatch的吐币
	/// </summary>
	[RequireComponent(typeof(CoinSprinkle))]
	class SeqLimbMatchCoinSprinkle : AOIBehaviour {
		public CoinSprinkle sprinkler;
		public ItemArea fakeArea;
		public SequenceTriggerMatch checker;
		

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
				checker = GetComponent<SequenceTriggerMatch>();
			}
		}

		[SwitchSynchronizeMethod]
		public void DoSprinkle() {
			// A LastMatchCreature of 0 means no match yet.
			if(checker.LastMatchCreature>0
			&&sprinkler.activateTag){
				var creature_ = ECS.Current.GetEntityComponent(new EntityID(checker.LastMatchCreature),EntityComponentType.ECT_Creature) as Creature;
				// The matched entity must have a Creature component and be a player. Otherwise no
				// coins are sprinkled and the area is left unchanged.
				if(creature_ && creature_.IsPlayer){
					sprinkler.Sprinkle((int)checker.LastMatchCreature);
					if(fakeArea){
						fakeArea.UpdateTakeIdx((int)checker.LastMatchCreature);
					}
				}
			}
		}
	}
}
