/*
 * Provides three fixed-capacity containers whose storage is allocated once at construction: a ring
 * that hands out its entries in rotation, a key-value store searched linearly, and a list searched
 * linearly with shift removal. The store and list keep a separate count of used slots. ClearData
 * and RemoveInsData only change that count, so slot objects and values stay in the array for
 * reuse.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// create objects in advance to avoid instantiate
/// </summary>
/// <typeparam name="T"></typeparam>
public class InstanceDataArray<T>{
    /// <summary>
    /// Public and filled by the caller; the constructor only allocates default elements.
    /// </summary>
    public T[] m_entries;

    public T[] Entries {
        get {
            return m_entries;
        }
    }

    public InstanceDataArray(int size)
    {
        m_size = size;
        m_entries = new T[size];
    }
    public T Next()
    {
        // curSeq grows on each call and is reduced modulo the size: with size 3, calls return
        // entries 0, 1, 2, 0, 1. The size must be positive.
        return m_entries[curSeq++ % m_size];
    }
    public int GetSize()
    {
        return m_size;
    }

    private int m_size;
    private int curSeq;
}
/// <summary>
/// time complexity O(n)
/// </summary>
/// <typeparam name="KEYTYPE"></typeparam>
/// <typeparam name="VALUETYPE"></typeparam>
public class InstanceDataDictionary<KEYTYPE,VALUETYPE>{

    /// <summary>
    /// Slot object for one pair; once created, a slot is reused by later additions.
    /// </summary>
    public class DictData<T2, T3>
    {
        public T2 key;
        public T3 value;
    }

    protected int count;
    protected DictData<KEYTYPE, VALUETYPE>[] arrInstance;
    protected int maxIns = 1;

    public InstanceDataDictionary(int size)
    {
        maxIns = size;
        arrInstance = new DictData<KEYTYPE, VALUETYPE>[maxIns];
    }
    public virtual VALUETYPE GetValueDataByIndex(int index)
    {
        if (index < count && index >= 0)
        {
            return arrInstance[index].value;
        }
        return default(VALUETYPE);
    }



    public virtual KEYTYPE GetKeyDataByIndex(int index)
    {
        if (index < count && index >= 0)
        {
            return arrInstance[index].key;
        }
        return default(KEYTYPE);
    }

    public virtual void SetValueDataByIndex(int index, VALUETYPE value)
    {
        if (index < count && index >= 0)
        {
            arrInstance[index].value=value;
            return;
        }
        return;
    }


    public virtual DictData<KEYTYPE, VALUETYPE> GetInsData(int index)
    {
        DictData<KEYTYPE, VALUETYPE> insData =null;
        if (index < count && index >= 0 )
        {
            return arrInstance[index];
        }
        return insData;
    }
    
    public virtual int FindInsData(KEYTYPE type)
    {
        int ret = -1;
        for (int i = 0; i < count; i++)
        {
            // Searches only the first count slots, using the key type's default equality, and
            // returns the first match.
            if(arrInstance[i]!=null && EqualityComparer<KEYTYPE>.Default.Equals(arrInstance[i].key,type))
            {
                ret = i; break;
            }
        }
        return ret;
    }

    public bool ContainsKey(KEYTYPE key)
    {
        return FindInsData(key) >= 0;
    }
    public void AddInsData(KEYTYPE key, VALUETYPE val)
    {
        int findIndex = FindInsData(key);
        if (findIndex >= 0)
        {
            arrInstance[findIndex].value = val;
            return;
        }
        else
        {
            // When the store is full, count wraps to 0 and the new pair overwrites slot 0, leaving
            // count at 1. With capacity 2 holding A and B, adding C puts C in slot 0 and B is no
            // longer found.
            count = count % maxIns;
            if (arrInstance[count] == null)
            {
                arrInstance[count] = new DictData<KEYTYPE, VALUETYPE>();
            }
            arrInstance[count].key = key;
            arrInstance[count].value = val;
            count ++;
            return;
        }
    }

    public int GetListLength()
    {
        return count;
    }

    public void ClearData()
    {
        count = 0;
    }

    /// <summary>
    /// Drops the most recently used slot by lowering count, never below 0.
    /// </summary>
    public void RemoveInsData()
    {
        count--;
        count = Mathf.Max(count, 0);
    }

    public bool TryGetValue(KEYTYPE key,out VALUETYPE val)
    {
        int findIndex = this.FindInsData(key);
        if (findIndex >= 0)
        {
            val = arrInstance[findIndex].value;
        }
        else
        {
            val = default(VALUETYPE);
        }
        // Returns true only when the value found differs from the default, so a key stored with 0
        // or null reports false.
        return !EqualityComparer<VALUETYPE>.Default.Equals(val, default(VALUETYPE));
    }
}
/// <summary>
/// time complexity O(n)
/// </summary>
/// <typeparam name="T"></typeparam>
public class InstanceDataList<T>{

    protected int count;
    protected T[] arrInstance;
    protected int maxIns = 1;

    public InstanceDataList(int size)
    {
        maxIns = size;
        arrInstance = new T[maxIns];
    }

    public virtual T GetInsData(int index)
    {
        T insData =default(T);
        // Indexes at or past count give the default value.
        if (index < count)
        {
            return arrInstance[index];
        }
        return insData;
    }

    public int GetListLength()
    {
        return count;
    }

    public void ClearData()
    {
        count = 0;
    }

    public void RemoveInsData()
    {
        count--;
        count = Mathf.Max(count, 0);
    }

    /// <summary>
    /// 检查是否有对象
    /// </summary>
    public virtual int Contains(T t)
    {
        int ret = -1;
        for (int i = 0; i < count; i++)
        {
            // Null entries never match, so Contains(null) returns -1.
            if (arrInstance[i] != null && EqualityComparer<T>.Default.Equals(arrInstance[i],t))
            {
                ret = i; break;
            }
        }
        return ret;
    }
    public virtual void Remove(T t)
    {
        int index =this.Contains(t);
        if (index>=0)
        {
            if(count>0)
            {
                // Shifts later entries left one place: removing B from A, B, C leaves A, C with
                // count 2.
                for(int i=index;i<count-1;i++)
                {
                    arrInstance[i]=arrInstance[i+1];
                }
                count--;
                count = Mathf.Max(count, 0);
            }
        }
    }

}
