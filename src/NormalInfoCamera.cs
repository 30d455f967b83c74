/*
 * Keeps two square render textures, bend and normal, that follow a moving camera. Each Update
 * shifts the last normalInfo into bendInfo by the camera's horizontal movement, and the camera
 * then renders into bendInfo. OnPostRender converts bendInfo back into normalInfo for the next
 * frame. Awake expects two children with MeshRenderers, at indices 0 and 1, that preview the
 * textures when debug is set.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class NormalInfoCamera : MonoBehaviour {

    GameObject bendPlane;
    GameObject normalPlane;

    Camera mCamera;

    public int normalInfoSize;
    public RenderTexture bendInfo;
    public RenderTexture normalInfo;

    Vector3 lastPosition;

    public Material bend2NormalMat;
    public Material normal2bendMat;

    public bool debug = false;

    private void Awake()
    {
        mCamera = GetComponent<Camera>();
        lastPosition = transform.position;

        normalInfo = new RenderTexture(normalInfoSize, normalInfoSize, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        bendInfo = new RenderTexture(normalInfoSize, normalInfoSize, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);

        bendPlane = transform.GetChild(0).gameObject;
        normalPlane = transform.GetChild(1).gameObject;
        bendPlane.SetActive(debug);
        normalPlane.SetActive(debug);

        bendPlane.GetComponent<MeshRenderer>().material.mainTexture = bendInfo;
        normalPlane.GetComponent<MeshRenderer>().material.mainTexture = normalInfo;

        mCamera.targetTexture = bendInfo;
    }

    void Start () {
	}
	
	void Update () {
        var offset = transform.position - lastPosition;

        Vector4 offsetScale = Vector4.zero;
        offsetScale.x = -(offset.x);
        offsetScale.y = -(offset.z);
        // Example: orthographicSize 10 gives 1/20 UV per unit, so moving +2 in x shifts the UVs by
        // -0.1.
        offsetScale *= uvUnitPerDistanceUnit;

        normal2bendMat.SetVector("_offsetScale", offsetScale);
        Graphics.Blit(normalInfo, bendInfo, normal2bendMat);

        lastPosition = transform.position;
    }

    public float uvUnitPerDistanceUnit { get { return 1.0f / (mCamera.orthographicSize * 2);} }

    public void OnPostRender()
    {
        Graphics.Blit(bendInfo, normalInfo, bend2NormalMat);
    }

    /// <summary>
    /// The preview planes are scaled to the full view width, twice the orthographic size.
    /// </summary>
    public void SetRange(float range)
    {
        mCamera.orthographicSize = range;
        bendPlane.transform.localScale = Vector3.one * range * 2;
        normalPlane.transform.localScale = Vector3.one * range * 2;
    }

    public Camera GetCamera()
    {
        return mCamera;
    }

    public RenderTexture GetNormalInfoTexture()
    {
        return normalInfo;
    }
}
