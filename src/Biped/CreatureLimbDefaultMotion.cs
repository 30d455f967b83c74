/*
 * Tracks one limb of a CreatureDefaultMotion, chosen by index into the motion's input, ragdoll and
 * skeleton limb arrays. OnFixedUpdate runs four steps in a fixed order: record history and read
 * the camera-relative stick, pick a state, cast a ray down from the foot, then update per-state
 * frame counters. attachPart starts null, so an active stick yields REACH until something assigns
 * it. CreaturePartDefaultMotion wraps a ragdoll/skeleton part pair with its lift, align and
 * friction values and the CreatureAttachable on its rigidbody.
 */
using UnityEngine;


namespace Biped
{
    public class CreatureLimbDefaultMotion
    {
        public CreatureDefaultMotion motion;
        public int limbIndex = -1;

        public CreatureLimbInput input;
        public CreatureLimbDefaultAttach attach;
        public CreatureLimbRagdoll ragdoll;
        public CreatureLimbSkeleton skeleton;

        public GroundChecker footGroundChecker;

        public CreaturePartDefaultMotion legPart;
        public CreaturePartDefaultMotion footPart;
        public CreaturePartDefaultMotion attachPart;

        public CreatureLimbDefaultMotionState state;

        /// <summary>
        /// historyStates[0] holds the previous frame's state, because it is written before the new
        /// state is chosen.
        /// </summary>
        public CreatureLimbDefaultMotionState[] historyStates = new CreatureLimbDefaultMotionState[3];

        /// <summary>
        /// Both arrays are indexed by (int)state; StateFixedUpdate can choose four states, matching
        /// the four slots.
        /// </summary>
        public int[] stateActivateFrames = new int[4];

        public int[] stateInactivateFrames = new int[4];

        public float inputStickRatio = 0f;
        public float inputStickCamMagnitude = 0f;
        public float[] inputStickHistoryRatios = new float[3];
        public Vector3 inputStickCamVector = Vector3.zero;
        public Vector3 inputStickCamDirection = Vector3.zero;

        public bool landRayCastHitTag = false;
        public float landRaycastDistance = 1f;
        public LayerMask landRaycastMask = LayerMask.GetMask(new string[] { "Default", "StaticScene" });
        public RaycastHit landRaycastHit;

        public float alignStickDeltaRatio;
        public float alignStickMagDeltaRatio;

        public CreatureLimbDefaultMotion(CreatureDefaultMotion cDM, int cLI)
        {
            motion = cDM;
            limbIndex = cLI;
            input = cDM.input.limbs[cLI];
            ragdoll = cDM.ragdoll.limbs[cLI];
            skeleton = cDM.skeleton.limbs[cLI];

            // GetComponent returns null when the foot rigidbody's object has no GroundChecker.
            footGroundChecker = this.ragdoll.footPart.rigidbody.GetComponent<GroundChecker>();

            legPart = new CreaturePartDefaultMotion(cDM, ragdoll.legPart, skeleton.legPart);
            footPart = new CreaturePartDefaultMotion(cDM, ragdoll.footPart, skeleton.footPart);
            attachPart = null;
        }

     
        public void OnFixedUpdate()
        {
            // TimeFixedUpdate must run after StateFixedUpdate, or the counters would follow last
            // frame's state.
            InputFixedUpdate();
            StateFixedUpdate();
            LandFixedUpdate();
            TimeFixedUpdate();
        }

        private void InputFixedUpdate()
        {
            for (int i = this.inputStickHistoryRatios.Length - 1; i > 0; i--)
            {
                this.inputStickHistoryRatios[i] = this.inputStickHistoryRatios[i - 1];
            }
            this.inputStickHistoryRatios[0] = this.inputStickRatio;

            Vector3 cameraForward = motion.input.cameraForward;
            // Only the camera's yaw is kept. When the camera points straight up or down the
            // projection is zero and identity is used, avoiding LookRotation on a zero vector.
            Quaternion inputStickCamRotation = Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized != Vector3.zero ? Quaternion.LookRotation(Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized, Vector3.up) : Quaternion.identity;

            // Dead-zone remap: a magnitude of 0.02 or less gives 0 and 1 gives 1. For example,
            // 0.51 gives (0.51 - 0.02) / 0.98 = 0.5.
            inputStickRatio = Mathf.Clamp01((input.info.stickMag - 0.02f) / 0.98f);

            // Stick x maps to world x and stick y to world z, then both are turned by the camera
            // yaw. The rotation keeps the length, so the magnitude equals the raw stick's; a zero
            // stick normalizes to zero.
            inputStickCamVector = inputStickCamRotation * new Vector3(input.info.stick.x, 0, input.info.stick.y);

            inputStickCamDirection = inputStickCamVector.normalized;
            inputStickCamMagnitude = inputStickCamVector.magnitude;
        }

        private void StateFixedUpdate()
        {
            for (int i = this.historyStates.Length - 1; i > 0; i--)
            {
                this.historyStates[i] = this.historyStates[i - 1];
            }
            this.historyStates[0] = state;

            // Checked in priority order: an inactive stick gives IDLE whatever is attached, then
            // no attach part gives REACH, then a passive attachable gives GRAB, otherwise FASTEN.
            if (!input.info.StickIsActive)
            {
                state = CreatureLimbDefaultMotionState.IDLE;
                return;
            }
            if (this.attachPart == null)
            {
                state = CreatureLimbDefaultMotionState.REACH;
                return;
            }
            if (this.attachPart.attachable.alignPassiveTag)
            {
                state = CreatureLimbDefaultMotionState.GRAB;
                return;
            }
            state = CreatureLimbDefaultMotionState.FASTEN;
        } 

        private void LandFixedUpdate()
        {
            // Casts from the foot straight down for landRaycastDistance, against Default and
            // StaticScene only and ignoring triggers. Read landRaycastHit only when the tag is
            // true.
            landRayCastHitTag = Physics.Raycast(ragdoll.footPart.position, Vector3.down, out landRaycastHit, landRaycastDistance, landRaycastMask, QueryTriggerInteraction.Ignore);
        }

        private void TimeFixedUpdate()
        {
            // The current state's slot is held at 0 and every other slot counts up, giving frames
            // since that state was last current.
            for (int i = 0; i < stateActivateFrames.Length; i++)
            {
                this.stateActivateFrames[i] = (int)state == i ? 0 : this.stateActivateFrames[i] + 1;
            }
            
            // The opposite count: the current state's slot counts consecutive frames in that state
            // and the others reset to 0. After three frames of one state it holds 3, then drops to
            // 0 on the first frame of another state.
            for (int i = 0; i < stateInactivateFrames.Length; i++)
            {
                this.stateInactivateFrames[i] = (int)state == i ? this.stateInactivateFrames[i] + 1 : 0;
            }
        }

    }





    /// <summary>
    /// Wraps one ragdoll/skeleton part pair with its lift, align, acceleration and friction values.
    /// </summary>
    public class CreaturePartDefaultMotion
    {
        public CreatureDefaultMotion motion;
        public RagdollPart ragdoll;
        public SkeletonPart skeleton;
        public CreatureAttachable attachable;

        public float liftBalanceRatio;
        public float liftAntiGravityRatio = 1f;
        public float liftForceMax;
        public float liftForce;
        public float liftBalanceForce;

        public Quaternion alignLocalRotation = Quaternion.identity;
        public Vector3 alignForce = Vector3.zero;
        public Vector3 alignTorque = Vector3.zero;
        public float alignAngle;
        public float accHForceMax = 60f;

        public float friction;

        public CreaturePartDefaultMotion(CreatureDefaultMotion cDM, RagdollPart rP, SkeletonPart sP)
        {
            motion = cDM;
            ragdoll = rP;
            skeleton = sP;
            // attachable is null when the part's rigidbody object carries no CreatureAttachable.
            attachable = ragdoll.rigidbody.GetComponent<CreatureAttachable>();
        }
    }



}
