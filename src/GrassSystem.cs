/*
 * Controls the child GrassGroups. Every frame it publishes wave, wind and center/fade-range
 * vectors as global shader properties. It then turns each group on or off depending on whether the
 * group's bounds lie within visibleRange * visibleEndRangeRatio of the center given to SetCenter.
 * Awake collects the groups once and picks the grass range by quality. A static Instance points at
 * the most recently awakened system until that system is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GrassSystem : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    public float wavStrenth;
    public float timeScale;
    public Vector2 wavDir0;
    public Vector2 wavDir1;
    public Vector2 windDir0;
    public Vector2 windDir1;
    public float grassRange;
    public float grassRangeLQ = 10;
    public float visibleRange = 15;
    public float visibleEndRangeRatio = 1.5f;

    [HideInInspector]
    public float m_GrassRange;

    public Vector3 _center;
    private Vector2 _centerHeight;

    [ReadOnly]
    public List<GrassGroup> grassGroups;

    private static readonly int NormalInfoMapId = Shader.PropertyToID("NormalInfoMap");
    private static readonly int NormalInfoScaleOffsetId = Shader.PropertyToID("_NormalInfoScaleOffset");

    private static readonly int WavDirId = Shader.PropertyToID("_WavDir");
    private static readonly int WavInfoId = Shader.PropertyToID("_WavInfo");

    private static readonly int WindDirId = Shader.PropertyToID("_WindDir");

    private static readonly int GrassCenterRangeId = Shader.PropertyToID("_GrassCenterRange");
    private static readonly int GrassCenterHeightId = Shader.PropertyToID("_GrassCenterHeight");

    private static GrassSystem _Instance;

    void Awake()
    {
        // Only children present at Awake are collected.
        grassGroups = new List<GrassGroup>(GetComponentsInChildren<GrassGroup>());
        _Instance = this;

        if (Optimizer.IsLowQuality())
        {
            // m_GrassRange holds grassRangeLQ when Optimizer.IsLowQuality reports true, and
            // grassRange otherwise.
            m_GrassRange = grassRangeLQ;
        }
        else
        {
            m_GrassRange = grassRange;
        }
    }

    private void OnDestroy()
    {
        // Clears the instance even if a later system has replaced it.
        _Instance = null;
    }

    public static GrassSystem Instance { get { return _Instance; } }

    void Start()
    {
        InitNormalInfo();
    }

    public void SetCenter(Vector3 c)
    {
        _center = c;
    }

    public void SetHeight(Vector2 h)
    {
        _centerHeight = h;
    }

    #region NormalInfo

    void InitNormalInfo()
    {
    }

    #endregion


    void UpdateGlobalProperty()
    {
        Vector4 wav_dir = new Vector4(wavDir0.x, wavDir0.y, wavDir1.x, wavDir1.y);
        Vector4 wav_info = new Vector4(timeScale, wavStrenth, 0, 0);

        Vector4 wind_dir = new Vector4(windDir0.x, windDir0.y, windDir1.x, windDir1.y);

        // Packs the center's xz with the fade start and end distances. Example: visibleRange 15
        // and ratio 1.5 give 15 and 22.5.
        Vector4 grass_center = new Vector4(_center.x, _center.z, visibleRange, visibleRange * visibleEndRangeRatio);

        // The z component is always 1.
        Vector3 grass_center_height = new Vector3(_centerHeight.x, _centerHeight.y, 1);

        Shader.SetGlobalVector(WavDirId, wav_dir);
        Shader.SetGlobalVector(WavInfoId, wav_info);
        Shader.SetGlobalVector(WindDirId, wind_dir);
        Shader.SetGlobalVector(GrassCenterRangeId, grass_center);
        Shader.SetGlobalVector(GrassCenterHeightId, grass_center_height);
    }

    void Update()
    {
        UpdateGlobalProperty();
        Culling();
    }

    public bool InGrass(Vector3 pos)
    {
        // Every group whose bounds lie within the fade end range is asked until one reports
        // grass.
        float r = visibleRange * visibleEndRangeRatio;
        for (int i = 0; i < grassGroups.Count; i++)
        {
            var gs = grassGroups[i];
            if (Vector3.Distance(gs.bounds.ClosestPoint(pos), pos) < r && gs.InGrass(pos))
            {
                return true;
            }
        }
        return false;
    }

    void Culling()
    {
        // Uses the fade end distance as the cutoff, so a group stays on until it is fully faded.
        float r = visibleRange * visibleEndRangeRatio;
        for (int i = 0; i < grassGroups.Count; i++)
        {
            var gs = grassGroups[i];
            // ClosestPoint returns the center itself when it lies inside a group's bounds, giving
            // distance 0. The y difference also counts toward the distance.
            if (Vector3.Distance(gs.bounds.ClosestPoint(_center), _center) < r)
            {
                gs.CullAll(false,true);
            }
            else
            {
                gs.CullAll(true,false);
            }
        }
    }
}
