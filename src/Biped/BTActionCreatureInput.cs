/*
 * Two behaviour-tree actions that switch creature input off or on through the current level. Each
 * one acts within a single update. It succeeds when a level is loaded and fails otherwise, so a
 * tree can branch on whether the switch took place.
 */
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using UnityEngine;

namespace Biped
{
    [TaskCategory("Biped Action/Creature")]
    public class BTActionDisableCreatureInput : Action
    {
        public override void OnStart()
        {
            base.OnStart();
        }
        public override TaskStatus OnUpdate()
        {
            if (Level.CurLevel != null)
            {
                // Passes true as the only argument; the enable action's call takes none.
                Level.CurLevel.DisableInput(true);
                return TaskStatus.Success;
            }
            else
            {
                // With no current level nothing is changed, and the task fails in its first
                // update.
                return TaskStatus.Failure;
            }
        }
    }
    [TaskCategory("Biped Action/Creature")]
    public class BTActionEnableCreatureInput : Action
    {
        public override void OnStart()
        {
            base.OnStart();
        }
        public override TaskStatus OnUpdate()
        {
            if (Level.CurLevel != null)
            {
                Level.CurLevel.EnableInput();
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
    }
}
