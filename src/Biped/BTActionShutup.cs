/*
 * Behavior tree action that hides the NPC's dialog when it starts and succeeds at once.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Biped
{
    [TaskCategory("Biped Action/NPC")]
    public class BTActionShutup : BTBipedNPCAction
    {
        public override void OnStart()
        {
            base.OnStart();
            creatureNPC.dialogHandler.Hide();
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
