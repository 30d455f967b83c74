/*
 * Holds six networked values (a direction, a tag, a frame count, two shift vectors and a break id)
 * and moves them between snapshot states. Encode writes a bitmask followed only by the nonzero
 * fields. Decode resets every field to zero before reading, so skipped fields come back as zero.
 * Delta and ReDelta are inverse per-field subtraction and addition, so a field that did not change
 * is zero in a delta and adds no bytes once encoded.
 */
using UnityEngine;

namespace Biped
{
	#region 状态
	[Status(StatusType.GoodTape)]
	public class GoodTapeState : PoolState<GoodTapeState>, INetState
	{
		/// <summary>
		/// NetVector3 components are written and read as ints, so each vector costs up to three
		/// ints on the stream.
		/// </summary>
		public NetVector3 extendDir;
		public int stickAccumulationTag;
		public int stickAccumulationFrameRuntime;
		public NetVector3 stickAccumulationJointShiftTarget;
		public NetVector3 stickAccumulationJointShiftRuntime;

		public uint breakId;

		public void Init()
		{
			this.extendDir = NetVector3.zero;
			this.stickAccumulationTag = 0;
			this.stickAccumulationFrameRuntime = 0;
			this.stickAccumulationJointShiftTarget = NetVector3.zero;
			this.stickAccumulationJointShiftRuntime = NetVector3.zero;
			this.breakId = 0;
		}

		/// <summary>
		/// Only bit positions 1 to 12 are used, one per scalar field; bit 0 is never set.
		/// </summary>
		bool HasID(int flag, int id) { return (flag & (1 << id)) > 0; }
		void ActiveID(ref int flag, int id) { flag |= (1 << id); }

		/// <summary>
		/// Sets one bit per nonzero scalar. Bits 1–3 are extendDir x/y/z, 4 is the tag, 5 the frame
		/// count, 6–8 the shift target, 9–11 the runtime shift and 12 breakId. For example, a state
		/// whose only nonzero field is a frame count of 12 gives flag 32.
		/// </summary>
		int GetFlag()
		{
			int flag = 0;
			if (this.extendDir.x != 0)
			{
				ActiveID(ref flag, 1);
			}

			if (this.extendDir.y != 0)
			{
				ActiveID(ref flag, 2);
			}

			if (this.extendDir.z != 0)
			{
				ActiveID(ref flag, 3);
			}

			if (this.stickAccumulationTag != 0)
			{
				ActiveID(ref flag, 4);
			}

			if (this.stickAccumulationFrameRuntime != 0)
			{
				ActiveID(ref flag, 5);
			}

			if (this.stickAccumulationJointShiftTarget.x != 0)
			{
				ActiveID(ref flag, 6);
			}

			if (this.stickAccumulationJointShiftTarget.y != 0)
			{
				ActiveID(ref flag, 7);
			}

			if (this.stickAccumulationJointShiftTarget.z != 0)
			{
				ActiveID(ref flag, 8);
			}


			if (this.stickAccumulationJointShiftRuntime.x != 0)
			{
				ActiveID(ref flag, 9);
			}

			if (this.stickAccumulationJointShiftRuntime.y != 0)
			{
				ActiveID(ref flag, 10);
			}

			if (this.stickAccumulationJointShiftRuntime.z != 0)
			{
				ActiveID(ref flag, 11);
			}


			if (this.breakId != 0)
			{
				ActiveID(ref flag, 12);
			}

			return flag;
		}

		/// <summary>
		/// The order of fields here must match Decode exactly. With only the frame count at 12, the
		/// stream holds 32 and then 12.
		/// </summary>
		public override void Encode(WriteStream stream)
		{
			int flag = GetFlag();
			stream.WriteInt(flag);

			if (HasID(flag, 1))
			{
				stream.WriteInt(this.extendDir.x);
			}

			if (HasID(flag, 2))
			{
				stream.WriteInt(this.extendDir.y);
			}

			if (HasID(flag, 3))
			{
				stream.WriteInt(this.extendDir.z);
			}

			if (HasID(flag, 4))
			{
				stream.WriteInt(this.stickAccumulationTag);
			}

			if (HasID(flag, 5))
			{
				stream.WriteInt(this.stickAccumulationFrameRuntime);
			}

			if (HasID(flag, 6))
			{
				stream.WriteInt(this.stickAccumulationJointShiftTarget.x);
			}

			if (HasID(flag, 7))
			{
				stream.WriteInt(this.stickAccumulationJointShiftTarget.y);
			}

			if (HasID(flag, 8))
			{
				stream.WriteInt(this.stickAccumulationJointShiftTarget.z);
			}

			if (HasID(flag, 9))
			{
				stream.WriteInt(this.stickAccumulationJointShiftRuntime.x);
			}

			if (HasID(flag, 10))
			{
				stream.WriteInt(this.stickAccumulationJointShiftRuntime.y);
			}

			if (HasID(flag, 11))
			{
				stream.WriteInt(this.stickAccumulationJointShiftRuntime.z);
			}

			if (HasID(flag, 12))
			{
				stream.WriteUInt(this.breakId);
			}
		}

		public override void Decode(ReadStream stream)
		{
			// Init must come first. A field whose bit is clear is absent from the stream and has
			// to read back as zero, not as a value left from earlier use of this object.
			Init();
			int flag = 0;
			stream.ReadInt(ref flag);

			if (HasID(flag, 1))
			{
				stream.ReadInt(ref this.extendDir.x);
			}

			if (HasID(flag, 2))
			{
				stream.ReadInt(ref this.extendDir.y);
			}

			if (HasID(flag, 3))
			{
				stream.ReadInt(ref this.extendDir.z);
			}

			if (HasID(flag, 4))
			{
				stream.ReadInt(ref this.stickAccumulationTag);
			}

			if (HasID(flag, 5))
			{
				stream.ReadInt(ref this.stickAccumulationFrameRuntime);
			}

			if (HasID(flag, 6))
			{
				stream.ReadInt(ref this.stickAccumulationJointShiftTarget.x);
			}

			if (HasID(flag, 7))
			{
				stream.ReadInt(ref this.stickAccumulationJointShiftTarget.y);
			}

			if (HasID(flag, 8))
			{
				stream.ReadInt(ref this.stickAccumulationJointShiftTarget.z);
			}

			if (HasID(flag, 9))
			{
				stream.ReadInt(ref this.stickAccumulationJointShiftRuntime.x);
			}

			if (HasID(flag, 10))
			{
				stream.ReadInt(ref this.stickAccumulationJointShiftRuntime.y);
			}

			if (HasID(flag, 11))
			{
				stream.ReadInt(ref this.stickAccumulationJointShiftRuntime.z);
			}

			if (HasID(flag, 12))
			{
				stream.ReadUInt(ref this.breakId);
			}
		}

		#region 快照处理接口
		/// <summary>
		/// Copies every field into a new state allocated from the target snapshot and leaves this
		/// one unchanged.
		/// </summary>
		public INetState DumpCreate(SnapShot dumpTo)
		{
			var state = dumpTo.AllocStatus(StatusType.GoodTape) as GoodTapeState;
			state.extendDir = this.extendDir;
			state.stickAccumulationTag = this.stickAccumulationTag;
			state.stickAccumulationFrameRuntime = this.stickAccumulationFrameRuntime;
			state.stickAccumulationJointShiftTarget = this.stickAccumulationJointShiftTarget;
			state.stickAccumulationJointShiftRuntime = this.stickAccumulationJointShiftRuntime;
			state.breakId = this.breakId;
			return state;
		}

		/// <summary>
		/// Subtracts ba field by field. For breakId the uint subtraction wraps in unchecked
		/// arithmetic: 3 − 5 gives 4294967294, and ReDelta adding 5 back wraps to 3.
		/// </summary>
		public override GoodTapeState Delta(GoodTapeState ba, SnapShot deltaTo)
		{
			var state = deltaTo.AllocStatus(StatusType.GoodTape) as GoodTapeState;
			state.extendDir = this.extendDir - ba.extendDir;
			state.stickAccumulationTag = this.stickAccumulationTag - ba.stickAccumulationTag;
			state.stickAccumulationFrameRuntime = this.stickAccumulationFrameRuntime - ba.stickAccumulationFrameRuntime;
			state.stickAccumulationJointShiftTarget = this.stickAccumulationJointShiftTarget - ba.stickAccumulationJointShiftTarget;
			state.stickAccumulationJointShiftRuntime = this.stickAccumulationJointShiftRuntime - ba.stickAccumulationJointShiftRuntime;
			state.breakId = this.breakId - ba.breakId;
			return state;
		}

		/// <summary>
		/// Exact comparison of all six fields with no tolerance; the first difference returns
		/// false.
		/// </summary>
		public override bool Equal(GoodTapeState other)
		{
			if (this.extendDir != other.extendDir)
			{
				return false;
			}

			if (this.stickAccumulationTag != other.stickAccumulationTag)
			{
				return false;
			}

			if (this.stickAccumulationFrameRuntime != other.stickAccumulationFrameRuntime)
			{
				return false;
			}

			if (this.stickAccumulationJointShiftRuntime != other.stickAccumulationJointShiftRuntime)
			{
				return false;
			}

			if (this.stickAccumulationJointShiftTarget != other.stickAccumulationJointShiftTarget)
			{
				return false;
			}

			if (this.breakId != other.breakId)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Inverse of Delta: applying base.ReDelta to current.Delta(base) yields the current values
		/// field by field.
		/// </summary>
		public override GoodTapeState ReDelta(GoodTapeState delta, SnapShot reDeltaTo)
		{
			var state = reDeltaTo.AllocStatus(StatusType.GoodTape) as GoodTapeState;
			state.extendDir = this.extendDir + delta.extendDir;
			state.stickAccumulationTag = this.stickAccumulationTag + delta.stickAccumulationTag;
			state.stickAccumulationFrameRuntime = this.stickAccumulationFrameRuntime + delta.stickAccumulationFrameRuntime;
			state.stickAccumulationJointShiftTarget = this.stickAccumulationJointShiftTarget + delta.stickAccumulationJointShiftTarget;
			state.stickAccumulationJointShiftRuntime = this.stickAccumulationJointShiftRuntime + delta.stickAccumulationJointShiftRuntime;
			state.breakId = this.breakId + delta.breakId;
			return state;
		}

		/// <summary>
		/// Overwrites this state in place with the received values, whereas the snapshot methods
		/// allocate a new state.
		/// </summary>
		public override void Assign(GoodTapeState recvTap)
		{
			this.extendDir = recvTap.extendDir;
			this.stickAccumulationTag = recvTap.stickAccumulationTag;
			this.stickAccumulationFrameRuntime = recvTap.stickAccumulationFrameRuntime;
			this.stickAccumulationJointShiftTarget = recvTap.stickAccumulationJointShiftTarget;
			this.stickAccumulationJointShiftRuntime = recvTap.stickAccumulationJointShiftRuntime;
			this.breakId = recvTap.breakId;
		}
		#endregion
	}
	#endregion
}
