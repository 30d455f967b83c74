/*
 * Behavior tree condition that succeeds when a target and the player lie on opposite sides of the
 * creature, measured on the ground plane from its core part.
 */
using UnityEngine;
using Rewired;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Biped
{
    [TaskCategory("Biped Condition/NPC")]
    public class IsBehind : BTBipedCondition
    {
        public SharedTransform targetTrans;
        public SharedTransform creatureTrans;
        public SharedTransform player;
        public override void OnStart()
        {
            base.OnStart();
            // Keeps a creature already set by the base class; only otherwise is it read from
            // creatureTrans.
            if(creature == null)
                creature = creatureTrans.Value.GetComponent<Creature>();
        }
        public override TaskStatus OnUpdate() 
        {
            if(targetTrans.Value && creature != null && player.Value != null)
            {
                var target = targetTrans.Value.position - creature.core.corePart.transform.position;
                target.y = 0;
                var toPlayer = player.Value.transform.position - creature.core.corePart.transform.position;
                toPlayer.y = 0;
                // Rad2Deg converts radians to degrees; for example, opposite directions give a
                // dot of -1, acos of pi, and 180 degrees.
                float angle = Mathf.Acos(Vector3.Dot(target.normalized, toPlayer.normalized)) * Mathf.Rad2Deg;
                // The test is strictly more than 90 degrees. A target to the east and the player
                // to the north give exactly 90, which fails. A zero-length vector normalizes to
                // zero, giving a dot of 0 and 90 degrees, which also fails.
                if (angle > 90f)
                    return TaskStatus.Success;
                else
                    return TaskStatus.Failure;
            }
            return TaskStatus.Failure;
        }
    }
}
