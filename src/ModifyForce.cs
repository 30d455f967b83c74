/*
 * Copies a preset torque into a ConstantForce when DoCHangeValue is called.
 */
using UnityEngine;

public class ModifyForce : MonoBehaviour
{
    public ConstantForce constanceForce;

    public Vector3 modifyValuetorque;

    public void DoCHangeValue()
    {
        constanceForce.torque = modifyValuetorque;
    }
}
