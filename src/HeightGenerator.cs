/*
 * Turns its camera into a downward-looking orthographic camera that renders the scene with a
 * replacement shader into a depth texture, giving a height map of the area below. DoSample places
 * and sizes the capture volume, and Capture switches the camera on. OnPostRender switches the
 * camera off again between one and two seconds after the last Capture.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Camera))]
public class HeightGenerator : MonoBehaviour
{
    public RenderTexture heightInfoMap;

    public int textureSize = 512; 
    public Shader heightGenerateShader;
    public bool smooth = false;

    private Camera cam;
    public Camera Cam
    {
        get
        {
            if (cam == null)
            {
                cam = GetComponent<Camera>();
            }
            return cam;
        }
    }

    public void Capture()
    {
        Cam.enabled = true;
        captureID = (int)Time.realtimeSinceStartup;
    }

    public void Awake()
    {
        // Pitching 90 degrees about x points the camera straight down.
        Quaternion rot = Quaternion.Euler(90, 0, 0);
        transform.rotation = rot;

        Cam.orthographic = true;

        // textureSize and smooth are read only here, so changing them later does not resize or
        // refilter the map.
        heightInfoMap = new RenderTexture(textureSize, textureSize, 16, RenderTextureFormat.Depth, RenderTextureReadWrite.Linear);
        if (smooth)
            heightInfoMap.filterMode = FilterMode.Bilinear;
        else
            heightInfoMap.filterMode = FilterMode.Point;
        Cam.depthTextureMode = DepthTextureMode.Depth;
        Cam.targetTexture = heightInfoMap;

        heightGenerateShader = Shader.Find("Biped/GenerateDepth");
        Cam.SetReplacementShader(heightGenerateShader, "");
    }

    /// <summary>
    /// Starting at int.MaxValue makes the difference in OnPostRender negative, so the camera is not
    /// switched off before the first Capture.
    /// </summary>
    int captureID = int.MaxValue;

    private void OnPostRender()
    {
        if ((int)Time.realtimeSinceStartup - captureID > 1)
            Cam.enabled = false;
    }

    public void DoSample(Vector3 pos, float size, float min, float max)
    {
        transform.position = pos;
        if (!Cam.enabled)
            Cam.enabled = true;
        Cam.nearClipPlane = 0; 
        // With min 0 and max 20, for example, the camera sees 20 units below pos.
        Cam.farClipPlane = max - min;
        Cam.orthographicSize = size;
    }

    public Rect CameraRect
    {
        get
        {
            return new Rect(0, 0, 128, 128);
        }
    }

    public Bounds HeightBox
    {
        get
        {
            // Continuing that example with size 10, the box measures 20 by 20 by 20 and is centred
            // 10 units below the camera.
            return new Bounds(transform.position - Vector3.up * Cam.farClipPlane * 0.5f,
                new Vector3(Cam.orthographicSize * 2, Cam.farClipPlane, Cam.orthographicSize * 2));
        }
    }
}
