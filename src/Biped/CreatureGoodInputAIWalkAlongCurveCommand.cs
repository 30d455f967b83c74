/*
 * Leads a creature onto a spline and along it toward the spline point nearest a destination.
 * RecalculatePoint samples the spline for the points nearest the creature's core and the
 * destination; the creature first walks to the former (WALKTOCURVE), then repeatedly advances a
 * runtime target one sample step along the spline toward the latter (WALKALONGCURVE), and idles
 * once that end point is near (REACH). The walk unit's destination is rewritten whenever the
 * runtime target moves, and drifting past the awake distance forces a fresh recalculation.
 */
using UnityEngine;

namespace Biped {

public class CreatureGoodInputAIWalkAlongCurveCommand : CreatureGoodInputAICommand {
	[System.NonSerialized]
	public float splineStepLength = 0.6f;
	[System.NonSerialized]
	public int recalculationFrame = 480;
	public Spline spline;
	public Vector3 destination = Vector3.zero;
	public int limbSwitchFrame = 15;
	public float walkSleepDistance = 0.4f;
	public float walkAwakeDistance = 0.8f;
	public int recalculationTick = 0;
	public Vector3 closestPointToCreature = Vector3.zero;
	public Vector3 closestPointToDestination = Vector3.zero;
	public Vector3 destinationRuntime = Vector3.zero;
	public float closestLengthToCreature = 0.0f;
	public float closestLengthToDestination = 0.0f;
	public float lengthRuntime = 0.0f;
	public HistoryProperty<CreatureGoodInputAIWalkAlongCurveState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAIWalkAlongCurveState>(3, CreatureGoodInputAIWalkAlongCurveState.REACH);
	public override CreatureGoodInputAICommandType type { 
		get {
			return CreatureGoodInputAICommandType.WALKALONGCURVE;
		} 
	}
	public override bool completeTag {
		get {
			return state == CreatureGoodInputAIWalkAlongCurveState.REACH;
		}
	}
	public CreatureGoodInputAIWalkAlongCurveState state {
		get { 
			return this.stateHistoryProperty.Value;
		}
		set { 
			this.stateHistoryProperty.Value  = value;
		}
	}

	public CreatureGoodInputAIWalkAlongCurveCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

	public override void Load() {

		//calculate points
		this.RecalculatePoint();
		//change to idle unit
		ai.unitType = CreatureGoodInputAIUnitType.IDLE;
		//change to walkto unit
		ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
		// Load computes the points first because the walk target is the spline point nearest the
		// creature.
		ai.walkToUnit.SetDestination(destinationRuntime);
		ai.walkToUnit.SetLimbSwitchFrame(this.limbSwitchFrame);
		//set the state
		state = CreatureGoodInputAIWalkAlongCurveState.WALKTOCURVE;
	}

	public override void Tick() {
		this.StateFixedUpdate();
	}

	private void StateFixedUpdate() {
		switch(state) {
			case CreatureGoodInputAIWalkAlongCurveState.WALKTOCURVE:
				//walk along curve
				if(this.GetRuntimeDestinationDistance() < this.walkSleepDistance) {
					state = CreatureGoodInputAIWalkAlongCurveState.WALKALONGCURVE;
				}
				//otherwise recalculate the spline point
				else if(TimeCounter.TickID - this.recalculationTick > this.recalculationFrame) {
					this.RecalculatePoint();
					ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
					ai.walkToUnit.SetDestination(destinationRuntime);
				}
				break;
			case CreatureGoodInputAIWalkAlongCurveState.WALKALONGCURVE:
				//reach detection
				if(this.GetSplineDestinationDistance() < this.walkSleepDistance) {
					state = CreatureGoodInputAIWalkAlongCurveState.REACH;
					ai.unitType = CreatureGoodInputAIUnitType.IDLE;
					break;
				}
				float splineDestinationDistance = this.GetRuntimeDestinationDistance();
				//walk along the spline
				if(splineDestinationDistance < this.walkSleepDistance) {
					// MoveTowards changes the arc length by at most splineStepLength in either
					// direction, e.g. from 1.2 toward 0.5 with step 0.6 gives 0.6, then 0.5, so
					// the target can also run backwards along the spline.
					this.lengthRuntime = Mathf.MoveTowards(this.lengthRuntime, this.closestLengthToDestination, this.splineStepLength);
					// The sampled location is in spline-local space and is mapped to world space
					// through the spline transform.
					this.destinationRuntime = spline.transform.localToWorldMatrix.MultiplyPoint(spline.GetLocationAlongSplineAtDistance(this.lengthRuntime));
					ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
					ai.walkToUnit.SetDestination(destinationRuntime);
					break;
				}
				//awake detection
				if(splineDestinationDistance > this.walkAwakeDistance) {
					//recalculate the spline point
					this.RecalculatePoint();
					ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
					ai.walkToUnit.SetDestination(destinationRuntime);
					//switch to walk to curve
					state = CreatureGoodInputAIWalkAlongCurveState.WALKTOCURVE;
					break;
				}
				break;
			case CreatureGoodInputAIWalkAlongCurveState.REACH:
				//awake detection
				if(this.GetSplineDestinationDistance() > this.walkAwakeDistance) {
					this.RecalculatePoint();
					ai.walkToUnit.SetDestination(destinationRuntime);
					ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
					//switch to walk to curve
					state = CreatureGoodInputAIWalkAlongCurveState.WALKTOCURVE;
				}
				break;
		}
	}
	private void RecalculatePoint() {
		// Each call resets progress: lengthRuntime restarts at the creature's own nearest point
		// and the tick stamp restarts the recalculation timer.
		this.GetClosestPointOnCurve(this.GetCreatureCorePosition(), out this.closestPointToCreature, out this.closestLengthToCreature);
		this.GetClosestPointOnCurve(this.destination, out this.closestPointToDestination, out this.closestLengthToDestination);
		this.lengthRuntime = this.closestLengthToCreature;
		this.destinationRuntime = this.closestPointToCreature;
		this.recalculationTick = TimeCounter.TickID;
	}
	public void SetDestination(Vector3 targetDestination) {
		this.destination = targetDestination;
	}
	public void SetLimbSwitchFrame(int targetLimbSwitchFrame) {
		this.limbSwitchFrame = targetLimbSwitchFrame;
	}
	public void SetDistance(float targetSleepDistance, float targetAwakeDistance) {
		this.walkSleepDistance = Mathf.Max(targetSleepDistance, 0.0f);
		// Awake must exceed sleep by one spline step: with sleep 0.4 and step 0.6 it is at least
		// 1.0, so advancing the target one step from within sleep distance does not by itself
		// exceed the awake distance.
		this.walkAwakeDistance = Mathf.Max(targetAwakeDistance, walkSleepDistance + this.splineStepLength);
	}
	public void SetSpline(Spline targetSpline) {
		this.spline = targetSpline;
	}
	public float GetRuntimeDestinationDistance() {
		return ai.creature.GetHorizontalDistance((int)CreatureBone.CORE, this.destinationRuntime);
	}
	public float GetSplineDestinationDistance() {
		return ai.creature.GetHorizontalDistance((int)CreatureBone.CORE, this.closestPointToDestination);
	}
	public float GetDestinationDistance() {
		return ai.creature.GetHorizontalDistance((int)CreatureBone.CORE, this.destination);
	}
	public Vector3 GetCreatureCorePosition() {
		return ai.creature.core.corePart.position;
	}
	public void GetClosestPointOnCurve(Vector3 sourcePoint, out Vector3 closestPoint, out float closestLength) {
		// Without a spline both outputs are zero.
		if(!spline) {
			closestPoint = Vector3.zero;
			closestLength = 0.0f;
			return;
		}

		// Samples fall at 0, step, 2 steps and so on, clamped to the spline length; length 2.0
		// with step 0.6 gives 4 samples at 0, 0.6, 1.2 and 1.8, and length 0 gives none, returning
		// the origin and length 0.
		int stepCount = Mathf.CeilToInt(spline.length / this.splineStepLength);
		float stepLength = 0.0f;		
		Vector3 runtimeClosestPoint = Vector3.zero;
		float runtimeSquareDistance = -1.0f;
		float runtimeClosetLength = 0.0f;
		
		for(int stepIndex = 0; stepIndex <stepCount; stepIndex ++) {
			Vector3 tempPoint = spline.transform.localToWorldMatrix.MultiplyPoint(spline.GetLocationAlongSplineAtDistance(stepLength));
			float tempSquareDistance = (tempPoint - sourcePoint).sqrMagnitude;
			// A negative squared distance marks that no sample is kept yet, so the first sample
			// always wins; squared full 3D distances avoid square roots.
			if(runtimeSquareDistance < 0.0f || tempSquareDistance < runtimeSquareDistance) {
				runtimeClosestPoint = tempPoint;
				runtimeSquareDistance = tempSquareDistance;
				runtimeClosetLength = stepLength;
			}
			stepLength = Mathf.Clamp(stepLength + this.splineStepLength, 0.0f, spline.length);
		}
		closestPoint = runtimeClosestPoint;
		closestLength = runtimeClosetLength;

	}
}

}
