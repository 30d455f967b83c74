/// <summary>
/// Sliding window over the most recent size sequence numbers. Each sequence maps to a slot by
/// modulo size, and each slot holds a preallocated T that callers reuse through Entries. m_sequence
/// stays one past the newest inserted sequence. Inserting ahead of it clears the skipped slots, and
/// inserting too far behind it is refused. A slot whose tag is uint.MaxValue counts as empty for
/// Available, Exists and Find.
/// </summary>
public class SequenceBuffer32<T> where T : new()
{
    public SequenceBuffer32(int size)
    {
        m_size = size;
        m_sequence = 0;
        m_entry_sequence = new uint[size];
        m_entries = new T[size];

        for (int i = 0; i < size; ++i)
        {
            // Each slot receives its own object once, here. Reset and the removal methods only
            // clear sequence tags, so these objects are reused.
            m_entries[i] =  new T();
        }

        Reset();
    }

    public T[] Entries
    {
        get
        {
            return m_entries;
        }
    }

    public void Reset()
    {
        m_sequence = 0;
        for (int i = 0; i < m_size; ++i)
        {
            m_entry_sequence[i] = uint.MaxValue;
        }
    }

    public int Insert(uint sequence)
    {
        // Example with size 4 and m_sequence 10: Insert(12) clears the slots of 10 to 12, sets
        // m_sequence to 13 and uses slot 0. Insert(5) then fails because 5 < 13 - 4, while
        // Insert(9) succeeds in slot 1. The bound is computed as long because m_size is int, so
        // while m_sequence is below m_size nothing is rejected.
        if (sequence + 1 > m_sequence)
        {
            RemoveEntries(m_sequence, sequence);
            m_sequence = sequence + 1;
        }
        else if (sequence < (m_sequence - m_size))
        {
            return -1;
        }

        int index = (int)(sequence % m_size);

        m_entry_sequence[index] = sequence;

        return index;
    }

    public void Remove(uint sequence)
    {
        m_entry_sequence[sequence % m_size] = uint.MaxValue;
    }

    public bool Available(uint sequence)
    {
        return m_entry_sequence[sequence % m_size] == 0xffffffff;
    }

    public bool Exists(uint sequence)
    {
        return m_entry_sequence[sequence % m_size] == sequence;
    }

    public int Find(uint sequence)
    {
        int index = (int)(sequence % m_size);
        if (m_entry_sequence[index] == sequence)
        {
            return index;
        }
        else
        {
            return -1;
        }
    }

    public uint GetSequence()
    {
        return m_sequence;
    }

    public int GetSize()
    {
        return m_size;
    }

    public void RemoveEntries(uint start_sequence, uint finish_sequence)
    {
        // The unsigned difference wraps when finish is before start. Such a call therefore clears
        // every slot, just like any span of size or more.
        if((finish_sequence-start_sequence) < m_size)
        {
            for (uint sequence = start_sequence; sequence <= finish_sequence; ++sequence)
            {
                m_entry_sequence[sequence % m_size] = uint.MaxValue;
            }
        }
        else
        {
            for (int i = 0; i < m_size; ++i)
            {
                m_entry_sequence[i] = uint.MaxValue;
            }
        }
        
    }



    public T[] m_entries;
    private uint[] m_entry_sequence;
    private int m_size;
    private uint m_sequence;
}
