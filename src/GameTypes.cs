/*
 * Two ring-buffer structs keep the last size values of a property and index their array modulo
 * size. HistoryProperty ties its slots to TimeCounter.TickID: before a read or write it advances
 * one slot per elapsed tick and copies the last value forward. RecordHistoryProperty instead
 * advances one slot per assignment, whatever the tick. Both convert implicitly to T through Value.
 */
using UnityEngine;

public struct HistoryProperty<T>
{
    int size;
    public uint tickID;
    public int _valueIndex;
    public T[] _values;
    T default_;
    public HistoryProperty(int count)
    {
        _values = new T[count];
        _valueIndex = 0;
        size = count;
        tickID = (uint)TimeCounter.TickID;
        default_ = _values[0];
    }
    public HistoryProperty(int count, T defaultValue)
    {
        _values = new T[count];
        for (int i = 0; i < _values.Length; ++i)
        {
            _values[i] = defaultValue;
        }
        _valueIndex = 0;
        size = count;
        tickID = (uint)TimeCounter.TickID;
        default_ = defaultValue;
    }

    public void Reset()
    {
        for (int i = 0; i < _values.Length; ++i)
        {
            _values[i] = default_;
        }
    }

    public void Reset(T v)
    {
        for (int i = 0; i < _values.Length; ++i)
        {
            _values[i] = v;
        }
    }
    public T Prev
    {
        get
        {
            // The index minus one is clamped at 0 before the modulo, so before any advance this
            // returns the current slot instead of wrapping.
            return _values[Mathf.Max(_valueIndex - 1, 0) % size];
        }
    }

    public T Current
    {
        get
        {
            return _values[_valueIndex % size];
        }
    }

    public T Value
    {
        get
        {
            // With size 4, index 1 and a stored tick of 10, a read at tick 12 gives more = 2.
            // Slots 2 and 3 then receive the value in slot 1, and the index becomes 3. A gap
            // longer than size stops after size steps and refills the whole buffer.
            if (TimeCounter.TickID > tickID)
            {
                int more = TimeCounter.TickID - (int)tickID;
                T value = _values[_valueIndex % size];
                for (int i = 0; i < more && i < size; ++i)
                {
                    _valueIndex++;
                    _values[_valueIndex % size] = value;
                }
                tickID = (uint)TimeCounter.TickID;
            }
            return _values[_valueIndex % size];
        }
        set
        {
            // The same catch-up as the getter runs first, so skipped ticks keep the previous value
            // and only the current tick's slot is overwritten.
            if (TimeCounter.TickID > tickID)
            {
                int more = TimeCounter.TickID - (int)tickID;
                T lastValue = _values[_valueIndex % size];
                for (int i = 0; i <  more && i < size; ++i)
                {
                    _valueIndex++;
                    _values[_valueIndex % size] = lastValue;
                }
                tickID = (uint)TimeCounter.TickID;
            }
            _values[_valueIndex % size] = value;
        }
    }

    public T IndexV(int targetValueIndex)
    {
        if (TimeCounter.TickID > tickID)
        {
            int more = TimeCounter.TickID - (int)tickID;
            T value = _values[_valueIndex % size];
            for (int i = 0; i < more && i < size; ++i)
            {
                _valueIndex++;
                _values[_valueIndex % size] = value;
            }
            tickID = (uint)TimeCounter.TickID;
        }
        // Counts targetValueIndex slots back from the current one, and adding size keeps the
        // operand non-negative for targets up to size; with size 4, index 6 and target 1, (6 - 1 +
        // 4) % 4 = 1.
        return _values[(_valueIndex - targetValueIndex + size) % size];
    }
    public T PrevValue(int index)
    {

        // No catch-up runs here; an index not below the stored tick, or above the current index,
        // falls back to the current slot.
        if (index < tickID && index <= _valueIndex)
        {
            return _values[(_valueIndex - index) % size];
        }
        return _values[_valueIndex % size];
    }

    public int Count
    {
        get
        {
            return size;
        }
    }

    public static implicit operator T(HistoryProperty<T> v)
    {
        return v.Value;
    }
}

public struct RecordHistoryProperty<T>
{
    int size;
    int _valueIndex;
    public T[] _values;
    T default_;
    public RecordHistoryProperty(int count)
    {
        _values = new T[count];
        _valueIndex = 0;
        size = count;
        default_ = _values[0];
    }
    public RecordHistoryProperty(int count, T defaultValue)
    {
        _values = new T[count];
        for (int i = 0; i < _values.Length; ++i)
        {
            _values[i] = defaultValue;
        }
        _valueIndex = 0;
        size = count;
        default_ = defaultValue;
    }

    public void Reset()
    {
        for (int i = 0; i < _values.Length; ++i)
        {
            _values[i] = default_;
        }
    }

    public void Reset(T v)
    {
        for (int i = 0; i < _values.Length; ++i)
        {
            _values[i] = v;
        }
    }
    public T Prev
    {
        get
        {
            return _values[Mathf.Max(_valueIndex - 1, 0) % size];
        }
    }

    public T Current
    {
        get
        {
            return _values[_valueIndex % size];
        }
    }

    public T Value
    {
        get
        {
            return _values[_valueIndex % size];
        }
        set
        {
            // The index advances before the write, so the first assignment lands in slot 1 and
            // slot 0 keeps its initial value until the buffer wraps.
            _valueIndex++;
            _values[_valueIndex % size] = value;
        }
    }

    public T IndexV(int index)
    {
        // Reads a raw array slot, not an offset from the current one.
        return _values[index];
    }
    public T PrevValue(int index)
    {

        // Steps back by index assignments: with size 4 after five writes (index 5), PrevValue(2)
        // reads slot 3, the third write. An index not below the write count returns the current
        // value.
        if (index < _valueIndex)
        {
            return _values[(_valueIndex - index) % size];
        }
        return _values[_valueIndex % size];
    }

    public int Count
    {
        get
        {
            return size;
        }
    }

    public bool HasValue(int minCount = 0)
    {
        // True once more than minCount values have been assigned.
        return _valueIndex > minCount;
    }
    public static implicit operator T(RecordHistoryProperty<T> v)
    {
        return v.Value;
    }
}
