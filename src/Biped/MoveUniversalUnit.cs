/*
 * Turns each limb's stick input into pull forces on the feet and core. Process first builds
 * camera- and surface-relative move directions, then by motion mode pulls or idles each foot (no
 * limb or one limb), or sets both pull directions and spins the core (two limbs), and ends with a
 * counter-balance force and a group acceleration. Each step stores its results on the limbs in
 * movePullDir and movePullForce, which later steps read, so the call order inside Process matters.
 */
namespace Biped
{
    using UnityEngine;

    public class MoveUniversalUnit : IMoveMotionUnit
    {
        [Header("Acc")]
        public float pullReachLandWallAccH = 8f;
        public float pullReachAirAccH = 8f;
        public float pullAllMoveLandWallAccH = 8f;
        public float pullAllMoveAirAccH = 8f;
        public float minPullTime;
        public float pullFootReachLandForce;
        public float pullFootReachWallForce;
        public float pullFootReachAirForce;
        [Header("Spin")]
        public float spinAirTorque;
        public float spinLandWallTorque;
        [Header("Balance Weight")]
        public float balanceCoreRatio = 0.1f;
        public float balanceLegRatio = 0.15f;
        public float balanceFootRatio = 0.3f;
        private Vector3 moveOrientation;
        public Vector3 moveNormal;
        private Vector3 leftMoveDir;
        private Vector3 rightMoveDir;

        /// <summary>
        /// CalculateLimbMoveDir must run first because MoveLimb and AllMove read moveDir; modes not
        /// listed skip the limb step but still reach AddBalance and AddAcc.
        /// </summary>
        public override void Process(Creature creature, MotionMode motionMode)
        {
            this.CalculateLimbMoveDir(creature);
            switch (motionMode)
            {
                case MotionMode.MM_ZERO:
                    this.IdleLimb(creature, creature.leftLimb);
                    this.IdleLimb(creature, creature.rightLimb);
                    this.AddFootForce(creature);
                    break;

                case MotionMode.MM_LEFT_LIMB:
                    this.MoveLimb(creature, creature.leftLimb);
                    this.IdleLimb(creature, creature.rightLimb);
                    this.AddFootForce(creature);
                    break;

                case MotionMode.MM_RIGHT_LIMB:
                    this.IdleLimb(creature, creature.leftLimb);
                    this.MoveLimb(creature, creature.rightLimb);
                    this.AddFootForce(creature);
                    break;

                case MotionMode.MM_TWO_LIMB:
                    // Two-limb mode calls no AddFootForce and AllMove does not set movePullForce,
                    // so AddBalance uses whatever force values the limbs already hold.
                    this.AllMove(creature);
                    this.SpinMove(creature);
                    break;

                default:
                    break;
            }
            this.AddBalance(creature);
            this.AddAcc(creature, motionMode);
        }

        public virtual void AddFootForce(Creature creature)
        {
            creature.ragdoll.leftFootPart.AddForce(creature.leftLimb.movePullDir.Value * creature.leftLimb.movePullForce, ForceMode.Force);
            creature.ragdoll.rightFootPart.AddForce(creature.rightLimb.movePullDir.Value * creature.rightLimb.movePullForce, ForceMode.Force);
        }

        public virtual void CalculateLimbMoveDir(Creature creature)
        {
            Vector3 cameraForward = creature.input.cameraForward;
            // Dropping the vertical part keeps camera pitch from tilting the input; the flattened
            // forward is then turned to the surface by surfaceTilt.
            cameraForward.y = 0f;
            cameraForward = cameraForward.normalized;
            Quaternion rotation = Quaternion.LookRotation(cameraForward);
            this.moveNormal = creature.runtimeState.attachDir;
            // On flat ground attachDir is up, this rotation is identity, and moveDir equals the
            // camera-relative flat direction.
            Quaternion surfaceTilt = Quaternion.FromToRotation(Vector3.up, this.moveNormal);
            Vector2 leftInputDir = creature.leftLimb.InputDir;
            Vector3 leftFlatDir = rotation * new Vector3(leftInputDir.x, 0f, leftInputDir.y);
            creature.leftLimb.moveDir = surfaceTilt * leftFlatDir;
            Vector2 rightInputDir = creature.rightLimb.InputDir;
            Vector3 rightFlatDir = rotation * new Vector3(rightInputDir.x, 0f, rightInputDir.y);
            creature.rightLimb.moveDir = surfaceTilt * rightFlatDir;
        }

        public virtual void IdleLimb(Creature creature, CreatureLimb limb)
        {
            float pullForce = 0f;
            Vector3 pullDir = Vector3.zero;
            // The pull stays zero unless the limb touches something and its first move timer
            // exceeds minPullTime, which defaults to 0.
            if ((limb.groundChecker.contactType != GroundCheckerContactType.NONE) && (limb.moveTimerList[0] > this.minPullTime))
            {
                this.FadeInIdleForce(limb, ref pullForce, ref pullDir);
            }
            limb.movePullForce = pullForce;
            limb.movePullDir.Value = pullDir;
        }

        /// <summary>
        /// Keeps the limb's current force and direction; for SWING the direction becomes the mean
        /// of all stored history entries, e.g. (1,0,0), (0,0,1) and (0,0,0) average to (1/3,0,1/3).
        /// </summary>
        public virtual void FadeInIdleForce(CreatureLimb limb, ref float pullForce, ref Vector3 pullDir)
        {
            pullForce = limb.movePullForce;
            pullDir = (Vector3) limb.movePullDir;
            if (limb.moveType == CreatureLimbMoveType.SWING)
            {
                pullDir = Vector3.zero;
                for (int i = 0; i < limb.movePullDir.Count; i++)
                {
                    pullDir += limb.movePullDir.IndexV(i);
                }
                pullDir /= (float) limb.movePullDir.Count;
            }
        }

        public virtual void MoveLimb(Creature creature, CreatureLimb limb)
        {
            if (creature.runtimeState.inAir)
            {
                limb.movePullForce = this.pullFootReachAirForce;
            }
            else
            {
                // t is the distance of the surface angle from 90°: floor (0°) gives t=90 and
                // factor 0, so land force; a vertical wall gives t=0 and factor 1, so wall force;
                // a ceiling (180°) gives land force again.
                float t = Mathf.Abs(Vector3.Angle(Vector3.up, this.moveNormal) - 90f);
                limb.movePullForce = Mathf.Lerp(this.pullFootReachLandForce, this.pullFootReachWallForce, Mathf.Clamp01(1f - (t / 90f)));
            }
            // Scaling by InputMag lets the pull direction's length carry stick strength into
            // balance and acceleration.
            limb.movePullDir.Value = limb.moveDir * limb.InputMag;
        }

        public virtual void AllMove(Creature creature)
        {
            creature.leftLimb.movePullDir.Value = creature.leftLimb.moveDir * creature.leftLimb.InputMag;
            creature.rightLimb.movePullDir.Value = creature.rightLimb.moveDir * creature.rightLimb.InputMag;
        }

        public void SpinMove(Creature creature)
        {
            bool inAir = creature.runtimeState.inAir;
            // f is positive only when the two pull directions point against each other; e.g.
            // opposite unit vectors give 1, while parallel or perpendicular ones give 0.
            float f = Mathf.Clamp01(-Vector3.Dot((Vector3) creature.leftLimb.movePullDir, (Vector3) creature.rightLimb.movePullDir));
            // The spin sign depends on whether the left pull points along or against the core's
            // forward, and the torque is always about world up.
            float spinSign = (Vector3.Dot(creature.ragdoll.corePart.transform.forward, (Vector3) creature.leftLimb.movePullDir) > 0f) ? 1f : -1f;
            Vector3 torque = ((inAir ? this.spinAirTorque : this.spinLandWallTorque) * f) * spinSign * Vector3.up;
            creature.ragdoll.corePart.AddTorque(torque, ForceMode.Force);
        }

        public void AddBalance(Creature creature)
        {
            // Every surface type except NORMAL; balance and acceleration are skipped whenever the
            // left limb is attached to any of them.
            PhysicsSurfaceMaterialType attachSurfaceType = ~PhysicsSurfaceMaterialType.NORMAL;
            if (((PhysicsSurfaceMaterialType) creature.leftLimb.attachSurfaceType & attachSurfaceType) != PhysicsSurfaceMaterialType.NONE)
            {
                return;
            }
            // The counter-force is the negated sum of both foot pulls scaled by balanceCoreRatio;
            // e.g. left force 10 along (1,0,0) and no right pull gives (-1,0,0) on group 0 with
            // the 0.1 default.
            Vector3 balanceForce = -((creature.leftLimb.movePullForce * creature.leftLimb.movePullDir.Value) + (creature.rightLimb.movePullForce * creature.rightLimb.movePullDir.Value));
            creature.localRagdoll.AddGroupForce(0, balanceForce * this.balanceCoreRatio, ForceMode.Force);
        }

        public virtual void AddAcc(Creature creature, MotionMode motionMode)
        {
            PhysicsSurfaceMaterialType attachSurfaceType = ~PhysicsSurfaceMaterialType.NORMAL;
            if (((PhysicsSurfaceMaterialType) creature.leftLimb.attachSurfaceType & attachSurfaceType) != PhysicsSurfaceMaterialType.NONE)
            {
                return;
            }
            // Sums longer than 1 are cut to unit length, e.g. (1,0,0)+(1,0,0) becomes (1,0,0),
            // while shorter sums keep their length so a partial stick gives partial acceleration.
            Vector3 inputAccDir = creature.leftLimb.movePullDir.Value + creature.rightLimb.movePullDir.Value;
            bool inAir = creature.runtimeState.inAir;
            if (inputAccDir.magnitude > 1f)
            {
                inputAccDir = inputAccDir.normalized;
            }
            float inputAccH = 0f;
            // MM_ZERO and any mode not listed leave inputAccH at 0, so no acceleration is added.
            switch (motionMode)
            {
                case MotionMode.MM_LEFT_LIMB:
                case MotionMode.MM_RIGHT_LIMB:
                    inputAccH = inAir ? this.pullReachAirAccH : this.pullReachLandWallAccH;
                    break;

                case MotionMode.MM_TWO_LIMB:
                    inputAccH = inAir ? this.pullAllMoveAirAccH : this.pullAllMoveLandWallAccH;
                    break;
            }
            // ForceMode.Acceleration ignores mass, so the same input accelerates the group equally
            // whatever it weighs.
            creature.localRagdoll.AddGroupForce(0, inputAccDir * inputAccH, ForceMode.Acceleration);
        }
    }
}
