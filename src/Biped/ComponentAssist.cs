/*
 * Uses reflection at startup to build tables linking network state types and component types to
 * allocator methods and to compact sync indices. It also provides pooling and a shared base class
 * for those states. EntityNetState.Init must run before any allocation, because GlobalSyncAlloc
 * and StatePool read the creator table it fills. PoolState<T> gives each state type a static
 * DoAlloc for Init to find, typed delta and assign helpers, and a Reset that returns the state to
 * its snapshot's pool.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;



namespace Biped
{

    /// <summary>
    /// Orders component types by their position in ECS.logicComponentsTickOrder. A type missing
    /// from that array gets -1 from IndexOf, so it sorts before every listed type, and two missing
    /// types compare equal.
    /// </summary>
    public struct EntityComponentTypeOrderComparer : IComparer<EntityComponentType>
    {
        public int Compare(EntityComponentType x, EntityComponentType y)
        {
            int xIdx = Array.IndexOf(ECS.logicComponentsTickOrder, x);
            int yIdx = Array.IndexOf(ECS.logicComponentsTickOrder, y);

            if (xIdx > yIdx) return 1;
            else if (xIdx == yIdx) return 0;
            else return -1;
        }
    }

    public class EntityNetState
    {
        /// <summary>
        /// Fixed-size tables indexed by enum value: 34 status types, 174 entity component types and
        /// 12 global component types. An enum value beyond these sizes throws in Init.
        /// </summary>
        public static MethodInfo[] statusCreator = new MethodInfo[34];
        public static int[] netSyncIndex = new int[174];
        public static MethodInfo[] creatorMap = new MethodInfo[174];
        public static MethodInfo[] g_creatorMap = new MethodInfo[12];

        public static StatusType[] componentStatusMap = new StatusType[174];
        public static StatusType[] gcomponentStatusMap = new StatusType[12];

        public static void Init()
        {
            // First pass: each type with StatusAttribute registers its static DoAlloc under its
            // status type, and that status type is written into the type's static Pstatus_ field.
            var allTypes = new ClassEnumerator(typeof(StatusAttribute), null, typeof(EntityNetState).Assembly, true, false, false);

            foreach (var type in allTypes.results)
            {
                foreach (var attri in type.GetCustomAttributes(typeof(StatusAttribute), true))
                {
                    var statusAtt = attri as StatusAttribute;
                    // FlattenHierarchy lets the lookup find the public static DoAlloc and Pstatus_
                    // declared on the generic base PoolState<T>. Each closed generic type has its
                    // own copy of Pstatus_.
                    var allocMethod = type.GetMethod("DoAlloc", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                    // For a static field, the instance passed to SetValue is ignored.
                    type.GetField("Pstatus_", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).SetValue(Activator.CreateInstance(type), statusAtt.StatusType_);

                    statusCreator[(int)statusAtt.StatusType_] = allocMethod;
                }
            }

            // Second pass, which depends on the first: each StatusComponentAttribute links a
            // global or entity component type to the allocator of its status type. A status with
            // no registered allocator leaves a null creator.
            var componentTypes = new ClassEnumerator(typeof(StatusComponentAttribute), null, typeof(EntityNetState).Assembly, true, false, false);

            List<EntityComponentType> knownTypes = new List<EntityComponentType>();
            List<GlobalComponentType> knownGTypes = new List<GlobalComponentType>();

            foreach (var componentType in componentTypes.results)
            {
                foreach (var attri in componentType.GetCustomAttributes(typeof(StatusComponentAttribute), true))
                {
                    var statusAtt = attri as StatusComponentAttribute;

                    if (statusAtt.isGlobal)
                    {
                        g_creatorMap[(int)statusAtt.GlobalType_] = statusCreator[(int)statusAtt.StatusType_];
                        // Global indices follow discovery order and are never sorted.
                        ECS.GComponentNetStatusIdx[(int)statusAtt.GlobalType_] = knownGTypes.Count;
                        knownGTypes.Add(statusAtt.GlobalType_);
                        gcomponentStatusMap[(int)statusAtt.GlobalType_] = statusAtt.StatusType_;
                    }
                    else
                    {

                        creatorMap[(int)statusAtt.ComponentType_] = statusCreator[(int)statusAtt.StatusType_];

                        componentStatusMap[(int)statusAtt.ComponentType_] = statusAtt.StatusType_;
                        // This is the position in discovery order, recorded before the sort below,
                        // so it can differ from netSyncIndex.
                        ECS.ComponentNetStatusIdx[(int)statusAtt.ComponentType_] = knownTypes.Count;
                        knownTypes.Add(statusAtt.ComponentType_);


                    }
                }

            }

            //Just For TickOrder
            knownTypes.Sort(default(EntityComponentTypeOrderComparer));

            ECS.entityNetStatusComponentList = knownTypes.ToArray();
            ECS.globalNetStatusComponentList = knownGTypes.ToArray();

            // Maps each entity component type to its position in the tick-ordered array. For
            // example, if the sorted list is [C, A, B], netSyncIndex[A] is 1.
            for (int i = 0; i < ECS.entityNetStatusComponentList.Length; i++)
            {
                netSyncIndex[(int)ECS.entityNetStatusComponentList[i]] = i;
            }
        }

        public static INetState GlobalSyncAlloc(StatusType status)
        {
            // Returns null when no allocator was registered for this status.
            var creator = statusCreator[(int)status];
            INetState r = null;
            if (creator == null)
            {
                return null;
            }

            // Locking on the shared MethodInfo makes concurrent allocations of the same status
            // type run one at a time.
            lock (creator)
            {
                r = creator.Invoke(null, null) as INetState;
            }

            return r;

        }

    }


    /// <summary>
    /// A stack of reusable states for one status type.
    /// </summary>
    public class StatePool
    {
        public StatusType type_;
        public static int[] statusCounter = new int[34];
        public Stack<INetState> pool = new Stack<INetState>();

        public StatePool(StatusType status)
        {
            type_ = status;
        }

        /// <summary>
        /// Reuses the most recently returned state, or allocates a new one; that result is null if
        /// the type has no allocator.
        /// </summary>
        public INetState Alloc()
        {
            if (pool.Count > 0)
            {
                return pool.Pop();
            }
            return EntityNetState.GlobalSyncAlloc(type_);
        }

        /// <summary>
        /// Fills or trims the pool to exactly cap entries; trimmed states are simply dropped from
        /// the stack.
        /// </summary>
        public void EnsureCap(int cap)
        {
            while (pool.Count < cap)
            {
                pool.Push(EntityNetState.GlobalSyncAlloc(type_));
            }
            while (pool.Count > cap)
            {
                pool.Pop();
            }
        }

        /// <summary>
        /// Puts a state back; the next Alloc hands out the most recently returned state first.
        /// </summary>
        public void Reset(INetState state)
        {
            pool.Push(state);
        }
    }

    public abstract class PoolState<T> where T : class, INetState, new()
    {
        /// <summary>
        /// Stays Max until EntityNetState.Init writes the real status type through reflection;
        /// Reset uses it as the pool key.
        /// </summary>
        public static StatusType Pstatus_ = StatusType.Max;

        /// <summary>
        /// The owning snapshot and this state's component slot; Reset clears both, setting the
        /// index to -1.
        /// </summary>
        public SnapShot attached;
        public int ComponentIdx;

        public abstract void Encode(WriteStream stream);
        public abstract void Decode(ReadStream stream);

        public abstract T Delta(T ba, SnapShot result);
        public abstract T ReDelta(T delta, SnapShot result);

        public abstract bool Equal(T other);
        public abstract void Assign(T other);


        public int Idx()
        {
            return ComponentIdx;
        }

        public void SetIdx(int idx)
        {
            ComponentIdx = idx;
        }

        public void AttachTo(SnapShot snap)
        {
            attached = snap;
        }

        public SnapShot GetAttached()
        {
            return attached;
        }

        public static T DoAlloc()
        {
            return new T();
        }

        /// <summary>
        /// These non-generic entry points cast to T first. If the other state is a different type,
        /// they return null (TryDelta, TryReDelta), false (HasDelta) or do nothing (Assign).
        /// Results of a delta carry this state's component index.
        /// </summary>
        public INetState TryDelta(INetState old, SnapShot delta)
        {
            T n_o = old as T;
            if (n_o != null)
            {
                var dlt = Delta(n_o, delta) as INetState;
                dlt.SetIdx(ComponentIdx);
                return dlt;
            }
            return null;
        }

        public INetState TryReDelta(INetState delta, SnapShot result)
        {
            T dlt = delta as T;
            if (dlt != null)
            {
                var rdDelta = ReDelta(dlt, result) as INetState;
                rdDelta.SetIdx(ComponentIdx);
                return rdDelta;
            }
            return null;
        }

        /// <summary>
        /// Hands itself back to the owning snapshot's pool before detaching. A second Reset finds
        /// no snapshot and does not pool the state again.
        /// </summary>
        public void Reset()
        {
            if (attached != null)
            {
                attached.PoolBack(Pstatus_, this as INetState);
            }
            attached = null;
            ComponentIdx = -1;
        }

        /// <summary>
        /// True only when the other state is a T and differs from this one.
        /// </summary>
        public bool HasDelta(INetState other)
        {
            T no = other as T;
            if (no != null)
            {
                return !Equal(no);
            }
            return false;
        }

        public void Assign(INetState other)
        {
            T no = other as T;

            if (no != null)
            {
                Assign(no);
            }
        }

    }

    public class NetStateUtils
    {

        /// <summary>
        /// The dump takes the target's component index so it goes into the same slot.
        /// </summary>
        public static INetState DumpCreate(INetState target, SnapShot shot_)
        {
            INetState dump = target.DumpCreate(shot_);
            dump.SetIdx(target.Idx());
            return dump;
        }

        /// <summary>
        /// Copies the content first, then the index, from source to destination.
        /// </summary>
        public static void Assign(INetState from, INetState to)
        {
            to.Assign(from);
            to.SetIdx(from.Idx());

        }
    }
}
