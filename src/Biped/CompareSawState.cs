/*
 * Behavior-tree condition that looks up the Saw component once from a shared transform when the
 * task starts, then on each update succeeds only while that saw's state equals compareState, and
 * fails when no saw was found.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Biped {
    [TaskCategory("Biped Condition/GameplayObjects")]
    public class CompareSawState : Conditional {
        public SawState compareState;
        public SharedTransform sawTrans;

        [NonSerialized]
        public Saw saw;

        public override void OnStart() {
            base.OnStart();
            if(!sawTrans.Value) {
                return;
            }
            saw = sawTrans.Value.GetComponent<Saw>();
        }

        public override TaskStatus OnUpdate() {
            if(!saw) {
                return TaskStatus.Failure;
            }
            if(saw.state == compareState) {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
