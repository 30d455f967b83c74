/*
 * Two behavior-tree actions with identical code. Each queues a training notice of the chosen type
 * through GameUIDataUtil when the task starts and reports Success on its first update, so every
 * run of the task adds one notice.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using System;
using Object = UnityEngine.Object;
using static Biped.GameUIDataUtil;

namespace Biped
{
    // 播放单次
    [TaskCategory("Biped Action/SubLevel")]
    public class BTActionTrainningNotice : BehaviorDesigner.Runtime.Tasks.Action
    {
        public NoticeTrainningType type;
        public override void OnStart()
        {
            // The notice is added in OnStart, so each time the tree re-enters this task, it is
            // added again.
            GameUIDataUtil.GetInstance().AddTrainningNotice(type);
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

    // 播放单次
    [TaskCategory("Biped Action/SubLevel")]
    public class BTActionTrainNotice : BehaviorDesigner.Runtime.Tasks.Action
    {
        public NoticeTrainningType type;

        public override void OnStart()
        {
            GameUIDataUtil.GetInstance().AddTrainningNotice(type);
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
