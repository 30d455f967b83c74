/*
 * Keeps rolling per-frame network statistics. Callers report bytes or latency during a frame and
 * call FrameComplete once per frame to roll the window. BitRateCounter sums bytes over its window,
 * and LatencyCounter averages each frame's worst latency.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class BitRateCounter
    {
        private Queue<int> queue = new Queue<int>();
        private int _framelen = 0;
        private int _seclen = 0;
        public float bps = 0;

        public float kbps
        {
            get
            {
                // Multiplying by 10 and then by 0.1 cancels out, so this is bps / 1024: 51200
                // gives 50.
                return ((bps * 10 / 1024) * 0.1f);
            }
        }

        public void ReportByte(int len)
        {
            _framelen += len;
        }

        public void FrameComplete()
        {
            queue.Enqueue(_framelen);
            _seclen += _framelen;

            // The oldest frame is removed once the count reaches 60, so at most 59 frames are
            // summed; bps is that byte total over frames, not a rate measured against time.
            if (queue.Count >= 60)
            {
                _seclen -= queue.Dequeue();
            }
            _framelen = 0;

            bps = _seclen;
        }
    }

    public class LatencyCounter
    {
        private Queue<float> queue = new Queue<float>();
        private float _latency = 0;
        private float _secLatency = 0;
        public float latency = 0;

        public void ReportLatency(float latency)
        {
            // Only the largest latency reported within a frame is kept.
            _latency = Mathf.Max(_latency, latency);
        }

        public void FrameComplete()
        {
            queue.Enqueue(_latency);
            _secLatency += _latency;
            if (queue.Count > 15)
            {
                _secLatency -= queue.Dequeue();
            }
            _latency = 0;
            // The sum is always divided by 15, so early values are scaled down: a steady 40 over
            // the first 5 frames reads 200 / 15, about 13.3.
            latency = _secLatency / 15;
        }
    }
}
