/*
 * Behavior tree action that, on start, sends the NPC's input AI a point-at command. The command
 * carries an aim transform, an angle step, a limb index and angle, and a destination. It also
 * carries walk and step sleep/awake distances, tagged with the command ID. The task succeeds on
 * its first update without waiting for the pointing to finish.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;
namespace Biped
{
    [TaskCategory("Biped Action/NPC")]
    public class BTActionPointAt : BTBipedNPCAction
    {
        public SharedTransform targetAimTransform;
        /// <summary>
        /// Defaults to 90 and is passed unchanged as the command's aim angle step.
        /// </summary>
        public float targetAimAngleStep = 90.0f;
        public int targetLimbIndex;
        public float targetLimbAngle;
        public SharedTransform targetDestination;
        public int targetWalkLimbSwitchFrame;
        public float targetWalkSleepDistance;
        public float targetWalkAwakeDistance;
        /// <summary>
        /// Step thresholds are sent alongside the walk thresholds as a separate pair.
        /// </summary>
        public float targetStepSleepDistance;
        public float targetStepAwakeDistance;

        public override void OnStart()
        {
            base.OnStart();
            if(creatureGoodInputAI)
            {
                creatureGoodInputAI.PointAtCommand(
                    targetAimTransform.Value,
                    targetAimAngleStep,
                    targetLimbIndex,
                    targetLimbAngle,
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
