/*
 * While enabled, adds a named command buffer to its camera before deferred reflections. Before
 * each render, it asks the decal system to refill that buffer. The camera and the buffer are
 * created lazily, so the add and remove calls always act on the same buffer instance.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ImageEffectAllowedInSceneView]
[DisallowMultipleComponent]
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class DecalRenderer : MonoBehaviour
{
    private Camera cam;
    private CommandBuffer cmd;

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
    public CommandBuffer Cmd
    {
        get
        {
            if (cmd == null)
            {
                cmd = new CommandBuffer();
                cmd.name = "Decal";
            }
            return cmd;
        }
    }

    void Start()
    {
        cam = GetComponent<Camera>();
    }

    void AddCmd()
    {
        // BeforeReflections runs after the G-buffer has been filled, so the decal draws land on
        // the G-buffer contents.
        Cam.AddCommandBuffer(CameraEvent.BeforeReflections, Cmd);
    }

    void RemoveCmd()
    {
        Cam.RemoveCommandBuffer(CameraEvent.BeforeReflections, Cmd);
    }

    public void OnEnable()
    {
        AddCmd();
    }

    public void OnDisable()
    {
        RemoveCmd();
    }

    void OnPreRender()
    {
        if (DecalSystem.Instance)
        {
            DecalSystem.Instance.ConstructDecalCmd(this);
        }
    }
}
