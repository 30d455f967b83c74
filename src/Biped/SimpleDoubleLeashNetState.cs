/*
 * Network status for the synced swing values: swing index, extend and actor-gravity ratios, swing
 * velocity and tangent direction, pooled and registered under StatusType.SimpleDoubleLeash. Encode
 * and Decode must keep the same field order. Equal, Assign, DumpCreate, Delta and ReDelta all
 * handle the same five fields, so a new field has to be added to each of them.
 */
using UnityEngine;

namespace Biped
{
	[Status(StatusType.SimpleDoubleLeash)]
	public class SimpleDoubleLeashNetState : PoolState<SimpleDoubleLeashNetState>, INetState
	{
		/// <summary>
		/// Defaults to −1. Equal compares it exactly, unlike the float fields.
		/// </summary>
		public int swingIndex = -1;

		public float swingExtendRatio;

		public float swingActorGravityRatio;

		public Vector3 swingVelocity = Vector3.zero;

		public Vector3 swingTangentDirection = Vector3.zero;

		/// <summary>
		/// Write order must mirror Decode exactly, because the stream carries no field tags.
		/// </summary>
		public override void Encode(WriteStream stream)
		{
			stream.WriteInt(swingIndex);
			stream.WriteFloat(swingExtendRatio);
			stream.WriteFloat(swingActorGravityRatio);
			stream.WriteVector3(ref swingVelocity);
			stream.WriteVector3(ref swingTangentDirection);
		}

		public override void Decode(ReadStream stream)
		{
			stream.ReadInt(ref swingIndex);
			stream.ReadFloat(ref swingExtendRatio);
			stream.ReadFloat(ref swingActorGravityRatio);
			stream.ReadVector3(ref swingVelocity);
			stream.ReadVector3(ref swingTangentDirection);
		}

		public override bool Equal(SimpleDoubleLeashNetState targetNetState)
		{
			// Scalars match within 0.001. Vectors match when their squared difference is under
			// 0.001, which means a distance under about 0.0316.
			if (targetNetState.swingIndex == swingIndex && Mathf.Abs(targetNetState.swingExtendRatio - swingExtendRatio) < 0.001f && Mathf.Abs(targetNetState.swingActorGravityRatio - swingActorGravityRatio) < 0.001f && (targetNetState.swingVelocity - swingVelocity).sqrMagnitude < 0.001f)
			{
				return (targetNetState.swingTangentDirection - swingTangentDirection).sqrMagnitude < 0.001f;
			}
			return false;
		}

		public override void Assign(SimpleDoubleLeashNetState targetNetState)
		{
			swingIndex = targetNetState.swingIndex;
			swingExtendRatio = targetNetState.swingExtendRatio;
			swingActorGravityRatio = targetNetState.swingActorGravityRatio;
			swingVelocity = targetNetState.swingVelocity;
			swingTangentDirection = targetNetState.swingTangentDirection;
		}

		public INetState DumpCreate(SnapShot dumpTo)
		{
			// The copy is allocated from the snapshot's status pool, so its lifetime follows that
			// snapshot.
			SimpleDoubleLeashNetState simpleDoubleLeashNetState = dumpTo.AllocStatus(StatusType.SimpleDoubleLeash) as SimpleDoubleLeashNetState;
			simpleDoubleLeashNetState.swingIndex = swingIndex;
			simpleDoubleLeashNetState.swingExtendRatio = swingExtendRatio;
			simpleDoubleLeashNetState.swingActorGravityRatio = swingActorGravityRatio;
			simpleDoubleLeashNetState.swingVelocity = swingVelocity;
			simpleDoubleLeashNetState.swingTangentDirection = swingTangentDirection;
			return simpleDoubleLeashNetState;
		}

		/// <summary>
		/// Ignores targetNetState and copies the full current values into deltaTo, so the result
		/// carries absolute values rather than differences.
		/// </summary>
		public override SimpleDoubleLeashNetState Delta(SimpleDoubleLeashNetState targetNetState, SnapShot deltaTo)
		{
			SimpleDoubleLeashNetState simpleDoubleLeashNetState = deltaTo.AllocStatus(StatusType.SimpleDoubleLeash) as SimpleDoubleLeashNetState;
			simpleDoubleLeashNetState.swingIndex = swingIndex;
			simpleDoubleLeashNetState.swingExtendRatio = swingExtendRatio;
			simpleDoubleLeashNetState.swingActorGravityRatio = swingActorGravityRatio;
			simpleDoubleLeashNetState.swingVelocity = swingVelocity;
			simpleDoubleLeashNetState.swingTangentDirection = swingTangentDirection;
			return simpleDoubleLeashNetState;
		}

		/// <summary>
		/// Like Delta, this writes absolute current values regardless of targetNetState.
		/// </summary>
		public override SimpleDoubleLeashNetState ReDelta(SimpleDoubleLeashNetState targetNetState, SnapShot redeltaTo)
		{
			SimpleDoubleLeashNetState simpleDoubleLeashNetState = redeltaTo.AllocStatus(StatusType.SimpleDoubleLeash) as SimpleDoubleLeashNetState;
			simpleDoubleLeashNetState.swingIndex = swingIndex;
			simpleDoubleLeashNetState.swingExtendRatio = swingExtendRatio;
			simpleDoubleLeashNetState.swingActorGravityRatio = swingActorGravityRatio;
			simpleDoubleLeashNetState.swingVelocity = swingVelocity;
			simpleDoubleLeashNetState.swingTangentDirection = swingTangentDirection;
			return simpleDoubleLeashNetState;
		}
	}
}
