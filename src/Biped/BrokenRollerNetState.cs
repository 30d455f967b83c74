/*
 * Pooled snapshot of a BrokenRoller's replicated values: spin speed, two cliff ratios and two
 * pairs of start and end tags, one per player slot. It serialises them in a fixed order, compares
 * with a float tolerance and supports delta encoding, where floats travel as differences from a
 * base and bools travel as absolute values. Delta and ReDelta are inverses: a base ratio of 30 and
 * a new ratio of 45 give a delta of 15, and ReDelta on the base adds it back to 45.
 */
using UnityEngine;

namespace Biped
{
	[Status(StatusType.BrokenRoller)]
	public class BrokenRollerNetState : PoolState<BrokenRollerNetState>, INetState
	{
		public float rigAngularVelocityMag;

		public float[] creatureCliffRatios = new float[2];

		public bool[] creatureCliffTriggerStartTags = new bool[2];

		public bool[] creatureCliffTriggerEndTags = new bool[2];

		public override void Encode(WriteStream stream)
		{
			// Writes the speed, then both ratios, both start tags and both end tags; Decode must
			// read in exactly this order or every later field shifts.
			stream.WriteFloat(rigAngularVelocityMag, 0);
			for (int i = 0; i < 2; i++)
			{
				stream.WriteFloat(creatureCliffRatios[i], 0);
			}
			for (int j = 0; j < 2; j++)
			{
				stream.WriteBool(creatureCliffTriggerStartTags[j]);
			}
			for (int k = 0; k < 2; k++)
			{
				stream.WriteBool(creatureCliffTriggerEndTags[k]);
			}
		}

		public override void Decode(ReadStream stream)
		{
			stream.ReadFloat(ref rigAngularVelocityMag, 0);
			for (int i = 0; i < 2; i++)
			{
				stream.ReadFloat(ref creatureCliffRatios[i], 0);
			}
			for (int j = 0; j < 2; j++)
			{
				stream.ReadBool(ref creatureCliffTriggerStartTags[j]);
			}
			for (int k = 0; k < 2; k++)
			{
				stream.ReadBool(ref creatureCliffTriggerEndTags[k]);
			}
		}

		public override bool Equal(BrokenRollerNetState targetNetState)
		{
			// Floats count as equal within 0.001, so tiny drift does not produce a new delta;
			// bools must match exactly.
			if (Mathf.Abs(targetNetState.rigAngularVelocityMag - rigAngularVelocityMag) < 0.001f && Mathf.Abs(targetNetState.creatureCliffRatios[0] - creatureCliffRatios[0]) < 0.001f && Mathf.Abs(targetNetState.creatureCliffRatios[1] - creatureCliffRatios[1]) < 0.001f && targetNetState.creatureCliffTriggerStartTags[0] == creatureCliffTriggerStartTags[0] && targetNetState.creatureCliffTriggerStartTags[1] == creatureCliffTriggerStartTags[1] && targetNetState.creatureCliffTriggerEndTags[0] == creatureCliffTriggerEndTags[0] && targetNetState.creatureCliffTriggerEndTags[1] == creatureCliffTriggerEndTags[1])
			{
				return true;
			}
			return false;
		}

		public override void Assign(BrokenRollerNetState targetNetState)
		{
			rigAngularVelocityMag = targetNetState.rigAngularVelocityMag;
			for (int i = 0; i < 2; i++)
			{
				creatureCliffRatios[i] = targetNetState.creatureCliffRatios[i];
				creatureCliffTriggerStartTags[i] = targetNetState.creatureCliffTriggerStartTags[i];
				creatureCliffTriggerEndTags[i] = targetNetState.creatureCliffTriggerEndTags[i];
			}
		}

		public INetState DumpCreate(SnapShot dumpTo)
		{
			// Copies into a state allocated from the given snapshot and leaves this instance
			// untouched.
			BrokenRollerNetState brokenRollerNetState = dumpTo.AllocStatus(StatusType.BrokenRoller) as BrokenRollerNetState;
			brokenRollerNetState.rigAngularVelocityMag = rigAngularVelocityMag;
			for (int i = 0; i < 2; i++)
			{
				brokenRollerNetState.creatureCliffRatios[i] = creatureCliffRatios[i];
				brokenRollerNetState.creatureCliffTriggerStartTags[i] = creatureCliffTriggerStartTags[i];
				brokenRollerNetState.creatureCliffTriggerEndTags[i] = creatureCliffTriggerEndTags[i];
			}
			return brokenRollerNetState;
		}

		public override BrokenRollerNetState Delta(BrokenRollerNetState targetNetState, SnapShot deltaTo)
		{
			// Returns null when this equals the base within tolerance.
			if (targetNetState.Equal(this))
			{
				return null;
			}
			BrokenRollerNetState brokenRollerNetState = deltaTo.AllocStatus(StatusType.BrokenRoller) as BrokenRollerNetState;
			brokenRollerNetState.rigAngularVelocityMag = rigAngularVelocityMag - targetNetState.rigAngularVelocityMag;
			for (int i = 0; i < 2; i++)
			{
				brokenRollerNetState.creatureCliffRatios[i] = creatureCliffRatios[i] - targetNetState.creatureCliffRatios[i];
				brokenRollerNetState.creatureCliffTriggerStartTags[i] = creatureCliffTriggerStartTags[i];
				brokenRollerNetState.creatureCliffTriggerEndTags[i] = creatureCliffTriggerEndTags[i];
			}
			return brokenRollerNetState;
		}

		public override BrokenRollerNetState ReDelta(BrokenRollerNetState targetDeltaState, SnapShot reDeltaTo)
		{
			// Treats this as the base and targetDeltaState as Delta's output; the bools come from
			// the delta because Delta stored them as absolute values.
			BrokenRollerNetState brokenRollerNetState = reDeltaTo.AllocStatus(StatusType.BrokenRoller) as BrokenRollerNetState;
			brokenRollerNetState.rigAngularVelocityMag = rigAngularVelocityMag + targetDeltaState.rigAngularVelocityMag;
			for (int i = 0; i < 2; i++)
			{
				brokenRollerNetState.creatureCliffRatios[i] = creatureCliffRatios[i] + targetDeltaState.creatureCliffRatios[i];
				brokenRollerNetState.creatureCliffTriggerStartTags[i] = targetDeltaState.creatureCliffTriggerStartTags[i];
				brokenRollerNetState.creatureCliffTriggerEndTags[i] = targetDeltaState.creatureCliffTriggerEndTags[i];
			}
			return brokenRollerNetState;
		}
	}
}
