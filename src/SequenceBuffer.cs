/// <summary>
/// Array of entries addressed by sequence number modulo size, with a parallel array recording which
/// sequence last claimed each slot (-1 means none). Insert only claims a slot, so callers write the
/// value themselves through Entries. Exists and Find compare against the recorded sequence. Next
/// cycles through the entries on its own counter, regardless of sequence.
/// </summary>
public class SequenceBuffer<T>
    {
        public T[] Entries
        {
            get { return m_entries; }
        }

        public SequenceBuffer(int size)
        {
            m_size = size;
            m_entry_sequence = new int[size];
            m_entries = new T[size];
            Reset();
        }

        public void Reset()
        {
            for (int i = 0; i < m_size; ++i)
            {
                m_entry_sequence[i] = -1;
            }
        }

        public int Insert(int sequence)
        {
            int index = sequence % m_size;
            // A slot is taken only when its recorded sequence is not newer. With size 8,
            // Insert(13) targets slot 5: it succeeds over a stored 5 or 13 and returns -1 if 21 is
            // stored.
            if (m_entry_sequence[index] <= sequence)
            {
                m_entry_sequence[index] = sequence;
                return index;
            }

            return -1;
        }

        public bool Exists(int sequence)
        {
            return m_entry_sequence[sequence % m_size] == sequence;
        }

        public int Find(int sequence)
        {
            int index = sequence % m_size;
            // In C# a negative sequence gives a negative remainder, which logs this error; the
            // array access that follows then throws.
            if (index <0 || index > m_size - 1)
            {
                Logger.LogError("find index fatal error");
            }
			if(m_entry_sequence[index] == sequence)
			{
				return sequence % m_size;
			}
			
			return -1;
        }

        public T Next()
        {
            return m_entries[curSeq++ % m_size];
        }

        public int GetSize()
        {
            return m_size;
        }

        public void RemoveEntries(int start_sequence, int finish_sequence)
        {
            // The range is inclusive, and a range longer than the size simply revisits slots.
            for (int i = start_sequence; i <= finish_sequence; ++i)
            {
                m_entry_sequence[i % m_size] = -1;
            }
        }

        public T[] m_entries;
        private int[] m_entry_sequence;
        private int m_size;
        private ushort m_sequence;
        private int curSeq = 0;
    }
