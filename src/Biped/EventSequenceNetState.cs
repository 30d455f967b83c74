/*
 * A pooled snapshot state carrying the three trigger ticks of an EventSequence. It encodes them as
 * three ints in a fixed order and compares them exactly. It can copy them and build or resolve
 * field-wise deltas against a base state. Each new instance is allocated from the target snapshot.
 */
namespace Biped
{
	[Status(global::Biped.StatusType.EventSequence)]
	public class EventSequenceNetState : global::Biped.PoolState<Biped.EventSequenceNetState>, global::Biped.INetState
	{
		public int doTick;
		public int undoTick;
		public int stopTick;

		/// <summary>
		/// The write order doTick, undoTick, stopTick must match the read order in Decode.
		/// </summary>
		public override void Encode(WriteStream stream)
		{
			stream.WriteInt(doTick);
			stream.WriteInt(undoTick);
			stream.WriteInt(stopTick);
		}

		public override void Decode(ReadStream stream)
		{
			stream.ReadInt(ref doTick);
			stream.ReadInt(ref undoTick);
			stream.ReadInt(ref stopTick);
		}

		/// <summary>
		/// All three ticks must match exactly, with no tolerance.
		/// </summary>
		public override bool Equal(Biped.EventSequenceNetState targetNetState)
		{
			return targetNetState.doTick == doTick && targetNetState.undoTick == undoTick && targetNetState.stopTick == stopTick;
		}

		public override void Assign(Biped.EventSequenceNetState targetNetState)
		{
			doTick = targetNetState.doTick;
			undoTick = targetNetState.undoTick;
			stopTick = targetNetState.stopTick;
		}

		/// <summary>
		/// Builds a separate state holding the same ticks, allocated from the snapshot being dumped
		/// to.
		/// </summary>
		public global::Biped.INetState DumpCreate(global::Biped.SnapShot dumpTo)
		{
			Biped.EventSequenceNetState eventSequenceNetState = dumpTo.AllocStatus(global::Biped.StatusType.EventSequence) as Biped.EventSequenceNetState;
			eventSequenceNetState.doTick = doTick;
			eventSequenceNetState.undoTick = undoTick;
			eventSequenceNetState.stopTick = stopTick;
			return eventSequenceNetState;
		}

		/// <summary>
		/// Returns null when nothing changed, so an unchanged state yields no delta. Otherwise each
		/// field is this minus the base; for example, doTick 120 against a base of 100 gives 20.
		/// </summary>
		public override Biped.EventSequenceNetState Delta(Biped.EventSequenceNetState targetNetState, global::Biped.SnapShot deltaTo)
		{
			if (targetNetState.Equal(this))
			{
				return null;
			}
			Biped.EventSequenceNetState eventSequenceNetState = deltaTo.AllocStatus(global::Biped.StatusType.EventSequence) as Biped.EventSequenceNetState;
			eventSequenceNetState.doTick = doTick - targetNetState.doTick;
			eventSequenceNetState.undoTick = undoTick - targetNetState.undoTick;
			eventSequenceNetState.stopTick = stopTick - targetNetState.stopTick;
			return eventSequenceNetState;
		}

		/// <summary>
		/// Reverses Delta by adding the delta to this base: a base doTick of 100 plus a delta of 20
		/// gives 120.
		/// </summary>
		public override Biped.EventSequenceNetState ReDelta(Biped.EventSequenceNetState targetDeltaState, global::Biped.SnapShot reDeltaTo)
		{
			Biped.EventSequenceNetState eventSequenceNetState = reDeltaTo.AllocStatus(global::Biped.StatusType.EventSequence) as Biped.EventSequenceNetState;
			eventSequenceNetState.doTick = doTick + targetDeltaState.doTick;
			eventSequenceNetState.undoTick = undoTick + targetDeltaState.undoTick;
			eventSequenceNetState.stopTick = stopTick + targetDeltaState.stopTick;
			return eventSequenceNetState;
		}
	}
}
