/*
 * Walks a creature to a destination, then squats there facing a fixed direction. Load passes face
 * direction and squat angle to the squat unit and destination and limb switch frame to the walk
 * unit, ending with WALKTO selected and the walk state set. Each Tick switches between walking and
 * squatting using the core's horizontal distance to the destination with a sleep and awake band.
 * Completion requires the squat state and the core's flattened facing within
 * squatAimAngleThreshold degrees of faceDirection.
 */
using UnityEngine;

namespace Biped {

public class CreatureGoodInputAISquatToCommand : CreatureGoodInputAICommand {
	public Vector3 faceDirection = Vector3.zero;
	public float squatAngle = 60.0f;
	public float squatAimAngleThreshold = 10.0f;
	public Vector3 destination = Vector3.zero;
	public float walkSleepDistance = 0.2f;
	public float walkAwakeDistance = 0.4f;
	public int walkLimbSwitchFrame = 15;
	public HistoryProperty<CreatureGoodInputAISquatToState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAISquatToState>(3, CreatureGoodInputAISquatToState.WALKTODESTINATION);
	public override CreatureGoodInputAICommandType type { 
		get {
			return CreatureGoodInputAICommandType.SQUATTO;
		} 
	}
	public override bool completeTag {
		get {
			// The core's negated forward is projected off the gravity force direction so only the
			// horizontal heading is compared with faceDirection.
			Vector3 runtimeFaceDirection = Vector3.ProjectOnPlane(-ai.creature.ragdoll.corePart.transform.forward, ai.creature.gravityForceController.forceDirection);
			Vector3 expectedDirection = this.faceDirection;
			return state == CreatureGoodInputAISquatToState.SQUATTODIRECTION && Vector3.Angle(runtimeFaceDirection, expectedDirection) < this.squatAimAngleThreshold;
		}
	}
	public CreatureGoodInputAISquatToState state {
		get { 
			return this.stateHistoryProperty.Value;
		}
		set { 
			this.stateHistoryProperty.Value  = value;
		}
	}

	public CreatureGoodInputAISquatToCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

	public override void Load() {
		//load the squat unit, squat parameters
		ai.unitType = CreatureGoodInputAIUnitType.SQUATTO;
		ai.squatToUnit.SetFaceDirection(this.faceDirection);
		ai.squatToUnit.SetSquatAngle(this.squatAngle);
		//load the walkto unit
		ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
		//load walk parameters
		ai.walkToUnit.SetDestination(this.destination);
		ai.walkToUnit.SetLimbSwitchFrame(this.walkLimbSwitchFrame);
		//initialize state
		state = CreatureGoodInputAISquatToState.WALKTODESTINATION;
	}
	public override void Tick() {
		this.StateFixedUpdate();
	}
	///<summary>
	///update state each frame using a history property
	///</summary>
	private void StateFixedUpdate() {
		//get the horizontal distance to destination
		float horizontalDistanceToDestination = ai.creature.GetHorizontalDistance((int)CreatureBone.CORE, this.destination);

		switch(state) {
			case CreatureGoodInputAISquatToState.WALKTODESTINATION:
				//switch to squat state
				if(horizontalDistanceToDestination < this.walkSleepDistance) {
					state = CreatureGoodInputAISquatToState.SQUATTODIRECTION;
					ai.unitType = CreatureGoodInputAIUnitType.SQUATTO;
				}
				break;
				//otherwise
			case CreatureGoodInputAISquatToState.SQUATTODIRECTION:
				//switch to walk to state
				if(horizontalDistanceToDestination > this.walkAwakeDistance) {
					state = CreatureGoodInputAISquatToState.WALKTODESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
				}
				break;
		}
	}

	/// <summary>
	/// The squat unit only receives this on the next Load, but completeTag compares against the new
	/// value at once.
	/// </summary>
	public void SetFaceDirection(Vector3 targetDestination) {
		this.faceDirection = targetDestination;
	}
	public void SetSquatAngle(float targetSquatAngle) {
		this.squatAngle = targetSquatAngle;
	}
	public Vector3 GetCreaturePosition() {
		return ai.creature.core.corePart.transform.position;
	}
	public void SetDestination(Vector3 targetDestination) {
		// The state machine measures against the new destination at once; the walk unit receives
		// it only on the next Load.
		this.destination = targetDestination;
	}
	public void SetWalkDistance(float targetWalkSleepDistance, float targetWalkAwakeDistance) {
		this.walkSleepDistance = Mathf.Max(targetWalkSleepDistance, 0.0f);
		// Sleep is clamped to zero or more and awake to at least sleep, e.g. SetWalkDistance(0.5,
		// 0.3) yields 0.5 for both.
		this.walkAwakeDistance = Mathf.Max(targetWalkAwakeDistance, walkSleepDistance);
	}
	public void SetWalkLimbSwitchFrame(int targetWalkLimbSwitchFrame) {
		this.walkLimbSwitchFrame = targetWalkLimbSwitchFrame;
	}
	
}

}
