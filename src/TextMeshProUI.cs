/*
 * TextMeshProUGUI subclass that overrides both UpdateVertexData overloads. Each one walks the
 * materials before calling the base update: material 0 uses the component's own mesh and the rest
 * use a sub-text object's mesh.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

public class TextMeshProUI : TextMeshProUGUI
{
    public override void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
    {
        int count = m_textInfo.materialCount;
        for (int i = 0; i < count; i++)
        {
            if (i == 0)
            {
                Mesh mesh = m_mesh;
            }
            else
            {
                Mesh mesh = m_subTextObjects[i].mesh;
            }
        }
        base.UpdateVertexData(flags);
    }


    public override void UpdateVertexData()
    {
        int count = m_textInfo.materialCount;
        for (int i = 0; i < count; i++)
        {
            if (i == 0)
            {
                Mesh mesh = m_mesh;
            }
            else
            {
                // Only this overload trims unused vertices from each sub-mesh before the base
                // update.
                m_textInfo.meshInfo[i].ClearUnusedVertices();
                Mesh mesh = m_subTextObjects[i].mesh;
            }
        }
        base.UpdateVertexData();
    }
}
