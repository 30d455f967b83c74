/*
 * Behavior tree action that queues a UI notice built from two express types and succeeds on its
 * first update.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
namespace Biped
{
    //BT Action
    [TaskCategory("Biped Action/SubLevel")]
    public class BTActionExpressNotice : BehaviorDesigner.Runtime.Tasks.Action
    {
        public GameUIDataUtil.NoticeExpressType type1;
        public GameUIDataUtil.NoticeExpressType type2;
        public override void OnStart()
        {
            // Both types are always sent, type1 first, even when they are the same value.
            GameUIDataUtil.NoticeExpressType[] types = new GameUIDataUtil.NoticeExpressType[] { type1, type2 };
            GameUIDataUtil.GetInstance().AddExpressNotice(types);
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
