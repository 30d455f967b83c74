// Stand-in for Behavior Designer (Opsive), namespace BehaviorDesigner.Runtime.Tasks: the task base classes
// (Task, Action, Conditional), TaskStatus and the TaskCategory attribute that the game's BT* tasks use.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskCategoryAttribute : Attribute
    {
        public readonly string category;

        public TaskCategoryAttribute(string category)
        {
            this.category = category;
        }
    }

    public abstract class Task
    {
        public Behavior Owner;

        public GameObject gameObject
        {
            get { return Owner != null ? Owner.gameObject : null; }
        }

        public virtual void OnAwake() { }

        public virtual void OnStart() { }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd() { }
    }

    public abstract class Action : Task
    {
    }

    public abstract class Conditional : Task
    {
    }
}
