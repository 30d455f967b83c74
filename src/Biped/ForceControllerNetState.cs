/*
 * A pooled snapshot state of a ForceController's force magnitude and direction. It encodes a float
 * followed by a vector, in the same order it decodes them. Equality uses small tolerances, and
 * Delta and ReDelta work component-wise against a base state. Each new instance is allocated from
 * the target snapshot.
 */
using UnityEngine;

namespace Biped
{
	[Status(StatusType.ForceController)]
	public class ForceControllerNetState : PoolState<ForceControllerNetState>, INetState
	{
		public float forceMagnitude;
		/// <summary>
		/// Starts pointing down, matching ForceController's default forceDirection.
		/// </summary>
		public Vector3 forceDirection = Vector3.down;

		public override void Encode(WriteStream stream)
		{
			stream.WriteFloat(forceMagnitude);
			stream.WriteVector3(ref forceDirection);
		}

		public override void Decode(ReadStream stream)
		{
			stream.ReadFloat(ref forceMagnitude);
			stream.ReadVector3(ref forceDirection);
		}

		public override bool Equal(global::Biped.ForceControllerNetState targetNetState)
		{
			// Magnitudes must differ by less than 0.001, so 9.81 and 9.8105 count as equal.
			// Directions must be under 0.001 apart in squared distance, which is about 0.0316
			// apart.
			if (Mathf.Abs(forceMagnitude - targetNetState.forceMagnitude) < 0.001f)
			{
				return (forceDirection - targetNetState.forceDirection).sqrMagnitude < 0.001f;
			}
			return false;
		}

		public override void Assign(global::Biped.ForceControllerNetState targetNetState)
		{
			forceMagnitude = targetNetState.forceMagnitude;
			forceDirection = targetNetState.forceDirection;
		}

		public global::Biped.INetState DumpCreate(global::Biped.SnapShot dumpTo)
		{
			Biped.ForceControllerNetState forceControllerNetState = dumpTo.AllocStatus(StatusType.ForceController) as Biped.ForceControllerNetState;
			forceControllerNetState.forceMagnitude = forceMagnitude;
			forceControllerNetState.forceDirection = forceDirection;
			return forceControllerNetState;
		}

		/// <summary>
		/// Returns null when Equal holds, so changes within the tolerance produce no delta.
		/// Otherwise the fields are differences, and the delta's forceDirection is not a unit
		/// vector.
		/// </summary>
		public override global::Biped.ForceControllerNetState Delta(global::Biped.ForceControllerNetState targetNetState, global::Biped.SnapShot deltaTo)
		{
			if (targetNetState.Equal(this))
			{
				return null;
			}
			Biped.ForceControllerNetState forceControllerNetState = deltaTo.AllocStatus(StatusType.ForceController) as Biped.ForceControllerNetState;
			forceControllerNetState.forceMagnitude = forceMagnitude - targetNetState.forceMagnitude;
			forceControllerNetState.forceDirection = forceDirection - targetNetState.forceDirection;
			return forceControllerNetState;
		}

		/// <summary>
		/// Adds the delta onto this base. A base magnitude of 9.81 plus a delta of -4.81 gives 5.
		/// </summary>
		public override Biped.ForceControllerNetState ReDelta(global::Biped.ForceControllerNetState targetDeltaState, global::Biped.SnapShot reDeltaTo)
		{
			Biped.ForceControllerNetState forceControllerNetState = reDeltaTo.AllocStatus(StatusType.ForceController) as Biped.ForceControllerNetState;
			forceControllerNetState.forceMagnitude = forceMagnitude + targetDeltaState.forceMagnitude;
			forceControllerNetState.forceDirection = forceDirection + targetDeltaState.forceDirection;
			return forceControllerNetState;
		}
	}
}
