/*
 * Switches a projected decal between its starting base and emissive colors and a target pair.
 * Active either snaps the colors at once or, in smooth mode, only sets a direction that
 * FixedUpdate follows over moveTime seconds.
 */
using PelbeRa.Decals;
using UnityEngine;

namespace Biped
{
	public class DecalColorChangeable : MonoBehaviour
	{
		public ProjectionRenderer render;

		public bool bIsSmoothChange;

		private float moveTimer;

		private float moveDir;

		public float moveTime = 3f;

		private Color startColor;

		private Color emissiveStartColor;

		public Color endColor;

		public Color emissiveColor;

		public void Awake()
		{
			if (!render)
			{
				render = GetComponentInChildren<ProjectionRenderer>();
			}
			if (render)
			{
				// Property 0 holds the base color and property 1 the emissive color; both are read
				// here so the decal can later return to its authored colors.
				startColor = render.Properties[0].color;
				emissiveStartColor = render.Properties[1].color;
			}
		}

		public void Active(float value)
		{
			if (!bIsSmoothChange)
			{
				bool reachedEnd = value >= 1f;
				if (render)
				{
					render.SetColor(0, reachedEnd ? endColor : startColor);
					render.SetColor(1, reachedEnd ? emissiveColor : emissiveStartColor);
					render.UpdateProperties();
				}
			}
			else
			{
				// Only the direction is stored here. moveDir starts at 0, so nothing moves until
				// the first call.
				moveDir = ((value >= 1f) ? 1f : (-1f));
			}
		}

		private void FixedUpdate()
		{
			if (bIsSmoothChange)
			{
				// With moveTime 3 and a fixed step of 0.02, the timer gains 0.02 per step, so t
				// goes from 0 to 1 in 150 steps and then holds at the clamp.
				moveTimer = Mathf.Clamp(moveTimer + moveDir * Time.fixedDeltaTime, 0f, moveTime);
				float t = moveTimer / moveTime;
				SetColor(Color.Lerp(startColor, endColor, Mathf.SmoothStep(0f, 1f, t)));
				SetEmissiveColor(Color.Lerp(emissiveStartColor, emissiveColor, Mathf.SmoothStep(0f, 1f, t)));
			}
		}

		private void SetEmissiveColor(Color m_Color)
		{
			if (render)
			{
				render.SetColor(1, m_Color);
				render.UpdateProperties();
			}
		}

		private void SetColor(Color m_Color)
		{
			if (render)
			{
				// This does not call UpdateProperties. FixedUpdate calls SetEmissiveColor right
				// after this, and that call applies both changed colors.
				render.SetColor(0, m_Color);
			}
		}
	}
}
