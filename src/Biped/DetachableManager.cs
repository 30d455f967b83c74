/*
 * Each physics step, runs every registered DetachableJoint through a fixed sequence of stages:
 * reset and transform, then action, conducted action, reaction and conducted reaction, then
 * accumulation, ratio, state, time and destruction. Joints are added to jointList from outside;
 * the list is created on first access. The static Instance is set in Awake. After the last stage,
 * joints whose state is BREAK are dropped from the list, so a broken joint gets no further
 * updates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class DetachableManager : MonoBehaviour
    {
        public static DetachableManager Instance;

        private List<DetachableJoint> _jointList = null;
        public List<DetachableJoint> jointList
        {
            get
            {
                if (_jointList == null)
                {
                    _jointList = new List<DetachableJoint>();
                }
                return _jointList;
            }
        }

        private void Awake()
        {
            OnAwake();
        }
        private void OnAwake()
        {
            Instance = this;
        }

        private void FixedUpdate()
        {
            PreProcessFixedUpdate();
            ProcessFixedUpdate();
            PostProcessFixedUpdate();
        }

        private void PreProcessFixedUpdate()
        {
            foreach (DetachableJoint oJ in jointList)
            {
                oJ.InfoResetFixedUpdate();
                oJ.TransformFixedUpdate();
            }
        }

        /// <summary>
        /// Each stage runs in its own loop, so every joint finishes one stage before any joint
        /// starts the next. Merging these into a single loop would change the order in which joints
        /// observe one another's results.
        /// </summary>
        private void ProcessFixedUpdate()
        {
            foreach (DetachableJoint o in jointList)
            {
                o.ActionFixedUpdate();
            }
            foreach (DetachableJoint o in jointList)
            {
                o.ActionConductFixedUpdate();
            }
            foreach (DetachableJoint o in jointList)
            {
                o.ReactionFixedUpdate();
            }
            foreach (DetachableJoint o in jointList)
            {
                o.ReactionConductFixedUpdate();
            }
        }

        private void PostProcessFixedUpdate()
        {
            foreach (DetachableJoint oJ in jointList)
            {
                oJ.AccumulationFixedUpdate();
                oJ.RatioFixedUpdate();
                oJ.StateFixedUpdate();
                oJ.TimeFixedUpdate();
                oJ.DestructionFixedUpdate();
            }
            // Removal happens after the foreach loops because modifying a List while enumerating
            // it throws InvalidOperationException.
            jointList.RemoveAll(j => j.state == DetachableJointState.BREAK);
        }
    }
}
