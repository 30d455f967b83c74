// Stand-in for Behavior Designer (Opsive), namespace BehaviorDesigner.Runtime: shared variables that hold a value
// for the tasks of a tree (SharedVariable<T> and the SharedTransform/SharedString/SharedInt kinds the game uses).
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {

        public abstract object GetValue();

        public abstract void SetValue(object value);
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        protected T mValue;

        public T Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public override object GetValue()
        {
            return mValue;
        }

        public override void SetValue(object value)
        {
            mValue = (T)value;
        }

        public override string ToString()
        {
            return mValue == null ? "(null)" : mValue.ToString();
        }
    }

    public class SharedTransform : SharedVariable<Transform>
    {
    }

    public class SharedString : SharedVariable<string>
    {
    }

    public class SharedInt : SharedVariable<int>
    {
        public static implicit operator SharedInt(int value)
        {
            return new SharedInt { mValue = value };
        }
    }
}
