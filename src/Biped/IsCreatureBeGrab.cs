/*
 * Behavior tree condition that succeeds while at least one limb is counted on the creature's core
 * attach material, and fails at zero or fewer.
 */
using UnityEngine;
using Rewired;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;


namespace Biped
{
    [TaskCategory("Biped Condition/NPC")]
    public class IsCreatureBeGrab : BTCreatureCondition
    {
        public override void OnStart()
        {
            base.OnStart();
        }
        public override TaskStatus OnUpdate()
        {
            if (creature.core.coreAttachMat.limbCount <= 0)
                return TaskStatus.Failure;
            return TaskStatus.Success;
        }
    }
}
