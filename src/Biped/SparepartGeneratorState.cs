/*
 * Networked state for a sparepart generator, made of five integers: the saw anchor, its state, and
 * the sawing, moving and assembling flags. Encode and Decode must keep the same field order. Delta
 * and ReDelta are field-wise subtraction and addition, so each undoes the other. DumpCreate, Delta
 * and ReDelta take their result object from the given snapshot.
 */
namespace Biped
{
	[Status(StatusType.SparepartGenerator)]
	public class SparepartGeneratorState : PoolState<SparepartGeneratorState>, INetState
	{
		#region Members
		/// <summary>
		/// 用来存锯子的锚点
		/// </summary>
		public int SawAnchor;

		/// <summary>
		/// 用来存锯子的状态
		/// </summary>
		public int AnchorState;

		/// <summary>
		/// The flags are kept as ints, and Delta subtracts them like the other fields, so if they
		/// hold 0 or 1 a delta entry is -1, 0 or 1.
		/// </summary>
		public int isSawing;
		public int isSparepartMoving;
		public int isSparepartAssembleing;
		#endregion

		public override void Encode(WriteStream stream)
		{
			// Written in this order; Decode reads in the same order, so adding a field means
			// changing both.
			stream.WriteInt(SawAnchor);
			stream.WriteInt(AnchorState);
			stream.WriteInt(isSawing);
			stream.WriteInt(isSparepartMoving);
			stream.WriteInt(isSparepartAssembleing);
		}

		public override void Decode(ReadStream stream)
		{
			stream.ReadInt(ref SawAnchor);
			stream.ReadInt(ref AnchorState);
			stream.ReadInt(ref isSawing);
			stream.ReadInt(ref isSparepartMoving);
			stream.ReadInt(ref isSparepartAssembleing);
		}

		public INetState DumpCreate(SnapShot dumpTo)
		{
			// The copy is allocated through dumpTo rather than created with new.
			SparepartGeneratorState newState = dumpTo.AllocStatus(StatusType.SparepartGenerator) as SparepartGeneratorState;
			newState.SawAnchor = SawAnchor;
			newState.AnchorState = AnchorState;
			newState.isSawing = isSawing;
			newState.isSparepartAssembleing = isSparepartAssembleing;
			newState.isSparepartMoving = isSparepartMoving;
			return newState;
		}

		public override SparepartGeneratorState Delta(SparepartGeneratorState ba, SnapShot deltaTo)
		{
			SparepartGeneratorState deltaState = deltaTo.AllocStatus(StatusType.SparepartGenerator) as SparepartGeneratorState;
			// Delta is this minus ba, and it always allocates, even for equal states: SawAnchor 5
			// against a base of 3 stores 2.
			deltaState.SawAnchor = this.SawAnchor - ba.SawAnchor;
			deltaState.AnchorState = this.AnchorState - ba.AnchorState;
			deltaState.isSawing = this.isSawing - ba.isSawing;
			deltaState.isSparepartMoving = this.isSparepartMoving - ba.isSparepartMoving;
			deltaState.isSparepartAssembleing = this.isSparepartAssembleing - ba.isSparepartAssembleing;
			return deltaState;
		}

		public override bool Equal(SparepartGeneratorState other)
		{
			if (other.SawAnchor != this.SawAnchor)
			{
				return false;
			}

			if (other.AnchorState != AnchorState)
			{
				return false;
			}

			if (other.isSawing != this.isSawing)
			{
				return false;
			}

			if (other.isSparepartAssembleing != this.isSparepartAssembleing)
			{
				return false;
			}

			if (other.isSparepartMoving != this.isSparepartMoving)
			{
				return false;
			}

			return true;
		}

		public override SparepartGeneratorState ReDelta(SparepartGeneratorState delta, SnapShot reDeltaTo)
		{
			SparepartGeneratorState resultState = reDeltaTo.AllocStatus(StatusType.SparepartGenerator) as SparepartGeneratorState;
			// Rebuilds a state from a base plus a delta: base SawAnchor 3 plus delta 2 gives 5,
			// undoing Delta.
			resultState.SawAnchor = SawAnchor + delta.SawAnchor;
			resultState.AnchorState = AnchorState + delta.AnchorState;
			resultState.isSawing = this.isSawing + delta.isSawing;
			resultState.isSparepartMoving = this.isSparepartMoving + delta.isSparepartMoving;
			resultState.isSparepartAssembleing = this.isSparepartAssembleing + delta.isSparepartAssembleing;
			return resultState;
		}

		public override void Assign(SparepartGeneratorState other)
		{
			SawAnchor = other.SawAnchor;
			AnchorState = other.AnchorState;
			isSawing = other.isSawing;
			isSparepartAssembleing = other.isSparepartAssembleing;
			isSparepartMoving = other.isSparepartMoving;
		}
	}
}
