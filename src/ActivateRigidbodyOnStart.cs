/*
 * Turns physics simulation on for the attached Rigidbody once the object starts.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ActivateRigidbodyOnStart : MonoBehaviour {
	void Start () {
        GetComponent<Rigidbody>().isKinematic = false;
    }
}
