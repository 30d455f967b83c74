/*
 * Keeps a dictionary and a list in step, so values can be found by key and iterated in insertion
 * order. Seq increases on each successful add or remove and on every Clear.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class QuickIndexList<Key, Value>
    {
        public Dictionary<Key, Value> index = new Dictionary<Key, Value>();
        public List<Value> valueList = new List<Value>();
        public int Seq = 0;

        public void Add(Key k, Value v)
        {
            // A duplicate key is ignored and leaves Seq unchanged.
            if (!index.ContainsKey(k))
            {
                index[k] = v;
                valueList.Add(v);
                Seq++;
            }
        }

        public void Remove(Key k)
        {
            Value v;
            if (index.TryGetValue(k, out v))
            {
                index.Remove(k);
                // List.Remove drops the first equal value, so if two keys hold equal values, the
                // earlier entry is removed.
                valueList.Remove(v);
                Seq++;
            }
        }

        public void Clear()
        {
            index.Clear();
            valueList.Clear();
            Seq++;
        }

        public int Count { get { return valueList.Count; } }
    }
}
