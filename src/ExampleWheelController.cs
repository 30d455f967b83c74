/*
 * Spins a Rigidbody about its local X axis with impulse torque while Up or Down is held, and
 * writes the clamped spin into a shader property on an optional renderer.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Unity limits angular velocity to 7 rad/s by default, so raising the limit lets the wheel
        // spin much faster.
        m_Rigidbody.maxAngularVelocity = 100f;
    }


	void Update ()
	{
	    if (Input.GetKey(KeyCode.UpArrow))
	    {
	        m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Impulse);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
	    {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Impulse);
        }

        // Calculate and update the motion amount for the image vectors to use
        var maPerSecond = -m_Rigidbody.angularVelocity.x / 100f;
        
	    // The spin is scaled and then clamped; for example, an x angular velocity of -40 rad/s
	    // gives 0.4, which is stored as 0.25.
	    if (motionVectorRenderer)
	    {
	        motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(maPerSecond, -0.25f, 0.25f));
	    }
        
    }

    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
