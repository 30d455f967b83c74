/*
 * Behavior tree action that sends the NPC's input AI a squat-at command when it starts. The
 * command carries an aim transform, a squat angle, a destination and walk thresholds, tagged with
 * the command ID. The task succeeds on its first update without waiting, so the tree moves on
 * while the AI carries the command out.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;
namespace Biped
{
    [TaskCategory("Biped Action/NPC")]
    public class BTActionFaceAt : BTBipedNPCAction
    {
        public SharedTransform targetAimTransform;
        public float targetSquatAngle;
        public SharedTransform targetDestination;
        public int targetWalkLimbSwitchFrame;
        public float targetWalkSleepDistance;
        public float targetWalkAwakeDistance;
        public override void OnStart()
        {
            base.OnStart();
            if (creatureGoodInputAI)
            {
                // The aim target is passed as a transform reference, but the destination is
                // reduced to its current position.
                creatureGoodInputAI.SquatAtCommand(
                targetAimTransform.Value,
                    targetSquatAngle, 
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
