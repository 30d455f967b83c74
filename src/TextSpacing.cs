/*
 * Spreads text glyphs horizontally about the centre, shifting each by _textSpacing times its
 * distance from the middle. It reads six stream vertices per glyph and writes each one back to the
 * glyph's four stored vertices.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



[UnityEngine.AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
  
    public float _textSpacing = 1f;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!this.IsActive() || vh.currentVertCount == 0)
        {
            return;
        }
        List<UIVertex> verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);
        int count = vh.currentIndexCount;
        UIVertex uIVertex;
        int glyphCount = count / 6;
        bool isJiShu = false;
        // Even counts centre between the two middle glyphs, hence the added 0.5: 4 glyphs shift by
        // -1.5, -0.5, 0.5 and 1.5 spacings.
        if (glyphCount % 2 == 0)
        {
            isJiShu = true;
        }
        if (isJiShu)
        {
            int halfGlyphCount = glyphCount / 2;
            for (int i = 0; i < count; i++)
            {
                uIVertex = verts[i];
                uIVertex.position += new Vector3(_textSpacing * ((float)(i / 6) - (float)halfGlyphCount + 0.5f), 0f, 0f);
                verts[i] = uIVertex;
                // Stream corners 0, 1, 2 and 4 map to stored vertices 0 to 3; corners 3 and 5
                // repeat stored ones and are skipped. For i = 10: 1 * 4 + 4 - 1 = 7.
                if (i % 6 <= 2)
                {
                    vh.SetUIVertex(uIVertex, i / 6 * 4 + i % 6);
                }
                else if (i % 6 == 4)
                {
                    vh.SetUIVertex(uIVertex, i / 6 * 4 + i % 6 - 1);
                }
            }
            return;
        }
        int middleGlyph = glyphCount / 2;
        for (int i = 0; i < count; i++)
        {
            uIVertex = verts[i];
            // Odd counts centre on the middle glyph: 3 glyphs shift by -1, 0 and 1 spacings.
            uIVertex.position += new Vector3(_textSpacing * ((float)(i / 6) - (float)middleGlyph), 0f, 0f);
            verts[i] = uIVertex;
            if (i % 6 <= 2)
            {
                vh.SetUIVertex(uIVertex, i / 6 * 4 + i % 6);
            }
            else if (i % 6 == 4)
            {
                vh.SetUIVertex(uIVertex, i / 6 * 4 + i % 6 - 1);
            }
        }
    }
}
