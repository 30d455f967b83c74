/*
 * Tints a UI graphic's mesh with a two-color gradient along its vertical or horizontal extent.
 * ModifyMesh first scans the triangle vertex stream for the lowest and highest coordinate on the
 * chosen axis. It then rewrites each vertex color according to where the vertex sits between those
 * bounds, shifted by Offset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient_UI : BaseMeshEffect
{
	[SerializeField]
	public Color StartColor = Color.white;

	[SerializeField]
	public Color EndColor = Color.black;

	[SerializeField]
	public Type GradientType = Type.Vertical;

	[SerializeField, Range(-1.5f, 1.5f)]
	public float Offset = 0;

	public enum Type
	{
		Vertical = 0,
		Horizontal = 1,
	}

	public override void ModifyMesh(VertexHelper helper)
	{
		// Returning early on an empty mesh also keeps the bound scan below from reading element 0
		// of an empty list.
		if (!IsActive() || helper.currentVertCount == 0)
		{
			return;
		}

		List<UIVertex> vertexs = new List<UIVertex>();
		helper.GetUIVertexStream(vertexs);

		int Count = vertexs.Count;

		switch (GradientType)
		{
			case Type.Vertical:
				float Tempy;
				float MaxY = vertexs[0].position.y;
				float MinY = vertexs[0].position.y;

				for (int i = (Count - 1); i >= 1; i--)
				{
					Tempy = vertexs[i].position.y;

					if (Tempy > MaxY)
					{
						MaxY = Tempy;
					}
					else if (Tempy < MinY)
					{
						MinY = Tempy;
					}
				}

				var DevideY = 1 / (MaxY - MinY);
				UIVertex vertexY = new UIVertex();

				for (int j = 0; j < helper.currentVertCount; j++)
				{
					helper.PopulateUIVertex(ref vertexY, j);
					// The normalized position is 0 at the lowest vertex (EndColor) and 1 at the
					// highest (StartColor), and Color.Lerp clamps it. With MinY 0, MaxY 100 and
					// Offset 0.2, a vertex at y 50 gets 0.3. A positive Offset therefore pushes
					// every vertex toward EndColor.
					vertexY.color = Color.Lerp(EndColor, StartColor, (vertexY.position.y - MinY) * DevideY - Offset);

					helper.SetUIVertex(vertexY, j);
				}

				break;
			case Type.Horizontal:
				float Tempx;
				float MaxX = vertexs[0].position.x;
				float MinX = vertexs[0].position.x;

				for (int i = (Count - 1); i >= 1; i--)
				{
					Tempx = vertexs[i].position.x;

					if (Tempx > MaxX)
					{
						MaxX = Tempx;
					}
					else if (Tempx < MinX)
					{
						MinX = Tempx;
					}
				}

				var DevideX = 1 / (MaxX - MinX);
				UIVertex vertexX = new UIVertex();

				for (int j = 0; j < helper.currentVertCount; j++)
				{
					helper.PopulateUIVertex(ref vertexX, j);
					// The same mapping is applied on x: the leftmost vertex takes EndColor and the
					// rightmost takes StartColor, before Offset is subtracted.
					vertexX.color = Color.Lerp(EndColor, StartColor, (vertexX.position.x - MinX) * DevideX - Offset);

					helper.SetUIVertex(vertexX, j);
				}

				break;
		}

	}
}
