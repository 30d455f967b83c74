/*
 * Applies a constant-size torque about the object's forward axis on every physics step.
 */
using UnityEngine;
using Biped;

public class Seasaw : AOIBehaviour
{
    public float spinTorque = 5f;
    public float gravityAccV = -40f;

    private Rigidbody rig;

    public void Start()
    {
        rig = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        SpinFixedUpdate();
    }

    void SpinFixedUpdate()
    {
        Vector3 com = rig.worldCenterOfMass - rig.transform.position;
        float sgn = 0;
        // The cross product of the object's up and world up, dotted with forward, shows which way
        // it is tilted; when level, the sign is 1.
        if (Vector3.Dot(Vector3.Cross(rig.transform.up, Vector3.up), rig.transform.forward) < 0)
        {
            sgn = -1;
        }
        else
        {
            sgn = 1;
        }
        rig.AddTorque(sgn * spinTorque * rig.transform.forward, ForceMode.Force);
    }
    void GravityFixedUpdate()
    {
        rig.AddForce(Vector3.up * gravityAccV, ForceMode.Acceleration);
    }

}
