/*
 * Feeds a water shader a running flow time that grows each frame by frame time times direction
 * times an eased speed, and writes it to the mesh renderer through a property block.
 */
using UnityEngine;

namespace Biped
{
public class ChangeWaterDirection : MonoBehaviour {

	public float direction = 1;
    public float speed = 1.0f;

	float time = 0;
    MaterialPropertyBlock props;
    MeshRenderer render;
    private float realSpeed = 1;


    private Vector4 timeVec = Vector4.zero;
	void Awake () 
	{
        props = new MaterialPropertyBlock();
        render = GetComponent<MeshRenderer>();
        realSpeed = speed;
        render.SetPropertyBlock(props);
	}

    public void FlipDirection()
    {
        direction *= -1;
    }

    public void FowardDirection()
    {
        direction = 1;
    }

    public void BackwardDirection()
    {
        direction = -1;
    }

    public void ChangeSpeed(float s)
    {
        speed = s;
    }
    void Update () 
	{
        time +=  Time.deltaTime * direction * realSpeed;

		timeVec.x = time/20.0f;
		timeVec.y = time;
		timeVec.z = time*2.0f;
		timeVec.w = time*3.0f;

        // A speed set by ChangeSpeed is reached gradually: each frame closes the fraction
        // deltaTime of the gap, about 1.7% at 60 fps, and the new value takes effect on the next
        // frame.
        realSpeed = Mathf.Lerp(realSpeed, speed, Time.deltaTime);
        props.SetVector("_FlowTime",timeVec);

        render.SetPropertyBlock(props);


    }
}
}
