/*
 * Wraps one limb of a Creature, picked by limbIndex, as a view over the creature's per-limb arrays
 * plus references to physics components on that limb's ragdoll bodies. The ragdoll, input, attach
 * and motion properties re-read the creature's arrays at limbIndex on every access, so a limb
 * holds no copy of that state. The constructor looks up the collectors, checker, force controller
 * and sensors once from the leg and foot rigidbodies. Reset forwards to the stick and snap
 * components when they are present. Other code, such as the hint and handle components, reads
 * groundChecker, attach state and moveDir from here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class CreatureLimb {
        /// <summary>
        /// Must be assigned before any ragdoll, input, attach or motion property is read, since
        /// each of them dereferences it.
        /// </summary>
        public Creature creature;
        /// <summary>
        /// Index into every per-limb array on the creature and into Creature.ID_LEGS and ID_FEET.
        /// The constructor replaces the -1 default, and any property read while it is still -1
        /// would index out of range.
        /// </summary>
        public int limbIndex = -1;

        /// <summary>
        /// These four are fetched with GetComponent from the leg and foot rigidbodies in the
        /// constructor, and each stays null when its rigidbody lacks that component.
        /// </summary>
        public CollisionCollector legCollisionCollector;
        public CollisionCollector footCollisionCollector;
        public GroundChecker groundChecker;
        public ForceController attachForceController;

        /// <summary>
        /// Assigned only when the foot transform has a child with the matching name, so either may
        /// stay null.
        /// </summary>
        public TriggerCollector gravityTriggerCollector;
        public TriggerCollector attachTriggerCollector;

        public AreaSensor legSensor;
        public AreaSensor footSensor;

        public SimpleSingleLeash singleLeash;
        public SphereSensor sphereSensor;
        public Stickable stickable;
        public Snappable snappable;
        public CreatureLimbHandleable handleable;

        /// <summary>
        /// Looked up through limbIndex on every read; legPart and footPart below repeat the same
        /// lookup into creature.ragdoll.limbs.
        /// </summary>
        public CreatureLimbRagdoll ragdoll {
            get {
                return creature.ragdoll.limbs[limbIndex];
            }
        }
        public RagdollPart legPart {
            get {
                return creature.ragdoll.limbs[limbIndex].legPart;
            }
        }
        public RagdollPart footPart {
            get {
                return creature.ragdoll.limbs[limbIndex].footPart;
            }
        }

        public CreatureLimbInput input {
            get {
                return creature.input.limbs[limbIndex];
            }
        }
        public CreatureLimbGoodAttach attach {
            get {
                return creature.attach.limbs[limbIndex];
            }
        }
        public CreatureLimbGoodMotion motion {
            get {
                return creature.motion.limbs[limbIndex];
            }
        }

        public int legId {
            get {
                return Creature.ID_LEGS[limbIndex];
            }
        }
        public int footId {
            get {
                return Creature.ID_FEET[limbIndex];
            }
        }
        public Rigidbody legRig {
            get {
                return legPart.rigidbody;
            }
        }
        public Rigidbody footRig {
            get {
                return footPart.rigidbody;
            }
        }
        /// <summary>
        /// Stick direction and magnitude come straight from this limb's input info each time they
        /// are read.
        /// </summary>
        public Vector2 InputDir {
            get {
                return input.info.stickDir;
            }
        }
        public float InputMag {
            get {
                return input.info.stickMag;
            }
        }
        public bool InputButtonOne {
            get {
                return input.ButtonOnePress;
            }
        }

        /// <summary>
        /// CreatureLimbHandleable averages this value over every limb it holds to get its
        /// handleDir.
        /// </summary>
        public Vector3 moveDir = Vector3.zero;
        public HistoryProperty<CreatureLimbMoveType> moveType = new HistoryProperty<CreatureLimbMoveType>(4);
        /// <summary>
        /// Starts with two entries, both 0.
        /// </summary>
        public List<float> moveTimerList = new List<float>(new float[2]);
        public Vector3 moveLiftDir = Vector3.up;
        public float movePullForce;
        public HistoryProperty<Vector3> movePullDir = new HistoryProperty<Vector3>(4);

        public HistoryProperty<PhysicsSurfaceMaterialType> attachSurfaceType =
            new HistoryProperty<PhysicsSurfaceMaterialType>(4);
        public Vector3 attachWorldNormal = Vector3.up;
        public Vector3 attachLocalNormal = Vector3.up;

        /// <summary>
        /// creature and limbIndex are set first because the ragdoll property used on the following
        /// lines depends on both.
        /// </summary>
        public CreatureLimb(Creature c, int lI) {
            creature = c;
            limbIndex = lI;
            legCollisionCollector = ragdoll.legPart.rigidbody.GetComponent<CollisionCollector>();
            footCollisionCollector = ragdoll.footPart.rigidbody.GetComponent<CollisionCollector>();
            groundChecker = ragdoll.footPart.rigidbody.GetComponent<GroundChecker>();
            attachForceController = ragdoll.footPart.rigidbody.GetComponent<ForceController>();

            // Find runs twice for each child, once as an existence test and once to fetch the
            // component. A missing child leaves the collector null instead of throwing.
            if (ragdoll.footPart.transform.Find("GravityTrigger")) {
                gravityTriggerCollector = ragdoll.footPart.transform.Find("GravityTrigger").GetComponent<TriggerCollector>();
            }
            if (ragdoll.footPart.transform.Find("AttachTrigger")) {
                attachTriggerCollector = ragdoll.footPart.transform.Find("AttachTrigger").GetComponent<TriggerCollector>();
            }

            // legRig and footRig go through legPart and footPart, which read the same ragdoll
            // entry used above.
            legSensor = legRig.GetComponent<AreaSensor>();
            footSensor = footRig.GetComponent<AreaSensor>();
        }

        private void OldInit() {
            moveType = new HistoryProperty<CreatureLimbMoveType>(4);
            movePullDir = new HistoryProperty<Vector3>(4);
            attachSurfaceType = new HistoryProperty<PhysicsSurfaceMaterialType>(4);

            sphereSensor = footRig.GetComponent<SphereSensor>();
            stickable = footRig.GetComponent<Stickable>();
            snappable = footRig.GetComponent<Snappable>();

            if (snappable == null) {
                snappable = footRig.gameObject.AddComponent<Snappable>();
            }
            snappable.EnableSnappee(false);
        }
        private void OldFixedUpdate() {
            var surfaceType = PhysicsSurfaceMaterialType.NONE;
            attachWorldNormal = Vector3.up;
            attachLocalNormal = Vector3.up;

            moveType.Value = input.info.StickIsActive ? CreatureLimbMoveType.MOVE : CreatureLimbMoveType.NONE;

            if (stickable && stickable.InStick) {
                attachWorldNormal = stickable.contactNormal;
                attachLocalNormal = stickable.transform.worldToLocalMatrix.MultiplyVector(attachWorldNormal);
                surfaceType |= PhysicsSurfaceMaterialType.STICK;
            }

            if (snappable.InSnap) {
                attachWorldNormal = snappable.contactNormal;
                attachLocalNormal = snappable.transform.worldToLocalMatrix.MultiplyVector(attachWorldNormal);
                surfaceType |= PhysicsSurfaceMaterialType.SNAP;

                if (handleable == null) {
                    handleable = snappable.linkSnapper.gameObject.GetComponent<CreatureLimbHandleable>();
                    if (handleable == null) {
                        handleable = snappable.linkSnapper.gameObject.AddComponent<CreatureLimbHandleable>();
                    }
                    handleable.AddLimb(this);
                }
            } else {
                if (handleable != null) {
                    handleable.RemoveLimb(this);
                    handleable = null;
                }
            }

            if (groundChecker.contactType != GroundCheckerContactType.NONE) {
                surfaceType |= PhysicsSurfaceMaterialType.NORMAL;
            }

            attachSurfaceType.Value = surfaceType;
        }

        /// <summary>
        /// Each call is null-guarded, so Reset does nothing for a component that was never
        /// assigned.
        /// </summary>
        public void Reset() {
            if (stickable != null) stickable.Reset();
            if (snappable != null) snappable.Reset();
        }
    }
}
