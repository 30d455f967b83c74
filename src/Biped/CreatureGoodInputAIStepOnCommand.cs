/*
 * Walks a creature toward a destination and then has one limb step onto it, completing once the
 * step state has lasted stepFrame ticks. Load configures the step-on unit with destination and
 * limb, then the walk unit, leaving WALKTO selected. Each Tick first updates the state from the
 * horizontal distance between the non-stepping foot and the destination, then updates per-state
 * frame counters, so the counters already reflect this tick's state.
 */
using UnityEngine;

namespace Biped {

public class CreatureGoodInputAIStepOnCommand : CreatureGoodInputAICommand {
	public int stepLimbIndex = 0;
	public Vector3 destination = Vector3.zero;
	public float walkAwakeDistance = 0.8f;
	public float walkSleepDistance = 0.6f;
	public int walkLimbSwitchFrame = 15;
	public int stepFrame = 60;
	public HistoryProperty<CreatureGoodInputAIStepOnState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAIStepOnState>(3, CreatureGoodInputAIStepOnState.WALKTODESTINATION);
	[System.NonSerialized]
	public int[] stateActiveFrames = new int[2];
	[System.NonSerialized]
	public int[] stateInactiveFrames = new int[2];
	public override CreatureGoodInputAICommandType type { 
		get {
			return CreatureGoodInputAICommandType.STEPON;
		} 
	}
	public CreatureGoodInputAIStepOnState state {
		get { 
			return this.stateHistoryProperty.Value;
		}
		set { 
			this.stateHistoryProperty.Value  = value;
		}
	}
	public override bool completeTag {
		get {
			// With stepFrame 60 the step state must hold for 60 consecutive ticks, since counter 1
			// restarts at 0 whenever (int)state is not 1.
			return state == CreatureGoodInputAIStepOnState.STEPONDESTINATION && stateActiveFrames[1] >= this.stepFrame;
		}
	}

	public CreatureGoodInputAIStepOnCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}
	
	public override void Load() {
		//load the stepon unit, stepon parameters
		ai.unitType = CreatureGoodInputAIUnitType.STEPON;
		ai.stepOnUnit.SetDestination(this.destination);
		ai.stepOnUnit.SetLimbIndex(stepLimbIndex);
		//load the walkto unit, walk parameters
		ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
		ai.walkToUnit.SetDestination(this.destination);
		ai.walkToUnit.SetLimbSwitchFrame(this.walkLimbSwitchFrame);
		//initialize state
		state = CreatureGoodInputAIStepOnState.WALKTODESTINATION;
	}
	public override void Tick() {
		this.StateFixedUpdate();
		this.TimeFixedUpdate();
	}

	///<summary>
	///update state each frame using a history property
	///</summary>
	private void StateFixedUpdate() {
		//get the horizontal distance to destination
		float horizontalDistanceToDestination = ai.creature.GetHorizontalDistance(Creature.ID_FEET[1 - stepLimbIndex], this.destination);

		switch(state) {
			case CreatureGoodInputAIStepOnState.WALKTODESTINATION:
				//switch to step on state
				if(horizontalDistanceToDestination < this.walkSleepDistance) {
					state = CreatureGoodInputAIStepOnState.STEPONDESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.STEPON;
				}
				break;
				//otherwise
			case CreatureGoodInputAIStepOnState.STEPONDESTINATION:
				//switch to walk to state
				if(horizontalDistanceToDestination > this.walkAwakeDistance) {
					state = CreatureGoodInputAIStepOnState.WALKTODESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
				}
				break;
		}
	}
	private void TimeFixedUpdate() {
		//update the inactive frame by 1 if the state is inactive otherwise set it to zero
		for(int stateIndex = 0; stateIndex < this.stateInactiveFrames.Length; stateIndex ++) {
			// On the first tick in a state its active counter becomes 1 and its inactive counter
			// 0, while the other index does the opposite.
			this.stateInactiveFrames[stateIndex] = (int)state == stateIndex ? 0 : this.stateInactiveFrames[stateIndex] + 1;
		}
		//contentious update
		for(int stateIndex = 0; stateIndex < this.stateActiveFrames.Length; stateIndex ++) {
			this.stateActiveFrames[stateIndex] = (int)state == stateIndex ? this.stateActiveFrames[stateIndex] + 1 : 0;
		}
	}
	public void SetDestination(Vector3 targetDestination) {
		this.destination = targetDestination;
	}
	public void SetStepLimbIndex(int targetStepLimbIndex) {
		this.stepLimbIndex = targetStepLimbIndex;
	}
	public void SetWalkLimbSwitchFrame(int targetWalkLimbSwitchFrame) {
		this.walkLimbSwitchFrame = targetWalkLimbSwitchFrame;
	}
	public void SetDistance(float targetWalkSleepDistance, float targetWalkAwakeDistance) {
		this.walkSleepDistance = Mathf.Max(targetWalkSleepDistance, 0.0f);
		// Sleep is never negative and awake is never below sleep.
		this.walkAwakeDistance = Mathf.Max(targetWalkAwakeDistance, walkSleepDistance);
	}
}

}
