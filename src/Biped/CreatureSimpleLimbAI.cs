/*
 * Per-limb bundle that ties CreatureSimpleAI to one limb's input, ragdoll and skeleton by index.
 * It also holds the stick value and target that CreatureSimpleAI eases each tick.
 */
using UnityEngine;

namespace Biped {
    public class CreatureSimpleLimbAI {
        public CreatureSimpleAI ai;

        public CreatureLimbInput input;
        public CreatureLimbRagdoll ragdoll;
        public CreatureLimbSkeleton skeleton;

        public GroundChecker footGroundChecker;

        public int limbIndex = -1;

        public HistoryProperty<CreatureLimbAIState> stateProperty = new HistoryProperty<CreatureLimbAIState>(3);
        public int[] stateActivateFrames = new int[4];
        public int[] stateInactivateFrames = new int[4];
        public Vector2 inputStick = Vector2.zero;
        public Vector2 inputStickTarget = Vector2.zero;

        public Vector3 originPos = Vector3.zero;
        public Vector3 targetPos = Vector3.zero;

        /// <summary>
        /// The constructor reads the parent's input, ragdoll and skeleton, so these must be set
        /// first, as Init does.
        /// </summary>
        public CreatureSimpleLimbAI(CreatureSimpleAI cAI, int cLI) {
            ai = cAI;
            limbIndex = cLI;
            input = cAI.input.limbs[cLI];
            ragdoll = cAI.ragdoll.limbs[cLI];
            skeleton = cAI.skeleton.limbs[cLI];
            // The ground checker is looked up on the foot rigidbody's GameObject.
            footGroundChecker = ragdoll.footPart.rigidbody.GetComponent<GroundChecker>();
        }
    }
}
