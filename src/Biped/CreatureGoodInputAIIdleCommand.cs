/*
 * Walks a creature to a destination and lets it rest there, waking it to walk again if it ends up
 * too far away. Load sends the destination and limb switch frame to the walk unit, then starts in
 * the resting state with the idle unit active. Each Tick compares the core's horizontal distance
 * to the destination with two thresholds and switches state and ai.unitType together. completeTag
 * holds while resting.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureGoodInputAIIdleCommand : CreatureGoodInputAICommand
    {
        public override CreatureGoodInputAICommandType type => CreatureGoodInputAICommandType.IDLE; 
        public override bool completeTag => state == CreatureGoodInputAIIdleState.RESTAATDESTINATION;
        public Vector3 destination = Vector3.zero;
        public float walkSleepDistance = 0.2f;
        public float walkAwakeDistance = 0.4f;
        public int walkLimbSwitchFrame = 15;
        public HistoryProperty<CreatureGoodInputAIIdleState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAIIdleState>(3, CreatureGoodInputAIIdleState.WALKTODESTINATION);

        public CreatureGoodInputAIIdleState state
        {
            get => stateHistoryProperty.Value;
            set => stateHistoryProperty.Value = value;
        }
        
        public CreatureGoodInputAIIdleCommand(CreatureGoodInputAI cGIAI) : base(cGIAI) {}
        
        public override void Load()
        {
            ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
            ai.walkToUnit.SetDestination(destination);
            ai.walkToUnit.SetLimbSwitchFrame(walkLimbSwitchFrame);
            
            // Starting at rest means the first Tick only walks if the core is beyond
            // walkAwakeDistance. Between the two thresholds the creature stays idle.
            ai.unitType = CreatureGoodInputAIUnitType.IDLE;
            state = CreatureGoodInputAIIdleState.RESTAATDESTINATION;
        }
        
        public override void Tick()
        {
            StateFixedUpdate();
        }

        void StateFixedUpdate()
        {
            float destinationDistance = ai.creature.GetHorizontalDistance(Creature.ID_CORE, destination);

            switch (state)
            {
                case CreatureGoodInputAIIdleState.WALKTODESTINATION:
                    // With the defaults 0.2/0.4 the creature stops once within 0.2 and restarts
                    // only beyond 0.4, so small drift does not toggle modes.
                    if (destinationDistance < walkSleepDistance)
                    {
                        state = CreatureGoodInputAIIdleState.RESTAATDESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.IDLE;
                    } 
                    break;
                case CreatureGoodInputAIIdleState.RESTAATDESTINATION:
                    if (destinationDistance > walkAwakeDistance)
                    {
                        state = CreatureGoodInputAIIdleState.WALKTODESTINATION;
                        ai.unitType = CreatureGoodInputAIUnitType.WALKTO;
                    } 
                    break;
            }
        }
        
        /// <summary>
        /// The destination is only stored. The walk unit got its target in Load, so a later call
        /// changes the distance checks but not where the walk unit heads.
        /// </summary>
        public void SetDestination(Vector3 targetDestination)
        {
            destination = targetDestination;
        }
        
        public void SetWalkDistance(float targetWalkSleepDistance, float targetWalkAwakeDistance)
        {
            // Sleep is clamped to at least 0 and awake to at least sleep, e.g. (-1, 0.1) gives
            // 0/0.1.
            walkSleepDistance = Mathf.Max(targetWalkSleepDistance, 0f);
            walkAwakeDistance = Mathf.Max(targetWalkAwakeDistance, walkSleepDistance);
        }
        
        public void SetLimbSwitchFrame(int targetWalkLimbSwitchFrame)
        {
            walkLimbSwitchFrame = targetWalkLimbSwitchFrame;
        }
    }
}
