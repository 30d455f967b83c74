/*
 * Serializable pair of a checkpoint area and an external behavior tree.
 */
namespace Biped
{
    using BehaviorDesigner.Runtime;
    using System;
    using UnityEngine;

    [Serializable]
    public class NpcAIData
    {
        public CheckPointArea area;
        public ExternalBehaviorTree BehaviorTree;
    }
}
