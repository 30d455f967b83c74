/*
 * Gets one foot onto a destination and then points the other leg along a fixed direction.
 * limbIndex picks the pointing leg and 1 - limbIndex the foot that steps on. Load configures the
 * point, step-on and walk units and picks a starting state. Each Tick only runs the walk, step-on,
 * point state machine and does no steering, so the pointing direction stays what Load sent.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureGoodInputAIPointToCommand : CreatureGoodInputAICommand
    {
        public override CreatureGoodInputAICommandType type => CreatureGoodInputAICommandType.POINTTO; 
        public int limbIndex;
        public Vector3 limbDir = Vector3.forward;
        public float limbAngle;
        public float limbAimAngleThreshold = 10f;
        /// <summary>
        /// Vector3.Angle ignores length, so limbDir need not be normalized. Any part of limbDir
        /// along gravity still adds to the angle against the flattened leg axis.
        /// </summary>
        public override bool completeTag => 
            state == CreatureGoodInputAIPointToState.POINTTODIRECTION && Vector3.Angle
            (
                Vector3.ProjectOnPlane(-ai.creature.ragdoll.limbs[limbIndex].legPart.transform.up, ai.creature.gravityForceController.forceDirection), 
                limbDir
            )< limbAimAngleThreshold;
        public Vector3 destination = Vector3.zero;
        public float walkSleepDistance = 0.4f;
        public float walkAwakeDistance = 0.6f;
        public int walkLimbSwitchFrame = 15;
        public float stepSleepDistance = 0.2f;
        public float stepAwakeDistance = 0.4f;
        
        public HistoryProperty<CreatureGoodInputAIPointToState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAIPointToState>(3, CreatureGoodInputAIPointToState.WALKTODESTINATION);

        public CreatureGoodInputAIPointToState state
        {
            get => stateHistoryProperty.Value;
            set => stateHistoryProperty.Value = value;
        }
        public CreatureGoodInputAIPointToCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

        public override void Load()
        {
            // 1.抬起脚对准 前脚
            ai.unitType = CreatureGoodInputAIUnitType.POINTTO;
            ai.pointToUnit.SetLimbIndex(limbIndex);
            ai.pointToUnit.SetLimbAngle(limbAngle);
            // limbDir reaches the point unit only here, so SetLimbDirection must be called before
            // Load.
            ai.pointToUnit.SetLimbDirection(limbDir);
            
            // 2.移动到落脚点
            ai.unitType = CreatureGoodInputAIUnitType.STEPON;
            ai.stepOnUnit.SetDestination(destination);
            ai.stepOnUnit.SetLimbIndex(1 - limbIndex);
            
            // 3.移动足身位置到脚踏位置
            ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
            ai.walkToUnit.SetDestination(destination);
            ai.walkToUnit.SetLimbSwitchFrame(walkLimbSwitchFrame);

            float legDestinationDistance = ai.creature.GetHorizontalDistance(Creature.ID_FEET[limbIndex], destination);
            float limbDestinationDistance = ai.creature.GetHorizontalDistance(Creature.ID_FEET[1 - limbIndex], destination);
            
            // If the stepping foot is already within stepSleepDistance, the command starts
            // pointing. Otherwise it walks, and the first Tick moves on to stepping if the
            // pointing foot is already close.
            if (limbDestinationDistance < stepSleepDistance)
            {
                state = CreatureGoodInputAIPointToState.POINTTODIRECTION;
                ai.unitType = CreatureGoodInputAIUnitType.POINTTO;
            }
            else
            {
                state = CreatureGoodInputAIPointToState.WALKTODESTINATION;
                ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
            }
        }
        
        public override void Tick()
        {
            StateFixedUpdate();
        }

        void StateFixedUpdate()
        {
            float legDestinationDistance = ai.creature.GetHorizontalDistance(Creature.ID_FEET[limbIndex], destination);
            float limbDestinationDistance = ai.creature.GetHorizontalDistance(Creature.ID_FEET[1 - limbIndex], destination);

            switch (state)
            {
                case CreatureGoodInputAIPointToState.WALKTODESTINATION:
                    // Each state has its own pair of thresholds. With the defaults walk 0.4/0.6
                    // and step 0.2/0.4, a pointing foot at 0.5 keeps stepping rather than falling
                    // back, and a stepping foot at 0.3 keeps pointing.
                    if (legDestinationDistance < walkSleepDistance)
                    {
                        state = CreatureGoodInputAIPointToState.STEPONDESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.STEPON;
                    } 
                    break;
                case CreatureGoodInputAIPointToState.STEPONDESTINATION:
                    // Retreat beyond walkAwakeDistance is tested before the step-on check, so it
                    // takes precedence.
                    if (legDestinationDistance > walkAwakeDistance)
                    {
                        state = CreatureGoodInputAIPointToState.WALKTODESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
                    }
                    else if (limbDestinationDistance < stepSleepDistance)
                    {
                        state = CreatureGoodInputAIPointToState.POINTTODIRECTION;
                        ai.unitType = CreatureGoodInputAIUnitType.POINTTO;
                    }
                    break;
                case CreatureGoodInputAIPointToState.POINTTODIRECTION:
                    // While pointing, only the stepping foot's distance is checked, so the
                    // pointing foot may move freely.
                    if (limbDestinationDistance > stepAwakeDistance)
                    {
                        state = CreatureGoodInputAIPointToState.WALKTODESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
                    } 
                    break;
            }
        }
        
        public void SetLimbIndex(int targetLimbIndex)
        {
            limbIndex = targetLimbIndex;
        }
        
        public void SetLimbAngle(float targetLimbAngle)
        {
            limbAngle = targetLimbAngle;
        }

        public void SetLimbDirection(Vector3 targetLimbDirection)
        {
            limbDir = targetLimbDirection;
        }

        public void SetDestination(Vector3 targetDestination)
        {
            // The destination is only stored. The units were given it in Load, so later changes
            // reach only the distance checks.
            destination = targetDestination;
        }
        
        public void SetWalkDistance(float targetWalkSleepDistance, float targetWalkAwakeDistance)
        {
            // This setter and SetStepDistance clamp sleep to at least 0 and awake to at least
            // sleep, e.g. (-0.1, -0.2) gives 0/0.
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
