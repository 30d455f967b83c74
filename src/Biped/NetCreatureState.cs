/*
 * Pooled snapshot entry wrapping a CreatureStateData, used by both creature network components.
 * Snapshots copy it with DumpCreate, compress it against a base with Delta and rebuild it with
 * ReDelta. Distance gives a rough measure of how far two states are apart.
 */
using UnityEngine;

namespace Biped
{
    [StatusAttribute(StatusType.NetCreature)]
    public class NetCreatureState : PoolState<NetCreatureState>, INetState
    {
        public override void Encode(WriteStream stream)
        {
            state_.Encode(stream);
        }

        public override void Decode(ReadStream stream)
        {
            state_.Decode(stream);
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {
            var state = dumpTo.AllocStatus(StatusType.NetCreature) as NetCreatureState;
            state.state_ = state_;

            return state;
        }

        public override NetCreatureState Delta(NetCreatureState ba, SnapShot deltaTo)
        {
            // Returning null marks the entry as unchanged, so nothing is sent for it.
            if (ba.state_ == state_)
                return null;

            var state = deltaTo.AllocStatus(StatusType.NetCreature) as NetCreatureState;
            CreatureStateData.DeltaState(ref ba.state_, ref state_, ref state.state_);

            return state;
        }

        public override bool Equal(NetCreatureState other)
        {
            return other.state_ == state_;
        }

        public override NetCreatureState ReDelta(NetCreatureState delta, SnapShot reDeltaTo)
        {
            var state = reDeltaTo.AllocStatus(StatusType.NetCreature) as NetCreatureState;

            // This entry is the base and delta is the received difference; the rebuilt state lands
            // in a fresh entry from reDeltaTo.
            CreatureStateData.ReDletaState(ref state_, ref delta.state_, ref state.state_);

            return state;
        }

        public override void Assign(NetCreatureState other)
        {
            state_ = other.state_;
        }

        public CreatureStateData state_ = CreatureStateData.def;

        /// <summary>
        /// Averages the position gaps of the five parts after dequantizing them, ignoring rotation
        /// and velocity. If only the core is 1 unit off, the result is 1 / 5 = 0.2.
        /// </summary>
        public float Distance(NetCreatureState other)
        {
            var o = other.state_;
            
            return (0f
            + (state_.core.postion.DeQuantize() - o.core.postion.DeQuantize()).magnitude
            + (state_.leftFoot.postion.DeQuantize() - o.leftFoot.postion.DeQuantize()).magnitude
            + (state_.leftLeg.postion.DeQuantize() - o.leftLeg.postion.DeQuantize()).magnitude
            + (state_.rightFoot.postion.DeQuantize() - o.rightFoot.postion.DeQuantize()).magnitude
            + (state_.rightLeg.postion.DeQuantize() - o.rightLeg.postion.DeQuantize()).magnitude) / 5f;
        }
    }
}
