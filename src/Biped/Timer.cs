/*
 * Runs callbacks after a delay measured in real seconds since startup, so time scale has no effect
 * on them. AddTimer registers an entry under a new id. Each Update applies pending cancellations,
 * fires every expired entry and re-adds the entries that have repeats left. The working lists and
 * the id counter are static, so all instances share them.
 */
using System.Collections.Generic;
namespace Biped
{
    public class Timer : SimpleSingleton<Timer>
    {
        public Dictionary<int, TimerData> timerList = new Dictionary<int, TimerData>();
        static List<TimerData> repeatList = new List<TimerData>();
        static List<TimerData> expireList = new List<TimerData>();
        static List<int> pendingRemoveList = new List<int>();
        private float realTime;
        public void Awake()
        {
            realTime = UnityEngine.Time.realtimeSinceStartup;
        }
        public void Update()
        {
            realTime = UnityEngine.Time.realtimeSinceStartup;
            // Cancellations queued since the last Update take effect here, before expiry is
            // checked.
            foreach (var timerId in pendingRemoveList)
            {
                timerList.Remove(timerId);
            }
            pendingRemoveList.Clear();
            expireList.Clear();
            repeatList.Clear();
            foreach (var entry in timerList)
            {
                if (entry.Value.add_time + entry.Value.expire_Time < realTime)
                {
                    expireList.Add(entry.Value);
                }
            }
            for (int i = 0; i < expireList.Count; ++i)
            {
                expireList[i].callBack_();
                // A repeatCnt of -1 repeats forever. A positive count re-arms the entry from now
                // and drops by one, so AddTimer(cb, 2, 1) fires twice, each time after more than 2
                // s.
                if (expireList[i].repeatCnt > 0 || expireList[i].repeatCnt == -1)
                {
                    var data = expireList[i];
                    data.add_time = realTime;
                    if (expireList[i].repeatCnt > 0)
                    {
                        data.repeatCnt = expireList[i].repeatCnt - 1;
                    }
                    repeatList.Add(data);
                }
                timerList.Remove(expireList[i].id);
            }
            for (int i = 0; i < repeatList.Count; ++i)
            {
                timerList.Add(repeatList[i].id, repeatList[i]);
            }
        }
        static int nextId = 1;
        public void CancelTimer(int timerId)
        {
            pendingRemoveList.Add(timerId);
        }
        public int AddTimer(TimerEnd cb_, float expire_time, int repeatCnt = 0)
        {
            TimerData td = new TimerData();
            td.callBack_ = cb_;
            // The start time is the realTime cached at the last Update, not the current moment.
            td.add_time = realTime;
            td.expire_Time = expire_time;
            td.repeatCnt = repeatCnt;
            td.id = ++nextId;
            timerList.Add(td.id, td);
            return td.id;
        }
    }
}
