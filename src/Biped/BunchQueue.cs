/*
 * Reassembles a message that arrived split into pieces ("bunches"). BunchManager routes each piece
 * by its Seq to one of sixteen BunchQueue instances. Each queue keeps up to 32 slots indexed by
 * piece index and discards pieces that belong to another Seq or are older than 1000 ms. When all
 * bunchCnt pieces of one Seq are present, the queue joins them in index order in a static 32 KB
 * buffer and decodes one Message from it. That buffer and the recvSeq counter are shared by every
 * queue instance.
 */
using System;

namespace Biped
{
    //for incomming msg
    public class BunchQueue
    {
        public static readonly int BUNCHSIZE = 1024;
        public static readonly int MAXBUNCH = 32;
        /// <summary>
        /// Sized 1024 * 32 = 32768 bytes, so a reassembled payload larger than that is rejected by
        /// the length check in RecvNew.
        /// </summary>
        static byte[] buffer = new byte[BUNCHSIZE*MAXBUNCH];
        public int lastTick;
        public MessageDecoder bunchMsgDecoder;
        public BunchMessage[] bunchs = new BunchMessage[MAXBUNCH];
        /// <summary>
        /// Static counter that stamps each accepted piece, so the numbering runs across all queues.
        /// </summary>
        static public int recvSeq = 0;

        ReadStream stream = new ReadStream();
        public BunchQueue(MessageDecoder decoder)
        {
            bunchMsgDecoder = decoder;
        }
        /// <summary>
        /// Returns the decoded message when this piece completes its set, and null when the piece
        /// is rejected, the set is incomplete, or the lengths fail validation.
        /// </summary>
        public Message RecvNew(BunchMessage bunch)
        {
            if (bunch == null)
                return null;
            if (bunch.index < 0 || bunch.index >= bunchs.Length)
                return null;
            if (bunch.bunchCnt <= 0 || bunch.bunchCnt > bunchs.Length)
                return null;
            // A piece already stored at this index is pooled before replacement, so a resent piece
            // takes the place of the earlier copy.
            if (bunchs[bunch.index] != null)
            {
                Message.ResetMessage(bunchs[bunch.index]);
                bunchs[bunch.index] = null;
            }
            bunchs[bunch.index] = bunch;

            bunch.recvSeq = recvSeq++;

            int recvNum = 0;
            int earlyTime = bunch.recvTime;
            // Only slots 0..bunchCnt-1 are examined; with bunchCnt 3, slots 0, 1 and 2 are
            // checked. A slot is cleared when it holds another Seq or arrived more than 1000 ms
            // ago. earlyTime ends as the earliest receive time among the kept pieces.
            for (int k = 0; k < bunchs.Length && k<bunch.bunchCnt; ++k)
            {
                if (bunchs[k] != null)
                {
                    if (bunchs[k].Seq != bunch.Seq)
                    {
                        Message.ResetMessage(bunchs[k]);
                        bunchs[k] = null;
                    }
                    else
                    {
                        if ((bunchs[k].recvTime + 1000) < Timestamp.CurrentRealtimeMs)
                        {
                            //old bunch
                            Message.ResetMessage(bunchs[k]);
                            bunchs[k] = null;
                        }
                        else
                        {
                            recvNum++;
                            if (earlyTime > bunchs[k].recvTime)
                                earlyTime = bunchs[k].recvTime;
                        }
                    }
                }
            }
            // Only slots below bunchCnt are counted, so equality means every slot from 0 to
            // bunchCnt-1 is filled with the current Seq.
            if (recvNum == bunch.bunchCnt)
            {
                int totalLen = 0;
                bool lengthsValid = true;
                for (int k = 0; k < recvNum; ++k)
                {
                    int len = bunchs[k].bunchLen;
                    // Each length must fit its own buffer and the space left in the shared buffer.
                    // For example, 32 pieces of 1024 bytes fill all 32768 bytes exactly.
                    if (bunchs[k].bunchBuffer == null || len < 0 || len > bunchs[k].bunchBuffer.Length || len > buffer.Length - totalLen)
                    {
                        lengthsValid = false;
                        break;
                    }
                    totalLen += len;
                }
                if (!lengthsValid)
                {
                    for (int k = 0; k < recvNum; ++k)
                    {
                        Message.ResetMessage(bunchs[k]);
                        bunchs[k] = null;
                    }
                    return null;
                }
                int curLen = 0;
                for (int k = 0; k < recvNum; ++k)
                {
                    Array.Copy(bunchs[k].bunchBuffer, 0, buffer, curLen, bunchs[k].bunchLen);
                    curLen += bunchs[k].bunchLen;
                    Message.ResetMessage(bunchs[k]);
                    bunchs[k] = null;
                }
                // The stream reads only the first curLen bytes; anything after that position is
                // left over from earlier messages.
                stream.Start(ref buffer, curLen);
                Message msg = bunchMsgDecoder.DeCodeMessage(stream);
                if (msg != null)
                    msg.recvTime = earlyTime;
                return msg;
            }
            return null;
        }

    }

    public class BunchManager
    {
        public static readonly int BUNCHQUEUE = 16;
        public BunchQueue[] waitQueues = new BunchQueue[BUNCHQUEUE];

        /// <summary>
        /// Set after a rebuild and cleared by any received piece, so ResetBunchManager recreates
        /// the queues only if something has arrived since the last reset.
        /// </summary>
        bool isAlreadyClear = false;

        public BunchManager(MessageDecoder decoder)
        {
            ResetBunchManager(decoder);
        }
        public void ResetBunchManager(MessageDecoder decoder)
        {
            if (isAlreadyClear) return;
            for (int i = 0; i < waitQueues.Length; ++i)
            {
                waitQueues[i] = new BunchQueue(decoder);
            }
            isAlreadyClear = true;
        }

        public Message RecvBunch(BunchMessage bunch)
        {
            isAlreadyClear = false;
            // C# remainder keeps the dividend's sign, so a negative Seq is shifted into range: Seq
            // 37 maps to slot 5, and Seq -3 maps to -3 + 16 = 13.
            int slot = bunch.Seq % BUNCHQUEUE;
            if (slot < 0)
                slot += BUNCHQUEUE;
            return waitQueues[slot].RecvNew(bunch);
        }
    }

}
