/*
 * Builds a pose for a two-legged ragdoll without touching physics. Align takes five angles and a
 * facing direction and rotates the core and each leg and foot by rolling the world up axis about
 * the horizontal facing. It then pins one part at a given position and places every other part by
 * adding or subtracting world-space offsets taken from the live CreatureRagdoll's joint anchors,
 * so the chain stays joint-consistent whichever part is pinned. Draw shows the result as debug
 * lines. The CreatureRagdoll must already be initialised, since Align reads its four joint fields.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureRagdollSkeleton
    {
        public CreatureRagdoll ragdoll;

        public TransformInfo core;
        public CreatureRagdollLimbSkeleton leftLimb;
        public CreatureRagdollLimbSkeleton rightLimb;
        public CreatureRagdollLimbSkeleton[] limbs;

        /// <summary>
        /// Angles from the last Align call, in degrees, kept for later reading.
        /// </summary>
        public float coreAngle;
        public float leftLegAngle;
        public float rightLegAngle;
        public float leftFootAngle;
        public float rightFootAngle;

        public CreatureRagdollSkeleton(CreatureRagdoll creatureRagdoll)
        {
            ragdoll = creatureRagdoll;

            core = new TransformInfo();
            leftLimb = new CreatureRagdollLimbSkeleton();
            rightLimb = new CreatureRagdollLimbSkeleton();
            // Slot 0 is the left limb and slot 1 the right; Align and Draw index limbs this way.
            limbs = new CreatureRagdollLimbSkeleton[2] { leftLimb, rightLimb };
        }

        public void Align(int creaturePardId, Vector3 creaturePartPosition, Vector3 creatureDirection, float creatureCoreAngle, float creatureLeftLegAngle, float creatureRightLegAngle, float creatureLeftFootAngle, float creatureRightFootAngle)
        {
            coreAngle = creatureCoreAngle;
            leftLegAngle = creatureLeftLegAngle;
            rightLegAngle = creatureRightLegAngle;
            leftFootAngle = creatureLeftFootAngle;
            rightFootAngle = creatureRightFootAngle;

            Vector3 upAxis = Vector3.up;
            // The frame comes from world up and the facing: rightAxis = up × direction,
            // forwardAxis = right × up, so forward is the facing flattened onto the horizontal
            // plane; e.g. direction (1,0.5,0) gives right (0,0,-1) and forward (1,0,0). The
            // direction must not be vertical, as the cross product would be zero.
            Vector3 rightAxis = Vector3.Cross(upAxis, creatureDirection).normalized;
            Vector3 forwardAxis = Vector3.Cross(rightAxis, upAxis).normalized;

            // The value stays in degrees; each Sin and Cos call below applies Deg2Rad.
            float coreAngleRad = coreAngle;
            // Each part looks along forwardAxis with its up vector rolled about that axis to
            // up·cos(a) − right·sin(a): 0° keeps world up, 90° turns it to −rightAxis.
            core.rotation = Quaternion.LookRotation(forwardAxis, upAxis * Mathf.Cos(coreAngleRad * Mathf.Deg2Rad) + -rightAxis * Mathf.Sin(coreAngleRad * Mathf.Deg2Rad));
            limbs[0].leg.rotation = Quaternion.LookRotation(forwardAxis, upAxis * Mathf.Cos(creatureLeftLegAngle * Mathf.Deg2Rad) + -rightAxis * Mathf.Sin(creatureLeftLegAngle * Mathf.Deg2Rad));
            limbs[1].leg.rotation = Quaternion.LookRotation(forwardAxis, upAxis * Mathf.Cos(creatureRightLegAngle * Mathf.Deg2Rad) + -rightAxis * Mathf.Sin(creatureRightLegAngle * Mathf.Deg2Rad));
            limbs[0].foot.rotation = Quaternion.LookRotation(forwardAxis, upAxis * Mathf.Cos(creatureLeftFootAngle * Mathf.Deg2Rad) + -rightAxis * Mathf.Sin(creatureLeftFootAngle * Mathf.Deg2Rad));
            limbs[1].foot.rotation = Quaternion.LookRotation(forwardAxis, upAxis * Mathf.Cos(creatureRightFootAngle * Mathf.Deg2Rad) + -rightAxis * Mathf.Sin(creatureRightFootAngle * Mathf.Deg2Rad));

            // Each joint frame looks along its part's negative right axis and keeps the part's up,
            // so it is the part rotated a quarter turn about up.
            limbs[0].legToCoreJoint.rotation = Quaternion.LookRotation(-limbs[0].leg.right, limbs[0].leg.up);
            limbs[1].legToCoreJoint.rotation = Quaternion.LookRotation(-limbs[1].leg.right, limbs[1].leg.up);
            limbs[0].footToLegJoint.rotation = Quaternion.LookRotation(-limbs[0].foot.right, limbs[0].foot.up);
            limbs[1].footToLegJoint.rotation = Quaternion.LookRotation(-limbs[1].foot.right, limbs[1].foot.up);

            // Anchors are only rotated into world space, not translated, by MultiplyVector. A
            // connectedAnchor lives in the connected body's space, so it goes through the core or
            // leg frame and is negated; an anchor lives in the jointed body's space, so it goes
            // through the leg or foot frame.
            Vector3 shift1 = -core.localToWorldMatrix.MultiplyVector(ragdoll.leftLegToCoreJoint.connectedAnchor);
            Vector3 shift2 = limbs[0].leg.localToWorldMatrix.MultiplyVector(ragdoll.leftLegToCoreJoint.anchor);
            Vector3 shift3 = -limbs[0].leg.localToWorldMatrix.MultiplyVector(ragdoll.leftFootToLegJoint.connectedAnchor);
            Vector3 shift4 = limbs[0].foot.localToWorldMatrix.MultiplyVector(ragdoll.leftFootToLegJoint.anchor);

            Vector3 shift5 = -core.localToWorldMatrix.MultiplyVector(ragdoll.rightLegToCoreJoint.connectedAnchor);
            Vector3 shift6 = limbs[1].leg.localToWorldMatrix.MultiplyVector(ragdoll.rightLegToCoreJoint.anchor);
            Vector3 shift7 = -limbs[1].leg.localToWorldMatrix.MultiplyVector(ragdoll.rightFootToLegJoint.connectedAnchor);
            Vector3 shift8 = limbs[1].foot.localToWorldMatrix.MultiplyVector(ragdoll.rightFootToLegJoint.anchor);

            // Walking down from the core subtracts each shift; e.g. with the core unrotated and
            // connectedAnchor (0,-0.5,0), shift1 is (0,0.5,0) and the left leg joint lands 0.5
            // below the core position.
            if (creaturePardId == (int)ECreaturePartId.ECPI_CORE)
            {
                core.position = creaturePartPosition;
                limbs[0].legToCoreJoint.position = core.position - shift1;
                limbs[0].leg.position = limbs[0].legToCoreJoint.position - shift2;
                limbs[0].footToLegJoint.position = limbs[0].leg.position - shift3;
                limbs[0].foot.position = limbs[0].footToLegJoint.position - shift4;

                limbs[1].legToCoreJoint.position = core.position - shift5;
                limbs[1].leg.position = limbs[1].legToCoreJoint.position - shift6;
                limbs[1].footToLegJoint.position = limbs[1].leg.position - shift7;
                limbs[1].foot.position = limbs[1].footToLegJoint.position - shift8;
            }
            else if (creaturePardId == (int)ECreaturePartId.ECPI_LEFT_FOOT)
            {
                limbs[0].foot.position = creaturePartPosition;
                limbs[0].footToLegJoint.position = limbs[0].foot.position + shift4;
                limbs[0].leg.position = limbs[0].footToLegJoint.position + shift3;
                limbs[0].legToCoreJoint.position = limbs[0].leg.position + shift2;
                core.position = limbs[0].legToCoreJoint.position + shift1;

                limbs[1].legToCoreJoint.position = core.position - shift5;
                limbs[1].leg.position = limbs[1].legToCoreJoint.position - shift6;
                limbs[1].footToLegJoint.position = limbs[1].leg.position - shift7;
                limbs[1].foot.position = limbs[1].footToLegJoint.position - shift8;
            }
            else if (creaturePardId == (int)ECreaturePartId.ECPI_RIGHT_FOOT)
            {
                limbs[1].foot.position = creaturePartPosition;
                limbs[1].footToLegJoint.position = limbs[1].foot.position + shift8;
                limbs[1].leg.position = limbs[1].footToLegJoint.position + shift7;
                limbs[1].legToCoreJoint.position = limbs[1].leg.position + shift6;
                core.position = limbs[1].legToCoreJoint.position + shift5;

                limbs[0].legToCoreJoint.position = core.position - shift1;
                limbs[0].leg.position = limbs[0].legToCoreJoint.position - shift2;
                limbs[0].footToLegJoint.position = limbs[0].leg.position - shift3;
                limbs[0].foot.position = limbs[0].footToLegJoint.position - shift4;
            }
            else if (creaturePardId == (int)ECreaturePartId.ECPI_LEFT_LEG)
            {
                limbs[0].leg.position = creaturePartPosition;
                limbs[0].footToLegJoint.position = limbs[0].leg.position - shift3;
                limbs[0].foot.position = limbs[0].footToLegJoint.position - shift4;
                limbs[0].legToCoreJoint.position = limbs[0].leg.position + shift2;
                core.position = limbs[0].legToCoreJoint.position + shift1;

                limbs[1].legToCoreJoint.position = core.position - shift5;
                limbs[1].leg.position = limbs[1].legToCoreJoint.position - shift6;
                limbs[1].footToLegJoint.position = limbs[1].leg.position - shift7;
                limbs[1].foot.position = limbs[1].footToLegJoint.position - shift8;
            }
            else              // RIGHT_LEG
            {
                limbs[1].leg.position = creaturePartPosition;
                limbs[1].footToLegJoint.position = limbs[1].leg.position - shift7;
                limbs[1].foot.position = limbs[1].footToLegJoint.position - shift8;
                limbs[1].legToCoreJoint.position = limbs[1].leg.position + shift6;
                core.position = limbs[1].legToCoreJoint.position + shift5;

                limbs[0].legToCoreJoint.position = core.position - shift1;
                limbs[0].leg.position = limbs[0].legToCoreJoint.position - shift2;
                limbs[0].footToLegJoint.position = limbs[0].leg.position - shift3;
                limbs[0].foot.position = limbs[0].footToLegJoint.position - shift4;
            }
        }

        /// <summary>
        /// Draws core to each leg joint, leg joint to foot joint and foot joint to foot; the leg
        /// positions are not vertices of these lines. The lines last duration seconds, as with
        /// Debug.DrawLine.
        /// </summary>
        public void Draw(Color color, float duration)
        {
            Debug.DrawLine(core.position, limbs[0].legToCoreJoint.position, color, duration);
            Debug.DrawLine(core.position, limbs[1].legToCoreJoint.position, color, duration);
            Debug.DrawLine(limbs[0].legToCoreJoint.position, limbs[0].footToLegJoint.position, color, duration);
            Debug.DrawLine(limbs[1].legToCoreJoint.position, limbs[1].footToLegJoint.position, color, duration);
            Debug.DrawLine(limbs[0].footToLegJoint.position, limbs[0].foot.position, color, duration);
            Debug.DrawLine(limbs[1].footToLegJoint.position, limbs[1].foot.position, color, duration);
        }
    }

    /// <summary>
    /// Pose holder for one limb: the leg and foot plus the leg-to-core and foot-to-leg joint
    /// frames, all written by Align.
    /// </summary>
    public class CreatureRagdollLimbSkeleton
    {
        public TransformInfo leg = new TransformInfo();
        public TransformInfo foot = new TransformInfo();
        public TransformInfo legToCoreJoint = new TransformInfo();
        public TransformInfo footToLegJoint = new TransformInfo();
    }
}
