/*
 * Walk settings and per-stride state for CreatureSimpleAI's stride planner. The fields cover
 * navmesh use, arrival ranges, stride geometry and wait times, and the current stride point and
 * limb.
 */
using UnityEngine;

namespace Biped {
    public class CreatureSimpleWalkAI {
        private bool maskcalc = false;
        private LayerMask default_;
        /// <summary>
        /// The layer mask is looked up once, on first read, and cached.
        /// </summary>
        public LayerMask navDestinationLandRaycastMask {
            get {
                if (!maskcalc) {
                    default_ = (LayerMask)LayerMask.GetMask("Default");
                    maskcalc = true;
                }
                return default_;
            }
        }

        public bool navSafeTag = true;
        public bool navPathTag = true;
        public float navDestinationLandRaycastDistance = 4.0f;
        public bool navDestinationLandRaycastHitTag = false;
        public RaycastHit navDestinationLandRaycastHit;

        public float walkDestinationRange = 0.1f;
        public bool walkDestinationReachTag = false;

        public float strideStepDestinationRange = 0.1f;
        public bool strideStepDestinationReachTag = false;

        public float strideWidth = 0.25f;
        public float strideLength = 0.4f;
        /// <summary>
        /// Diagonal of width and length: sqrt(0.25² + 0.4²) ≈ 0.472 with the defaults.
        /// </summary>
        public float strideDistanceMax {
            get {
                return Mathf.Sqrt(Mathf.Pow(strideWidth, 2.0f) + Mathf.Pow(strideLength, 2.0f));
            }
        }
        public float strideDistanceMin {
            get {
                return strideWidth;
            }
        }
        public int strideFrameMin = 12;
        public int strideFrameMax = 48;

        public Vector3 walkDestination = Vector3.zero;
        /// <summary>
        /// LIMB_NUM lets either limb take the final step, while an index from 0 up to LIMB_NUM - 1
        /// requires that limb.
        /// </summary>
        public int walkDestinationStepIndex = CreatureGoodMotion.LIMB_NUM;
        public Vector3 strideStepDestination = Vector3.zero;

        public int strideStepLimbIndexRuntime = 0;
        /// <summary>
        /// Counts ticks since the last stride was planned, and is reset when a new one is
        /// committed.
        /// </summary>
        public int strideFrameRuntime = 0;

        public CreatureSimpleWalkAI() { }
    }
}
