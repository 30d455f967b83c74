/*
 * On quality levels below 2, Awake locks the attached Rigidbody's X and Z position and can replace
 * its mass. Objects without a Rigidbody are left unchanged.
 */
using UnityEngine;

public class FreezeObjectForSwitch : MonoBehaviour
{
    [SerializeField]
    private float _mass = 0f;

    void Awake()
    {
        if (QualitySettings.GetQualityLevel() < 2) //low
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            if(rb != null)
            {
                // Using |= keeps any constraints that were already set.
                rb.constraints |= RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
                // A _mass of exactly 0 keeps the Rigidbody's current mass.
                if(!_mass.Equals(0f))
                    rb.mass = _mass;
            }

        }
    }
}
