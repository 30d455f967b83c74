/*
 * Behavior tree action that sends the NPC's input AI a squat-to command when it starts. The
 * command carries a squat angle, a fixed facing direction, a destination and walk thresholds,
 * tagged with the command ID. The task reports success on its first update and does not wait for
 * the command to finish.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;
namespace Biped
{
    [TaskCategory("Biped Action/NPC")]
    public class BTActionFaceTo : BTBipedNPCAction
    {
        public float targetSquatAngle;
        public Vector3 targetFaceDirection;
        public SharedTransform targetDestination;
        public int targetWalkLimbSwitchFrame;
        public float targetWalkSleepDistance;
        public float targetWalkAwakeDistance;
        public override void OnStart()
        {
            base.OnStart();
            if(creatureGoodInputAI)
            {
                // Unlike the face-at action, the facing is a direction vector set on the task, not
                // a transform to follow.
                creatureGoodInputAI.SquatToCommand(
                   targetSquatAngle, 
                   targetFaceDirection,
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
            return TaskStatus.Success;
        }
        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
