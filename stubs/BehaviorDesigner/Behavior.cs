// Stand-in for Behavior Designer (Opsive), namespace BehaviorDesigner.Runtime: the tree components
// (Behavior, BehaviorTree, ExternalBehaviorTree) and the BehaviorManager that ticks them.
// A tree holds its tasks as one sequence (the editor-made graphs are not shipped); each Tick runs the
// current task: OnAwake once, OnStart on entry, OnUpdate, OnEnd when it stops running. A failure ends the
// tree, a success moves on to the next task.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public enum UpdateIntervalType
    {
        EveryFrame,
        SpecifySeconds,
        Manual
    }

    public abstract class Behavior : MonoBehaviour
    {
        public bool StartWhenEnabled = true;

        public List<Task> Tasks = new List<Task>();

        private int current;
        private bool entered;
        private bool awoken;
        private TaskStatus status = TaskStatus.Running;

        public void Restart()
        {
            if (entered && current < Tasks.Count)
            {
                Tasks[current].OnEnd();
            }
            current = 0;
            entered = false;
            status = TaskStatus.Running;
        }

        public void Tick()
        {
            if (!awoken)
            {
                awoken = true;
                foreach (Task task in Tasks)
                {
                    task.Owner = this;
                    task.OnAwake();
                }
            }
            while (status == TaskStatus.Running && current < Tasks.Count)
            {
                Task task = Tasks[current];
                if (!entered)
                {
                    entered = true;
                    task.OnStart();
                }
                TaskStatus result = task.OnUpdate();
                if (result == TaskStatus.Running)
                {
                    return;
                }
                task.OnEnd();
                entered = false;
                if (result == TaskStatus.Failure)
                {
                    status = TaskStatus.Failure;
                    return;
                }
                current++;
            }
            if (status == TaskStatus.Running)
            {
                status = TaskStatus.Success;
            }
        }
    }

    public class BehaviorTree : Behavior
    {
    }

    public class ExternalBehaviorTree : ScriptableObject
    {
    }

    public class BehaviorManager : MonoBehaviour
    {
        public static BehaviorManager instance;

        public UpdateIntervalType UpdateInterval { get; set; }

        public void Tick(Behavior behavior)
        {
            behavior.Tick();
        }

        public void RestartBehavior(Behavior behavior)
        {
            behavior.Restart();
        }
    }
}
