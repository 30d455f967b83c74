/*
 * Applies per-voxel buoyancy and quadratic fluid drag to each BouyancyBody that is active in the
 * area of interest, on the side with game authority; without authority, bodies only get their
 * one-time setup. Setup splits the Rigidbody mass over the body's voxels. After that, each voxel
 * that is due casts a ray down onto the Fluid layer, turns the hit depth into a 0..1 submerged
 * ratio and pushes up at its own position. The voxel ratios, fluid velocities and hit normals are
 * averaged into body-wide values, which scale the drag forces and torque. Work is spread over
 * ticks by modulo checks on the tick ID plus each body's and voxel's index.
 */
using System.Linq;
using UnityEngine;

namespace Biped
{
    public class BouyancySystem : EntityLogicSystem
    {
        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_BouyancySystem;
        }

        public override void Init(ECS _ecs)
        {
            base.Init(_ecs);
            // Fluid detection only sees colliders on the layer named Fluid, and the raycasts below
            // also ignore trigger colliders.
            fluidLayerMask = LayerMask.GetMask("Fluid");
            // This is the ray length in world units. It also sets how far above a voxel each ray
            // starts, so it limits how deep a voxel can be and still find the surface.
            fluidRaycastDistance = 8f;
        }


        public override void Tick(int tickID)
        {
            // With game authority, setup and forces both run. Otherwise bodies are only
            // initialized so their derived fields exist, and no force is applied here.
            if (EntitySystem.gameAuthority)
            {
                ServerTick();
            }
            else
            {
                ClientTick();
            }
        }

        private void ServerTick()
        {
            // executionCount is the body's index among the active bodies in this tick. It offsets
            // the modulo checks so that different bodies refresh on different ticks.
            executionCount = 0;
            ECS.EntityComponentIterator itor = ECS.Current.GetComponentIterator(EntityComponentType.ECT_BouyancyBody);
            while (itor.MoveNext())
            {
                if (itor.Current.aoiActive)
                {
                    var body = itor.Current as BouyancyBody;
                    InitializeFixedUpdate(body, executionCount);
                    TotalFixedUpdate(body, executionCount);
                    executionCount++;
                }
            }
        }

        private void ClientTick()
        {
            executionCount = 0;
            ECS.EntityComponentIterator itor = ECS.Current.GetComponentIterator(EntityComponentType.ECT_BouyancyBody);
            while (itor.MoveNext())
            {
                if (itor.Current.aoiActive)
                {
                    var body = itor.Current as BouyancyBody;
                    InitializeFixedUpdate(body, executionCount);
                    executionCount++;
                }
            }
        }

        /// <summary>
        /// Runs once per body, guarded by initializeTag. It splits the Rigidbody mass over the
        /// voxels by weight: mass 10 with weights 1, 1 and 2 gives voxel masses 2.5, 2.5 and 5.
        /// Each voxel volume is that mass divided by the body density. It expects a non-empty voxel
        /// list with a positive total weight; otherwise the divisions give infinite or NaN values.
        /// </summary>
        private void InitializeFixedUpdate(BouyancyBody bB, int eC)
        {
            if (bB.initializeTag)
            {
                return;
            }
            bB.initializeTag = true;
            // initializeIndex takes the system-wide count of bodies initialized so far. That count
            // is never reset in this class.
            bB.initializeIndex = initializeCount;
            bB.rig = bB.GetComponent<Rigidbody>();
            float totalWeight = 0.0f;
            for (int i = 0; i < bB.voxelList.Count; i++)
            {
                totalWeight += bB.voxelList[i].weight;
            }
            for (int i = 0; i < bB.voxelList.Count; i++)
            {
                bB.voxelList[i].mass = bB.rig.mass * bB.voxelList[i].weight / totalWeight;
                bB.voxelList[i].volume = bB.voxelList[i].mass / bB.density;
                bB.voxelList[i].position = bB.rig.transform.TransformPoint(bB.voxelList[i].localPosition);
            }
            bB.mass = bB.rig.mass;
            // forceBase is the upward force per voxel per unit of fluid density, using an equal
            // mass/density share per voxel whatever the weights. Example: mass 10, 4 voxels,
            // density 0.5 and gravity (0,-9.81,0) give (0,49.05,0). In fluid of density 1, four
            // fully submerged voxels give 196.2 against a weight of 98.1, so the body rises.
            bB.forceBase = -Physics.gravity * bB.rig.mass / (bB.voxelList.Count * bB.density);
            bB.unitRatio = 1.0f / bB.voxelList.Count;
            bB.densityRatio = bB.density;
            initializeCount++;
        }

        /// <summary>
        /// Must run after InitializeFixedUpdate, because it reads rig, forceBase and unitRatio,
        /// which only setup assigns.
        /// </summary>
        private void TotalFixedUpdate(BouyancyBody bB, int eC)
        {
            if (!bB.initializeTag)
            {
                return;
            }
            // Rigidbody state is copied into the body only every optimizationInfoSyncFrameInterval
            // ticks. Between copies, the drag step below works from these cached values.
            if ((eC + TimeCounter.TickID) % bB.optimizationInfoSyncFrameInterval == 0)
            {
                bB.position = bB.rig.position;
                bB.rotation = bB.rig.rotation;
                bB.velocity = bB.rig.velocity;
                bB.angularVelocity = bB.rig.angularVelocity;
            }
            bB.submergeRatio = 0.0f;
            bB.submergeSpeed = Vector3.zero;
            bB.submergeDirection = Vector3.zero;
            for (int i = bB.voxelList.Count, j = 0; j < i; j++)
            {
                // Voxels are staggered across ticks. With a raycast interval of 3, voxel 0 of body
                // 0 updates on ticks 0, 3, 6 and voxel 1 on ticks 2, 5, 8. Voxels that are not due
                // keep last tick's ratio and fluid for the sums below.
                if ((eC + j + TimeCounter.TickID) % bB.optimizationFluidRaycastFrameInterval == 0)
                {
                    bB.voxelList[j].position = bB.transform.TransformPoint(bB.voxelList[j].localPosition);
                    // The ray starts fluidRaycastDistance minus half the voxel size above the
                    // voxel centre and travels fluidRaycastDistance along gravity, so it ends at
                    // the voxel's bottom edge. A Unity raycast does not report a collider it
                    // starts inside, so a hit needs the start point to be above the fluid surface.
                    if (Physics.Raycast(bB.voxelList[j].position - gravityDirection * (-bB.voxelList[j].size * 0.5f + fluidRaycastDistance), gravityDirection, out bB.voxelList[j].submergedRaycastHit, fluidRaycastDistance, fluidLayerMask, QueryTriggerInteraction.Ignore))
                    {
                        bB.voxelList[j].submergedFluid = bB.voxelList[j].submergedRaycastHit.collider.GetComponent<BouyancyFluid>();
                    }
                    else
                    {
                        bB.voxelList[j].submergedFluid = null;
                    }
                    if (bB.voxelList[j].submergedFluid)
                    {
                        // This is the depth of the surface above the voxel bottom, divided by the
                        // voxel size and clamped to 0..1. With distance 8 and size 1, a hit at 7.5
                        // puts the surface at the voxel centre, giving (8 - 7.5) / 1 = 0.5.
                        bB.voxelList[j].submergedRatio = Mathf.Clamp01((fluidRaycastDistance - bB.voxelList[j].submergedRaycastHit.distance) / bB.voxelList[j].size);
                        bB.voxelList[j].submergedForce = bB.forceBase * bB.voxelList[j].submergedFluid.density * bB.voxelList[j].submergedRatio;
                        // The force is multiplied by the raycast interval because it is applied
                        // only on the one tick per interval when this voxel is due. That keeps its
                        // average per tick equal to a force applied every tick.
                        bB.rig.AddForceAtPosition(bB.voxelList[j].submergedForce * bB.optimizationFluidRaycastFrameInterval, bB.voxelList[j].position);
                    }
                    else
                    {
                        bB.voxelList[j].submergedRatio = 0.0f;
                        bB.voxelList[j].submergedForce = Vector3.zero;
                    }
                }
                bB.submergeRatio += bB.voxelList[j].submergedRatio;
                bB.submergeSpeed += (bB.voxelList[j].submergedFluid ? bB.voxelList[j].submergedFluid.velocity : Vector3.zero);
                // The hit normals are summed into a mean surface direction. If they cancel out or
                // are all zero, the fallback below uses the direction opposite gravity.
                bB.submergeDirection += bB.voxelList[j].submergedRaycastHit.normal;
            }
            // unitRatio is 1 / voxel count, so this gives the mean submerged fraction. Four voxels
            // at 1, 1, 0.5 and 0 give 2.5 × 0.25 = 0.625.
            bB.submergeRatio *= bB.unitRatio;
            // Unlike the per-voxel ratio weighting in SubmergeFixedUpdate, the fluid speed here is
            // averaged unweighted.
            bB.submergeSpeed *= bB.unitRatio;
            bB.submergeDirection = (bB.submergeDirection == Vector3.zero ? -Physics.gravity.normalized : bB.submergeDirection.normalized);
            // Drag is recomputed only on info-sync ticks but applied every tick from the stored
            // values. Each term opposes the velocity relative to the mean fluid velocity, grows
            // with that speed squared, and scales with mass and submerged fraction. Its magnitude
            // is capped by a per-mass limit. Example: horizontalDrag 0.5, mass 10, fraction 0.5
            // and a relative horizontal speed of 2 give 10, unless the cap is lower.
            if ((eC + TimeCounter.TickID) % bB.optimizationInfoSyncFrameInterval == 0)
            {
                Vector3 hV = Vector3.ProjectOnPlane(bB.velocity - bB.submergeSpeed, gravityDirection);
                Vector3 vV = Vector3.Project(bB.velocity - bB.submergeSpeed, gravityDirection);
                bB.horizontalDragForce = Vector3.ClampMagnitude(-bB.horizontalDrag * bB.mass * bB.submergeRatio * hV.sqrMagnitude * hV.normalized, bB.maxVerticalDragAcc * bB.mass);
                bB.verticalDragForce = Vector3.ClampMagnitude(-bB.verticalDrag * bB.mass * bB.submergeRatio * vV.sqrMagnitude * vV.normalized, bB.maxVerticalDragAcc * bB.mass);
                bB.angularDragTorque = Vector3.ClampMagnitude(-bB.angularDrag * bB.mass * bB.submergeRatio * bB.angularVelocity.sqrMagnitude * bB.angularVelocity.normalized, bB.maxAngularDragAcc * bB.mass);
            }
            bB.rig.AddForce(bB.horizontalDragForce + bB.verticalDragForce);
            bB.rig.AddTorque(bB.angularDragTorque);
        }

        private void InfoFixedUpdate(BouyancyBody bB, int eC)
        {
            if (!bB.initializeTag)
            {
                return;
            }
            for (int i = 0; i < bB.voxelList.Count; i++)
            {
                if ((eC + i + TimeCounter.TickID) % bB.optimizationFluidRaycastFrameInterval == 0)
                {
                    bB.voxelList[i].position = bB.transform.TransformPoint(bB.voxelList[i].localPosition);
                }
            }
        }

        private void RaycastFixedUpdate(BouyancyBody bB, int eC)
        {
            if (!bB.initializeTag)
            {
                return;
            }
            Vector3 gD = Physics.gravity.normalized;
            for (int i = 0; i < bB.voxelList.Count; i++)
            {
                if ((eC + i + TimeCounter.TickID) % bB.optimizationFluidRaycastFrameInterval == 0)
                {
                    if (Physics.Raycast(bB.voxelList[i].position - gD * (-bB.voxelList[i].size * 0.5f + fluidRaycastDistance), gD, out bB.voxelList[i].submergedRaycastHit, fluidRaycastDistance, fluidLayerMask, QueryTriggerInteraction.Ignore))
                    {
                        bB.voxelList[i].submergedFluid = bB.voxelList[i].submergedRaycastHit.collider.GetComponent<BouyancyFluid>();
                    }
                    else
                    {
                        bB.voxelList[i].submergedFluid = null;
                    }
                }
            }
        }

        private void BouyancyFixedUpdate(BouyancyBody bB, int eC)
        {
            if (!bB.initializeTag)
            {
                return;
            }
            Vector3 force = -Physics.gravity * bB.mass / (bB.voxelList.Count * bB.density);
            for (int i = 0; i < bB.voxelList.Count; i++)
            {
                if ((eC + i + TimeCounter.TickID) % bB.optimizationFluidRaycastFrameInterval == 0)
                {
                    if (bB.voxelList[i].submergedFluid)
                    {
                        bB.voxelList[i].submergedRatio = Mathf.Clamp01((fluidRaycastDistance - bB.voxelList[i].submergedRaycastHit.distance) / bB.voxelList[i].size);
                        bB.voxelList[i].submergedForce = force * bB.voxelList[i].submergedFluid.density * bB.voxelList[i].submergedRatio;
                        bB.rig.AddForceAtPosition(bB.voxelList[i].submergedForce * bB.optimizationFluidRaycastFrameInterval, bB.voxelList[i].position);
                    }
                    else
                    {
                        bB.voxelList[i].submergedRatio = 0.0f;
                        bB.voxelList[i].submergedForce = Vector3.zero;
                    }
                }
            }
        }

        private void SubmergeFixedUpdate(BouyancyBody bB, int eC)
        {
            if (!bB.initializeTag)
            {
                return;
            }
            bB.submergeRatio = 0.0f;
            bB.submergeSpeed = Vector3.zero;
            bB.submergeDirection = Vector3.zero;
            float iVC = 1.0f / bB.voxelList.Count;
            for (int i = 0; i < bB.voxelList.Count; i++)
            {
                bB.submergeRatio += bB.voxelList[i].submergedRatio;
                bB.submergeSpeed += (bB.voxelList[i].submergedFluid ? bB.voxelList[i].submergedFluid.velocity * bB.voxelList[i].submergedRatio : Vector3.zero);
                bB.submergeDirection += bB.voxelList[i].submergedRaycastHit.normal;
            }
            bB.submergeRatio *= iVC;
            bB.submergeSpeed *= iVC;
            bB.submergeDirection = (bB.submergeDirection == Vector3.zero ? -Physics.gravity.normalized : bB.submergeDirection.normalized);
        }

        private void DragFixedUpdate(BouyancyBody bB, int eC)
        {
            if (!bB.initializeTag)
            {
                return;
            }
            Vector3 gD = Physics.gravity.normalized;
            Vector3 hV = Vector3.ProjectOnPlane(bB.velocity - bB.submergeSpeed, gD);
            Vector3 vV = Vector3.Project(bB.velocity - bB.submergeSpeed, gD);
            bB.horizontalDragForce = Vector3.ClampMagnitude(-bB.horizontalDrag * bB.mass * bB.submergeRatio * hV.sqrMagnitude * hV.normalized, bB.maxVerticalDragAcc * bB.mass);
            bB.verticalDragForce = Vector3.ClampMagnitude(-bB.verticalDrag * bB.mass * bB.submergeRatio * vV.sqrMagnitude * vV.normalized, bB.maxVerticalDragAcc * bB.mass);
            bB.angularDragTorque = Vector3.ClampMagnitude(-bB.angularDrag * bB.mass * bB.submergeRatio * bB.angularVelocity.sqrMagnitude * bB.angularVelocity.normalized, bB.maxAngularDragAcc * bB.mass);
            bB.rig.AddForce(bB.horizontalDragForce + bB.verticalDragForce);
            bB.rig.AddTorque(bB.angularDragTorque);
        }

        /// <summary>
        /// Counts the bodies this system has initialized. Its running value becomes each body's
        /// initializeIndex.
        /// </summary>
        [System.NonSerialized]
        public int initializeCount;

        [System.NonSerialized]
        public int executionCount;

        [System.NonSerialized]
        public LayerMask fluidLayerMask;

        /// <summary>
        /// Read once when the system object is constructed, so a later change to Physics.gravity
        /// does not reach the voxel rays or the drag split in TotalFixedUpdate.
        /// </summary>
        Vector3 gravityDirection = Physics.gravity.normalized;

        [System.NonSerialized]
        public float fluidRaycastDistance = 8f;
    }
}
