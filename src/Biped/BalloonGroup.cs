/*
 * Keeps a group of child rigidbodies hanging from a platform through a joint, so they can be
 * released and later snapped back. Awake records each body's position relative to an anchor that
 * is parented to the platform. Fly deactivates the connecting joint's object. Reset works only
 * after Fly: it reactivates that object and sets a flag. The next LateUpdate consumes the flag and
 * teleports every body back to the anchor plus its recorded offset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class BalloonGroup : AOIBehaviour
    {
        public Rigidbody connectBody;
        private Rigidbody platformBody;
        private ConfigurableJoint connectJoint;
        private GameObject anchor;
        /// <summary>
        /// Same index order as rigs: offset[i] is rigs[i]'s start position minus the anchor's, so
        /// the anchor moving with the platform carries the rest pose along.
        /// </summary>
        private List<Vector3> offset;
        private List<Rigidbody> rigs;
        private bool isFly;
        private bool needResolved;

        private void Awake()
        {
            connectJoint = connectBody.GetComponent<ConfigurableJoint>();
            platformBody = connectJoint.connectedBody;
            anchor = new GameObject("anchor");
            anchor.transform.position = connectJoint.transform.position;
            anchor.transform.parent = platformBody.transform;
            offset = new List<Vector3>();
            rigs = new List<Rigidbody>(GetComponentsInChildren<Rigidbody>());
            for (int i = 0; i < rigs.Count; i++)
            {
                offset.Add(rigs[i].transform.position - anchor.transform.position);
            }
            ConfigurableJoint[] joints = GetComponentsInChildren<ConfigurableJoint>();
            for (int i = 0; i < joints.Length; i++)
            {
                // With auto-configure off, each joint keeps its current connected anchor value,
                // including when LateUpdate reassigns connectedBody.
                joints[i].autoConfigureConnectedAnchor = false;
            }
        }

        public void LateUpdate()
        {
            if (needResolved == true)
            {
                isFly = false;
                needResolved = false;
                for (int i = 0; i < rigs.Count; i++)
                {
                    rigs[i].velocity = Vector3.zero;
                    rigs[i].angularVelocity = Vector3.zero;
                    rigs[i].transform.position = offset[i] + anchor.transform.position;
                    rigs[i].transform.rotation = Quaternion.identity;
                    // Each rig needs a ConfigurableJoint here. Clearing and then reassigning
                    // connectedBody makes the joint attach again at the teleported positions.
                    if (rigs[i].GetComponent<ConfigurableJoint>().connectedBody == connectBody)
                    {
                        rigs[i].GetComponent<ConfigurableJoint>().connectedBody = null;
                        rigs[i].GetComponent<ConfigurableJoint>().connectedBody = connectBody;
                    }
                }
            }
        }

        public void Fly()
        {
            connectJoint.gameObject.SetActive(false);
            isFly = true;
        }

        public void Reset()
        {
            if (isFly == true)
            {
                needResolved = true;
                connectJoint.gameObject.SetActive(true);
            }
        }
    }
}
