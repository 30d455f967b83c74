/*
 * Holds one limb's attach data for CreatureGoodAttach: the current state with a short history,
 * per-state frame counters, intention, the latest raycast, the joint and what it holds, detach
 * data and the synced state. The accessors reach the creature's per-limb objects by limbIndex, so
 * the index given to the constructor must be a valid limb index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class CreatureLimbGoodAttach
    {
        #region definition
        public CreatureGoodAttach attach;
        #endregion

        #region state
        public int limbIndex = -1;
        /// <summary>
        /// The state property reads and writes through this history, built with capacity 3 and
        /// starting value NONE.
        /// </summary>
        public HistoryProperty<CreatureLimbAttachState> stateHistoryProperty = new HistoryProperty<CreatureLimbAttachState>(3, CreatureLimbAttachState.NONE);
        /// <summary>
        /// One slot per state value, indexed by the state cast to int and updated on every
        /// authority tick.
        /// </summary>
        public int[] stateActiveFrames = new int[3];
        public int[] stateInactiveFrames = new int[3];
        #endregion
        
        #region intension
        public bool attachIntensionTag;
        public bool attachIntensionAccumulationTag;
        /// <summary>
        /// Consecutive accumulating ticks, capped at the body's attachIntentionFrame.
        /// </summary>
        public int attachIntensionFrame;
        #endregion
        
        #region attach distance
        public bool attachDistanceRaycastHitTag;
        public RaycastHit attachDistanceRaycastHit;
        public Vector3 attachDistanceConnectedAnchor = Vector3.zero;
        #endregion
        
        #region attach snap force
        public bool attachSnapForceTag;
        #endregion
        
        #region attach record
        public ConfigurableJoint attachJoint;
        public ForceZone attachZone;
        public CreatureAttachMaterial attachMaterial;
        /// <summary>
        /// Starts with three nulls so that index 0 and the insert-then-remove-last rotation work
        /// from the first attach; the newest material comes first.
        /// </summary>
        public List<CreatureAttachMaterial> attachMaterialRecordList = new List<CreatureAttachMaterial>(){null, null, null};
        public CreatureAttachJoint attachBreakJoint;
        public HistoryProperty<Vector3> attachAnchorHistoryProperty = new HistoryProperty<Vector3>(3, Vector3.zero);
        public HistoryProperty<Vector3> attachConnectedAnchorHistoryProperty = new HistoryProperty<Vector3>(3, Vector3.zero);
        public Vector3 attachLocalPosition = Vector3.zero;
        public Vector3 attachLocalNormal = Vector3.zero;
        /// <summary>
        /// Rigidbodies that receive the pull force and the detach velocity; cleared on detach after
        /// being copied to detachRigList.
        /// </summary>
        public List<Rigidbody> attachRigList = new List<Rigidbody>();
        public List<CreatureAttachMaterial> attachMatList = new List<CreatureAttachMaterial>();
        #endregion
        
        #region detach
        /// <summary>
        /// Ticks since the last detach; increases on every authority tick.
        /// </summary>
        public int detachFrame;
        public float detachStickShiftAccumulationRatio;
        public List<Rigidbody> detachRigList = new List<Rigidbody>();
        #endregion
        
        #region sync
        public HistoryProperty<int> syncStateIntHistoryProperty = new HistoryProperty<int>(3, 0);
        /// <summary>
        /// Read by clients, which copy it into syncStateInt when it differs.
        /// </summary>
        public int pendingSyncStateInt;
        #endregion

        #region accessor
        public CollisionCollector footCollisionCollector { get { return attach.creature.limbs[limbIndex].footCollisionCollector; } }
        public ForceController attachForceController { get { return attach.creature.limbs[limbIndex].attachForceController; } }
        public CreatureLimbInput input { get { return attach.input.limbs[limbIndex]; } }
        public CreatureLimbRagdoll ragdoll { get { return attach.ragdoll.limbs[limbIndex]; } }
        public CreatureLimbGoodMotion goodMotion { get { return attach.goodMotion.limbs[limbIndex]; } }
        public TriggerCollector gravityTriggerCollector { get { return attach.creature.limbs[limbIndex].gravityTriggerCollector; } }
        public TriggerCollector attachTriggerCollector { get { return attach.creature.limbs[limbIndex].attachTriggerCollector; } }
        public CreatureLimbAttachState state {
            get { return stateHistoryProperty.Value; }
            set { stateHistoryProperty.Value = value; }
        }
        public Vector3 attachAnchor {
            get { return attachAnchorHistoryProperty.Value; }
            set { attachAnchorHistoryProperty.Value = value; }
        }
        public Vector3 attachConnectedAnchor {
            get { return attachConnectedAnchorHistoryProperty.Value; }
            set { attachConnectedAnchorHistoryProperty.Value = value; }
        }
        /// <summary>
        /// Change of the anchor from the history's Prev value, reported only once the limb has been
        /// in REACH or SUPPORT for at least one tick, and zero otherwise.
        /// </summary>
        public Vector3 attachAnchorShift { get { return (Mathf.Max(stateActiveFrames[(int)CreatureLimbAttachState.REACH], stateActiveFrames[(int)CreatureLimbAttachState.SUPPORT]) > 0) ? (attachAnchor - attachAnchorHistoryProperty.Prev) : Vector3.zero; } }
        public Vector3 attachConnectedAnchorShift { get { return (Mathf.Max(stateActiveFrames[(int)CreatureLimbAttachState.REACH], stateActiveFrames[(int)CreatureLimbAttachState.SUPPORT]) > 0) ? (attachConnectedAnchor - attachConnectedAnchorHistoryProperty.Prev) : Vector3.zero; } }
        public int syncStateInt {
            get { return syncStateIntHistoryProperty.Value; }
            set { syncStateIntHistoryProperty.Value = value; }
        }
        #endregion
        
        #region initial
        public CreatureLimbGoodAttach(CreatureGoodAttach cGA, int cLI)
        {
            this.attach = cGA;
            this.limbIndex = cLI;
        }
        #endregion
    }
}
