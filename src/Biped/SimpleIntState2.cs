/*
 * Network state holding two ints. Encode and Decode use the same order, and delta compression
 * treats the pair as one unit.
 */
namespace Biped
{
    [Status(StatusType.SimpleInt2)]
    public class SimpleIntState2 : PoolState<SimpleIntState2>, INetState
    {
        public int simpleValue1;
        public int simpleValue2;

        /// <summary>
        /// Encode and Decode must both keep simpleValue1 before simpleValue2, or the values land in
        /// the wrong fields.
        /// </summary>
        public override void Encode(WriteStream stream)
        {
            stream.WriteInt(simpleValue1);
            stream.WriteInt(simpleValue2);
        }

        public override void Decode(ReadStream stream)
        {
            stream.ReadInt(ref simpleValue1);
            stream.ReadInt(ref simpleValue2);
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {
            var copy = dumpTo.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
            copy.simpleValue1 = simpleValue1;
            copy.simpleValue2 = simpleValue2;
            return copy;
        }

        /// <summary>
        /// Returns null only when both values match the base. If either differs, both differences
        /// are stored, so an unchanged one yields 0: base (5, 7) and current (5, 9) give delta (0,
        /// 2).
        /// </summary>
        public override SimpleIntState2 Delta(SimpleIntState2 ba, SnapShot deltaTo)
        {

            if (ba.simpleValue1 == simpleValue1 && ba.simpleValue2 == simpleValue2)
            {
                return null;
            }

            var delta = deltaTo.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
            delta.simpleValue1 = simpleValue1 - ba.simpleValue1;
            delta.simpleValue2 = simpleValue2 - ba.simpleValue2;
            return delta;
        }

        public override bool Equal(SimpleIntState2 other)
        {
            return other.simpleValue1 == simpleValue1 && other.simpleValue2 == simpleValue2;
        }

        /// <summary>
        /// Called on the base: base (5, 7) plus delta (0, 2) rebuilds (5, 9) in a state taken from
        /// reDeltaTo.
        /// </summary>
        public override SimpleIntState2 ReDelta(SimpleIntState2 delta, SnapShot reDeltaTo)
        {
            var ba = reDeltaTo.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
            ba.simpleValue1 = simpleValue1 + delta.simpleValue1;
            ba.simpleValue2 = simpleValue2 + delta.simpleValue2;
            return ba;
        }

        public override void Assign(SimpleIntState2 other)
        {
            simpleValue1 = other.simpleValue1;
            simpleValue2 = other.simpleValue2;
        }
    }
}
