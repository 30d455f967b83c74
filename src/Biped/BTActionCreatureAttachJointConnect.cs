/*
 * Behavior-tree action that asks the CreatureAttachJoint on jointTrans to reconnect when the task
 * starts.
 */
namespace Biped
{
    /// <summary>
    /// BT动作:角色合体关节连接
    /// </summary>
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Biped Action/GameplayObjects")]
    public class BTActionCreatureAttachJointConnect : BehaviorDesigner.Runtime.Tasks.Action
    {
        public BehaviorDesigner.Runtime.SharedTransform jointTrans;
        
        [System.NonSerialized]
        public CreatureAttachJoint joint;
        
        public override void OnStart()
        {
            base.OnStart();
            
            // Connect does nothing unless the joint is currently broken and this side has game
            // authority.
            joint = jointTrans.Value.GetComponent<CreatureAttachJoint>();
            
            if (joint)
                joint.Connect();
        }
        
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            // The task succeeds on its first update whenever the component exists, whether or not
            // a reconnect took place.
            if (joint)
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
