/*
 * Behavior-tree condition that finds a CreatureAttachMaterial on attachMatTrans at start. On each
 * update it compares the material's limbCount with compareWith, using compareTag, through the base
 * CompareValue.
 */
namespace Biped
{
    /// <summary>
    /// 判断角色贴附材质接触肢体数量
    /// </summary>
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Biped Condition/GameplayObjects")]
    public class CompareCreatureAttachMaterialLimbCount : BTBipedCondition
    {
        public int compareWith;
        public BipedCompareTag compareTag = BipedCompareTag.Equal;
        
        public BehaviorDesigner.Runtime.SharedTransform attachMatTrans;
        
        [System.NonSerialized]
        public CreatureAttachMaterial attachMat;
        
        public override void OnStart()
        {
            base.OnStart();
            
            // An empty shared transform leaves attachMat unassigned, so the update fails instead
            // of throwing.
            if (!attachMatTrans.Value)
                return;
            
            attachMat = attachMatTrans.Value.GetComponent<CreatureAttachMaterial>();
        }
        
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            // There is no component to read, so the condition fails without comparing.
            if (!attachMat)
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;

            int value = attachMat.limbCount;
            
            return CompareValue(value, compareWith, compareTag);
        }
    }
}
