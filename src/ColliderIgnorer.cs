/*
 * On Start, every collider on this object and its children stops colliding with each non-null
 * entry of ignoreColliders; null entries are skipped.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ColliderIgnorer : MonoBehaviour
{
	Rigidbody rb;
	public Collider[] ignoreColliders;

	void Start()
	{
		rb = GetComponent<Rigidbody>();

		Collider[] myColliders = GetComponentsInChildren<Collider>();

		for (int i = 0; i < myColliders.Length; i++)
		{
			for (int j = 0; j < ignoreColliders.Length; j++)
			{
				if (ignoreColliders[j] != null)
				{
					Physics.IgnoreCollision(myColliders[i], ignoreColliders[j]);
				}
			}
		}
	}
}
