/*
 * Adjusts a scene for low graphics quality levels. On Start it toggles two object lists and swaps
 * the standard and water materials to simpler shaders. It also turns off tree shadows and gives
 * the tree materials a cutout diffuse shader. Shaders are looked up by name once in Awake, so
 * Start and the other methods rely on Awake having run. Shader changes act on the Material objects
 * themselves, so OnDestroy sets the standard and water materials back to Standard and desktop
 * water. Add and Remove edit the disable list at run time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Optimizer : MonoBehaviour
{

    [SerializeField]
    private List<GameObject> m_ObjectsToDisable = new List<GameObject>();
    [SerializeField]
    private List<GameObject> m_ObjectsToEnable = new List<GameObject>();
    [SerializeField]
    private List<Material> m_StandardMaterials = new List<Material>();
    [SerializeField]
    private List<Material> m_WaterMaterials = new List<Material>();
    [SerializeField]
    private List<MeshRenderer> m_Trees = new List<MeshRenderer>();
    [SerializeField]
    private List<Material> m_TreesMaterial = new List<Material>();
    [SerializeField]
    private List<Material> m_RockMaterials = new List<Material>();
    private Shader diffuse_color, moblie, standard, water_desktop, water_mobile, vertex_animation_low, diffuse_transparent, rocks_switch;

    void Awake()
    {
        // Default Replacement Shaders
        diffuse_color = Shader.Find("Legacy Shaders/Diffuse");
        diffuse_transparent = Shader.Find("Legacy Shaders/Transparent/Cutout/Diffuse");
        moblie = Shader.Find("Mobile/Diffuse");
        standard = Shader.Find("Standard");
        water_desktop = Shader.Find("StylizedWater/Desktop");
        water_mobile = Shader.Find("StylizedWater/Mobile Advanced");
        vertex_animation_low = Shader.Find("Biped/VertexAnimationLow");
        rocks_switch = Shader.Find("Biped/MeshTerrainSwitch");
    }

    void Start()
    {
        // Quality level 0 or 1 counts as low; then objects in the disable list are hidden and
        // those in the enable list are shown.
        if (IsLowQuality())
        {
            ShowObjects(false);
            ReplaceShaders(true);
            SimplifyTrees();
        }
        else
        {
            // At higher quality the lists take the opposite states, so both lists are set
            // explicitly in either branch.
            ShowObjects(true);
        }
    }

    private void OnDestroy()
    {
        if (IsLowQuality())
        {
            ReplaceShaders(false);
        }
    }

    public static bool IsLowQuality()
    {
        // Compares the index of the current quality level, so the meaning depends on the order of
        // levels in the project's quality settings.
        return QualitySettings.GetQualityLevel() < 2;
    }

    /// <summary>
    /// 展示或隐藏物体
    /// </summary>
    /// <param name="state"></param>
    public void ShowObjects(bool state)
    {
        // Null entries are skipped, so unassigned or destroyed objects do not stop the loop.
        foreach (GameObject obj in m_ObjectsToDisable)
        {
            if (obj != null)
            {
                obj.SetActive(state);
            }
        }
        foreach (GameObject obj in m_ObjectsToEnable)
        {
            if (obj != null)
            {
                obj.SetActive(!state);
            }
        }
    }

    /// <summary>
    /// 简化植被
    /// </summary>
    public void SimplifyTrees()
    {
        foreach (MeshRenderer rd in m_Trees)
        {
            rd.receiveShadows = false;
            rd.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
        foreach (Material m in m_TreesMaterial)
        {
            m.shader = diffuse_transparent;
        }
    }

    /// <summary>
    /// 将材质替换为简易材质
    /// </summary>
    /// <param name="replace"></param>
    private void ReplaceShaders(bool replace)
    {
        foreach (Material m in m_StandardMaterials)
        {
            if (replace)
            {
                // Materials tinted other than white get Legacy Diffuse, which keeps the color;
                // white ones take Mobile/Diffuse.
                if (m.color == Color.white)
                {
                    m.shader = moblie;
                }
                else
                {
                    m.shader = diffuse_color;
                }
            }
            else
            {
                // Restoring sets Standard on every listed material, whatever shader it held before
                // the swap.
                m.shader = standard;
            }
        }
        foreach (Material m in m_WaterMaterials)
        {
            if (replace)
            {
                m.shader = water_mobile;
            }
            else
            {
                m.shader = water_desktop;
            }
        }
    }

    /// <summary>
    /// 岩石地形，掩码图很大的问题
    /// </summary>
    private void ReplaceRockMaterial()
    {
        foreach (Material m in m_RockMaterials)
        {
            m.shader = rocks_switch;
        }
    }

    public void Remove(GameObject[] objects)
    {
        foreach (GameObject obj in objects)
        {
            if (m_ObjectsToDisable.Contains(obj))
            {
                m_ObjectsToDisable.Remove(obj);
            }
        }
    }

    public void Add(GameObject[] objects, bool hide)
    {
        foreach (GameObject obj in objects)
        {
            // Only objects not already listed are added, and hide deactivates only those newly
            // added ones.
            if (!m_ObjectsToDisable.Contains(obj))
            {
                m_ObjectsToDisable.Add(obj);
                if (hide)
                {
                    obj.SetActive(false);
                }
            }
        }
    }
}
