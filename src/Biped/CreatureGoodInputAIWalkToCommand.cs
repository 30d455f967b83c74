/*
 * Walks a creature to a destination with the walk-to unit and idles it there, restarting the walk
 * if it drifts away. Load selects the walk unit, passes destination and limb switch frame, and
 * resets the state; each Tick compares the horizontal distance from body index 0 with the sleep
 * and awake distances. The command reports completion while resting at the destination.
 */
using UnityEngine;

namespace Biped {

public class CreatureGoodInputAIWalkToCommand : CreatureGoodInputAICommand {
	public Vector3 destination = Vector3.zero;
	public float walkSleepDistance = 0.4f;
	public float walkAwakeDistance = 0.8f;
	public int walkLimbSwitchFrame = 15;
	public HistoryProperty<CreatureGoodInputAIWalkToState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAIWalkToState>(3, CreatureGoodInputAIWalkToState.WALKTODESTINATION);
	public override CreatureGoodInputAICommandType type { 
		get {
			return CreatureGoodInputAICommandType.WALKTO;
		} 
	}
	public override bool completeTag {
		get {
			return state == CreatureGoodInputAIWalkToState.RESTAATDESTINATION;
		}
	}
	public CreatureGoodInputAIWalkToState state {
		get { 
			return this.stateHistoryProperty.Value;
		}
		set { 
			this.stateHistoryProperty.Value  = value;
		}
	}

	public CreatureGoodInputAIWalkToCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

	public override void Load() {
		//load the unit
		ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
		//load the parameters
		ai.walkToUnit.SetDestination(this.destination);
		ai.walkToUnit.SetLimbSwitchFrame(this.walkLimbSwitchFrame);
		//set the state
		state = CreatureGoodInputAIWalkToState.WALKTODESTINATION;
	}

	public override void Tick() {
		this.StateFixedUpdate();
	}

	private void StateFixedUpdate() {
		float destinationHorizonatalDistance = ai.creature.GetHorizontalDistance(0, this.destination);
		switch(state) {
			case CreatureGoodInputAIWalkToState.WALKTODESTINATION:
				// With defaults 0.4 and 0.8 the creature stops below 0.4 and walks again only
				// beyond 0.8, so settling motion near the spot does not restart the walk.
				if(destinationHorizonatalDistance < this.walkSleepDistance) {
					state = CreatureGoodInputAIWalkToState.RESTAATDESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.IDLE;
				}
				break;
			case CreatureGoodInputAIWalkToState.RESTAATDESTINATION:
				if(destinationHorizonatalDistance > this.walkAwakeDistance) {
					state = CreatureGoodInputAIWalkToState.WALKTODESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
				}
				break;
		}
	}

	public void SetDestination(Vector3 targetDestination) {
		this.destination = targetDestination;
	}
	public void SetLimbSwitchFrame(int targetLimbSwitchFrame) {
		this.walkLimbSwitchFrame = targetLimbSwitchFrame;
	}
	public void SetDistance(float targetSleepDistance, float targetAwakeDistance) {
		this.walkSleepDistance = Mathf.Max(targetSleepDistance, 0.0f);
		// Sleep is kept at zero or more and awake at or above sleep.
		this.walkAwakeDistance = Mathf.Max(targetAwakeDistance, walkSleepDistance);
	}
	public float GetHorizontalDistance() {
		// Measures from CreatureBone.CORE, while the state machine measures from index 0.
		return ai.creature.GetHorizontalDistance((int)CreatureBone.CORE, this.destination);
	}
}

}
