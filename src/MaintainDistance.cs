/*
 * Each frame, keeps the object at its starting world offset from its parent and resets its world
 * rotation to its starting value; a parent must exist at Awake.
 */
using System.Collections; using System.Collections.Generic;
using UnityEngine;

public class MaintainDistance : MonoBehaviour
{
    Vector3 distance = Vector3.zero;
	Quaternion maintain=Quaternion.identity;
    void Awake()
    {
		distance = new Vector3(transform.position.x, transform.position.y , transform.position.z ) - transform.parent.position;
        maintain=transform.rotation;
    }
    void Update()
    {
		this.transform.position = transform.parent.position + distance;
        this.transform.rotation=maintain;
    }
}
