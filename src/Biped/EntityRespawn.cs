/*
 * Puts every rigidbody under this object back into its starting layout. Init stores the first
 * rigidbody's world pose as the anchor, and each body's offset and rotation are stored in the
 * anchor's local frame. OnIdle rebuilds each body's world pose from the anchor and those offsets.
 * Objects with no rigidbody fall back to saving and restoring their own transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class EntityRespawn : Respawn
    {
        [System.NonSerialized] public List<Rigidbody> rigList;

        [System.NonSerialized] public List<Vector3> relativePosList;

        [System.NonSerialized] public List<Quaternion> relativeRotList;

        [System.NonSerialized] public CheckPointArea respawnArea;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // Order comes from GetComponentsInChildren, and index i in the two relative lists
            // refers to the same body as rigList[i].
            rigList = new List<Rigidbody>(GetComponentsInChildren<Rigidbody>());
            relativePosList = new List<Vector3>();
            relativeRotList = new List<Quaternion>();
            if (rigList.Count > 0)
            {
                this.respawnPos = rigList[0].position;
                this.respawnRot = rigList[0].rotation;
                for (int i = 0; i < rigList.Count; ++i)
                {
                    // The offset is stored in the anchor's frame. With an identity anchor
                    // rotation, a body one unit above the anchor stores (0,1,0) and is placed back
                    // one unit above respawnPos.
                    relativePosList.Add(Quaternion.Inverse(this.respawnRot) * (rigList[i].position - this.respawnPos));
                    relativeRotList.Add(Quaternion.Inverse(this.respawnRot) * rigList[i].rotation);
                }
            }
            else
            {
                this.respawnPos = transform.position;
                this.respawnRot = transform.rotation;
            }
        }

        public override void OnIdle()
        {
            base.OnIdle();
            if (rigList.Count > 0)
                for (int i = 0; i < rigList.Count; ++i)
                {
                    // Velocities are cleared only on bodies that physics drives; kinematic bodies
                    // are just moved.
                    if (!rigList[i].isKinematic)
                    {
                        rigList[i].velocity = Vector3.zero;
                        rigList[i].angularVelocity = Vector3.zero;
                    }

                    // The pose is written through the transform rather than through
                    // Rigidbody.position. Each body is rotated by respawnRot, so the whole layout
                    // keeps its shape around the anchor.
                    rigList[i].transform.position = this.respawnPos + this.respawnRot * relativePosList[i];
                    rigList[i].transform.rotation = this.respawnRot * relativeRotList[i];
                }
            else
            {
                transform.position = this.respawnPos;
                transform.rotation = this.respawnRot;
            }
        }
    }
}
