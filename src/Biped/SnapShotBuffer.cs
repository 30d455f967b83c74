/*
 * Ring buffer of server snapshots, indexed by server frame modulo size, with each slot's arrival
 * time. Recv stores a snapshot, recycles the one it replaces, tracks the newest frame and starts
 * the playback clock on the first snapshot. It also records how far arrival gaps stray from a
 * sixtieth of a second. Next picks a target frame from local ticks elapsed since start minus a
 * delay taken from JitTime. It returns 0 with an exact snapshot, 1 with an interpolation pair, or
 * -1. JitTime shrinks after good runs and grows otherwise, within fixed bounds.
 */
using UnityEngine;
using UnityEngine.UI;
using Biped;



namespace Biped {
	public class SnapShotBuffer
	{
		public SnapShot[] cacheSnap;
		public float[] recvTime;
		public readonly int size_;
		public int LastUse = 0;
        public int MaxTick = 0;
        public int StartTick = 0;
        public int RemoteStart = 0;
        public int curJit = 0;
        public int succCnt = 0;
        public RecentStat jitStat = new RecentStat(64, false);
        public float JitTime = 0.033333335f;

        public SnapShotBuffer(int size)
		{
			cacheSnap = new SnapShot[size];
			size_ = size;
			recvTime = new float[size];
		}

        public void Recv(SnapShot snap)
        {
            // With size 32, frame 70 lands in slot 6 and replaces whatever frame was there, such
            // as 38.
            int index = snap.svrframe % size_;
            if (cacheSnap[index] != null)
                SimpleSingleton<SnapShotMgr>.Instance.Recyle(cacheSnap[index]);
            cacheSnap[index] = snap;
            recvTime[index] = Time.realtimeSinceStartup;
            if (MaxTick < snap.svrframe)
            {
                MaxTick = snap.svrframe;
                if (StartTick == 0)
                    Start(snap.svrframe);
            }
            // Measures the frame just before the newest, whose arrival gap to its predecessor is
            // now known.
            if (MaxTick > 2)
                jitStat.Append(CalcPrevTickJit(MaxTick-1));
        }
        public float CalcPrevTickJit(int Tick)
        {
            if (isSnapExist(Tick) && isSnapExist(Tick - 1))
                return Mathf.Abs(recvTime[(Tick) % size_] - recvTime[(Tick - 1) % size_] - TimeUtil.ONE_DIVIDED_BY_SIXTY);
            return 0.083333336f;
        }
        bool isSnapExist(int tick)
        {
            // The slot check alone is not enough because a slot can still hold an older frame that
            // shares the same remainder.
            return cacheSnap[tick % size_] != null && tick == cacheSnap[tick % size_].svrframe;
        }
        /// <summary>
        /// JitTime, RemoteStart and the jitter statistics are kept.
        /// </summary>
        public void Clear()
        {
            StartTick = 0;
            MaxTick = 0;
            LastUse = 0;
            for (int i = 0; i < size_; i++)
            {
                if (cacheSnap[i] != null)
                {
                    SimpleSingleton<SnapShotMgr>.Instance.PoolBack(cacheSnap[i]);
                    cacheSnap[i] = null;
                }
            }
        }
        public void Start(int remoteTick)
        {
            StartTick = TimeCounter.LastTick;
            RemoteStart = remoteTick;
            JitTime = 0.033333335f;
        }
        public void ReStart(int remoteTick)
        {
            StartTick = TimeCounter.LastTick;
            RemoteStart = remoteTick;
            // The restart delay becomes the worst recent jitter, capped at the same upper bound
            // that limits growth in Next.
            JitTime = Mathf.Min(jitStat.Max, 0.06666667f);
        }
        public int Next(out SnapShot begin, out SnapShot end, out float mix)
        {
            begin = null;
            end = null;
            mix = 1;
            // Converts the delay to whole ticks: a JitTime of 0.05 gives 3.
            curJit = (int)(JitTime / TimeUtil.ONE_DIVIDED_BY_SIXTY);
            int curTick = (TimeCounter.TickID - StartTick);
            // The target never falls back to or below the last frame handed out.
            int target = System.Math.Max(RemoteStart + curTick - curJit, LastUse + 1);
            // A target past the newest frame, or more than 5 frames behind it, resyncs the clock
            // to the newest frame and recomputes.
            if (target > MaxTick || target < MaxTick - 5)
            {
                ReStart(MaxTick);
                curJit = (int)(JitTime / TimeUtil.ONE_DIVIDED_BY_SIXTY);
                curTick = (TimeCounter.TickID - StartTick);
                target = System.Math.Max(RemoteStart + curTick - curJit, LastUse + 1);
            }

            int targetIdx = target % size_;
            int rb = -1;
            if (cacheSnap[targetIdx] != null && cacheSnap[targetIdx].svrframe == target)
            {
                begin = cacheSnap[targetIdx];
                LastUse = target;
                rb = 0;
                succCnt++;
            }
            else if (MaxTick > target && target > MaxTick - 5)
            {
                for (int i = target + 1; i < MaxTick; i++)
                {
                    if (cacheSnap[i % size_] != null && i == cacheSnap[i % size_].svrframe)
                    {
                        end = cacheSnap[i % size_];
                        for (int j = target - 1; j > MaxTick - 5; j--)
                        {
                            if (j <= 0)
                                break;
                            if (cacheSnap[j % size_] != null && j == cacheSnap[j % size_].svrframe)
                            {
                                begin = cacheSnap[j % size_];
                                rb = 1;
                                mix = (float)(i - target) / (float)(i - j);
                                succCnt++;
                                LastUse = target;
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            if (rb >= 0)
            {
                // After a hit, the delay drops 2% when more frames wait ahead than the delay
                // covers or after more than 20 hits, but not below its lower bound.
                if (MaxTick - target > curJit || succCnt > 20)
                {
                    if (JitTime > 0.025000002f)
                    {
                        JitTime *= 0.98f;
                        succCnt = 0;
                        return rb;
                    }
                }
            }
            // Any call that did not shrink the delay, whether a hit or a miss, grows it by 2%
            // until it reaches the upper bound.
            if (JitTime < 0.06666667f)
            {
                JitTime *= 1.02f;
				succCnt = 0;
            }
            return rb;
        }
    }
}// namespace Biped
