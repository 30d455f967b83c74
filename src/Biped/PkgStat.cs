/*
 * Tracks packet sequence numbers and timing for a connection. NextSeq stamps each outgoing packet
 * with a sequence number and uses the last received remote sequence as its ack. OnSend records the
 * send time in a 256-slot ring, and RecvStat turns matching acks into round-trip samples and logs
 * remote sequences. Lost counts gaps in that receive ring.
 */
using UnityEngine;

namespace Biped
{
    public class PkgStat
    {
        public uint seq;
        public float pkgTime;
        public float ackTime;
        public int size_;
    }

    public class NetStat
    {
        public static readonly uint SENDSTATSIZE = 256;
        public static readonly uint RCVSTATSIZE = 256;
        public static readonly uint RTTAVGRANGE = 128;
        public static readonly uint LOSTPREV = 10;
        
        public uint LastSend;
        private float LastRecvTime;
        public uint LastRecv;
        
        public PkgStat[] sendStats = new PkgStat[SENDSTATSIZE];
        public PkgStat[] recvStats = new PkgStat[RCVSTATSIZE];

        public int nextSeq = 127;
        /// <summary>
        /// Sequences wrap at 256 &lt;&lt; 7 = 32768, a multiple of the ring size, so seq % 256
        /// stays consistent across the wrap.
        /// </summary>
        public uint SeqRange = SENDSTATSIZE << 7;

        RecentStat recentRTT = new RecentStat(64);

        public NetStat()
        {
            for (int i = 0; i < sendStats.Length; ++i)
            {
                sendStats[i] = new PkgStat();
            }

            for (int i = 0; i < recvStats.Length; ++i)
            {
                recvStats[i] = new PkgStat();
            }
        }

        public void NextSeq(out uint seq, out uint ack, float curTime)
        {
            // Interlocked gives concurrent callers distinct numbers. Starting from 127, the first
            // sequence is 128.
            seq = (uint) System.Threading.Interlocked.Increment(ref nextSeq) % SeqRange;
            ack = LastRecv;
            LastSend = seq;
        }

        public void OnSend(uint seq)
        {
            uint tseq = seq % SENDSTATSIZE;
            sendStats[tseq].seq = seq;
            sendStats[tseq].pkgTime = Timestamp.curRealTime;
            sendStats[tseq].ackTime = 0;
            
            if(Game.isInNetGame)
            {
                // If nothing has arrived for 1.5 times the max RTT, a sample of twice that value
                // is added. With a max of 0.2 and the last receive at 10.0, a send at 10.4 appends
                // 0.4.
                var maxrtt = recentRTT.Max;
                if(LastRecvTime + maxrtt * 1.5f < Timestamp.curRealTime)
                {
                    recentRTT.Append(maxrtt *2f);
                }
            }
        }

        /// <summary>
        /// Only the stat slots are replaced; the sequence counters, LastRecv and the RTT history
        /// keep their values.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < sendStats.Length; ++i)
            {
                sendStats[i] = new PkgStat();
            }

            for (int i = 0; i < recvStats.Length; ++i)
            {
                recvStats[i] = new PkgStat();
            }
        }

        public void RecvStat(uint ackSeq, uint remoteSeq, float curTime)
        {
            uint tackseq = ackSeq % SENDSTATSIZE;

            // The slot counts only if it still holds this exact sequence and has no ack yet, since
            // OnSend sets ackTime to 0. Acks for slots that have since been overwritten are
            // ignored.
            if (sendStats[tackseq].seq == ackSeq && sendStats[tackseq].ackTime < 0.01f)
            {
                sendStats[tackseq].ackTime = curTime;
                float rtt = curTime - sendStats[tackseq].pkgTime;

              
                  recentRTT.Append(rtt);
                
            }

            uint tseq = remoteSeq % RCVSTATSIZE;
            recvStats[tseq].seq = remoteSeq;
            LastRecv = remoteSeq;
            LastRecvTime = Timestamp.curRealTime;
        }

        public uint Lost
        {
            get
            {
                uint ret = 0;
                // Checks 100 sequences, from 10 to 109 behind LastRecv. A slot counts as lost when
                // it holds a sequence more than 128 away. For example, with LastRecv 500, slot 234
                // still holding 234 instead of 490 gives a gap of 266.
                for (uint i = LOSTPREV; i < LOSTPREV + 100; ++i)
                {
                    uint tseq = PrevSeq(LastRecv, i) % RCVSTATSIZE;
                    
                    if (SeqGap(recvStats[tseq].seq, LastRecv) > RCVSTATSIZE / 2)
                    {
                        ret++;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Steps back prev from cur with wrap: cur 5 and prev 10 give 5 + 32768 - 10 = 32763.
        /// </summary>
        public uint PrevSeq(uint cur, uint prev)
        {
            if (prev > cur)
                return cur + SeqRange - prev;
            else
                return cur - prev;
        }

        /// <summary>
        /// Forward distance from seq1 to seq2 with wrap: seq1 32760 and seq2 5 give 13.
        /// </summary>
        public uint SeqGap(uint seq1, uint seq2)
        {
            if (seq1 > seq2)
                return seq2 + SeqRange - seq1;
            else
                return seq2 - seq1;
        }

        public float AvgRTT
        {
            get { return recentRTT.Value; }
        }

        public float MaxRTT
        {
            get { return recentRTT.Max; }
        }
    }
}
