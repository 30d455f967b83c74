/*
 * Behavior tree action that, on start, sends the NPC's input AI a point-to command. The command
 * carries a limb index, a limb angle and a fixed direction vector, plus a destination and walk and
 * step sleep/awake distances. The task reports success on its first update and leaves the command
 * running.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;
namespace Biped
{
    [TaskCategory("Biped Action/NPC")]
    public class BTActionPointTo : BTBipedNPCAction
    {
        public int targetLimbIndex;
        public float targetLimbAngle;
        public Vector3 targetLimbDirection;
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
                // The pointing direction is a constant vector on the task, unlike point-at, which
                // tracks a transform.
                creatureGoodInputAI.PointToCommand(
                    targetLimbIndex,
                    targetLimbAngle,
                    targetLimbDirection,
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
            return TaskStatus.Success;
        }
        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
