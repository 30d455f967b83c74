/*
 * Walks a creature to a destination and then holds it in a squat whose facing keeps turning about
 * the axis opposite gravity. Load sends the stored squat angle and facing to the squat unit and
 * the destination and limb switch frame to the walk unit, setting ai.unitType to each unit's type
 * before configuring it, and ends in walking mode. Each Tick first switches between walking and
 * squatting by the core's horizontal distance to the destination, then turns the facing and passes
 * it to the squat unit. completeTag holds while in SPIN.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    public class CreatureGoodInputAIDoubleFootSpinCommand : CreatureGoodInputAICommand
    {
        public override CreatureGoodInputAICommandType type => CreatureGoodInputAICommandType.DOUBLEFOOTSPIN; 
        public float squatAngle = 60f;
        public override bool completeTag => state == CreatureGoodInputAIDoubleFootSpinState.SPIN;
        public Vector3 destination = Vector3.zero;
        public float walkSleepDistance = 0.2f;
        public float walkAwakeDistance = 0.4f;
        public int walkLimbSwitchFrame = 15;
        public float limbSpinAngularSpeed;
        /// <summary>
        /// Load always overwrites state with WALKTODESTINATION, so this construction only matters
        /// before Load runs.
        /// </summary>
        public HistoryProperty<CreatureGoodInputAIDoubleFootSpinState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAIDoubleFootSpinState>(3, CreatureGoodInputAIDoubleFootSpinState.SPIN);
        public Vector3 faceDirectionRuntime = Vector3.forward;
        
        /// <summary>
        /// Read from Physics.gravity once, when the command is constructed, so later changes to
        /// Physics.gravity do not reach it. Its negation is the spin axis.
        /// </summary>
        Vector3 curGravityDir = Physics.gravity.normalized;

        public CreatureGoodInputAIDoubleFootSpinState state
        {
            get => stateHistoryProperty.Value;
            set => stateHistoryProperty.Value = value;
        }
        
        public CreatureGoodInputAIDoubleFootSpinCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

        public override void Load()
        {
            // The starting facing is the ragdoll's forward with its gravity component removed. If
            // forward points straight along gravity, the projection is zero and normalizing leaves
            // a zero vector.
            faceDirectionRuntime = Vector3.ProjectOnPlane(ai.creature.core.corePart.ragdoll.transform.forward, curGravityDir).normalized;
            
            ai.unitType = CreatureGoodInputAIUnitType.SQUATTO;
            ai.squatToUnit.SetSquatAngle(squatAngle);
            ai.squatToUnit.SetFaceDirection(faceDirectionRuntime);
          
            // The walk unit is configured last, so it is the active unit and matches the
            // WALKTODESTINATION state set below.
            ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
            ai.walkToUnit.SetDestination(destination);
            ai.walkToUnit.SetLimbSwitchFrame(walkLimbSwitchFrame);
            state = CreatureGoodInputAIDoubleFootSpinState.WALKTODESTINATION;
        }
        
        public override void Tick()
        {
            StateFixedUpdate();
            AngleFixedUpdate();
        }

        void StateFixedUpdate()
        {
            float destinationDistance = ai.creature.GetHorizontalDistance(Creature.ID_CORE, destination);

            switch (state)
            {
                case CreatureGoodInputAIDoubleFootSpinState.WALKTODESTINATION:
                    // With the defaults 0.2/0.4, a core at 0.15 from the destination enters SPIN
                    // and stays there until the distance exceeds 0.4. Drifting around 0.3
                    // therefore never flips modes.
                    if (destinationDistance < walkSleepDistance)
                    {
                        state = CreatureGoodInputAIDoubleFootSpinState.SPIN;
                        ai.unitType = CreatureGoodInputAIUnitType.SQUATTO;
                    } 
                    break;
                case CreatureGoodInputAIDoubleFootSpinState.SPIN:
                    if (destinationDistance > walkAwakeDistance)
                    {
                        state = CreatureGoodInputAIDoubleFootSpinState.WALKTODESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
                    } 
                    break;
            }
        }

        void AngleFixedUpdate()
        {
            // The turn per tick is limbSpinAngularSpeed times TimeCounter.DeltaTime in degrees,
            // e.g. 90 × 0.02 = 1.8. It runs in both states, so the facing keeps turning while
            // walking too.
            Quaternion spinStep = Quaternion.AngleAxis(limbSpinAngularSpeed * TimeCounter.DeltaTime, -curGravityDir);
            faceDirectionRuntime = spinStep * faceDirectionRuntime;
            ai.squatToUnit.SetFaceDirection(faceDirectionRuntime);
        }

        /// <summary>
        /// This setter, SetDestination and SetWalkLimbSwitchFrame only store values that the units
        /// read in Load. A destination set after Load changes the distance checks but not the walk
        /// unit's target.
        /// </summary>
        public void SetSquatAngle(float targetSquatAngle)
        {
            squatAngle = targetSquatAngle;
        }
        
        public void SetLimbAngularSpeed(float targetLimbAngularSpeed)
        {
            limbSpinAngularSpeed = targetLimbAngularSpeed;
        }
        
        public void SetDestination(Vector3 targetDestination)
        {
            destination = targetDestination;
        }
        
        public void SetWalkDistance(float targetWalkSleepDistance, float targetWalkAwakeDistance)
        {
            // Sleep is clamped to at least 0 and awake to at least sleep, e.g. (0.5, 0.3) gives
            // 0.5/0.5.
            walkSleepDistance = Mathf.Max(targetWalkSleepDistance, 0f);
            walkAwakeDistance = Mathf.Max(targetWalkAwakeDistance, walkSleepDistance);
        }
        
        public void SetWalkLimbSwitchFrame(int targetWalkLimbSwitchFrame)
        {
            walkLimbSwitchFrame = targetWalkLimbSwitchFrame;
        }
    }
}
