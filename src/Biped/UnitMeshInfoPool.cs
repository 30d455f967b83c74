/*
 * Static pools that recycle UnitMeshInfo objects, lists and queues through ObjectPool, with Clear
 * passed as each pool's second action. ListPool and QueuePool are generic static classes, so each
 * element type T gets its own pool. Calling Clear on any of these classes affects only that
 * class's pool.
 */
using System;
using System.Collections.Generic;
using Object = System.Object;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Profiling;

namespace Biped
{
    static class UnitMeshInfoPool
    {
        static readonly ObjectPool<UnitMeshInfo> s_ListPool = new ObjectPool<UnitMeshInfo>(null, l => l.Clear());

	    public static UnitMeshInfo Get()
	    {
		    return s_ListPool.Get();
	    }

	    public static void Release(UnitMeshInfo toRelease)
	    {
		    s_ListPool.Release(toRelease);
	    }
        
        public static void Clear()
        {
            s_ListPool.Clear();
        }
    }

    internal static class ListPool<T>
    {
        private static readonly ObjectPool<List<T>> s_ListPool = new ObjectPool<List<T>>(null, l => l.Clear());

        public static List<T> Get(int i = 0)
        {
            var list = s_ListPool.Get();
            // Sets capacity to zero so a reused list holds no backing storage from earlier use.
            list.Capacity = 0;
            return list;
        }

        public static void Release(List<T> toRelease)
        {
            s_ListPool.Release(toRelease);
        }

        public static void Clear()
        {
            s_ListPool.Clear();
        }
    }

    internal static class QueuePool<T>
    {
        static readonly ObjectPool<Queue<T>> s_ListPool = new ObjectPool<Queue<T>>(null, l => l.Clear());
    
	    public static Queue<T> Get()
	    {
		    return s_ListPool.Get();
	    }

	    public static void Release(Queue<T> toRelease)
	    {
		    s_ListPool.Release(toRelease);
	    }

        public static void Clear()
        {
            s_ListPool.Clear();
        }
    }
}
