/*
 * Keeps entity components in two views: a dictionary keyed by EntityID through EntityIDComparer,
 * and the parallel lists sortedID and components. The two lists stay in ascending order of id.id,
 * so the same index in both refers to one entry. Add and Remove update all three collections,
 * while GetComponentDirect reads only the sorted lists by binary search.
 */
using System.Collections.Generic;
using UnityEngine;
using Biped;

namespace Biped
{
    public class SortedComponentMap
    {

        public Dictionary<EntityID,EntityComponent> dict = new Dictionary<EntityID, EntityComponent>(new EntityIDComparer()); // 用dictionary做索引
        /// <summary>
        /// Must stay sorted ascending and aligned index for index with components, because Remove
        /// and GetComponentDirect locate entries with BinarySearch.
        /// </summary>
        public List<uint> sortedID = new List<uint>();
        public List<EntityComponent> components = new List<EntityComponent>();

        public void Add(EntityID id, EntityComponent comp)
        {
            // dict.Add throws on a key already present before the lists are touched, so a
            // duplicate leaves all three collections unchanged.
            dict.Add(id, comp);

            //保持对entityid排序状态
            for (int i = 0; i < this.sortedID.Count; ++i)
            {
                if (this.sortedID[i] > id.id)
                {
                    this.sortedID.Insert(i, id.id);
                    this.components.Insert(i, comp);
                    return;
                }
            }
            this.sortedID.Add(id.id);
            this.components.Add(comp);
        }

        public void Clear()
        {
            this.dict.Clear();
            this.sortedID.Clear();
            this.components.Clear();
        }

        public void Remove(EntityID id)
        {
            // The lists are changed only when the dictionary actually held the key.
            if (this.dict.Remove(id))
            {
                int index = this.sortedID.BinarySearch(id.id);
                this.sortedID.RemoveAt(index);
                this.components.RemoveAt(index);
            }
        }

        public EntityComponent GetComponentDirect(EntityID id)
        {
            // A negative BinarySearch result means the id is absent, so null is returned.
            int index = this.sortedID.BinarySearch(id.id);
            if (index >= 0)
                return this.components[index];
            return null;
        }
    }

    /// <summary>
    /// Compares component types by enum value and hashes them by their underlying integer.
    /// </summary>
    public class ComponentTypeEqualityCompare : IEqualityComparer<EntityComponentType>
    {
        public bool Equals(EntityComponentType first, EntityComponentType second)
        {
            return first == second;
        }

        public int GetHashCode(EntityComponentType instance)
        {
            return (int)instance;
        }
    }

    public class GComponentTypeEqualityCompare : IEqualityComparer<GlobalComponentType>
    {
        public bool Equals(GlobalComponentType first, GlobalComponentType second)
        {
            return first == second;
        }

        public int GetHashCode(GlobalComponentType instance)
        {
            return (int)instance;
        }
    }

    /// <summary>
    /// Orders component types by their underlying enum value.
    /// </summary>
    public class ComponentTypeCompare : IComparer<EntityComponentType>
    {
        public int Compare(EntityComponentType t1, EntityComponentType t2)
        {
            if (t1 == t2)
                return 0;
            else if (t1 < t2)
                return -1;
            else
            {
                return 1;
            }
        }
    }

}
