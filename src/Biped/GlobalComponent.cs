/*
 * Base for MonoBehaviours that are not tied to an entity and are identified by
 * GlobalComponentType. Init takes a snapshot of the authority flag, and the network-state hooks
 * work the same way as on EntityComponent. The attributes tag classes with a global component type
 * or a status type.
 */
using System;
using UnityEngine;


namespace Biped
{
    public abstract class GlobalComponent : MonoBehaviour
    {
        public abstract GlobalComponentType ComponentType { get; }
        protected bool gameAuthority = true;
        public virtual void Init()
        {
            gameAuthority = Game.hasAuthority;
        }

        /// <summary>
        /// Reset is also the name of a Unity message, which the editor invokes when the component
        /// is reset or first added.
        /// </summary>
        public virtual void Reset()
        {
        }

        public virtual void RecvLerpState(INetState begin, INetState end, int beginTick, int endTick, float mix)
        {
            RecvState(end, endTick);
        }

        public virtual void RecvState(INetState state, int remoteTick)
        {
        }
    }

    [AttributeUsageAttribute(AttributeTargets.Class, Inherited = false)]
    public class EnsureGlobalComponentAttribute : Attribute
    {
        public GlobalComponentType sureType;

        public EnsureGlobalComponentAttribute(GlobalComponentType type)
        {
            sureType = type;
        }
    }

    [AttributeUsageAttribute(AttributeTargets.Class, Inherited = false)]
    public class StatusComponentAttribute : Attribute
    {
        public GlobalComponentType GlobalType_;
        public EntityComponentType ComponentType_;

        public StatusType StatusType_;

        public bool isGlobal;
        /// <summary>
        /// isGlobal records which of GlobalType_ or ComponentType_ was set by the constructor; the
        /// other one keeps its enum default.
        /// </summary>
        public StatusComponentAttribute(GlobalComponentType gType_, StatusType statusType_)
        {
            isGlobal = true;
            GlobalType_ = gType_;
            StatusType_ = statusType_;
        }

        public StatusComponentAttribute(EntityComponentType componentType, StatusType statusType_)
        {
            isGlobal = false;
            StatusType_ = statusType_;
            ComponentType_ = componentType;
        }
    }

    /// <summary>
    /// Inherited is true here, unlike the other attributes, so subclasses carry their base class's
    /// status.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class, Inherited = true)]
    public class StatusAttribute : Attribute
    {
        public StatusType StatusType_;

        public StatusAttribute(StatusType status_)
        {
            StatusType_ = status_;
        }
    }
}
