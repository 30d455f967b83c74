/*
 * Drives a rain effect from the camera it sits on. Awake creates a 256×256 ripple texture with its
 * material, plus a cone mesh and raindrop material. It attaches a ripple buffer before lighting
 * and a rain cone buffer after the skybox. Each Update pushes rainConfig values, ripple tiling and
 * the HeightGenerator's bounds and map into global shader properties and the raindrop material. It
 * also advances a per-layer scroll offset. Each OnPreRender re-records both buffers: a fullscreen
 * quad into the ripple texture and the cone at the camera's position. OnDestroy zeroes the wet
 * values and pushes them once more.
 */
using UnityEngine;
using UnityEngine.Rendering;

[System.Serializable]
public struct RainConfig
{
    public float blendTime;
    [Header("Global")]
    [Range(0, 1)]
    public float rainIntensity;
    [Range(0, 1)]
    public float globalWetLevel;
    [Header("Ripple")]
    [Range(0, 1)]
    public float rippleDensity;
    public float vRippleSpeed;
    public float hRippleIntensity;
    public float vRippleIntensity;
    [Header("RainDrop")]
    public float rainDownSpeed;

    /// <summary>
    /// Leaves rainDownSpeed and blendTime as they are.
    /// </summary>
    public void ToDry()
    {
        rainIntensity = 0;
        globalWetLevel = 0;
        rippleDensity = 0;
        vRippleSpeed = 0;
        hRippleIntensity = 0;
        vRippleIntensity = 0;
    }

    /// <summary>
    /// Speeds are taken straight from target, while the other values are blended. Mathf.Lerp clamps
    /// mix to 0..1, so mix 0.25 from rainIntensity 0 to 1 gives 0.25.
    /// </summary>
    public void Lerp(RainConfig source, RainConfig target, float mix)
    {
        rainIntensity = Mathf.Lerp(source.rainIntensity, target.rainIntensity, mix);
        globalWetLevel = Mathf.Lerp(source.globalWetLevel, target.globalWetLevel, mix);
        rippleDensity = Mathf.Lerp(source.rippleDensity, target.rippleDensity, mix);
        vRippleSpeed = target.vRippleSpeed;
        hRippleIntensity = Mathf.Lerp(source.hRippleIntensity, target.hRippleIntensity, mix);
        vRippleIntensity = Mathf.Lerp(source.vRippleIntensity, target.vRippleIntensity, mix);
        rainDownSpeed = target.rainDownSpeed;
    }
}

[DisallowMultipleComponent]
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class RainSystem : MonoBehaviour
{
    /// <summary>
    /// Set to the component in Awake and set to null in OnDestroy.
    /// </summary>
    public static RainSystem Instance = null;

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
    private CommandBuffer rippleCommandBuffer;
    /// <summary>
    /// Created on first access, which happens in Awake; the same buffer is reused and cleared every
    /// frame.
    /// </summary>
    public CommandBuffer RippleCmd
    {
        get
        {
            if (rippleCommandBuffer == null)
            {
                rippleCommandBuffer = new CommandBuffer();
                rippleCommandBuffer.name = "RainRipple";
            }
            return rippleCommandBuffer;
        }
    }
    private CommandBuffer rainConeCommandBuffer;
    public CommandBuffer RainConeCmd
    {
        get
        {
            if (rainConeCommandBuffer == null)
            {
                rainConeCommandBuffer = new CommandBuffer();
                rainConeCommandBuffer.name = "RainCone";
            }
            return rainConeCommandBuffer;
        }
    }
    private Mesh fullscreen;

    private Shader rippleGeneratorShader;
    [Header("Ripple")]
    private RenderTexture rippleTarget;
    public Texture rippleMap;
    public Texture vRippleMap;
    public float hTiling;
    public Vector2 vTiling;

    [Header("Raindrop")]
    private Mesh coneMesh;
    private Shader raindropShader;
    private Material raindropMaterial;
    public Texture raindropTexture;
    public float parallax;
    public Color rainColor;
    public float rainDepthBase;
    public float layerDepthRange;
    public float zRotate;
    public float xRotate;

    private Material rippleMat;
    /// <summary>
    /// Null whenever no HeightGenerator is assigned.
    /// </summary>
    public RenderTexture heightMap
    {
        get
        {
            if (heightGenerateCamera == null)
            {
                return null;
            }
            return heightGenerateCamera.heightInfoMap;
        }
    }
    public RainConfig rainConfig;
    public HeightGenerator heightGenerateCamera;
    public float xySize;
    public float depthSize;

    /// <summary>
    /// Property IDs are looked up once and shared by all instances.
    /// </summary>
    static readonly int RippleBufferId = Shader.PropertyToID("_RippleBuffer");
    static readonly int RippleTextureId = Shader.PropertyToID("_RippleTexture");
    static readonly int RainIntensityId = Shader.PropertyToID("_RainIntensity");
    static readonly int RainRangeMinId = Shader.PropertyToID("_RainRangeMin");
    static readonly int RainRangeMaxId = Shader.PropertyToID("_RainRangeMax");
    static readonly int RainHeightMapId = Shader.PropertyToID("_RainHeightMap");
    static readonly int RaindropMapId = Shader.PropertyToID("_Raindrop");
    static readonly int ParallaxInfoId = Shader.PropertyToID("_ParallaxInfo");
    static readonly int DownSpeedId = Shader.PropertyToID("_DownTrans");
    static readonly int RainDepthRangeId = Shader.PropertyToID("_RainDepthRange");
    static readonly int NormalOffsetTilingId = Shader.PropertyToID("_NormalOffsetTiling");
    static readonly int VRippleMapId = Shader.PropertyToID("_VRippleMap");
    static readonly int GlobalWetLevelId = Shader.PropertyToID("_GlobalWetLevel");
    static readonly int RippleIntensityId = Shader.PropertyToID("_RippleIntensity");

    /// <summary>
    /// ExecuteInEditMode makes this run in the editor too. Both init steps reach the camera through
    /// Cam, which fetches it on first use.
    /// </summary>
    void Awake()
    {
        InitRippleGenerator();
        InitRainCone();
        Instance = this;
    }

    public void SetRainConfig(RainConfig config)
    {
        rainConfig = config;
    }

    void InitRippleGenerator()
    {
        fullscreen = MeshUtil.CreateFullscreenQuad();
        rippleGeneratorShader = Shader.Find("Rain/RippleGenerator");

        // No depth buffer, linear ARGB32; Repeat wrap lets samplers tile the ripple texture.
        rippleTarget = new RenderTexture(256, 256, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        rippleTarget.wrapMode = TextureWrapMode.Repeat;

        rippleMat = new Material(rippleGeneratorShader) { hideFlags = HideFlags.DontSave };
        Cam.AddCommandBuffer(CameraEvent.BeforeLighting, RippleCmd);

        Shader.SetGlobalTexture(RippleBufferId, rippleTarget);
    }

    /// <summary>
    /// Pushing the zeroed config makes the global rain intensity, ripple and wet values return to 0
    /// instead of keeping the last frame's rain.
    /// </summary>
    void OnDestroy()
    {
        //close all
        rainConfig.ToDry();
        UpdateRippleProperty();
        UpdateRaindropProperty();
        Instance = null;
    }
    /// <summary>
    /// Running per-layer scroll offset, built up frame by frame in UpdateRaindropProperty.
    /// </summary>
    Vector4 lastDownSpeed = Vector4.zero;
    void InitRainCone()
    {
        // Radius 1, height 10, 128 slices: 387 vertices and 1536 indices.
        coneMesh = MeshUtil.GenerateCone(1, 10, 128);
        raindropShader = Shader.Find("Rain/RainCone");

        raindropMaterial = new Material(raindropShader) { hideFlags = HideFlags.DontSave };
        Cam.AddCommandBuffer(CameraEvent.AfterSkybox, RainConeCmd);
        // Uses raindropTexture as it is at Awake; the raindrop material receives the current
        // texture every Update.
        Shader.SetGlobalTexture(RaindropMapId, raindropTexture);
    }

    void Update()
    {
        UpdateRippleProperty();
        UpdateRaindropProperty();
    }

    void UpdateRippleProperty()
    {
        rippleMat.SetTexture(RippleTextureId, rippleMap);
        Shader.SetGlobalFloat(RainIntensityId, rainConfig.rainIntensity);
        Shader.SetGlobalTexture(VRippleMapId, vRippleMap);

        if (heightGenerateCamera)
        {
            var range = heightGenerateCamera.HeightBox;
            var rangeMin = range.min;
            var rangeMax = range.max;
            Shader.SetGlobalVector(RainRangeMinId, rangeMin);
            Shader.SetGlobalVector(RainRangeMaxId, rangeMax);
            Shader.SetGlobalTexture(RainHeightMapId, heightGenerateCamera.heightInfoMap);
        }

        // xy hold the vertical tiling, z a scroll offset that grows with time, and w the
        // horizontal tiling. For a vRippleSpeed of 0.5 at time 10, z is 5.
        Vector4 normalTiling = new Vector4(vTiling.x, vTiling.y, rainConfig.vRippleSpeed * Time.time, hTiling);
        Shader.SetGlobalVector(NormalOffsetTilingId, normalTiling);
        // Built from three components, so w is 0.
        Shader.SetGlobalVector(RippleIntensityId, new Vector4(rainConfig.hRippleIntensity, rainConfig.vRippleIntensity, rainConfig.rippleDensity));
    }

    void UpdateRaindropProperty()
    {
        Vector4 _parallaxInfo = new Vector4();
        _parallaxInfo.x = parallax * 0.01f;
        // Layers step in equal parallax, so parallax 5 gives (0.05, 0.1, 0.15, 0.2).
        _parallaxInfo.y = _parallaxInfo.x * 2;
        _parallaxInfo.z = _parallaxInfo.x * 3;
        _parallaxInfo.w = _parallaxInfo.x * 4;

        // Nearer layers, with smaller parallax, scroll faster. With rainDownSpeed 1 and parallax
        // 5, the per-second speed is (2, 1, 0.667, 0.5) after the 0.1 scale. If parallax is zero,
        // every component is infinite, so the offsets below are left as they are.
        Vector4 dSpeed;
        dSpeed.x = rainConfig.rainDownSpeed / (_parallaxInfo.x);
        dSpeed.y = rainConfig.rainDownSpeed / (_parallaxInfo.y);
        dSpeed.z = rainConfig.rainDownSpeed / (_parallaxInfo.z);
        dSpeed.w = rainConfig.rainDownSpeed / (_parallaxInfo.w);
        dSpeed = dSpeed * 0.1f;
        if (_parallaxInfo.x != 0)
        {
            // Scaling by deltaTime keeps the scroll per second. A speed of 2 adds about 0.033 each
            // frame at 60 frames per second.
            lastDownSpeed = lastDownSpeed + dSpeed * Time.deltaTime;
        }
        raindropMaterial.SetVector(ParallaxInfoId, _parallaxInfo);
        raindropMaterial.SetVector(DownSpeedId, lastDownSpeed);
        raindropMaterial.SetTexture(RaindropMapId, raindropTexture);
        raindropMaterial.SetColor("_Color", rainColor);
        // x and z both carry layerDepthRange and y the base depth.
        Vector4 range = new Vector4(layerDepthRange, rainDepthBase, layerDepthRange, 0);
        raindropMaterial.SetVector(RainDepthRangeId, range);
        Shader.SetGlobalFloat(GlobalWetLevelId, rainConfig.globalWetLevel);
    }

    /// <summary>
    /// The second clear also resets colour, to opaque black, before the quad is drawn. The identity
    /// matrix leaves the quad's -1..1 vertices untouched by any object transform.
    /// </summary>
    void ContructRippleCmd(CommandBuffer cmd)
    {
        cmd.SetRenderTarget(rippleTarget);
        cmd.ClearRenderTarget(false, true, new Color(0, 0, 0, 0));
        cmd.ClearRenderTarget(true, true, Color.black);
        cmd.DrawMesh(fullscreen, Matrix4x4.identity, rippleMat);
    }

    /// <summary>
    /// Quaternion.Euler applies the z rotation, then x, so the cone tilts around the camera's
    /// position and keeps its size.
    /// </summary>
    void ContructRaindropCmd(CommandBuffer cmd)
    {
        var mat = Matrix4x4.TRS(transform.position, Quaternion.Euler(xRotate, 0, zRotate), Vector3.one);
        cmd.DrawMesh(coneMesh, mat, raindropMaterial);
    }

    /// <summary>
    /// Both buffers are cleared before recording so each frame holds only one frame's commands,
    /// with positions taken from this frame's transform.
    /// </summary>
    void OnPreRender()
    {
        RippleCmd.Clear();
        ContructRippleCmd(RippleCmd);
        RainConeCmd.Clear();
        RippleCmd.SetRenderTarget(BuiltinRenderTextureType.CurrentActive);
        ContructRaindropCmd(RainConeCmd);
    }
}
