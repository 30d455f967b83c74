/*
 * Value type that carries one network event from a receive callback or reader thread to the
 * main-thread dispatch. Its three untyped args change meaning by event type; for a P2SP NewMsg
 * they are the sender id, receiver id and length. Because it is a struct, it is copied into each
 * queue, so data and the other fields must be set before it is enqueued.
 */
using System;
using System.Collections.Generic;

namespace Biped
{
    public struct NetWorkEvent
    {
        public long debugId;
        public NetEventType type;
        public object arg1;
        public object arg2;
        public object arg3;
        public Message data;
        public uint messageType;
        public byte messageFlag;
        public int time;

        public NetWorkEvent(NetEventType ev, object arg1_, object arg2_, object arg3_)
        {
            debugId = 0;
            type = ev;
            arg1 = arg1_;
            arg2 = arg2_;
            arg3 = arg3_;
            messageType = 0;
            messageFlag = 0;
            // Stamped at construction with the realtime clock in milliseconds, truncated to int.
            time = (int)Timestamp.CurrentRealtimeMs;
            data = null;
        }

        public string[] ToStringLineByLine(string linePrefix = "")
        {
            // Contents are indented four spaces more than the header line, which carries the type
            // name.
            var result = new List<string>(ContentsToStringLineByLine(linePrefix + "    "));
            result.Insert(0, linePrefix + GetType().Name + ":");
            return result.ToArray();
        }

        public string[] ContentsToStringLineByLine(string linePrefix = "")
        {
            // data, messageType and messageFlag are left out of the dump.
            return new string[]{
                linePrefix + $"debugId: {debugId}",
                linePrefix + "Type: " + type.ToString(),
                linePrefix + $"arg1: {arg1}",
                linePrefix + $"arg2: {arg2}",
                linePrefix + $"arg3: {arg3}",
                linePrefix + $"time: {time}",
            };
        }
    }
}
