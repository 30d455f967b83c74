/*
 * Behavior tree action that starts a double-foot spin on the NPC's input AI and then tracks that
 * command until it ends. OnStart sends the squat angle, spin speed, destination and walk
 * thresholds, tagged with this task's command ID. OnUpdate fails once the AI has switched to
 * another command type, succeeds when the command runtime reports completion, and otherwise keeps
 * running.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;
namespace Biped
{
    [TaskCategory("Biped Action/NPC")]
    public class BTActionDoubleFootSpin : BTBipedNPCAction
    {
        public float targetSquatAngle;
        public float targetLimbAngularSpeed;
        public SharedTransform targetDestination;
        public int targetWalkLimbSwitchFrame;
        public float targetWalkSleepDistance;
        public float targetWalkAwakeDistance;
        public override void OnStart()
        {
            base.OnStart();
            if(creatureGoodInputAI)
            {
                // The destination is passed as the transform's position at start, so moving that
                // transform later does not change the command.
                creatureGoodInputAI.DoubleFootSpinCommand(
                    targetSquatAngle, 
                    targetLimbAngularSpeed, 
                    targetDestination.Value.position,
                    targetWalkLimbSwitchFrame,
                    targetWalkSleepDistance,
                    targetWalkAwakeDistance,
                    commandID
                    );
            }
        }
        public override TaskStatus OnUpdate()
        {
            if (creatureGoodInputAI)
            {
                if (creatureGoodInputAI.commandType != CreatureGoodInputAICommandType.DOUBLEFOOTSPIN)
                {
                    return TaskStatus.Failure;
                }
                if (creatureGoodInputAI.commandRuntime.completeTag)
                {
                    return TaskStatus.Success;
                }
                return TaskStatus.Running;
            }
            // With no input AI there is nothing to wait for, so the task succeeds at once instead
            // of failing.
            return TaskStatus.Success;
        }
        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
