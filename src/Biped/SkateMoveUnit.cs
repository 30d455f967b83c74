/*
 * Moves a creature by setting each limb's pull direction from its move direction and input
 * strength. The pull force depends on whether that limb is touching ground. AllMove computes both
 * limbs and then hands over to the inherited AddFootForce.
 */
using Biped;
using UnityEngine;

namespace Biped
{
    public class SkateMoveUnit : MoveUniversalUnit
    {
        public float pullFootSkateLandForce;

        public float pullFootSkateNonLandForce;

        public override void AllMove(Creature creature)
        {
            var rd = creature.localRagdoll;

            // Both limbs must be set before AddFootForce reads their pull values.
            CalculateSkateFootForce(creature.leftLimb);
            CalculateSkateFootForce(creature.rightLimb);
            AddFootForce(creature);
        }

        public void CalculateSkateFootForce(CreatureLimb limb)
        {
            // The direction's length follows the input magnitude. For example, an InputMag of 0.5
            // halves the pull vector.
            limb.movePullDir.Value = limb.moveDir * limb.InputMag;
            // Any contact type other than NONE counts as landed and selects the land force.
            if (limb.groundChecker.contactType != GroundCheckerContactType.NONE)
            {
                limb.movePullForce = this.pullFootSkateLandForce;
            }
            else
            {
                limb.movePullForce = this.pullFootSkateNonLandForce;
            }
        }
    }
}
