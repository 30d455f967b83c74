/*
 * Gets one foot onto a destination and then spins the other leg's pointing direction about the
 * axis opposite gravity at a set angular speed. limbIndex picks the spinning leg, and the foot at
 * 1 - limbIndex steps on. Load seeds the direction from the leg's current downward axis and
 * configures the point, step-on and walk units. Each Tick runs the walk, step-on, spin state
 * machine and then advances the direction. completeTag holds in SPIN.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureGoodInputAISingleFootSpinCommand : CreatureGoodInputAICommand
    {
        public override CreatureGoodInputAICommandType type => CreatureGoodInputAICommandType.SINGLEFOOTSPIN; 
        public override bool completeTag => state == CreatureGoodInputAISingleFootSpinState.SPIN;
        public int limbIndex;
        public Vector3 destination = Vector3.zero;
        public float walkSleepDistance = 0.2f;
        public float walkAwakeDistance = 0.4f;
        public int walkLimbSwitchFrame = 15;
        public float stepSleepDistance = 0.2f;
        public float stepAwakeDistance = 0.4f;
        public float limbSpinAngularSpeed;
        public HistoryProperty<CreatureGoodInputAISingleFootSpinState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAISingleFootSpinState>(3, CreatureGoodInputAISingleFootSpinState.WALKTODESTINATION);
        public Vector3 limbDirectionRuntime = Vector3.forward;
        /// <summary>
        /// The spin axis comes from Physics.gravity, read once at construction. Load instead
        /// flattens the starting direction against gravityForceController.forceDirection.
        /// </summary>
        Vector3 curGravityDir = Physics.gravity.normalized;
        
        public CreatureGoodInputAISingleFootSpinState state
        {
            get => stateHistoryProperty.Value;
            set => stateHistoryProperty.Value = value;
        }
        
        public CreatureGoodInputAISingleFootSpinCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

        public override void Load()
        {
            Vector3 gravityDirection = ai.creature.gravityForceController.forceDirection;
            // The starting direction is the leg's downward axis (-up) with its gravity component
            // removed and normalized, so the spin begins from where the leg already points.
            limbDirectionRuntime = Vector3.ProjectOnPlane(-ai.creature.limbs[limbIndex].legPart.transform.up, gravityDirection).normalized;
            ai.unitType = CreatureGoodInputAIUnitType.POINTTO;
            ai.pointToUnit.SetLimbIndex(limbIndex);
            // The limb angle comes from goodMotion.body, and this command has no setter for it.
            ai.pointToUnit.SetLimbAngle(goodMotion.body.alignLegStepReachAngleDefaultBase);
            ai.pointToUnit.SetLimbDirection(limbDirectionRuntime);
            
            ai.unitType = CreatureGoodInputAIUnitType.STEPON;
            ai.stepOnUnit.SetDestination(destination);
            ai.stepOnUnit.SetLimbIndex(1 - limbIndex);

            ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
            ai.walkToUnit.SetDestination(destination);
            ai.walkToUnit.SetLimbSwitchFrame(walkLimbSwitchFrame);
            // The command always starts walking. The first Tick advances to stepping if the
            // spinning leg's foot is already within walkSleepDistance.
            state = CreatureGoodInputAISingleFootSpinState.WALKTODESTINATION;
        }
        
        public override void Tick()
        {
            StateFixedUpdate();
            AngleFixedUpdate();
        }
        
        void AngleFixedUpdate()
        {
            // The direction turns by limbSpinAngularSpeed × DeltaTime degrees each tick, e.g. 180
            // × 0.02 = 3.6. This runs in every state after the state update, so the direction
            // keeps turning while walking and stepping.
            Quaternion spinStep = Quaternion.AngleAxis(limbSpinAngularSpeed * TimeCounter.DeltaTime, -curGravityDir);
            limbDirectionRuntime = spinStep * limbDirectionRuntime;
            ai.pointToUnit.SetLimbDirection(limbDirectionRuntime);
        }
        void StateFixedUpdate()
        {
            float legDestinationDistance = ai.creature.GetHorizontalDistance(Creature.ID_FEET[limbIndex], destination);
            float limbDestinationDistance = ai.creature.GetHorizontalDistance(Creature.ID_FEET[1 - limbIndex], destination);

            switch (state)
            {
                case CreatureGoodInputAISingleFootSpinState.WALKTODESTINATION:
                    // With the defaults walk 0.2/0.4 and step 0.2/0.4: a spinning-leg foot at 0.1
                    // starts stepping, and a stepping foot at 0.1 then starts SPIN with the point
                    // unit. SPIN ends only when the stepping foot exceeds 0.4.
                    if (legDestinationDistance < walkSleepDistance)
                    {
                        state = CreatureGoodInputAISingleFootSpinState.STEPONDESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.STEPON;
                    } 
                    break;
                case CreatureGoodInputAISingleFootSpinState.STEPONDESTINATION:
                    // Retreat beyond walkAwakeDistance is checked before entry to SPIN, so it wins
                    // when both hold.
                    if (legDestinationDistance > walkAwakeDistance)
                    {
                        state = CreatureGoodInputAISingleFootSpinState.WALKTODESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
                    }
                    else if (limbDestinationDistance < stepSleepDistance)
                    {
                        state = CreatureGoodInputAISingleFootSpinState.SPIN;
                        ai.unitType = CreatureGoodInputAIUnitType.POINTTO;
                    }
                    break;
                case CreatureGoodInputAISingleFootSpinState.SPIN:
                    if (limbDestinationDistance > stepAwakeDistance)
                    {
                        state = CreatureGoodInputAISingleFootSpinState.WALKTODESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
                    } 
                    break;
            }
        }
        
        public void SetLimbIndex(int targetLimbIndex)
        {
            limbIndex = targetLimbIndex;
        }
        
        public void SetLimbAngularSpeed(float targetLimbAngularSpeed)
        {
            // The speed is read each tick, so it can change mid-spin. A value of 0 holds the
            // direction still, and a negative value reverses the turn.
            limbSpinAngularSpeed = targetLimbAngularSpeed;
        }
        
        public void SetDestination(Vector3 targetDestination)
        {
            // The destination is only stored. The step-on and walk units got it in Load.
            destination = targetDestination;
        }
        
        public void SetWalkDistance(float targetWalkSleepDistance, float targetWalkAwakeDistance)
        {
            // Sleep is clamped to at least 0 and awake to at least sleep. SetStepDistance does the
            // same for its pair.
            walkSleepDistance = Mathf.Max(targetWalkSleepDistance, 0f);
            walkAwakeDistance = Mathf.Max(targetWalkAwakeDistance, walkSleepDistance);
        }
        
        public void SetWalkLimbSwitchFrame(int targetWalkLimbSwitchFrame)
        {
            walkLimbSwitchFrame = targetWalkLimbSwitchFrame;
        }

        public void SetStepDistance(float targetStepSleepDistance, float targetStepAwakeDistance)
        {
            stepSleepDistance = Mathf.Max(targetStepSleepDistance, 0f);
            stepAwakeDistance = Mathf.Max(targetStepAwakeDistance, stepSleepDistance);
        }
    }
}
