/*
 * Network state holding one int; it serializes the value and supports delta compression against a
 * base state.
 */
namespace Biped
{
    [Status(StatusType.SimpleInt)]
    public class SimpleIntState : PoolState<SimpleIntState>, INetState
    {
        public int simpleValue;

        public override void Encode(WriteStream stream)
        {
            stream.WriteInt(simpleValue);
        }

        public override void Decode(ReadStream stream)
        {
            stream.ReadInt(ref simpleValue);
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {
            var copy = dumpTo.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            copy.simpleValue = simpleValue;
            return copy;
        }

        /// <summary>
        /// Returns null when unchanged. Otherwise it stores current minus base in a state taken
        /// from deltaTo: base 10 and current 13 give 3.
        /// </summary>
        public override SimpleIntState Delta(SimpleIntState ba, SnapShot deltaTo)
        {

            if (ba.simpleValue == simpleValue)
            {
                return null;
            }

            var delta = deltaTo.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            delta.simpleValue = simpleValue - ba.simpleValue;
            return delta;
        }

        public override bool Equal(SimpleIntState other)
        {
            return other.simpleValue == simpleValue;
        }

        /// <summary>
        /// Inverse of Delta, called on the base: base 10 plus delta 3 rebuilds 13.
        /// </summary>
        public override SimpleIntState ReDelta(SimpleIntState delta, SnapShot redeltaTo)
        {
            var ba = redeltaTo.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            ba.simpleValue = simpleValue + delta.simpleValue;
            return ba;
        }

        public override void Assign(SimpleIntState other)
        {
            simpleValue = other.simpleValue;
        }
    }
}
