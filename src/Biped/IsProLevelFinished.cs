/*
 * Behavior tree condition that succeeds once the level data singleton counts at least one finished
 * pro level, and fails while that count is zero or less.
 */
using UnityEngine;
using Rewired;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;


namespace Biped
{
    [TaskCategory("Biped Condition/GameStats")]
    public class IsProLevelFinished : BTBipedCondition
    {
        public override void OnStart()
        {
            base.OnStart();
        }
        public override TaskStatus OnUpdate()
        {
            if (SimpleSingleton<LevelDataUtils>.GetInstance().GetFinishedProLevelCnt() <= 0)
                return TaskStatus.Failure;
            return TaskStatus.Success;
        }
    }
}
