/*
 * Gets one foot onto a destination and then points the other leg at a target Transform, turning
 * the aim a bounded angle each tick. limbIndex selects the pointing leg and 1 - limbIndex the foot
 * that steps on. Load configures the point, step-on and walk units. It then starts pointing if the
 * stepping foot is already near the destination, and walking otherwise. Each Tick runs a walk,
 * step-on, point state machine and afterwards turns the aim toward the target.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureGoodInputAIPointAtCommand : CreatureGoodInputAICommand
    {
        public override CreatureGoodInputAICommandType type => CreatureGoodInputAICommandType.POINTAT; 
        public int limbIndex;
        public float limbAngle;
        public Transform limbAimTrans;
        public float limbAimAngleThreshold = 10f;
        public float limbAimAngleStep = 10f;
        /// <summary>
        /// Completion needs an aim Transform and the POINTATTARGET state. The pointing leg's
        /// downward axis, flattened against the gravity force direction, must also be within
        /// limbAimAngleThreshold degrees of the horizontal direction from that leg to the target.
        /// </summary>
        public override bool completeTag => limbAimTrans ? (state == CreatureGoodInputAIPointAtState.POINTATTARGET && Vector3.Angle(Vector3.ProjectOnPlane(-ai.creature.ragdoll.limbs[limbIndex].legPart.transform.up, ai.creature.gravityForceController.forceDirection), ai.creature.GetHorizontalDirection(Creature.ID_LEGS[limbIndex], limbAimTrans.position))< limbAimAngleThreshold) : false;
        public Vector3 destination = Vector3.zero;
        public float walkSleepDistance = 0.4f;
        public float walkAwakeDistance = 0.6f;
        public int walkLimbSwitchFrame = 15;
        public float stepSleepDistance = 0.2f;
        public float stepAwakeDistance = 0.4f;
        
        public HistoryProperty<CreatureGoodInputAIPointAtState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAIPointAtState>(3, CreatureGoodInputAIPointAtState.POINTATTARGET);

        public CreatureGoodInputAIPointAtState state
        {
            get => stateHistoryProperty.Value;
            set => stateHistoryProperty.Value = value;
        }
        public CreatureGoodInputAIPointAtCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}

        public override void Load()
        {
            // 1.抬起脚对准
            ai.unitType = CreatureGoodInputAIUnitType.POINTTO;
            ai.pointToUnit.SetLimbIndex(limbIndex);
            ai.pointToUnit.SetLimbAngle(limbAngle);
            // Load reads limbAimTrans.position, so SetAimTransform must be called before Load. The
            // initial aim is measured from the stepping foot, as in DirectionFixedUpdate.
            ai.pointToUnit.SetLimbDirection(ai.creature.GetHorizontalDirection(Creature.ID_FEET[1 - limbIndex], limbAimTrans.position));
            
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
            
            // Load never starts in STEPONDESTINATION. If the pointing foot is already close, the
            // first Tick moves walking on to stepping.
            if (limbDestinationDistance < stepSleepDistance)
            {
                state = CreatureGoodInputAIPointAtState.POINTATTARGET;
                ai.unitType = CreatureGoodInputAIUnitType.POINTTO;
            }
            else
            {
                state = CreatureGoodInputAIPointAtState.WALKTODESTINATION;
                ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
            }
        }

        public override void Tick()
        {
            StateFixedUpdate();
            DirectionFixedUpdate();
        }

        void StateFixedUpdate()
        {
            float legDestinationDistance = ai.creature.GetHorizontalDistance(Creature.ID_FEET[limbIndex], destination);
            float limbDestinationDistance = ai.creature.GetHorizontalDistance(Creature.ID_FEET[1 - limbIndex], destination);

            switch (state)
            {
                case CreatureGoodInputAIPointAtState.WALKTODESTINATION:
                    // Worked case with the defaults (walk 0.4/0.6, step 0.2/0.4): a pointing foot
                    // at 0.3 leaves walking, and a stepping foot at 0.15 then starts pointing.
                    // Pointing lasts until the stepping foot is beyond 0.4, whatever the pointing
                    // foot does.
                    if (legDestinationDistance < walkSleepDistance)
                    {
                        state = CreatureGoodInputAIPointAtState.STEPONDESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.STEPON;
                    } 
                    break;
                case CreatureGoodInputAIPointAtState.STEPONDESTINATION:
                    // Falling back to walking is tested first. A pointing foot beyond
                    // walkAwakeDistance therefore wins even when the stepping foot is already
                    // close.
                    if (legDestinationDistance > walkAwakeDistance)
                    {
                        state = CreatureGoodInputAIPointAtState.WALKTODESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
                    }
                    else if (limbDestinationDistance < stepSleepDistance)
                    {
                        state = CreatureGoodInputAIPointAtState.POINTATTARGET;
                        ai.unitType = CreatureGoodInputAIUnitType.POINTTO;
                    }
                    break;
                case CreatureGoodInputAIPointAtState.POINTATTARGET:
                    if (limbDestinationDistance > stepAwakeDistance)
                    {
                        state = CreatureGoodInputAIPointAtState.WALKTODESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
                    } 
                    break;
            }
        }

        void DirectionFixedUpdate()
        {
            if (!limbAimTrans)
            {
                return;
            }
            var targetLimbDir = ai.creature.GetHorizontalDirection(Creature.ID_FEET[1 - limbIndex], limbAimTrans.position);
            // RotateTowards turns the current aim by at most limbAimAngleStep degrees per tick, so
            // a 45 degree error closes over five ticks at the default 10. A magnitude delta of 0
            // keeps the aim's length. This runs in every state.
            var limbDir = Vector3.RotateTowards(ai.pointToUnit.limbDir, targetLimbDir, limbAimAngleStep * Mathf.Deg2Rad, 0);
            ai.pointToUnit.SetLimbDirection(limbDir);
        }
        
        public void SetLimbIndex(int targetLimbIndex)
        {
            limbIndex = targetLimbIndex;
        }
        
        public void SetLimbAngle(float targetLimbAngle)
        {
            limbAngle = targetLimbAngle;
        }

        public void SetAimAngleStep(float targetLimbAimAngleStep)
        {
            // Negative steps are clamped to 0, which freezes the aim at its current direction.
            limbAimAngleStep = Mathf.Max(targetLimbAimAngleStep, 0f);
        }

        /// <summary>
        /// The Transform can change after Load, because DirectionFixedUpdate and completeTag read
        /// it each tick. Setting it to null stops the steering and makes completeTag false.
        /// </summary>
        public void SetAimTransform(Transform targetAimTransform)
        {
            limbAimTrans = targetAimTransform;
        }
        
        public void SetDestination(Vector3 targetDestination)
        {
            // The destination is only stored. The step-on and walk units take it in Load, so a
            // later change affects the distance checks but not their targets.
            destination = targetDestination;
        }
        
        public void SetWalkDistance(float targetWalkSleepDistance, float targetWalkAwakeDistance)
        {
            walkSleepDistance = Mathf.Max(targetWalkSleepDistance, 0f);
            walkAwakeDistance = Mathf.Max(targetWalkAwakeDistance, walkSleepDistance);
        }
        
        public void SetWalkLimbSwitchFrame(int targetWalkLimbSwitchFrame)
        {
            walkLimbSwitchFrame = targetWalkLimbSwitchFrame;
        }
        public void SetStepDistance(float targetStepSleepDistance, float targetStepAwakeDistance)
        {
            // Sleep is clamped to at least 0 and awake to at least sleep, e.g. (0.3, 0.1) gives
            // 0.3/0.3.
            stepSleepDistance = Mathf.Max(targetStepSleepDistance, 0f);
            stepAwakeDistance = Mathf.Max(targetStepAwakeDistance, stepSleepDistance);
        }
    }
}
