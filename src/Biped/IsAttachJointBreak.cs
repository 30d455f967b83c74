/*
 * Behavior tree condition that succeeds while the attach joint on a shared transform reports that
 * it has broken.
 */
using UnityEngine;
using Rewired;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;


namespace Biped
{
    [TaskCategory("Biped Condition/Switch")]
    public class IsAttachJointBreak : BTBipedCondition
    {
        public SharedTransform jointTrans;
        CreatureAttachJoint joint;
        public override void OnStart()
        {
            base.OnStart();
            // The joint is looked up once per task start and reused on every update.
            joint = jointTrans.Value.GetComponent<CreatureAttachJoint>();
        }
        public override TaskStatus OnUpdate()
        {
            if (joint.breakTag)
                return TaskStatus.Success;

            return TaskStatus.Failure;
        }
    }
}
