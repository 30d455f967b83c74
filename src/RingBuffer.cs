/// <summary>
/// Fixed-capacity first-in, first-out queue backed by an array. readIndex and writeIndex only grow,
/// their difference is Count, and each maps to a slot by modulo mSize. Write returns false once
/// Count reaches mSize. Read returns false and null when the buffer is empty, and clears each slot
/// it reads.
/// </summary>
public class RingBuffer<T> where T : class, new()
{
    public uint Count { get { return writeIndex - readIndex; }}

	public T[] m_entries;
    public uint readIndex;
    public uint writeIndex;
    public uint mSize;

    public RingBuffer(uint size)
    {
        m_entries = new T[size];
        readIndex = 0;
        writeIndex = 0;
        mSize = size;
    }

    public bool Read(out T val)
    {
        if(readIndex < writeIndex)
        {
            val = m_entries[readIndex % mSize];
            m_entries[readIndex % mSize] = null;
            readIndex++;
            return true;
        }

        val = null;
        return false;
    }

    public bool Write(T val)
    {
        if ((writeIndex - readIndex) < mSize)
        {
            m_entries[writeIndex % mSize] = val;
            writeIndex++;
            return true;
        }

        return false;
    }
}
