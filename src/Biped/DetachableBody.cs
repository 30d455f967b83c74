/*
 * Caches its object's Rigidbody and CreatureAttachable and lists the joints touching it:
 * DetachableJoint adds itself to outJointList when it sits on this object and to inJointList when
 * this is its connected body.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
public class DetachableBody : MonoBehaviour
{
    [NonSerialized]
    public Rigidbody rig;

    [NonSerialized]
    public List<DetachableJoint> inJointList = new List<DetachableJoint>();
    [NonSerialized]
    public List<DetachableJoint> outJointList = new List<DetachableJoint>();

    [NonSerialized]
    public CreatureAttachable creatureAttachable;

    void Awake()
    {
        OnAwake();
    }

    void OnAwake()
    {
        rig = GetComponent<Rigidbody>();
        creatureAttachable = GetComponent<CreatureAttachable>();
    }
}
}
