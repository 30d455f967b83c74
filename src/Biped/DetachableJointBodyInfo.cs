/*
 * Per-frame bookkeeping for one joint and body pair. It holds five lists of force records, grouped
 * as action, conducted action, reaction, conducted reaction and accumulation, plus running stress
 * and shear totals. The constructor creates every list empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class DetachableJointBodyInfo
    {
        public DetachableJoint joint;
        public DetachableBody body;

        public List<DetachableJointForceInfo> actionList;
        public List<DetachableJointForceInfo> actionConductList;
        public List<DetachableJointForceInfo> reactionList;
        public List<DetachableJointForceInfo> reactionConductList;
        public List<DetachableJointForceInfo> accumulationList;

        public Vector3 accumulationStress = Vector3.zero;
        public Vector3 accumulationShear = Vector3.zero;

        public DetachableJointBodyInfo(DetachableJoint dJ, DetachableBody dB)
        {
            this.joint = dJ;
            this.body = dB;


            this.actionList = new List<DetachableJointForceInfo>();
            this.actionConductList = new List<DetachableJointForceInfo>();
            this.reactionList = new List<DetachableJointForceInfo>();
            this.reactionConductList = new List<DetachableJointForceInfo>();
            this.accumulationList = new List<DetachableJointForceInfo>();
        }

        /// <summary>
        /// Clears all five lists and zeroes both totals. The list objects are reused rather than
        /// reallocated, so references to them held elsewhere stay valid.
        /// </summary>
        public void Reset()
        {
            actionList.Clear();
            actionConductList.Clear();
            reactionList.Clear();
            reactionConductList.Clear();
            accumulationList.Clear();

            accumulationStress = Vector3.zero;
            accumulationShear = Vector3.zero;
        }
    }
}
