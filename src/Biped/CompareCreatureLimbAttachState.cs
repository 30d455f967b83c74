/*
 * Behavior-tree condition that checks whether one attach limb of the condition's creature is in
 * compareState.
 */
namespace Biped
{
    /// <summary>
    /// 判断角色肢体的贴附状态
    /// </summary>
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Biped Condition/Creature")]
    public class CompareCreatureLimbAttachState : BTCreatureCondition
    {
        public int limbIndex = 0;
        public CreatureLimbAttachState compareState = CreatureLimbAttachState.REACH;
        
        public override void OnStart()
        {
            base.OnStart();
        }
        
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            // Only indices 0 and 1 are accepted. Any other index fails before limbs is indexed.
            if (limbIndex < 0 || limbIndex > 1)
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;

            CreatureLimbAttachState state = this.creature.attach.limbs[limbIndex].state;
            return state == compareState ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
