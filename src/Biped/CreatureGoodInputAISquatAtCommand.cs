/*
 * Walks a creature to a destination, then squats there while turning to face an aim transform.
 * Load configures the squat unit with the angle and the walk unit with destination and limb switch
 * frame, and leaves WALKTO selected. Each Tick first refreshes the squat unit's face direction
 * toward the aim, then switches between walking and squatting on the core's horizontal distance to
 * the destination. Completion needs the squat state and a facing within the angle threshold of the
 * aim.
 */
using UnityEngine;

namespace Biped {

public class CreatureGoodInputAISquatAtCommand : CreatureGoodInputAICommand {
	public float squatAngle = 0.0f;
	public float squatAimAngleThreshold = 10.0f;
	public Transform squatAimTrans = null;
	public Vector3 destination = Vector3.zero;
	public float walkSleepDistance = 0.2f;
	public float walkAwakeDistance = 0.4f;
	public int walkLimbSwitchFrame = 15;
	public HistoryProperty<CreatureGoodInputAISquatAtState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAISquatAtState>(3, CreatureGoodInputAISquatAtState.WALKTODESTINATION);
	public override CreatureGoodInputAICommandType type { 
		get {
			return CreatureGoodInputAICommandType.SQUATAT;
		} 
	}
	public override bool completeTag {
		get {
			// Without an aim transform the command never reports completion.
			if(!squatAimTrans) {
				return false;
			}
			// Facing is the core part's negated forward, projected onto the plane perpendicular to
			// the gravity force direction, so only the horizontal heading counts toward the angle.
			Vector3 runtimeFaceDirection = Vector3.ProjectOnPlane(-ai.creature.ragdoll.corePart.transform.forward, ai.creature.gravityForceController.forceDirection);
			Vector3 expectedDirection = ai.creature.GetHorizontalDirection((int)CreatureBone.CORE, squatAimTrans.position);
			return state == CreatureGoodInputAISquatAtState.SQUATATTARGET && Vector3.Angle(runtimeFaceDirection, expectedDirection) < this.squatAimAngleThreshold;
		}
	}
	public CreatureGoodInputAISquatAtState state {
		get { 
			return this.stateHistoryProperty.Value;
		}
		set { 
			this.stateHistoryProperty.Value  = value;
		}
	}

	public CreatureGoodInputAISquatAtCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

	public override void Load() {
		//load the squat unit, squat parameters
		ai.unitType = CreatureGoodInputAIUnitType.SQUATTO;
		ai.squatToUnit.SetSquatAngle(this.squatAngle);
		//load the walkto unit
		ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
		//load walk parameters
		ai.walkToUnit.SetDestination(this.destination);
		ai.walkToUnit.SetLimbSwitchFrame(this.walkLimbSwitchFrame);
		//initialize state
		state = CreatureGoodInputAISquatAtState.WALKTODESTINATION;
	}
	public override void Tick() {
		this.DirectionFixedUpdate();
		this.StateFixedUpdate();
	}

	private void DirectionFixedUpdate() {
		// Runs every tick, including while walking, so the squat unit already holds the current
		// aim direction when the state switches to squatting.
		if(!squatAimTrans) {
			return;
		}
		Vector3 requestFaceDirection = ai.creature.GetHorizontalDirection((int)CreatureBone.CORE, squatAimTrans.position);
		ai.squatToUnit.SetFaceDirection(requestFaceDirection);
	}
	///<summary>
	///update state each frame using a history property
	///</summary>
	private void StateFixedUpdate() {
		//get the horizontal distance to destination
		float horizontalDistanceToDestination = ai.creature.GetHorizontalDistance((int)CreatureBone.CORE, this.destination);

		switch(state) {
			case CreatureGoodInputAISquatAtState.WALKTODESTINATION:
				//switch to squat state
				if(horizontalDistanceToDestination < this.walkSleepDistance) {
					state = CreatureGoodInputAISquatAtState.SQUATATTARGET;
					ai.unitType = CreatureGoodInputAIUnitType.SQUATTO;
				}
				break;
				//otherwise
			case CreatureGoodInputAISquatAtState.SQUATATTARGET:
				//switch to walk to state
				if(horizontalDistanceToDestination > this.walkAwakeDistance) {
					state = CreatureGoodInputAISquatAtState.WALKTODESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
				}
				break;
		}
	}

	public void SetSquatAngle(float targetSquatAngle) {
		// Stored only; the squat unit receives it on the next Load.
		this.squatAngle = targetSquatAngle;
	}
	public void SetAimTransform(Transform targetAimTransform) {
		this.squatAimTrans = targetAimTransform;
	}
	public void SetDestination(Vector3 targetDestination) {
		this.destination = targetDestination;
	}
	public void SetWalkDistance(float targetWalkSleepDistance, float targetWalkAwakeDistance) {
		this.walkSleepDistance = Mathf.Max(targetWalkSleepDistance, 0.0f);
		// Sleep is clamped to zero or more and awake to at least sleep.
		this.walkAwakeDistance = Mathf.Max(targetWalkAwakeDistance, walkSleepDistance);
	}
	public void SetWalkLimbSwitchFrame(int targetWalkLimbSwitchFrame) {
		this.walkLimbSwitchFrame = targetWalkLimbSwitchFrame;
	}

}

}
