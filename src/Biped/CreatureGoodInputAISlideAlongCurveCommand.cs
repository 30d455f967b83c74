/*
 * Moves a creature by sliding, first onto a Spline and then along it toward the spline point
 * nearest a destination. GetClosestPointOnCurve finds points by sampling the spline every
 * splineStepLength. RecalculatePoint projects both the core and the destination onto the spline
 * and restarts the moving target, destinationRuntime, at the core's projection. Each Tick slides
 * to that entry point, then advances the target along the spline as the core catches up, and idles
 * in REACH until the core is pushed away.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class CreatureGoodInputAISlideAlongCurveCommand : CreatureGoodInputAICommand
    {
        public override CreatureGoodInputAICommandType type => CreatureGoodInputAICommandType.SLIDEALONGCURVE; 
        public override bool completeTag => state == CreatureGoodInputAISlideAlongCurveState.REACH;
        public Spline spline;
        public Vector3 destination = Vector3.zero;
        public float sleepDistance = 0.8f;
        public float awakeDistance = 2.4f;
        /// <summary>
        /// splineStepLength serves as the sampling interval, the per-step advance of the moving
        /// target, and the minimum gap between sleep and awake in SetDistance.
        /// </summary>
        [NonSerialized]
        public float splineStepLength = 0.6f;
        public float squatAngle = 60f;
        [NonSerialized]
        public float predictionTime = 0.05f;
        [NonSerialized]
        public int recalculationFrame = 480;
        /// <summary>
        /// Holds the TickID of the last RecalculatePoint, which is compared with recalculationFrame
        /// while sliding to the curve.
        /// </summary>
        public int recalculationTick;
        public Vector3 closestPointToCreature = Vector3.zero;
        public Vector3 closestPointToDestination = Vector3.zero;
        public float closestLengthToCreature;
        public float closestLengthToDestination;
        public Vector3 destinationRuntime = Vector3.zero;
        public float lengthRuntime;

        public HistoryProperty<CreatureGoodInputAISlideAlongCurveState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAISlideAlongCurveState>(3, CreatureGoodInputAISlideAlongCurveState.REACH);

        public CreatureGoodInputAISlideAlongCurveState state
        {
            get => stateHistoryProperty.Value;
            set => stateHistoryProperty.Value = value;
        }
        
        public CreatureGoodInputAISlideAlongCurveCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

        public override void Load()
        {
            // The projection runs first, so the slide unit's first target is the spline sample
            // nearest the core.
            RecalculatePoint();

            ai.unitType = CreatureGoodInputAIUnitType.IDLE;
            
            ai.unitType = CreatureGoodInputAIUnitType.SLIDETO;
            ai.slideToUnit.SetDestination(destinationRuntime);
            ai.slideToUnit.SetSlideAngle(squatAngle);
            ai.slideToUnit.SetPredictionTime(predictionTime);
            state = CreatureGoodInputAISlideAlongCurveState.SLIDETOCURVE;
        }

        public override void Tick()
        {
            StateFixedUpdate();
        }

        void StateFixedUpdate()
        {
            switch (state)
            {
                case CreatureGoodInputAISlideAlongCurveState.SLIDETOCURVE:
                    // Reaching the entry point keeps the SLIDETO unit, and only the target starts
                    // moving. Otherwise, after more than recalculationFrame ticks (480 by
                    // default), the entry point is re-picked from the core's current position.
                    if (GetRuntimeDestinationDistance() < sleepDistance)
                    {
                        state = CreatureGoodInputAISlideAlongCurveState.SLIDEALONGCURVE;
                    }
                    else if (TimeCounter.TickID - recalculationTick > recalculationFrame)
                    {
                        RecalculatePoint();
                        ai.slideToUnit.SetDestination(destinationRuntime);
                        ai.unitType = CreatureGoodInputAIUnitType.SLIDETO;
                    }
                    break;
                case CreatureGoodInputAISlideAlongCurveState.SLIDEALONGCURVE:
                    if (GetSplineDestinationDistance() < sleepDistance)
                    {
                        state = CreatureGoodInputAISlideAlongCurveState.REACH;
                        ai.unitType = CreatureGoodInputAIUnitType.IDLE;
                    }
                    else
                    {
                        float runtimeDestinationDistance = GetRuntimeDestinationDistance();
                        // The target advances only while the core is within sleepDistance of it.
                        // It moves by at most splineStepLength toward the destination's length, in
                        // either direction: from 1.2 toward 0.3 with step 0.6 it goes to 0.6, then
                        // to 0.3.
                        if (runtimeDestinationDistance < sleepDistance)
                        {
                            lengthRuntime = Mathf.MoveTowards(lengthRuntime, closestLengthToDestination, splineStepLength);
                            destinationRuntime = spline.transform.TransformPoint(spline.GetLocationAlongSplineAtDistance(lengthRuntime));
                            ai.slideToUnit.SetDestination(destinationRuntime);
                        }
                        else if (runtimeDestinationDistance > awakeDistance)
                        {
                            // A core more than awakeDistance from the moving target restarts the
                            // whole approach from a fresh projection.
                            RecalculatePoint();
                            ai.slideToUnit.SetDestination(destinationRuntime);
                            ai.unitType = CreatureGoodInputAIUnitType.SLIDETO;
                            state = CreatureGoodInputAISlideAlongCurveState.SLIDETOCURVE;
                        } 
                    }
                    break;
                case CreatureGoodInputAISlideAlongCurveState.REACH:
                    // This compares against the stored projection. A destination changed by
                    // SetDestination is not projected until RecalculatePoint runs.
                    if (GetSplineDestinationDistance() > awakeDistance)
                    {
                        RecalculatePoint();
                        ai.slideToUnit.SetDestination(destinationRuntime);
                        ai.unitType = CreatureGoodInputAIUnitType.SLIDETO;
                        state = CreatureGoodInputAISlideAlongCurveState.SLIDETOCURVE;
                    }
                    break;
            }
        }
        
        void RecalculatePoint()
        {
            GetClosestPointOnCurve(GetCreatureCorePosition(), out closestPointToCreature, out closestLengthToCreature);
            GetClosestPointOnCurve(destination, out closestPointToDestination, out closestLengthToDestination);
            lengthRuntime = closestLengthToCreature;
            destinationRuntime = closestPointToCreature;
            recalculationTick = TimeCounter.TickID;
        }
        
        public void SetDestination(Vector3 targetDestination)
        {
            destination = targetDestination;
        }
        
        public void SetSquatAngle(float targetSquatAngle)
        {
            // The angle is clamped between 0 and ai.goodMotion.body.alignLegSquatFreeAngleBase.
            // Like predictionTime, it reaches the slide unit only in Load.
            squatAngle = Mathf.Clamp(targetSquatAngle, 0, ai.goodMotion.body.alignLegSquatFreeAngleBase);
        }
        
        public void SetPredictionTime(float targetPredictionTime)
        {
            predictionTime = Mathf.Max(targetPredictionTime, 0f);
        }
        
        public void SetDistance(float targetSleepDistance, float targetAwakeDistance)
        {
            sleepDistance = Mathf.Max(targetSleepDistance, 0f);
            // Awake is kept at least one spline step above sleep, e.g. (1, 1.2) gives awake 1.6.
            // This leaves room for the target to advance a step ahead of a core that was within
            // sleepDistance.
            awakeDistance = Mathf.Max(targetAwakeDistance, sleepDistance + splineStepLength);
        }
 
        public void SetSpline(Spline targetSpline)
        {
            spline = targetSpline;
        }
        
        public float GetRuntimeDestinationDistance()
        {
            return ai.creature.GetHorizontalDistance(Creature.ID_CORE, destinationRuntime);
        }
        
        public float GetSplineDestinationDistance()
        {
            // Measures to the destination's projection on the spline, which decides REACH, not to
            // the destination itself.
            return ai.creature.GetHorizontalDistance(Creature.ID_CORE, closestPointToDestination);
        }
        
        public float GetDestinationDistance()
        {
            return ai.creature.GetHorizontalDistance(Creature.ID_CORE, destination);
        }
        
        public Vector3 GetCreatureCorePosition()
        {
            return ai.creature.core.corePart.rigidbody.position;
        }
        
        public void GetClosestPointOnCurve(Vector3 sourcePoint, out Vector3 closestPoint, out float closestLength)
        {
            // Without a spline both outputs are zero, so the slide target becomes the world
            // origin.
            if (spline == null)
            {
                closestPoint = Vector3.zero;
                closestLength = 0;
                return;
            }

            // Samples fall at 0, step, 2·step and so on. Length 2.0 with step 0.6 gives ceil(3.33)
            // = 4 samples, at 0, 0.6, 1.2 and 1.8. A zero-length spline yields no samples and
            // leaves the zero outputs.
            int count = Mathf.CeilToInt(spline.length / splineStepLength);
            float curLength = 0;
            Vector3 closestTargetPoint = Vector3.zero;
            // A negative value marks that no sample is taken yet, so the first sample is always
            // accepted. Squared distances keep the same order, and the strict < keeps the earlier
            // sample on ties.
            float closestDistance = -1;
            float closestTargetLength = 0;
            for (int i = 0; i < count; i++)
            {
                Vector3 targetPosition = spline.transform.TransformPoint(spline.GetLocationAlongSplineAtDistance(curLength));
                
                float distance = (targetPosition - sourcePoint).sqrMagnitude;
                if (closestDistance < 0 || distance < closestDistance)
                {
                    closestTargetPoint = targetPosition;
                    closestDistance = distance;
                    closestTargetLength = curLength;
                }
                curLength = Mathf.Clamp(curLength + splineStepLength, 0f, spline.length);
            }
            closestPoint = closestTargetPoint;
            closestLength = closestTargetLength;
        }
    }
}
