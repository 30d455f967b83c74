/*
 * Recycles message objects with one pool per message id. Each pool keeps returned messages in a
 * queue and creates a new one only when that queue is empty. MessageCreator.Init must run before
 * Alloc or Reset, because it fills the 30 pools indexed by the id's integer value.
 */
using System.Collections.Generic;

namespace Biped
{
	public class MessagePool
    {
        private NetMsgId id;
        Queue<Message> cachedmsg = new Queue<Message>();

        public MessagePool(NetMsgId id_)
        {
            id = id_;

        }
        public Message Alloc()
        {
            Message ret = null;

            // The lock guards only the queue; creating a new message when the queue is empty
            // happens outside it.
            lock (cachedmsg)
            {
                if (cachedmsg.Count > 0)
                {
                    ret = cachedmsg.Dequeue();
                }
            }

            if (ret == null)
            {
                ret = Message.CreateMessage(id, false);
            }

            return ret;
        }

        /// <summary>
        /// Queues msg as it is. Its fields keep their old values until the next user overwrites
        /// them.
        /// </summary>
        public void Reset(Message msg)
        {
            lock (cachedmsg)
                cachedmsg.Enqueue(msg);
        }
    }
    
    public class MessageCreator : SimpleSingleton<MessageCreator>
    {
        public MessagePool[] pools = new MessagePool[30];

        public override void Init()
        {
            base.Init();

            for (int i = 0; i < pools.Length; i ++) 
            {
                pools[i] = new MessagePool((NetMsgId) i);
            }
        }

        public void Reset(Message msg)
        {
            pools[(int)msg.head.msgId].Reset(msg);
        }

        public Message Alloc(NetMsgId id)
        {
            return pools[(int)id].Alloc();
        }
    }
}
