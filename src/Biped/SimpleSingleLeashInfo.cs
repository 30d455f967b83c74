/*
 * Holds the mutable per-leash data for a single leash: the owning creature with its status, rope
 * end and motion; the sensed attach points with their angles; the current connect point and its
 * ticks; and the swing quantities. It has no logic of its own. SimpleSingleLeashEffect reads its
 * creature, connect point and swing fields such as swingTag, swingExtendRatio,
 * swingActorGravityRatio, swingVelocity and swingTangentDirection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class SimpleSingleLeashInfo
    {
        // Data
        public Creature creature;
        public CreatureStatus status;
        public SimpleRopeEnd end;
        public CreatureGoodMotion motion;

        // Sense
        public List<SimpleSingleLeashPoint> sensePointList = new List<SimpleSingleLeashPoint>();
        public List<float> senseAngleList = new List<float>();

        // Connect
        public SimpleSingleLeashPoint connectPoint = null;
        public Vector3 connectPointPositionRecord = Vector3.zero;

        public int connectTick = 0;
        public int detachTick = 0;

        public float detachBoostForce = 0f;
        public Vector3 detachBoostVector = Vector3.zero;

        public bool landTag = false;
        public bool motionTag = false;
        public float stickShiftAccumulationRatio = 0f;

        public float swingActorGravityRatio = 0f;
        public float swingSupporterGravityRatio = 0f;
        public float swingExtendRatio = 0f;
        public float swingHeightRatio = 0f;

        public float swingInputRatioTarget = 0f;
        public float swingInputRatio = 0f;

        // Swing
        public bool swingTag = false;

        public Vector3 swingGap = Vector3.zero;
        public Vector3 swingVelocity = Vector3.zero;
        public Vector3 swingContactVelocity = Vector3.zero;
        public Vector3 swingHorizontalDirection = Vector3.zero;
        public Vector3 swingHorizontalForce = Vector3.zero;
        public float swingHorizontalSign = 0f;
        public int swingHorizontalSignChangeTick = 0;

        public Vector3 swingTangentPositionTarget = Vector3.zero;
        public Vector3 swingTangentPositionGap = Vector3.zero;
        public Vector3 swingTangentDirection = Vector3.zero;
        public Vector3 swingTangentStringForce = Vector3.zero;
        public Vector3 swingTangentVelocityTarget = Vector3.zero;
        public Vector3 swingTangentVelocityGap = Vector3.zero;
        public Vector3 swingTangentDampForce = Vector3.zero;
    }
}
