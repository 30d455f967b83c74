/*
 * Behavior tree action that, on start, gives the NPC's input AI an idle command. The command
 * carries a destination position and walk thresholds, tagged with the command ID. The task
 * succeeds immediately on its first update.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace Biped
{
    [TaskCategory("Biped Action/NPC")]
    public class BTActionIdle : BTBipedNPCAction
    {
        public SharedTransform targetDestination;
        public int targetWalkLimbSwitchFrame;
        public float targetWalkSleepDistance;
        public float targetWalkAwakeDistance;
        public override void OnStart()
        {
            base.OnStart();
            if(creatureGoodInputAI)
            {
                // The destination transform is read only here, so later moves of it are not seen
                // by the command.
                creatureGoodInputAI.IdleCommand(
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
