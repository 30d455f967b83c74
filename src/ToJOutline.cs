/*
 * Outlines a UI graphic by drawing four copies of its mesh, tinted with effectColor and shifted
 * diagonally by plus or minus effectDistance, before the original geometry.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/ToJ Effects/ToJ Outline", 15)]
public class ToJOutline : Shadow
{
    private List<UIVertex> m_Verts = new List<UIVertex>();

    protected ToJOutline()
    {

    }
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        vh.GetUIVertexStream(m_Verts);

        int originalCount = m_Verts.Count;
        int neededCpacity = m_Verts.Count * 5;
        if (m_Verts.Capacity < neededCpacity)
            m_Verts.Capacity = neededCpacity;

        // Each call tints and offsets the range from start to end in place and appends untouched
        // copies, so after four passes the shadows fill the first four fifths and the original
        // vertices sit last; N = 6 gives shadows at 0 to 23 and originals at 24 to 29.
        int start = 0;

        int end = m_Verts.Count;
        ApplyShadowZeroAlloc(m_Verts, effectColor, start, m_Verts.Count, effectDistance.x, effectDistance.y);
        start = end;

        end = m_Verts.Count;
        ApplyShadowZeroAlloc(m_Verts, effectColor, start, m_Verts.Count, effectDistance.x, -effectDistance.y);
        start = end;

        end = m_Verts.Count;
        ApplyShadowZeroAlloc(m_Verts, effectColor, start, m_Verts.Count, -effectDistance.x, effectDistance.y);
        start = end;

        end = m_Verts.Count;
        ApplyShadowZeroAlloc(m_Verts, effectColor, start, m_Verts.Count, -effectDistance.x, -effectDistance.y);




        Text txt = GetComponent<Text>();
        // With that shader, uv1 is zeroed on the shadow vertices only; the original vertices keep
        // theirs.
        if (txt != null && txt.material.shader == Shader.Find("Text Effects/Fancy Text"))
        {
            for (int i = 0; i < m_Verts.Count - originalCount; i++)
            {
                UIVertex ert = m_Verts[i];
                ert.uv1 = new Vector2(0, 0);
                m_Verts[i] = ert;
            }
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(m_Verts);
    }
}
