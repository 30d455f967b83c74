/*
 * Core-part motion state that extends the part motion with an averaged angular velocity and an
 * angular-speed ratio; its constructor only forwards to the base.
 */
using UnityEngine;

namespace Biped {
    public class CreatureCoreDefaultMotion : CreaturePartDefaultMotion {

        public Vector3 alignCoreAverageAngularVelocity = Vector3.zero;
        public float alignCoreAngularSpeedRatio;

        public CreatureCoreDefaultMotion(CreatureDefaultMotion cDM, RagdollPart rP, SkeletonPart sP) : base(cDM, rP, sP) {

        }
    }
}
