using UnityEngine;

[RequireComponent(typeof(BreakableJoint))]
public class BreakableJointView : MonoBehaviour
{
    public Gradient colorCurve;
    BreakableJoint joint;
    MeshRenderer meshRenderer;

    // Start is called before the first frame update
    void Start()
    {
        joint = GetComponent<BreakableJoint>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // The gradient input falls from 1 to 0 as the break countdown runs out; a pushTotalTime of
        // zero gives a division by zero.
        var color = colorCurve.Evaluate(joint.pushTime / joint.pushTotalTime);
        if (meshRenderer)
        {
            meshRenderer.material.color = color;
        }
    }
}
