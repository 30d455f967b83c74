/*
 * Bundles the physics state of a biped's five tracked parts (core, both legs, both feet) into one
 * value that can be serialized, compared, blended and delta-encoded. Each operation forwards to
 * the matching PhysStateData operation on each part in turn, so the part order is the shared rule.
 * Encode and Decode must walk the same sequence, and the delta and re-delta calls pair up part by
 * part. Pooled network states wrap this struct during snapshot delta compression.
 */
using System;
using UnityEngine;

namespace Biped
{
    [Serializable]
    public struct CreatureStateData : InterpolateAble<CreatureStateData>
    {
        public PhysStateData core;
        public PhysStateData leftLeg;
        public PhysStateData rightLeg;
        public PhysStateData leftFoot;
        public PhysStateData rightFoot;
        /// <summary>
        /// Default-constructed value that callers use as a starting value before filling it in.
        /// </summary>
        public static CreatureStateData def = new CreatureStateData();

        /// <summary>
        /// Tests bit id of flag. For id 3 the mask is 1 &lt;&lt; 3 = 8, so a flag of 9 returns
        /// true.
        /// </summary>
        bool HasID(int flag, int id)
        {
            return (flag & (1 << id)) > 0;
        }

        /// <summary>
        /// Sets bit id of flag in place through the ref parameter and leaves the other bits
        /// untouched.
        /// </summary>
        void ActiveID(ref int flag, int id)
        {
            flag |= (1 << id);
        }


        /// <summary>
        /// Reads the parts in the same order Encode writes them; changing only one side misaligns
        /// every field after the change.
        /// </summary>
        public void Decode(ReadStream stream)
        {
            core.Decode(stream);

            leftLeg.Decode(stream);
            rightLeg.Decode(stream);

            leftFoot.Decode(stream);
            rightFoot.Decode(stream);
        }

        public void Encode(WriteStream stream)
        {
            core.Encode(stream);

            leftLeg.Encode(stream);
            rightLeg.Encode(stream);

            leftFoot.Encode(stream);
            rightFoot.Encode(stream);
        }

        public static bool operator ==(CreatureStateData s1, CreatureStateData s2)
        {
            return s1.core == s2.core
            && s2.leftLeg == s1.leftLeg
            && s1.leftFoot == s2.leftFoot
            && s1.rightFoot == s2.rightFoot
            && s1.rightLeg == s2.rightLeg;
        }

        public static bool operator !=(CreatureStateData s1, CreatureStateData s2)
        {
            return !(s1 == s2);
        }

        /// <summary>
        /// ret is seeded with def only so it holds a value; the static overload then overwrites it
        /// fully.
        /// </summary>
        public CreatureStateData Interpolate(CreatureStateData other, float mix)
        {
            CreatureStateData ret = def;
            Interpolate(ref this, ref other, out ret, mix);
            return ret;
        }

        /// <summary>
        /// Blends each part with the same mix factor. All of Intered is assigned by the five out
        /// calls, as an out parameter requires.
        /// </summary>
        public static void Interpolate(ref CreatureStateData a, ref CreatureStateData b, out CreatureStateData Intered, float mix)
        {
            PhysStateData.Interpolate(ref a.core, ref b.core, out Intered.core, mix);

            PhysStateData.Interpolate(ref a.leftLeg, ref b.leftLeg, out Intered.leftLeg, mix);
            PhysStateData.Interpolate(ref a.rightLeg, ref b.rightLeg, out Intered.rightLeg, mix);

            PhysStateData.Interpolate(ref a.leftFoot, ref b.leftFoot, out Intered.leftFoot, mix);
            PhysStateData.Interpolate(ref a.rightFoot, ref b.rightFoot, out Intered.rightFoot, mix);
        }



        /// <summary>
        /// Fills delta with per-part differences between base ba and current cur. ReDletaState with
        /// the same base turns delta back into the current state.
        /// </summary>
        public static void DeltaState(ref CreatureStateData ba, ref CreatureStateData cur, ref CreatureStateData delta)
        {
            PhysStateData.DeltaState(ref ba.core, ref cur.core, ref delta.core);
            PhysStateData.DeltaState(ref ba.leftLeg, ref cur.leftLeg, ref delta.leftLeg);
            PhysStateData.DeltaState(ref ba.rightLeg, ref cur.rightLeg, ref delta.rightLeg);
            PhysStateData.DeltaState(ref ba.leftFoot, ref cur.leftFoot, ref delta.leftFoot);
            PhysStateData.DeltaState(ref ba.rightFoot, ref cur.rightFoot, ref delta.rightFoot);
        }

        /// <summary>
        /// cur arrives as a copy, so the ref passes below touch only that copy, and callers can
        /// pass a temporary.
        /// </summary>
        public static void DeltaState(ref CreatureStateData ba, CreatureStateData cur, ref CreatureStateData delta)
        {
            PhysStateData.DeltaState(ref ba.core, ref cur.core, ref delta.core);
            PhysStateData.DeltaState(ref ba.leftLeg, ref cur.leftLeg, ref delta.leftLeg);
            PhysStateData.DeltaState(ref ba.rightLeg, ref cur.rightLeg, ref delta.rightLeg);
            PhysStateData.DeltaState(ref ba.leftFoot, ref cur.leftFoot, ref delta.leftFoot);
            PhysStateData.DeltaState(ref ba.rightFoot, ref cur.rightFoot, ref delta.rightFoot);
        }

        public static void ReDletaState(ref CreatureStateData ba, ref CreatureStateData delta, ref CreatureStateData result )
        {
            PhysStateData.ReDeltaState(ref ba.core, ref delta.core, ref result.core);
            PhysStateData.ReDeltaState(ref ba.leftLeg, ref delta.leftLeg, ref result.leftLeg);
            PhysStateData.ReDeltaState(ref ba.rightLeg, ref delta.rightLeg, ref result.rightLeg);
            PhysStateData.ReDeltaState(ref ba.leftFoot, ref delta.leftFoot, ref result.leftFoot);
            PhysStateData.ReDeltaState(ref ba.rightFoot, ref delta.rightFoot, ref result.rightFoot);
        }

        /// <summary>
        /// The by-value delta is a local copy, so anything the part calls change through ref delta
        /// never reaches the caller's value.
        /// </summary>
        public static void ReDletaState(ref CreatureStateData ba, CreatureStateData delta, ref CreatureStateData result )
        {
            PhysStateData.ReDeltaState(ref ba.core, ref delta.core, ref result.core);
            PhysStateData.ReDeltaState(ref ba.leftLeg, ref delta.leftLeg, ref result.leftLeg);
            PhysStateData.ReDeltaState(ref ba.rightLeg, ref delta.rightLeg, ref result.rightLeg);
            PhysStateData.ReDeltaState(ref ba.leftFoot, ref delta.leftFoot, ref result.leftFoot);
            PhysStateData.ReDeltaState(ref ba.rightFoot, ref delta.rightFoot, ref result.rightFoot);
        }
    }
}
