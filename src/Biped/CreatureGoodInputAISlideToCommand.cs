/*
 * Drives a creature toward a fixed destination with the slide-to unit, idles it once close and
 * resumes sliding if it drifts away. Load must run first: it selects the slide unit, passes
 * destination, slide angle and prediction time to it and resets the state. Each Tick compares the
 * horizontal distance from body index 0 to the destination with two thresholds and switches
 * ai.unitType between IDLE and SLIDETO. The command counts as complete while resting.
 */
using UnityEngine;

namespace Biped {

public class CreatureGoodInputAISlideToCommand : CreatureGoodInputAICommand {
	public Vector3 destination = Vector3.zero;
	public float sleepDistance = 0.8f;
	public float awakeDistance = 1.6f;
	public float squatAngle = 60.0f;
	public float predictionTime = 0.05f;
	public HistoryProperty<CreatureGoodInputAISlideToState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAISlideToState>(3, CreatureGoodInputAISlideToState.SLIDETODESTINATION);
	public override CreatureGoodInputAICommandType type { 
		get {
			return CreatureGoodInputAICommandType.SLIDETO;
		} 
	}
	public override bool completeTag {
		get {
			return state == CreatureGoodInputAISlideToState.RESTATDESTINATION;
		}
	}
	public CreatureGoodInputAISlideToState state {
		get { 
			return this.stateHistoryProperty.Value;
		}
		set { 
			this.stateHistoryProperty.Value  = value;
		}
	}

	public CreatureGoodInputAISlideToCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

	public override void Load() {
		//load the unit
		ai.unitType = CreatureGoodInputAIUnitType.IDLE;
		ai.unitType = CreatureGoodInputAIUnitType.SLIDETO;
		//load the parameters
		ai.slideToUnit.SetDestination(destination);
		ai.slideToUnit.SetSlideAngle(squatAngle);
		ai.slideToUnit.SetPredictionTime(predictionTime);
		//set the state
		state = CreatureGoodInputAISlideToState.SLIDETODESTINATION;
	}

	public override void Tick() {
		this.StateFixedUpdate();
	}

	private void StateFixedUpdate() {
		float destinationHorizonatalDistance = ai.creature.GetHorizontalDistance(0, this.destination);
		switch(state) {
			case CreatureGoodInputAISlideToState.SLIDETODESTINATION:
				// Sleep and awake distances form a hysteresis band: with the defaults 0.8 and 1.6,
				// a creature that stops at 1.0 stays resting and only slides again once it is
				// beyond 1.6.
				if(destinationHorizonatalDistance < this.sleepDistance) {
					state = CreatureGoodInputAISlideToState.RESTATDESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.IDLE;
				}
				break;
			case CreatureGoodInputAISlideToState.RESTATDESTINATION:
				if(destinationHorizonatalDistance > this.awakeDistance) {
					state = CreatureGoodInputAISlideToState.SLIDETODESTINATION;
					ai.unitType = CreatureGoodInputAIUnitType.SLIDETO;
				}
				break;
		}
	}

	public void SetDestination(Vector3 targetDestination) {
		this.destination = targetDestination;
	}
	public void SetSquatAngle(float targetSquatAngle) {
		// The angle is kept between 0 and the body's alignLegSquatFreeAngleBase, and the slide
		// unit only receives it on the next Load.
		this.squatAngle = Mathf.Clamp(targetSquatAngle, 0.0f, ai.goodMotion.body.alignLegSquatFreeAngleBase);
	}
	public void SetPredictionTime(float targetPredictionTime) {
		this.predictionTime = Mathf.Max(targetPredictionTime, 0.0f);
	}
	public void SetDistance(float targetSleepDistance, float targetAwakeDistance) {
		this.sleepDistance = Mathf.Max(targetSleepDistance, 0.0f);
		// Awake is raised to at least sleep so the band never inverts, e.g. SetDistance(1.0, 0.5)
		// gives 1.0 for both.
		this.awakeDistance = Mathf.Max(targetAwakeDistance, sleepDistance);
	}

}

}
