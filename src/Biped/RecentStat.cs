/*
 * Keeps the last recentCount values in a ring buffer and reports their max, min and average,
 * recomputing at most once per TimeCounter.TickID.
 */
namespace Biped
{
    public class RecentStat
    {
        // for storage
        private float[]     m_entries;
        private int         nextIdx = 0;
        /// <summary>
        /// Must be at least 1; with 0, the modulo in Append divides by zero.
        /// </summary>
        private uint        recentLimit;

        // calculated from entries
        private int         prevTick = 0;
        private float       Max_, Min_, Avg_, Total_;

        public RecentStat(uint recentCount, bool shareUsed = false)
        {
            recentLimit = recentCount;
            m_entries = new float[recentLimit];
        }

        public void Append(float val)
        {
            // The ever-growing index wraps modulo the capacity. With capacity 3, writes go to
            // slots 0, 1, 2, 0, and so on, overwriting the oldest value.
            m_entries[nextIdx++ % recentLimit] = val;
        }

        private void CalcValue()
        {
            // Values appended after the first read in a tick are not reflected until TickID
            // changes.
            if (prevTick != TimeCounter.TickID)
            {
                prevTick = TimeCounter.TickID;
                // Max starts from 0, so it never reports below 0. Unwritten slots hold 0 and count
                // toward Min and Total.
                Max_ = 0f; Min_ = float.MaxValue; Total_ = 0f;
                for (int i = 0; i < m_entries.Length; i++)
                {
                    Max_ = Max_ < m_entries[i] ? m_entries[i] : Max_;
                    Min_ = Min_ > m_entries[i] ? m_entries[i] : Min_;
                    Total_ += m_entries[i];
                }
                // Divides by capacity, not by values written: capacity 4 holding 2 and 4 gives 6 /
                // 4 = 1.5.
                Avg_ = (Total_ / m_entries.Length);
            }
        }

        public float      Max { get { CalcValue(); return Max_; } }
        public float      Min { get { CalcValue(); return Min_; } }
        public float    Value { get { CalcValue(); return Avg_; } }
    }
}
