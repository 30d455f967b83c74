/*
 * In Awake, creates a 128 by 128 render texture with a 16-bit depth buffer and makes it the target
 * of the camera on this object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WeightGenerator : MonoBehaviour {
    
    Camera mCamera;

    RenderTexture grassWeightTexture;
    public Texture2D weightMap;
    public Texture2D stockMap;
    public Material mat;

    public float size;

    private void Awake()
    {
        // Nothing requires a Camera here, so one must already be on this object.
        mCamera = GetComponent<Camera>();

        grassWeightTexture = new RenderTexture(128, 128, 16);
        mCamera.targetTexture = grassWeightTexture;
    }

    void Update () {
	
	}

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
