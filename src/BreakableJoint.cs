/*
 * Links two rigidbodies through two joints and tears them apart when creature limbs pull on them.
 * On each physics step, if either body carries a CreatureLimbHandleable, the code compares the
 * handle directions. While they point roughly opposite and each one points away from this object
 * toward its own body, pushTime counts down. Once it falls below zero, Break removes both joints,
 * pushes the bodies apart and destroys this object. Otherwise the timer resets to pushTotalTime.
 */
using UnityEngine;

public class BreakableJoint : MonoBehaviour
{
    public Joint joint0;
    public Joint joint1;

    public float breakForce;
    public float pushTotalTime;

    [Header("Runtime")]
    public float pushTime;

    public Rigidbody rb0;
    public Rigidbody rb1;

    void Start()
    {
        pushTime = pushTotalTime;

        rb0 = joint0.connectedBody;
        rb1 = joint1.connectedBody;
    }

    void FixedUpdate()
    {
        var armData0 = rb0.GetComponent<Biped.CreatureLimbHandleable>();
        var armData1 = rb1.GetComponent<Biped.CreatureLimbHandleable>();
        if (armData0 == null && armData1 == null) return;

        var dir0 = (rb0.transform.position - transform.position);
        var dir1 = (rb1.transform.position - transform.position);
        dir0.Normalize();
        dir1.Normalize();

        // A body without a limb uses its own outward direction, so its side of the test always
        // passes.
        var handleDir0 = dir0;
        var handleDir1 = dir1;
        if (armData0 != null)
        {
            handleDir0 = armData0.handleDir.normalized;
        }
        if (armData1 != null)
        {
            handleDir1 = armData1.handleDir.normalized;
        }

        // A dot product below -0.2 means the handles are more than about 101 degrees apart; the
        // other two checks require each handle to point outward from the joint.
        if (Vector3.Dot(handleDir0, handleDir1) < -0.2f && Vector3.Dot(dir0, handleDir0) > 0 && Vector3.Dot(dir1, handleDir1) > 0)
        {
            pushTime = pushTime - Time.fixedDeltaTime;
            if(pushTime < 0)
            {
                // With pushTotalTime 1 and a fixed step of 0.02, this takes about fifty steps of
                // steady pulling.
                Break(dir0 * breakForce, dir1 * breakForce);
            }
        }
        else
        {
            pushTime = pushTotalTime;
        }
    }

    public void Break(Vector3 leftForce, Vector3 rightForce)
    {
        Destroy(joint0);
        Destroy(joint1);
        rb0.AddForce(leftForce, ForceMode.Impulse);
        rb1.AddForce(rightForce, ForceMode.Impulse);
        Destroy(gameObject);
    }
}
