/*
 * Behavior-tree action that asks the CreatureAttachJoint on jointTrans to break when the task
 * starts.
 */
namespace Biped
{
    /// <summary>
    /// BT动作:角色合体关节断开
    /// </summary>
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Biped Action/GameplayObjects")]
    public class BTActionCreatureAttachJointBreak : BehaviorDesigner.Runtime.Tasks.Action
    {
        public BehaviorDesigner.Runtime.SharedTransform jointTrans;
        
        [System.NonSerialized]
        public CreatureAttachJoint joint;
        
        public override void OnStart()
        {
            base.OnStart();
            
            // The component is fetched each start. Break only sets the joint's break flag on the
            // authority side, and the joint itself is freed on its next Tick.
            joint = jointTrans.Value.GetComponent<CreatureAttachJoint>();
            
            if (joint)
                joint.Break();
        }
        
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            // Success only tells that the component was found, not that a break happened, so the
            // task ends on its first update.
            if (joint)
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
        
        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
