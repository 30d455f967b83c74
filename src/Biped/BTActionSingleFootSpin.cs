/*
 * Behavior tree action that starts a single-foot spin on the NPC's input AI and waits for it to
 * end. OnStart sends the limb index, spin speed, destination, and walk and step sleep/awake
 * distances, tagged with the command ID. Each update checks the AI. If its current command type is
 * no longer the single-foot spin, something replaced it and the task fails. The task succeeds once
 * the command runtime sets its complete tag and otherwise keeps running.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;
namespace Biped
{
    [TaskCategory("Biped Action/NPC")]
    public class BTActionSingleFootSpin : BTBipedNPCAction
    {
        public int targetLimbIndex;
        public float targetLimbAngularSpeed;
        public SharedTransform targetDestination;
        public int targetWalkLimbSwitchFrame;
        public float targetWalkSleepDistance;
        public float targetWalkAwakeDistance;
        public float targetStepSleepDistance;
        public float targetStepAwakeDistance;

        public override void OnStart()
        {
            base.OnStart();
            if(creatureGoodInputAI)
            {
                creatureGoodInputAI.SingleFootSpinCommand(
                    targetLimbIndex,
                    targetLimbAngularSpeed,
                    targetDestination.Value.position,
                    targetWalkLimbSwitchFrame,
                    targetWalkSleepDistance,
                    targetWalkAwakeDistance,
                    targetStepSleepDistance,
                    targetStepAwakeDistance,
                    commandID
                    );
            }
        }
        public override TaskStatus OnUpdate()
        {
            if (creatureGoodInputAI)
            {
                // Checking the type first means a command that was overridden fails even if the
                // complete tag belongs to the newer command.
                if (creatureGoodInputAI.commandType != CreatureGoodInputAICommandType.SINGLEFOOTSPIN)
                {
                    return TaskStatus.Failure;
                }
                if (creatureGoodInputAI.commandRuntime.completeTag)
                {
                    return TaskStatus.Success;
                }
                return TaskStatus.Running;
            }
            // Without an input AI the task succeeds rather than blocking the tree.
            return TaskStatus.Success;
        }
        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
