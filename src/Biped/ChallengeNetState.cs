
/*
 * Holds the challenge-mode network state as seven integers and supports the snapshot operations on
 * it: serialization, copying into a snapshot-allocated instance, field-wise delta against a
 * baseline and its inverse, equality and assignment. Encode and Decode must keep the same field
 * order. Delta and ReDelta must cover the same fields, so that applying a delta to its baseline
 * restores the original.
 */
namespace Biped
{
    [Status(StatusType.Challenge)]
    public class ChallengeNetState : PoolState<ChallengeNetState>, INetState
    {
        /// <summary>
        /// Fixed two-element arrays; the methods here read and write indices 0 and 1 only, and they
        /// copy elements rather than array references between instances.
        /// </summary>
        public int[] BeginArea = new int[2];
        public int[] EndArea = new int[2];
        public int challengeState_;
        public int score;
        public int processTime;
        /// <summary>
        /// Writes challengeState_, score, both BeginArea entries, both EndArea entries, then
        /// processTime. Decode reads in exactly this order, so a change to one needs the same
        /// change to the other.
        /// </summary>
        public override void Encode(WriteStream stream)
        {
            stream.WriteInt(challengeState_);
            stream.WriteInt(score);
            stream.WriteInt(BeginArea[0]);
            stream.WriteInt(BeginArea[1]);
            stream.WriteInt(EndArea[0]);
            stream.WriteInt(EndArea[1]);
            stream.WriteInt(processTime);
        }

        public override void Decode(ReadStream stream)
        {
            stream.ReadInt(ref challengeState_);
            stream.ReadInt(ref score);
            stream.ReadInt(ref BeginArea[0]);
            stream.ReadInt(ref BeginArea[1]);
            stream.ReadInt(ref EndArea[0]);
            stream.ReadInt(ref EndArea[1]);
            stream.ReadInt(ref processTime);
        }

        /// <summary>
        /// Copies every field into a new state taken from dumpTo, leaving this instance unchanged.
        /// </summary>
        public INetState DumpCreate(SnapShot dumpTo)
        {
            var st = dumpTo.AllocStatus(StatusType.Challenge) as ChallengeNetState;
            st.challengeState_ = challengeState_;
            st.score = score;
            st.BeginArea[0] = BeginArea[0];
            st.BeginArea[1] = BeginArea[1];
            st.EndArea[0] = EndArea[0];
            st.EndArea[1] = EndArea[1];
            st.processTime = processTime;
            return st;
        }

        /// <summary>
        /// Called on the newer state with ba as the baseline; each field of the result is this
        /// minus ba. Example: score 7 against baseline 5 gives a delta of 2.
        /// </summary>
        public override ChallengeNetState Delta(ChallengeNetState ba, SnapShot deltaTo)
        {
            ChallengeNetState st = deltaTo.AllocStatus(StatusType.Challenge) as ChallengeNetState;
            st.challengeState_ = challengeState_ - ba.challengeState_;
            st.score = score - ba.score;
            st.BeginArea[0] = BeginArea[0] - ba.BeginArea[0];
            st.BeginArea[1] = BeginArea[1] - ba.BeginArea[1];
            st.EndArea[0] = EndArea[0] - ba.EndArea[0];
            st.EndArea[1] = EndArea[1] - ba.EndArea[1];
            st.processTime = processTime - ba.processTime;
            return st;
        }

        public override bool Equal(ChallengeNetState other)
        {
            return challengeState_ == other.challengeState_
                && score == other.score
                && BeginArea[0] == other.BeginArea[0]
                && BeginArea[1] == other.BeginArea[1]
                && EndArea[0] == other.EndArea[0]
                && EndArea[1] == other.EndArea[1]
                && processTime == other.processTime;
        }

        /// <summary>
        /// Inverse of Delta, called on the baseline: a baseline score of 5 plus a delta of 2
        /// restores 7.
        /// </summary>
        public override ChallengeNetState ReDelta(ChallengeNetState delta, SnapShot reDeltaTo)
        {
            var st = reDeltaTo.AllocStatus(StatusType.Challenge) as ChallengeNetState;
            st.challengeState_ = challengeState_ + delta.challengeState_;
            st.score = score + delta.score;
            st.BeginArea[0] = BeginArea[0] + delta.BeginArea[0];
            st.BeginArea[1] = BeginArea[1] + delta.BeginArea[1];
            st.EndArea[0] = EndArea[0] + delta.EndArea[0];
            st.EndArea[1] = EndArea[1] + delta.EndArea[1];
            st.processTime = processTime + delta.processTime;
            return st;
        }

        public override void Assign(ChallengeNetState other)
        {
            challengeState_ = other.challengeState_;
            score = other.score;
            BeginArea[0] = other.BeginArea[0];
            BeginArea[1] = other.BeginArea[1];
            EndArea[0] = other.EndArea[0];
            EndArea[1] = other.EndArea[1];
            processTime = other.processTime;
        }
    }
}
