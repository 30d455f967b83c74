/*
 * Shows one digit on a projected decal by selecting a cell of a texture grid, with an optional
 * scale pop and eased colour. The setters only store targets. Every Update applies the number,
 * steps the pop, eases the colour and then calls UpdateProperties, so the renderer receives all
 * three changes in the same frame.
 */
using System;
using SRF;
using UnityEngine;
using UnityEngine.UI;


namespace Biped
{
	public class SimpleDisplayNumberDecal : AOIBehaviour
	{
		[Header("Size")]
		public Vector2Int gridSize = Vector2Int.one;

		[Header("Pop")]
		public AnimationCurve popScaleCurve = new AnimationCurve();

		[Header("Color")]
		public float colorLerp = 0.2f;

		public PelbeRa.Decals.ProjectionRenderer projectionRenderer;

		[System.NonSerialized]
		int popScaleFrameLength = 8;

		[System.NonSerialized]
		float popScaleMultiplier = 1.25f;

		[System.NonSerialized]
		float popScaleLerp = 0.5f;

		[System.NonSerialized]
		Vector3 popScaleBase = Vector3.one;

		[System.NonSerialized]
		int displayNumberTarget;

		/// <summary>
		/// Starts at -1 so it differs from the target's initial 0, which makes the first Update
		/// always write tiling and offset.
		/// </summary>
		[System.NonSerialized]
		int displayNumber = -1;

		[System.NonSerialized]
		Color colorRuntime = Color.white;

		[System.NonSerialized]
		Color colorTarget = Color.white;

		[System.NonSerialized]
		int popScaleFrameRuntime;

		void Awake()
		{
			OnAwake();
		}

		void OnAwake()
		{
			popScaleBase = projectionRenderer.transform.localScale;
		}

		void Update()
		{
			NumberUpdate();
			PopUpdate();
			ColorUpdate();
			PropertyUpdate();
		}

		void NumberUpdate()
		{
			if (displayNumberTarget == displayNumber) {
				return;
			}

			displayNumber = displayNumberTarget;
			var sY = 1.0f / gridSize.y;
			var sX = 1.0f / gridSize.x;
			var tiling = new Vector2(sX, sY);
			// Cells read left to right from the top row. With gridSize (4,3) and number 5: the
			// column is 5 % 4 = 1 and the row from the bottom is 3 - 1 - 1 = 1, so the offset is
			// (0.25, 1/3).
			var offset = new Vector2(sX * (displayNumber % gridSize.x), sY * (gridSize.y - 1 - displayNumber / gridSize.x));
			projectionRenderer.Tiling = tiling;
			projectionRenderer.Offset = offset;

		}

		void PopUpdate()
		{
			// The pop is counted in frames, not time. After the last frame the scale keeps the
			// curve's end value, and a length of 0 disables the pop.
			if (popScaleFrameRuntime < popScaleFrameLength) {
				popScaleFrameRuntime++;
				var lerp = (float)popScaleFrameRuntime / popScaleFrameLength;
				projectionRenderer.transform.localScale = popScaleBase * Mathf.Lerp(1.0f, popScaleMultiplier, popScaleCurve.Evaluate(lerp));
			}
		}

		void ColorUpdate()
		{
			colorRuntime = Color.Lerp(colorRuntime, colorTarget, colorLerp);
			projectionRenderer.SetColor(0, colorRuntime);
		}

		void PropertyUpdate()
		{
			
			this.projectionRenderer.UpdateProperties();
		}

		public void SetNumber(int number)
		{
			// Out-of-range values clamp, so 12 shows 9 and -3 shows 0.
			displayNumberTarget = Mathf.Clamp(number, 0, 9);
		}

		public void SetColor(Color c)
		{
			colorTarget = c;
		}

		public void Pop(int frame, float multiplier)
		{
			popScaleFrameLength = frame;
			popScaleMultiplier = multiplier;
			popScaleFrameRuntime = 0;
		}
	}
}
