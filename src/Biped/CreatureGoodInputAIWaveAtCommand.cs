/*
 * Walks a creature to a destination, plants one foot on it and then waves the other limb at an aim
 * transform. limbIndex picks the waving limb: Load gives it to the point-to unit, gives the other
 * limb and the destination to the step-on unit, then configures the walk unit and leaves it
 * selected. Each Tick advances the walk, step-on and wave states, then oscillates the pointing
 * angle between angleMin and angleMax, then sets the pointing direction from the aim. Completion
 * is simply being in the wave state.
 */
using UnityEngine;

namespace Biped {

public class CreatureGoodInputAIWaveAtCommand : CreatureGoodInputAICommand {
	public float angleMin = 30.0f;
	public float angleMax = 90.0f;
	public int intervalFrame = 30;
	public Vector3 destination = Vector3.zero;
	public float walkSleepDistance = 0.4f;
	public float walkAwakeDistance = 0.6f;
	public int walkLimbSwitchFrame = 15;
	public float stepSleepDistance = 0.2f;
	public float stepAwakeDistance = 0.4f;
	public Transform aimTrans = null;
	public CreatureGoodInputAIWaveAngleTransitionType angleTransitionType = CreatureGoodInputAIWaveAngleTransitionType.SIN;
	public HistoryProperty<CreatureGoodInputAIWaveAtState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAIWaveAtState>(3, CreatureGoodInputAIWaveAtState.WALKTODESTINATION);
	public int limbIndex = 0;
	/// <summary>
	/// Gravity direction is read once when the command is created, and later changes to
	/// Physics.gravity do not reach it.
	/// </summary>
	private Vector3 curGravityDir = Physics.gravity.normalized;
	public int intervalFrameRuntime = 0;
	public float angleRuntime = 0.0f;
	public override CreatureGoodInputAICommandType type { 
		get {
			return CreatureGoodInputAICommandType.WAVEAT;
		} 
	}
	public override bool completeTag {
		get {
			return state == CreatureGoodInputAIWaveAtState.WAVEATTARGET;
		}
	}

	public CreatureGoodInputAIWaveAtState state {
		get { 
			return this.stateHistoryProperty.Value;
		}
		set { 
			this.stateHistoryProperty.Value = value;
		}
	}
	public CreatureGoodInputAIWaveAtCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

	public override void Load() {
		//load the pointto unit, parameters
		ai.unitType = CreatureGoodInputAIUnitType.POINTTO;
		ai.pointToUnit.SetLimbIndex(limbIndex);
		//load the stepon unit, parameters
		ai.unitType = CreatureGoodInputAIUnitType.STEPON;
		ai.stepOnUnit.SetDestination(destination);
		ai.stepOnUnit.SetLimbIndex(1 - limbIndex);
		//load the walkto unit
		ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
		//load walk parameters
		ai.walkToUnit.SetDestination(this.destination);
		ai.walkToUnit.SetLimbSwitchFrame(this.walkLimbSwitchFrame);
		//initialize state
		state = CreatureGoodInputAIWaveAtState.WALKTODESTINATION;
	}
	public override void Tick() {
		this.StateFixedUpdate();
		this.AngleFixedUpdate();
		this.DirectionFixedUpdate();
	}
	///<summary>
	///update state each frame using a history property
	///</summary>
	private void StateFixedUpdate() {
		//get the horizontal distance to destination
		float horizontalDistanceToDestination = ai.creature.GetHorizontalDistance(Creature.ID_FEET[limbIndex], this.destination);
		float horizontalDistanceFromStepOnLimbFootToDestination = ai.creature.GetHorizontalDistance(Creature.ID_FEET[1 - limbIndex], this.destination);

		switch(state) {
			case CreatureGoodInputAIWaveAtState.WALKTODESTINATION:
				//switch to stepon state
				if(horizontalDistanceToDestination < this.walkSleepDistance) {
					state = CreatureGoodInputAIWaveAtState.STEPONDESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.STEPON;
				}
				break;
				//otherwise
			case CreatureGoodInputAIWaveAtState.STEPONDESTINATION:
				//switch to walk to state
				if(horizontalDistanceToDestination > this.walkAwakeDistance) {
					state = CreatureGoodInputAIWaveAtState.WALKTODESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
				}
				//switch to waveat state
				else if(horizontalDistanceFromStepOnLimbFootToDestination < this.stepSleepDistance) {
					state = CreatureGoodInputAIWaveAtState.WAVEATTARGET;
					ai.unitType = CreatureGoodInputAIUnitType.POINTTO;
				}
				break;
				//otherwise
			case CreatureGoodInputAIWaveAtState.WAVEATTARGET:
				//switch to walk to state
				if(horizontalDistanceFromStepOnLimbFootToDestination > this.stepAwakeDistance) {
					state = CreatureGoodInputAIWaveAtState.WALKTODESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
				}
				break;
		}
	}
	///<summary>
	///update angle each frame
	///</summary>
	private void AngleFixedUpdate() {
		// The counter cycles 0 to intervalFrame - 1 on every tick regardless of state;
		// intervalFrame must be at least 1 or the modulo divides by zero, which SetIntervalFrame
		// enforces.
		intervalFrameRuntime = (intervalFrameRuntime + 1) % intervalFrame;
		float targetAngleRatio = (float)intervalFrameRuntime / (float)intervalFrame;
		float squareAngleRatio = 0.0f;
		//pick the transition curve
		switch(angleTransitionType) {
			case CreatureGoodInputAIWaveAngleTransitionType.SIN:
				// Maps the phase into 0..1: with intervalFrame 4, frames 0, 1, 2, 3 give 0.5, 1,
				// 0.5, 0, i.e. angles 60, 90, 60 and 30 with the default 30 to 90 range.
				squareAngleRatio = 0.5f * (Mathf.Sin(targetAngleRatio * Mathf.PI * 2.0f) + 1.0f);
				break;
			case CreatureGoodInputAIWaveAngleTransitionType.SQUARE:
				// Holds angleMin for the first half of the cycle and angleMax for the second.
				squareAngleRatio = targetAngleRatio < 0.5f ? 0.0f : 1.0f;
				break;
		}
		//lerp between the 2 angles
		this.angleRuntime = Mathf.Lerp(this.angleMin, this.angleMax, squareAngleRatio);
		ai.pointToUnit.SetLimbAngle(this.angleRuntime);
	}
	private void DirectionFixedUpdate() {
		if(!aimTrans) {
			return;
		}
		Vector3 rotateDirection = Vector3.ProjectOnPlane(aimTrans.position - ai.creature.limbs[1 - limbIndex].footPart.position, curGravityDir);
		// Crossing the horizontal foot-to-aim direction with the negated gravity direction gives a
		// horizontal vector perpendicular to it; the sign flips for limb 1 so the two limbs get
		// opposite sides. With the aim straight above the foot the result is zero.
		Vector3 expectedDirection = Vector3.Cross(rotateDirection.normalized, -curGravityDir) * (limbIndex == 0 ? 1.0f: -1.0f);
		ai.pointToUnit.SetLimbDirection(expectedDirection);
	}
	public void SetAimTransform(Transform targetAimTransform) {
		this.aimTrans = targetAimTransform;
	}
	public void SetLimbIndex(int targetLimbIndex) {
		this.limbIndex = targetLimbIndex;
	}
	public void SetIntervalFrame(int targetIntervalFrame) {
		this.intervalFrame = Mathf.Max(targetIntervalFrame, 1);
	}
	public void SetAngle(float targetAngleMin, float targetAngleMax) {
		this.angleMin = Mathf.Max(targetAngleMin, 0.0f);
		// Min is kept non-negative and max at or above min, e.g. SetAngle(50, 20) gives 50 for
		// both.
		this.angleMax = Mathf.Max(this.angleMin, targetAngleMax);
	}
	public void SetAngleTransitionType(CreatureGoodInputAIWaveAngleTransitionType targetTransitionType) {
		this.angleTransitionType = targetTransitionType;
	}
	public void SetDestination(Vector3 targetDestination) {
		this.destination = targetDestination;
	}
	public void SetWalkDistance(float targetWalkSleepDistance, float targetWalkAwakeDistance) {
		this.walkSleepDistance = Mathf.Max(targetWalkSleepDistance, 0.0f);
		this.walkAwakeDistance = Mathf.Max(targetWalkAwakeDistance, walkSleepDistance);
	}
	public void SetWalkLimbSwitchFrame(int targetWalkLimbSwitchFrame) {
		this.walkLimbSwitchFrame = targetWalkLimbSwitchFrame;
	}
	public void SetStepDistance(float targetStepSleepDistance, float targetStepAwakeDistance) {
		this.stepSleepDistance = Mathf.Max(targetStepSleepDistance, 0.0f);
		// Step awake distance never drops below step sleep distance.
		this.stepAwakeDistance = Mathf.Max(targetStepAwakeDistance, stepSleepDistance);
	}
}

}
