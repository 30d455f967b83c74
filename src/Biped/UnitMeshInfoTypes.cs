using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    /// <summary>
    /// Keeps released objects for reuse: Get hands out a kept one or a new one, Release gives one
    /// back. The callbacks run on each Get and each Release.
    /// </summary>
    public class ObjectPool<T> where T : new()
    {
        readonly Stack<T> stack = new Stack<T>();
        readonly UnityAction<T> actionOnGet;
        readonly UnityAction<T> actionOnRelease;

        public ObjectPool(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease)
        {
            this.actionOnGet = actionOnGet;
            this.actionOnRelease = actionOnRelease;
        }

        public T Get()
        {
            T element = stack.Count == 0 ? new T() : stack.Pop();
            if (actionOnGet != null)
                actionOnGet(element);
            return element;
        }

        public void Release(T element)
        {
            if (actionOnRelease != null)
                actionOnRelease(element);
            stack.Push(element);
        }

        public void Clear()
        {
            stack.Clear();
        }
    }

    /// <summary>
    /// Mesh data of one inline sprite, taken from UnitMeshInfoPool.
    /// </summary>
    public class UnitMeshInfo
    {
        public List<Vector3> Vertices = new List<Vector3>();
        public List<Vector2> UV = new List<Vector2>();

        public void Clear()
        {
            Vertices.Clear();
            UV.Clear();
        }
    }

    /// <summary>
    /// A group of sprites in a SpriteAsset.
    /// </summary>
    [System.Serializable]
    public class SpriteInfoGroup
    {
    }
}
