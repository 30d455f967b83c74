/*
 * A pooled network status holding the seesaw's sound-related values, serialised for sync. Encode
 * and Decode must keep the same field order. Delta and ReDelta work as a pair: if d =
 * current.Delta(baseline), then baseline.ReDelta(d) rebuilds current.
 */
using UnityEngine;

namespace Biped
{
  [Status(StatusType.Seesaw)]
  public class GoodSeesawNetState : PoolState<GoodSeesawNetState>, INetState {

    public int bumpCollisionEnterTick = 0;
    public float rigAngularVelocityMag = 0f;
    public float creatureCliffRatio = 0;
    
    public bool[] creatureCliffTriggerStartTags = new bool[2];
    public bool[] creatureCliffTriggerEndTags = new bool[2];
    
    /// <summary>
    /// Field order: bump tick, angular speed, cliff ratio, the two start tags, then the two end
    /// tags; Decode reads them in the same order.
    /// </summary>
    public override void Encode(WriteStream stream) {
      stream.WriteInt(bumpCollisionEnterTick);
      stream.WriteFloat(rigAngularVelocityMag, 0);
      stream.WriteFloat(creatureCliffRatio, 0);
      for (int i = 0; i < 2; i++)
      {
        stream.WriteBool(creatureCliffTriggerStartTags[i]);
      }
      for (int i = 0; i < 2; i++)
      {
        stream.WriteBool(creatureCliffTriggerEndTags[i]);
      }
    }

    public override void Decode(ReadStream stream) {
      stream.ReadInt(ref bumpCollisionEnterTick);
      stream.ReadFloat(ref rigAngularVelocityMag, 0);
      stream.ReadFloat(ref creatureCliffRatio, 0);
      for (int i = 0; i < 2; i++)
      {
        stream.ReadBool(ref creatureCliffTriggerStartTags[i]);
      }
      for (int i = 0; i < 2; i++)
      {
        stream.ReadBool(ref creatureCliffTriggerEndTags[i]);
      }
    }

    /// <summary>
    /// Floats match within 0.001; ints and bools must match exactly.
    /// </summary>
    public override bool Equal(GoodSeesawNetState targetNetState) {
      return targetNetState.bumpCollisionEnterTick == bumpCollisionEnterTick
             && Mathf.Abs(targetNetState.rigAngularVelocityMag - rigAngularVelocityMag) < 0.001f
             && Mathf.Abs(targetNetState.creatureCliffRatio - creatureCliffRatio) < 0.001f
             && targetNetState.creatureCliffTriggerStartTags[0] == creatureCliffTriggerStartTags[0]
             && targetNetState.creatureCliffTriggerStartTags[1] == creatureCliffTriggerStartTags[1]
             &&  targetNetState.creatureCliffTriggerEndTags[0] == creatureCliffTriggerEndTags[0]
             &&  targetNetState.creatureCliffTriggerEndTags[1] == creatureCliffTriggerEndTags[1];
    }

    /// <summary>
    /// Copies the fields; the tag arrays are copied element by element, so each object keeps its
    /// own arrays.
    /// </summary>
    public override void Assign(GoodSeesawNetState targetNetState) {
      bumpCollisionEnterTick = targetNetState.bumpCollisionEnterTick;
      rigAngularVelocityMag = targetNetState.rigAngularVelocityMag;
      creatureCliffRatio = targetNetState.creatureCliffRatio;
      for (int i = 0; i < 2; i++)
      {
        creatureCliffTriggerStartTags[i] = targetNetState.creatureCliffTriggerStartTags[i];
        creatureCliffTriggerEndTags[i] = targetNetState.creatureCliffTriggerEndTags[i];
      }
    }

    /// <summary>
    /// Full copy into a status allocated from the given snapshot.
    /// </summary>
    public INetState DumpCreate(SnapShot dumpTo) {
      var dump = dumpTo.AllocStatus(StatusType.Seesaw) as GoodSeesawNetState;
      dump.bumpCollisionEnterTick = bumpCollisionEnterTick;
      dump.rigAngularVelocityMag = rigAngularVelocityMag;
      dump.creatureCliffRatio = creatureCliffRatio;
      for (int i = 0; i < 2; i++)
      {
        dump.creatureCliffTriggerStartTags[i] = creatureCliffTriggerStartTags[i];
        dump.creatureCliffTriggerEndTags[i] = creatureCliffTriggerEndTags[i];
      }
      return dump;
    }

    /// <summary>
    /// Returns null when nothing differs. Numbers are stored as this minus the target, so a bump
    /// tick of 130 against 100 gives 30, while the bool tags are copied as they are.
    /// </summary>
    public override GoodSeesawNetState Delta(GoodSeesawNetState targetNetState, SnapShot deltaTo) {
      if (targetNetState.Equal(this)) return null;
      var delta = deltaTo.AllocStatus(StatusType.Seesaw) as GoodSeesawNetState;
      delta.bumpCollisionEnterTick = bumpCollisionEnterTick - targetNetState.bumpCollisionEnterTick;
      delta.rigAngularVelocityMag = rigAngularVelocityMag - targetNetState.rigAngularVelocityMag;
      delta.creatureCliffRatio = creatureCliffRatio - targetNetState.creatureCliffRatio;
      for (int i = 0; i < 2; i++)
      {
        delta.creatureCliffTriggerStartTags[i] = creatureCliffTriggerStartTags[i];
        delta.creatureCliffTriggerEndTags[i] = creatureCliffTriggerEndTags[i];
      }
      return delta;
    }

    /// <summary>
    /// Adds the delta's numbers onto this baseline, as in 100 + 30 = 130, and takes the tags
    /// directly from the delta.
    /// </summary>
    public override GoodSeesawNetState ReDelta(GoodSeesawNetState targetDeltaState, SnapShot reDeltaTo) {
      var dump = reDeltaTo.AllocStatus(StatusType.Seesaw) as GoodSeesawNetState;
      dump.bumpCollisionEnterTick = bumpCollisionEnterTick + targetDeltaState.bumpCollisionEnterTick;
      dump.rigAngularVelocityMag = rigAngularVelocityMag + targetDeltaState.rigAngularVelocityMag;
      dump.creatureCliffRatio = creatureCliffRatio + targetDeltaState.creatureCliffRatio;
      for (int i = 0; i < 2; i++)
      {
        dump.creatureCliffTriggerStartTags[i] = targetDeltaState.creatureCliffTriggerStartTags[i];
        dump.creatureCliffTriggerEndTags[i] = targetDeltaState.creatureCliffTriggerEndTags[i];
      }
      return dump;
    }
  }

} // namespace Biped
