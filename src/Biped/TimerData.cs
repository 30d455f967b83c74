namespace Biped
{
    /// <summary>
    /// Called by Timer when a timer's time is up.
    /// </summary>
    public delegate void TimerEnd();

    /// <summary>
    /// One entry of Timer: fires once expire_Time seconds after add_time, then repeatCnt more times
    /// (-1 for ever).
    /// </summary>
    public class TimerData
    {
        public int id;
        public TimerEnd callBack_;
        public float add_time;
        public float expire_Time;
        public int repeatCnt;
    }
}
