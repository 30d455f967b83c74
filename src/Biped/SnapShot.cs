/*
 * Packs networked physics and component state into per-frame snapshots, diff-encodes them against
 * a base frame and rebuilds them. PhysStateData holds one rigid body's position, rotation, linear
 * and angular velocity as integer components and writes only the nonzero ones behind a bit mask.
 * DeQuantizePhysStateData holds the same values as Unity floats and moves them between the wire
 * form, rigidbodies and ragdoll parts; ShadowRagdoll stores four limbs relative to a core part. A
 * SnapShot owns one ComponentStateList per networked component type plus a fixed-slot
 * GComponentStateList, and allocates every INetState from its own per-type pools. DeltaSnapShot
 * keeps only the states that differ from a base snapshot, ReDeltaSnapShot rebuilds a full snapshot
 * from base plus delta, and both use each state's index to line entries up.
 */
using UnityEngine;
using Network = Biped;
using System;
using System.Collections.Generic;
using System.Threading;
namespace Biped
{
	/// <summary>
	/// Wire form of one rigid body's state. Every component is an int, so the delta and rebuild
	/// methods are exact integer subtraction and addition. Interpolate and the Rigidbody helpers
	/// convert through NetVector3.DeQuantize and NetQuaternion.Dequantize.
	/// </summary>
	[System.Serializable]
    public struct PhysStateData
    {
        public Network.NetVector3 postion;
        public Network.NetQuaternion rotation;
        public Network.NetVector3 lineVel;
        public Network.NetVector3 angularVel;
        public static PhysStateData def;
        /// <summary>
        /// Equal only when all four members compare equal, using the member types' own operators.
        /// </summary>
        public static bool operator ==(PhysStateData s1, PhysStateData s2)
        {
            return s1.postion == s2.postion && s2.rotation == s1.rotation && s1.lineVel == s2.lineVel && s1.angularVel == s2.angularVel;
        }
        /// <summary>
        /// Negation of ==: true as soon as any one of the four members differs.
        /// </summary>
        public static bool operator !=(PhysStateData s1, PhysStateData s2)
        {
            return s1.postion != s2.postion || s2.rotation != s1.rotation || s1.lineVel != s2.lineVel || s1.angularVel != s2.angularVel;
        }
        /// <summary>
        /// Restores the baseline that Decode starts from: zero vectors, and NetQuaternion.def for
        /// rotation.
        /// </summary>
        public void Reset()
        {
            postion = NetVector3.zero;
            lineVel = NetVector3.zero;
            rotation = NetQuaternion.def;
            angularVel = NetVector3.zero;
        }
        /// <summary>
        /// Tests bit id of the mask. Only ids 1 to 13 are used, so bit 0 never carries a field and
        /// the sign bit is never reached.
        /// </summary>
        private bool HasID(int flag, int id)
        {
            return (flag & (1 << id)) > 0;
        }
        private void ActiveID(ref int flag, int id)
        {
            flag = flag | (1 << id);
        }
        /// <summary>
        /// Reads the mask written by Encode, then one int per set bit, in the fixed order position
        /// xyz, rotation sel x y z, linear velocity xyz, angular velocity xyz. This order must stay
        /// identical to Encode's, or every later field shifts. Fields whose bit is clear keep what
        /// Reset gave them: zero for vectors and NetQuaternion.def's components for rotation.
        /// </summary>
        public void Decode(Network.ReadStream stream)
        {
            // Reset comes first because the reads below skip absent fields, which would otherwise
            // keep the previous decode's values.
            Reset();
            int next = 0;
            stream.ReadInt(ref next);
            if (HasID(next, 1))
            {
                stream.ReadInt(ref postion.x);
            }
            if (HasID(next, 2))
            {
                stream.ReadInt(ref postion.y);
            }
            if (HasID(next, 3))
            {
                stream.ReadInt(ref postion.z);
            }
            if (HasID(next, 4))
            {
                stream.ReadInt(ref rotation.sel);
            }
            if (HasID(next, 5))
            {
                stream.ReadInt(ref rotation.x);
            }
            if (HasID(next, 6))
            {
                stream.ReadInt(ref rotation.y);
            }
            if (HasID(next, 7))
            {
                stream.ReadInt(ref rotation.z);
            }

            if (HasID(next, 8))
            {
                stream.ReadInt(ref lineVel.x);
            }
            if (HasID(next, 9))
            {
                stream.ReadInt(ref lineVel.y);
            }
            if (HasID(next, 10))
            {
                stream.ReadInt(ref lineVel.z);
            }
            if (HasID(next, 11))
            {
                stream.ReadInt(ref angularVel.x);
            }
            if (HasID(next, 12))
            {
                stream.ReadInt(ref angularVel.y);
            }
            if (HasID(next, 13))
            {
                stream.ReadInt(ref angularVel.z);
            }
        }
        /// <summary>
        /// Builds the presence mask: bit n is set when the n-th field is nonzero. Example: if only
        /// postion.x = 5 and rotation.sel = 2 are nonzero, the mask is (1&lt;&lt;1)|(1&lt;&lt;4) =
        /// 18.
        /// </summary>
        private int GetFlag()
        {
            int flag = 0;
            if (postion.x != 0)
            {
                ActiveID(ref flag, 1);
            }
            if (postion.y != 0)
            {
                ActiveID(ref flag, 2);
            }
            if (postion.z != 0)
            {
                ActiveID(ref flag, 3);
            }
            if (rotation.sel != 0)
            {
                ActiveID(ref flag, 4);
            }
            if (rotation.x != 0)
            {
                ActiveID(ref flag, 5);
            }
            if (rotation.y != 0)
            {
                ActiveID(ref flag, 6);
            }
            if (rotation.z != 0)
            {
                ActiveID(ref flag, 7);
            }

            if (lineVel.x != 0)
            {
                ActiveID(ref flag, 8);
            }
            if (lineVel.y != 0)
            {
                ActiveID(ref flag, 9);
            }
            if (lineVel.z != 0)
            {
                ActiveID(ref flag, 10);
            }
            if (angularVel.x != 0)
            {
                ActiveID(ref flag, 11);
            }
            if (angularVel.y != 0)
            {
                ActiveID(ref flag, 12);
            }
            if (angularVel.z != 0)
            {
                ActiveID(ref flag, 13);
            }
            return flag;
        }
        /// <summary>
        /// Writes the mask, then only the flagged fields, so an all-zero state costs a single int.
        /// With the mask 18 from the GetFlag example, the stream gets 18, 5, 2. DeltaState yields
        /// zero for every component that did not change, and such components cost nothing here.
        /// </summary>
        public void Encode(WriteStream stream)
        {
            int flag = GetFlag();
            stream.WriteInt(flag);
            if (HasID(flag, 1))
            {
                stream.WriteInt(postion.x);
            }
            if (HasID(flag, 2))
            {
                stream.WriteInt(postion.y);
            }
            if (HasID(flag, 3))
            {
                stream.WriteInt(postion.z);
            }
            if (HasID(flag, 4))
            {
                stream.WriteInt(rotation.sel);
            }
            if (HasID(flag, 5))
            {
                stream.WriteInt(rotation.x);
            }
            if (HasID(flag, 6))
            {
                stream.WriteInt(rotation.y);
            }
            if (HasID(flag, 7))
            {
                stream.WriteInt(rotation.z);
            }

            if (HasID(flag, 8))
            {
                stream.WriteInt(lineVel.x);
            }
            if (HasID(flag, 9))
            {
                stream.WriteInt(lineVel.y);
            }
            if (HasID(flag, 10))
            {
                stream.WriteInt(lineVel.z);
            }
            if (HasID(flag, 11))
            {
                stream.WriteInt(angularVel.x);
            }
            if (HasID(flag, 12))
            {
                stream.WriteInt(angularVel.y);
            }
            if (HasID(flag, 13))
            {
                stream.WriteInt(angularVel.z);
            }

        }
        /// <summary>
        /// Blends two states for t from 0 (gives a) to 1 (gives b). Rotation uses spherical
        /// interpolation of the dequantized quaternions and is then requantized; position and both
        /// velocities use a straight linear mix. Example: t = 0.25 gives 0.75 of a plus 0.25 of b
        /// for each vector. output is built fresh, so nothing of its previous value survives.
        /// </summary>
        public static void Interpolate(ref PhysStateData a , ref PhysStateData b , out PhysStateData output , float t)
        {
            output = new PhysStateData();
            output.rotation = NetQuaternion.Quantize(Quaternion.Slerp(a.rotation.Dequantize(), b.rotation.Dequantize(), t));
            output.postion = new NetVector3( a.postion.DeQuantize() * (1.0f - t) + b.postion.DeQuantize() * t);
            output.lineVel = new NetVector3( a.lineVel.DeQuantize() * (1.0f - t) + b.lineVel.DeQuantize() * t);
            output.angularVel = new NetVector3(a.angularVel.DeQuantize() * (1.0f - t) + b.angularVel.DeQuantize() * t);
        }
        /// <summary>
        /// Reads absolute pose from the body's transform and linear velocity from the body. Angular
        /// velocity is captured only when withAngularVal is true; otherwise the quantized zero
        /// vector is stored.
        /// </summary>
        public static void GetState(Rigidbody body ,out PhysStateData e , bool withAngularVal =false ) {
            e.rotation = NetQuaternion.Quantize(body.transform.rotation);
            e.postion = new NetVector3( body.transform.position );
            e.lineVel = new NetVector3( body.velocity);
            if (withAngularVal)
            {
                e.angularVel = new NetVector3(body.angularVelocity);
            }
            else
            {
                e.angularVel = new NetVector3(Vector3.zero);
            }
        }
        /// <summary>
        /// Same capture, but position and linear velocity are stored as offsets from releaTo's
        /// dequantized values, while rotation and angular velocity stay absolute. Example: a body
        /// at (10,0,0) with releaTo at (8,0,0) stores the quantized (2,0,0). The matching
        /// ApplyState overload adds the same reference back.
        /// </summary>
        public static void GetState(Rigidbody body ,out PhysStateData e , ref PhysStateData releaTo , bool withAngularVal = false)
        {
            e = new PhysStateData();
            e.rotation = NetQuaternion.Quantize(body.transform.rotation);
            e.postion = new NetVector3(body.transform.position - releaTo.postion.DeQuantize());
            e.lineVel = new NetVector3(body.velocity - releaTo.lineVel.DeQuantize());
            if (withAngularVal)
            {
                e.angularVel = new NetVector3(body.angularVelocity);
            }
            else
            {
                e.angularVel = new NetVector3(Vector3.zero);
            }
        }
        /// <summary>
        /// Writes all four values through Rigidbody properties rather than the transform.
        /// </summary>
        public static void ApplyState(Rigidbody body , ref PhysStateData e )
        {
            body.rotation = e.rotation.Dequantize();
            body.position = e.postion.DeQuantize();
            body.velocity = e.lineVel.DeQuantize();
            body.angularVelocity = e.angularVel.DeQuantize();
        }
        /// <summary>
        /// Inverse of the relative GetState. releaTo must be the same reference state used on
        /// capture; otherwise position and velocity come out shifted by the difference between the
        /// two references.
        /// </summary>
        public static void ApplyState(Rigidbody body , ref PhysStateData e , ref PhysStateData releaTo)
        {
            body.rotation = e.rotation.Dequantize();
            body.position = e.postion.DeQuantize() + releaTo.postion.DeQuantize();
            body.velocity = e.lineVel.DeQuantize() + releaTo.lineVel.DeQuantize();
            body.angularVelocity = e.angularVel.DeQuantize();

        }
        /// <summary>
        /// Integer difference cur minus ba for each of the 13 quantized fields, including the
        /// rotation's sel, written into delta. Example: cur.postion.x 120 and ba.postion.x 100 give
        /// 20. ReDeltaState with the same base restores cur.
        /// </summary>
        public static void DeltaState(ref PhysStateData ba , ref PhysStateData cur , ref PhysStateData delta)
        {
            delta.postion.x = cur.postion.x - ba.postion.x;
            delta.postion.y = cur.postion.y - ba.postion.y;
            delta.postion.z = cur.postion.z - ba.postion.z;
            delta.rotation.x = cur.rotation.x - ba.rotation.x;
            delta.rotation.y = cur.rotation.y - ba.rotation.y;
            delta.rotation.z = cur.rotation.z - ba.rotation.z;
            delta.rotation.sel = cur.rotation.sel - ba.rotation.sel;

            delta.lineVel.x = cur.lineVel.x - ba.lineVel.x;
            delta.lineVel.y = cur.lineVel.y - ba.lineVel.y;
            delta.lineVel.z = cur.lineVel.z - ba.lineVel.z;
            delta.angularVel.x = cur.angularVel.x - ba.angularVel.x;
            delta.angularVel.y = cur.angularVel.y - ba.angularVel.y;
            delta.angularVel.z = cur.angularVel.z - ba.angularVel.z;
        }
        /// <summary>
        /// Same arithmetic as the ref overload, with both inputs passed as struct copies.
        /// </summary>
        public static void DeltaState(PhysStateData ba, PhysStateData cur, ref PhysStateData delta)
        {
            
            delta.postion.x = cur.postion.x - ba.postion.x;
            delta.postion.y = cur.postion.y - ba.postion.y;
            delta.postion.z = cur.postion.z - ba.postion.z;
            delta.rotation.x = cur.rotation.x - ba.rotation.x;
            delta.rotation.y = cur.rotation.y - ba.rotation.y;
            delta.rotation.z = cur.rotation.z - ba.rotation.z;
            delta.rotation.sel = cur.rotation.sel - ba.rotation.sel;

            delta.lineVel.x = cur.lineVel.x - ba.lineVel.x;
            delta.lineVel.y = cur.lineVel.y - ba.lineVel.y;
            delta.lineVel.z = cur.lineVel.z - ba.lineVel.z;
            delta.angularVel.x = cur.angularVel.x - ba.angularVel.x;
            delta.angularVel.y = cur.angularVel.y - ba.angularVel.y;
            delta.angularVel.z = cur.angularVel.z - ba.angularVel.z;
        }
        /// <summary>
        /// Undoes DeltaState by adding each delta component to the base. Example: delta 20 plus
        /// base 100 gives back 120. All of result's fields are overwritten.
        /// </summary>
        public static void ReDeltaState(PhysStateData ba, PhysStateData delta, ref PhysStateData result)
        {
            result.postion.x = delta.postion.x + ba.postion.x;
            result.postion.y = delta.postion.y + ba.postion.y;
            result.postion.z = delta.postion.z + ba.postion.z;
            result.rotation.x = delta.rotation.x + ba.rotation.x;
            result.rotation.y = delta.rotation.y + ba.rotation.y;
            result.rotation.z = delta.rotation.z + ba.rotation.z;
            result.rotation.sel = delta.rotation.sel + ba.rotation.sel;

            result.lineVel.x = delta.lineVel.x + ba.lineVel.x;
            result.lineVel.y = delta.lineVel.y + ba.lineVel.y;
            result.lineVel.z = delta.lineVel.z + ba.lineVel.z;
            result.angularVel.x = delta.angularVel.x + ba.angularVel.x;
            result.angularVel.y = delta.angularVel.y + ba.angularVel.y;
            result.angularVel.z = delta.angularVel.z + ba.angularVel.z;

        }
        /// <summary>
        /// Ref-parameter form of the same rebuild, so the two inputs are not copied.
        /// </summary>
        public static void ReDeltaState(ref PhysStateData ba, ref PhysStateData delta, ref PhysStateData result)
        {
            result.postion.x = delta.postion.x + ba.postion.x;
            result.postion.y = delta.postion.y + ba.postion.y;
            result.postion.z = delta.postion.z + ba.postion.z;
            result.rotation.x = delta.rotation.x + ba.rotation.x;
            result.rotation.y = delta.rotation.y + ba.rotation.y;
            result.rotation.z = delta.rotation.z + ba.rotation.z;
            result.rotation.sel = delta.rotation.sel + ba.rotation.sel;

            result.lineVel.x = delta.lineVel.x + ba.lineVel.x;
            result.lineVel.y = delta.lineVel.y + ba.lineVel.y;
            result.lineVel.z = delta.lineVel.z + ba.lineVel.z;
            result.angularVel.x = delta.angularVel.x + ba.angularVel.x;
            result.angularVel.y = delta.angularVel.y + ba.angularVel.y;
            result.angularVel.z = delta.angularVel.z + ba.angularVel.z;

        }

	};
    /// <summary>
    /// Float counterpart of PhysStateData, used as the live state of ragdoll parts. Its methods
    /// convert to and from the integer form, either absolute or relative to a reference state.
    /// </summary>
    public struct DeQuantizePhysStateData
    {
        public Vector3 position;
        public Vector3 velocity;
        public Quaternion rotation;
        public Vector3 angularVelocity;

        /// <summary>
        /// Rest state: zero position and velocities, and identity rotation. A default struct would
        /// instead carry an all-zero quaternion.
        /// </summary>
        public static DeQuantizePhysStateData def_ = new DeQuantizePhysStateData()
        {
            position = Vector3.zero,
            velocity = Vector3.zero,
            angularVelocity = Vector3.zero,
            rotation = Quaternion.identity,
        };

        /// <summary>
        /// Converts all four values to the wire form in absolute terms.
        /// </summary>
        public void Quantize(ref PhysStateData e)
        { 
            e.postion = new NetVector3(position);
            e.angularVel = new NetVector3(angularVelocity);
            e.rotation = NetQuaternion.Quantize(rotation);
            e.lineVel = new NetVector3(velocity);
        }
        /// <summary>
        /// Stores position and velocity relative to reTo's float values; rotation and angular
        /// velocity stay absolute. ShadowRagdoll passes the core part as reTo for each limb.
        /// </summary>
        public void Quantize(ref PhysStateData e , ref DeQuantizePhysStateData reTo)
        {
            e.postion = new NetVector3(position - reTo.position);
            e.angularVel = new NetVector3(angularVelocity);
            e.rotation = NetQuaternion.Quantize(rotation);
            e.lineVel = new NetVector3(velocity - reTo.velocity);
        }
        /// <summary>
        /// Converts back from the wire form in absolute terms, overwriting all four members.
        /// </summary>
        public void DeQuantize(ref PhysStateData e)
        {
            position = e.postion.DeQuantize();
            velocity = e.lineVel.DeQuantize();
            rotation = e.rotation.Dequantize();
            angularVelocity = e.angularVel.DeQuantize();
        }
        /// <summary>
        /// Inverse of the relative Quantize: adds reTo's position and velocity back. reTo must
        /// already hold the values it had when the data was quantized.
        /// </summary>
        public void DeQuantize(ref PhysStateData e, ref DeQuantizePhysStateData reTo)
        {
            position = e.postion.DeQuantize() + reTo.position;
            velocity = e.lineVel.DeQuantize() + reTo.velocity;
            rotation = e.rotation.Dequantize();
            angularVelocity = e.angularVel.DeQuantize();
        }
        /// <summary>
        /// Takes the body's current values from Rigidbody rather than Transform.
        /// </summary>
        public void CopyFrom(Rigidbody rigidbody)
        {
            position = rigidbody.position;
            rotation = rigidbody.rotation;
            velocity = rigidbody.velocity;
            angularVelocity = rigidbody.angularVelocity;
        }
        /// <summary>
        /// Pushes this state onto the part's body and stores a copy of it as the part's state_.
        /// Velocities are written only while the body is still non-kinematic. The body is then made
        /// kinematic, so unless other code clears that flag, later calls set the pose only and skip
        /// the velocity writes. RecordPhyState runs after state_ and the kinematic flag are
        /// updated.
        /// </summary>
        public void Assign(RagdollPart part)
        {
            part.rigidbody.position = position;
            part.rigidbody.rotation = rotation;
            if(!part.rigidbody.isKinematic)
            {
                part.rigidbody.velocity = velocity;
                part.rigidbody.angularVelocity = angularVelocity;
            }
            part.state_ = this;
            part.rigidbody.isKinematic = true;
            part.RecordPhyState();
        }
        public void LerpAssign(RagdollPart part, float mix1  , float mix2)
        {
            // Moves the part's stored state toward this one. mix1 weights position and both
            // velocities, mix2 weights rotation; 0 keeps the stored value and 1 takes this one.
            // Example: stored x 0, target x 2 and mix1 0.5 give 1. The blended state is then
            // applied through Assign.
            part.state_.position = Vector3.Lerp(part.state_.position, position ,mix1);
            part.state_.rotation = Quaternion.Lerp(part.state_.rotation, rotation , mix2);
            part.state_.velocity = Vector3.Lerp(part.state_.velocity, velocity , mix1);
            part.state_.angularVelocity = Vector3.Lerp(part.state_.angularVelocity, angularVelocity, mix1);
            part.state_.Assign(part);
        }
        /// <summary>
        /// Like the relative DeQuantize above, but the reference is a quantized state, whose
        /// position and velocity are dequantized here before being added.
        /// </summary>
        public void DeQuantize(ref PhysStateData e, ref PhysStateData releaTo)
        {
            rotation = e.rotation.Dequantize();
            position = e.postion.DeQuantize() + releaTo.postion.DeQuantize();
            velocity = e.lineVel.DeQuantize() + releaTo.lineVel.DeQuantize();
            angularVelocity = e.angularVel.DeQuantize();
        }
    }
    /// <summary>
    /// Float copy of a five-part ragdoll: core, two legs and two feet. On the wire the core is
    /// absolute, and each limb's position and velocity are relative to the core, so the core must
    /// be converted before the limbs in both directions. Ragdoll.partList must hold at least five
    /// parts in the order core, left leg, left foot, right leg, right foot.
    /// </summary>
    public class ShadowRagdoll
    {
        public DeQuantizePhysStateData core;
        public DeQuantizePhysStateData leftLeg;
        public DeQuantizePhysStateData leftFoot;
        public DeQuantizePhysStateData rightLeg;
        public DeQuantizePhysStateData rightFoot;
        public void ApplyState(ref CreatureStateData state)
        {
            // Core goes first because the four limb calls below read core as their reference.
            core.DeQuantize(ref state.core);
            leftLeg.DeQuantize(ref state.leftLeg , ref core);
            rightLeg.DeQuantize(ref state.rightLeg, ref core);
            leftFoot.DeQuantize(ref state.leftFoot, ref core);
            rightFoot.DeQuantize(ref state.rightFoot, ref core);

        }
        public void CaptureState(ref CreatureStateData state)
        {
            // Core is quantized first, and the limbs then use core's float values as their
            // reference, so core must already hold the current state, for example from CopyFrom.
            core.Quantize(ref state.core);
            leftLeg.Quantize(ref state.leftLeg, ref core);
            rightLeg.Quantize(ref state.rightLeg, ref core);
            leftFoot.Quantize(ref state.leftFoot, ref core);
            rightFoot.Quantize(ref state.rightFoot, ref core);
        }
        public void CopyFrom(Ragdoll ragdoll)
        {
            // Copies each part's stored state_ value, not its live rigidbody, following the fixed
            // part order.
            core = ragdoll.partList[0].state_;
            leftLeg = ragdoll.partList[1].state_;
            leftFoot = ragdoll.partList[2].state_;
            rightLeg = ragdoll.partList[3].state_;
            rightFoot = ragdoll.partList[4].state_;
        }
        public void Assign(Ragdoll ragdoll)
        {
            // Each part takes the stored pose and becomes kinematic, as done by
            // DeQuantizePhysStateData.Assign.
            core.Assign(ragdoll.partList[0]);
            leftLeg.Assign(ragdoll.partList[1]);
            leftFoot.Assign(ragdoll.partList[2]);
            rightLeg.Assign(ragdoll.partList[3]);
            rightFoot.Assign(ragdoll.partList[4]);
        }
        public void LerpAssign(Ragdoll ragdoll , float mix1, float mix2)
        {
            // Blends each live part toward this shadow pose, then applies the result.
            core.LerpAssign(ragdoll.partList[0], mix1, mix2);
            leftLeg.LerpAssign(ragdoll.partList[1], mix1, mix2);
            leftFoot.LerpAssign(ragdoll.partList[2], mix1, mix2);
            rightLeg.LerpAssign(ragdoll.partList[3], mix1, mix2);
            rightFoot.LerpAssign(ragdoll.partList[4], mix1, mix2);
        }

    }
    /// <summary>
    /// Network states of one entity component type within a snapshot, one INetState per entry, each
    /// carrying its index through Idx. Update and ReDelta use that index as the list position, so
    /// in a full list the two must agree. In a delta list only changed states appear, and the index
    /// says which full-list entry each one replaces. New states come from snap_'s pool for
    /// statusType_.
    /// </summary>
    public class ComponentStateList
    {
        /// <summary>
        /// Capacity starts at 128 entries; the list still grows past that.
        /// </summary>
        public List<INetState> states = new List<INetState>(128);
        public EntityComponentType component = EntityComponentType.ECT_NULL;
        public StatusType statusType_;
        public SnapShot snap_;
        /// <summary>
        /// Resets each state before dropping the references.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < states.Count; i++)
            {
                states[i].Reset();
            }
            states.Clear();
        }
        /// <summary>
        /// Wire layout: the count, then for each state its index followed by its own encoding.
        /// Decode reads the same layout.
        /// </summary>
        public void Encode(Network.WriteStream stream)
        {
            stream.WriteInt(states.Count);
            for (int i = 0; i < states.Count; i++)
            {
                stream.WriteInt(states[i].Idx());
                states[i].Encode(stream);
            }
        }
        /// <summary>
        /// Each entry is decoded into a fresh state from the snapshot's pool for this list's status
        /// type and appended in stream order, keeping the index it was sent with. A negative index
        /// throws InvalidDataException before that entry is allocated.
        /// </summary>
        public void Decode(Network.ReadStream stream)
        {
            int len = 0;
            stream.ReadInt(ref len);
            int id = 0;
            for (int i = 0; i < len; i++)
            {
                stream.ReadInt(ref id);
                if (id < 0)
                {
                    throw new System.IO.InvalidDataException("state index out of range: " + id);
                }
                INetState state = snap_.AllocStatus(statusType_);
                state.Decode(stream);
                state.SetIdx(id);
                AppendState(state);
            }
        }
        /// <summary>
        /// Appends without checking the index, so the caller is responsible for position order.
        /// </summary>
        public void AppendState(INetState delta_)
        {
            states.Add(delta_);
        }
        /// <summary>
        /// Replaces the entry at the state's own index and resets the one it displaces. The index
        /// must already lie within the list.
        /// </summary>
        public void Update(INetState state)
        {
            states[state.Idx()].Reset();
            states[state.Idx()] = state;
        }
        /// <summary>
        /// Walks the base list and appends to target a delta state for each entry that differs from
        /// base, allocated from target's snapshot pools. Unchanged entries produce nothing, so
        /// target ends up holding only changes. Entries are matched by position, so this list must
        /// have at least as many entries as base_, in the same order.
        /// </summary>
        public void Delta(ComponentStateList base_, ComponentStateList target)
        {
            for (int i = 0; i < base_.states.Count; i++)
            {
                if (states[i] != null && states[i].HasDelta(base_.states[i]))
                {
                    INetState delta = states[i].TryDelta(base_.states[i], target.snap_);
                    target.AppendState(delta);
                }
            }
        }
        /// <summary>
        /// Rebuilds a full list in target from this base plus delta. First target gets a copy of
        /// every base state, so positions match; then each delta entry, found by its index,
        /// replaces that copy with the rebuilt state. Target must be empty on entry, which
        /// ReDeltaSnapShot ensures by resetting result.
        /// </summary>
        public void ReDelta(ComponentStateList delta, ComponentStateList target)
        {
            for (int i = 0; i < states.Count; i++)
            {
                target.AppendState(NetStateUtils.DumpCreate( states[i],target.snap_));
            }
            for (int i = 0; i < delta.states.Count; i++)
            {
                int idx = delta.states[i].Idx();
                // The index must address both the base entry and its copy in target. A bad index
                // from the wire throws instead of indexing out of range.
                if (idx < 0 || idx >= states.Count || idx >= target.states.Count)
                {
                    throw new System.IO.InvalidDataException("state index out of range: " + idx);
                }
                INetState curOne = states[idx].TryReDelta(delta.states[i], target.snap_);
                target.Update(curOne);
            }
        }
        /// <summary>
        /// Appends copies of other's states, allocated from this snapshot's pools. Existing entries
        /// are kept, so callers reset first.
        /// </summary>
        public void CopyFrom(ComponentStateList other)
        {
            for (int i = 0; i < other.states.Count; i++)
            {
                AppendState(NetStateUtils.DumpCreate(other.states[i], snap_));
            }
        }
        /// <summary>
        /// Overwrites existing states in place by index instead of allocating, so every index in
        /// changed must already exist here.
        /// </summary>
        public void ApplyChanged(ComponentStateList changed)
        {
            for (int i = 0; i < changed.states.Count; i++)
            {
                int idx = changed.states[i].Idx();
                if (idx < 0 || idx >= states.Count)
                {
                    throw new System.IO.InvalidDataException("state index out of range: " + idx);
                }
                states[idx].Assign(changed.states[i]);
            }
        }
    };
    /// <summary>
    /// Fixed-slot container for global states. It has 12 slots, each slot's status type is given by
    /// EntityNetState.gcomponentStatusMap, and null means the slot is absent. The slot number
    /// identifies each state, so no index is stored with it.
    /// </summary>
    public class GComponentStateList
    {
        public INetState[] states = new INetState[12];
        public SnapShot snap_;
        /// <summary>
        /// Resets and clears each occupied slot.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < states.Length; i++)
            {
                if (states[i] != null)
                {
                    states[i].Reset();
                    states[i] = null;
                }
            }
        }
        /// <summary>
        /// Number of occupied slots, which Encode writes as the entry count.
        /// </summary>
        int StateCount
        {
            get {
                int len = 0;
                for (int i = 0; i < states.Length; i++)
                {
                    if (states[i] != null)
                    {
                        len++;
                    }
                }
                return len;
            }
        }
        /// <summary>
        /// Writes the occupied count, then the slot number and encoding of each occupied slot, in
        /// ascending slot order.
        /// </summary>
        public void Encode(Network.WriteStream stream)
        {
            stream.WriteInt(StateCount);
            for (int i = 0; i < states.Length; i++)
            {
                if (states[i] != null)
                {
                    stream.WriteInt(i);
                    states[i].Encode(stream);
                }
            }
        }
        /// <summary>
        /// Each entry names its slot, which is checked against the array bounds, and is decoded
        /// into a fresh pooled state of that slot's type. If a slot is sent twice, the later entry
        /// is kept.
        /// </summary>
        public void Decode(Network.ReadStream stream)
        {
            int len = 0;
            stream.ReadInt(ref len);
            int id = 0;
            for (int i = 0; i < len; i++)
            {
                stream.ReadInt(ref id);
                if (id < 0 || id >= states.Length)
                {
                    throw new System.IO.InvalidDataException("global state index out of range: " + id);
                }
                INetState state = snap_.AllocStatus(EntityNetState.gcomponentStatusMap[id]);
                state.Decode(stream);
                states[id] = state;
            }
        }
        /// <summary>
        /// Fills result only at slots whose state differs from base and leaves every other result
        /// slot as it was, so result should arrive reset.
        /// </summary>
        public void Delta(GComponentStateList base_, GComponentStateList result)
        {
            for (int i = 0; i < states.Length; i++)
            {
                if(states[i] != null && states[i].HasDelta(base_.states[i]))
                {
                    INetState delta = states[i].TryDelta(base_.states[i], result.snap_);
                    result.states[i] = delta;
                }
            }
        }
        /// <summary>
        /// For each slot present in this base, rebuilds from the delta when the delta has that
        /// slot; otherwise copies the base state into result's pools. Slots that are empty in the
        /// base are not touched.
        /// </summary>
        public void ReDelta(GComponentStateList delta , GComponentStateList result)
        {
            for (int i = 0; i < states.Length; i++)
            {
                if (states[i] != null && delta.states[i] != null)
                {
                    result.states[i] = states[i].TryReDelta(delta.states[i], result.snap_);
                }
                else if(states[i] != null)
                {
                    result.states[i] = states[i].DumpCreate(result.snap_);
                }
            }
        } 
        /// <summary>
        /// Duplicates other's occupied slots into this snapshot's pools. Slots empty in other keep
        /// their current content.
        /// </summary>
        public void CopyFrom(GComponentStateList other)
        {
            for (int i = 0; i < other.states.Length; i++)
            {
                if (other.states[i] != null)
                {
                    states[i] = other.states[i].DumpCreate(this.snap_);
                }
            }
        }
        /// <summary>
        /// Copies slot by slot in place, so each slot occupied in other must already be occupied
        /// here.
        /// </summary>
        public void Assign(GComponentStateList other)
        {
            for (int i = 0; i < other.states.Length; i++)
            {
                if (other.states[i] != null)
                {
                    states[i].Assign(other.states[i]);
                }
            }
        }
    };
    /// <summary>
    /// One network frame. It holds frame numbers and timing, one ComponentStateList per networked
    /// component type in the order of ECS.entityNetStatusComponentList, a global slot list, and the
    /// per-type pools from which all of its states are allocated.
    /// </summary>
    public class SnapShot
    {
        public int GameIdx;
        public int UniqueID;

        // 当前帧时间
        public int svrframe;
        /// <summary>
        /// The frame this snapshot's delta refers to; it is carried through delta, rebuild, copy
        /// and Encode.
        /// </summary>
        public int baseframe;

        public float avatarTimeOffset;
        /// <summary>
        /// recvTime and prevframe are not written by Encode or read by Decode.
        /// </summary>
        public int recvTime;
        public int prevframe;

        public float inputTime;

        /// <summary>
        /// Counter shared by all snapshots for UniqueID. It is incremented atomically, so snapshots
        /// built on different threads get distinct IDs. The first snapshot gets 2, because
        /// Increment returns the raised value.
        /// </summary>
        public  static int nextUniqueID = 1;
        
        public ComponentStateList[] allComponentState;
        /// <summary>
        /// Number of component lists holding at least one state, which Encode writes before the
        /// list entries.
        /// </summary>
        public int StatusListCount
        {
            get
            {
                int result = 0;
                for (int i = 0; i < allComponentState.Length; i++)
                {
                    if (allComponentState[i].states.Count > 0)
                    {
                        result++;
                    }
                }
                return result;
            }
        }
        public GComponentStateList globalCompontState = new GComponentStateList();
        /// <summary>
        /// One pool per StatusType value, indexed by the enum's int value.
        /// </summary>
        public StatePool[] statePool = new StatePool[(int)StatusType.Max];
        public Stack<EntityNetState> entityPool = new Stack<EntityNetState>();
        /// <summary>
        /// Pools are created first, so AllocStatus works even without component lists. If
        /// ECS.entityNetStatusComponentList is null, the constructor returns with allComponentState
        /// null and the global list's snap_ unset.
        /// </summary>
        public SnapShot()
        {
            UniqueID = Interlocked.Increment(ref nextUniqueID);
            for (int i = 0; i < statePool.Length; i++)
            {
                statePool[i] = new StatePool((StatusType)i);
            }
            if (ECS.entityNetStatusComponentList == null)
            {
                return;
            }
            allComponentState = new ComponentStateList[ECS.entityNetStatusComponentList.Length];
            for (int i = 0; i < allComponentState.Length; i++)
            {
                EntityComponentType type_ = ECS.entityNetStatusComponentList[i];
                allComponentState[i] = new ComponentStateList();
                // The component's status type chooses which pool Decode allocates from for this
                // list.
                allComponentState[i].statusType_ = EntityNetState.componentStatusMap[(int)type_];
                allComponentState[i].component = type_;
                allComponentState[i].snap_ = this;
            }
            globalCompontState.snap_ = this;
        }
        /// <summary>
        /// Clears the frame and timing fields listed here plus GameIdx, then releases every state;
        /// baseframe and inputTime keep their values. A snapshot built without component lists only
        /// gets the field reset.
        /// </summary>
        public void Reset()
        {
            svrframe = 0;
            avatarTimeOffset = 0;
            recvTime = 0;
            prevframe = 0;
            GameIdx = 0;
            if (allComponentState == null)
            {
                return;
            }
            for (int i = 0; i < allComponentState.Length; i++)
            {
                allComponentState[i].Reset();
            }
            globalCompontState.Reset();
        }
        /// <summary>
        /// The header order svrframe, baseframe, GameIdx, avatarTimeOffset, inputTime must match
        /// Decode exactly, including the second argument of each float call. Only non-empty
        /// component lists are sent, each preceded by its position in allComponentState; the global
        /// list follows.
        /// </summary>
        public void Encode(Network.WriteStream stream)
        {
            stream.WriteInt(svrframe);
            stream.WriteInt(baseframe);
            stream.WriteInt(GameIdx);
            stream.WriteFloat(avatarTimeOffset, 1000);
            stream.WriteFloat(inputTime, 0);
            stream.WriteInt(StatusListCount);
            for (int i = 0; i < allComponentState.Length; i++)
            {
                if (allComponentState[i].states.Count > 0)
                {
                    stream.WriteInt(i);
                    allComponentState[i].Encode(stream);
                }
            }
            globalCompontState.Encode(stream);
        }
        public void Decode(Network.ReadStream stream)
        {
            stream.ReadInt(ref svrframe);
            stream.ReadInt(ref baseframe);
            stream.ReadInt(ref GameIdx);
            stream.ReadFloat(ref avatarTimeOffset, 1000);
            stream.ReadFloat(ref inputTime, 0);
            int len = 0;
            int idx = 0;
            stream.ReadInt(ref len);
            for (int i = 0; i < len; i++)
            {
                stream.ReadInt(ref idx);
                // A list index from the wire outside allComponentState throws rather than indexing
                // out of range.
                if (idx < 0 || idx >= allComponentState.Length)
                {
                    throw new System.IO.InvalidDataException("component index out of range: " + idx);
                }
                // Decode appends to the list, so a snapshot reused for decoding needs Reset first.
                allComponentState[idx].Decode(stream);
            }
            globalCompontState.Decode(stream);
            
        }
        /// <summary>
        /// Full copy of other. Reset comes first because the list copies append. States are
        /// duplicated through DumpCreate into this snapshot's pools.
        /// </summary>
        public void CopyFrom(SnapShot other)
        {
            Reset();
            GameIdx = other.GameIdx;
            svrframe = other.svrframe;
            baseframe = other.baseframe;
            recvTime = other.recvTime;
            inputTime = other.inputTime;

            globalCompontState.CopyFrom(other.globalCompontState);


            for (int i = 0; i < allComponentState.Length; i++)
            {
                allComponentState[i].CopyFrom(other.allComponentState[i]);
            }
          
        }
        /// <summary>
        /// Writes a changed snapshot's values into this snapshot's existing states in place, so
        /// every index or slot that changed refers to must already exist here.
        /// </summary>
        public void ApplyChange(SnapShot changed)
        {
            svrframe = changed.svrframe;
            baseframe = changed.baseframe;
            avatarTimeOffset = changed.avatarTimeOffset;
            GameIdx = changed.GameIdx;
            inputTime = changed.inputTime;
            for (int i = 0; i < allComponentState.Length; i++)
            {
                allComponentState[i].ApplyChanged(changed.allComponentState[i]);
            }
            globalCompontState.Assign(changed.globalCompontState);
        }
        /// <summary>
        /// Builds in delta the difference between cur_ and base_: header values come from cur_,
        /// then only the changed component and global states, allocated from delta's pools. All
        /// three snapshots must hold their component lists in the same order.
        /// </summary>
        public static void DeltaSnapShot(SnapShot base_, SnapShot cur_, ref SnapShot delta)
        {
            // Reset comes first because Delta appends and fills only changed slots.
            delta.Reset();

            delta.GameIdx = cur_.GameIdx;
            // 当前帧时间
            delta.svrframe = cur_.svrframe;
            delta.baseframe = cur_.baseframe;
            delta.recvTime = cur_.recvTime;
            delta.inputTime = cur_.inputTime;
            for (int i = 0; i < cur_.allComponentState.Length; i++)
            {
                cur_.allComponentState[i].Delta(base_.allComponentState[i] ,delta.allComponentState[i]);
            }
            cur_.globalCompontState.Delta(base_.globalCompontState, delta.globalCompontState);

        }
        /// <summary>
        /// Inverse of DeltaSnapShot: result becomes a full snapshot equal to base_ with delta's
        /// changes applied, with its header taken from delta.
        /// </summary>
        public static void ReDeltaSnapShot(SnapShot base_ , SnapShot delta , ref SnapShot result)
        {
            // Reset leaves result's lists empty, which ReDelta needs because it first copies every
            // base state into them.
            result.Reset();
            result.svrframe = delta.svrframe;
            result.baseframe = delta.baseframe;
            result.GameIdx = delta.GameIdx;
            result.recvTime = delta.recvTime;
            result.inputTime = delta.inputTime;

            base_.globalCompontState.ReDelta(delta.globalCompontState, result.globalCompontState);

            for (int i = 0; i < base_.allComponentState.Length; i++)
            {
                

                base_.allComponentState[i].ReDelta(delta.allComponentState[i] ,result.allComponentState[i]);
            }
        }
        /// <summary>
        /// Raises each status type's entry in statusCap to the largest component-list length in
        /// this snapshot, so calling it over several snapshots yields the maximum for each type.
        /// The status types of all global slots are set to 500 unconditionally. statusCap must have
        /// an entry for every StatusType used.
        /// </summary>
        public void CalcCap(ref int[] statusCap)
        {
            for (int i = 0; i < allComponentState.Length; i++)
            {
                int cap = allComponentState[i].states.Count;
                if(statusCap[(int)allComponentState[i].statusType_] < cap)
                {
                    statusCap[(int)allComponentState[i].statusType_] = cap;
                }
            }
            for (int i = 0; i < globalCompontState.states.Length; i++)
            {
                StatusType status = EntityNetState.gcomponentStatusMap[i];
                statusCap[(int)status] = 500;
            }
        }
        /// <summary>
        /// Asks each pool to hold at least the count gathered by CalcCap. statusCap must not be
        /// longer than statePool.
        /// </summary>
        public void EnsureCap(int[] statusCap)
        {
            for (int i = 0; i < statusCap.Length; i++)
            {
                statePool[i].EnsureCap(statusCap[i]);
            }
        }
        /// <summary>
        /// Takes a state from the pool for this type and attaches it to this snapshot before
        /// returning it.
        /// </summary>
        public INetState AllocStatus(StatusType status)
        {
            INetState alloc = statePool[(int)status].Alloc();
            alloc.AttachTo(this);
            return alloc;
        }
        /// <summary>
        /// Pushes a state back onto its type's pool stack. type must be the type the state was
        /// allocated as.
        /// </summary>
        public void PoolBack(StatusType type, INetState state)
        {
            statePool[(int)type].pool.Push(state);
        }
    };

}
