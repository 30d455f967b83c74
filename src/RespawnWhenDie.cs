/*
 * Returns the object to the pose it had in Awake on every physics step where its sensor is inside
 * a DEAD area.
 */
using UnityEngine;
using Biped;

[RequireComponent(typeof(AreaSensor))]
public class RespawnWhenDie : AOIBehaviour
{
    public AreaSensor sensor;
    public Rigidbody rb;
    [ReadOnly]
    public Vector3 postion;
    [ReadOnly]
    public Quaternion rotation;

    private void Awake()
    {
        sensor = GetComponent<AreaSensor>();
        postion = transform.position;
        rotation = transform.rotation;
        if(rb==null)
        {
            // The rigidbody is optional; without one, only the transform is reset.
            rb = GetComponent<Rigidbody>();
        }
    }

    void FixedUpdate()
    {
        if (sensor.InArea(Biped.AreaType.DEAD))
        {
            transform.position = postion;
            transform.rotation = rotation;
            if (rb != null)
            {
                // Velocities are cleared so the object does not keep moving away from the restored
                // pose.
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }    
        }
    }
}
