/*
 * Behavior-tree condition that succeeds while the JointCover found on a shared transform is in a
 * chosen state, and fails otherwise. OnStart looks up the component once, and OnUpdate only
 * compares its state.
 */
using System;
using Biped;
using UnityEngine;

namespace Biped
{
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Biped Condition/GameplayObjects")]
    public class CompareJointCoverState : BehaviorDesigner.Runtime.Tasks.Conditional
    {
        public BehaviorDesigner.Runtime.SharedTransform jointCoverTrans;
        public JointCoverState compareState = JointCoverState.OPEN;

        [NonSerialized]
        public JointCover jointCover;

        public override void OnStart()
        {
            base.OnStart();

            // A missing transform skips the lookup. A transform without a JointCover yields null,
            // which OnUpdate reports as Failure.
            if (!this.jointCoverTrans.Value)
            {
                return;
            }
            
            this.jointCover = this.jointCoverTrans.Value.GetComponent<JointCover>();
        }

        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if (!this.jointCover)
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            }

            // The live state is compared on every update, so a cover that is still CLOSING fails a
            // check for CLOSED until it finishes.
            if (this.jointCover.state == this.compareState)
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
            }
            else
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            }
        }
    }
}
