using UnityEngine;

public class CenterOfMassReset : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Pins the center of mass to the body's local origin, replacing the one Unity derives from
        // the colliders.
        GetComponent<Rigidbody>().centerOfMass = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
