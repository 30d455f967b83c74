/*
 * Fades the alpha of a projected decal's first color up and down while blinking. Awake reads the
 * renderer's color at index 0 and starts from aphlaMin. FixedUpdate steps the alpha each physics
 * tick and flips direction after blinkShowFrame ticks falling or blinkHideFrame ticks rising.
 * Update pushes the current color to the renderer every frame, and StartBlink and StopBlink set
 * alpha to aphlaMax and play optional sound events.
 */
using UnityEngine;
using PelbeRa.Decals;

namespace Biped
{
	public class Blinkable : AOIBehaviour
	{
		public string blinkSoundEv;
		public string stopBlinkSoundEv;
		public float aphlaMin = 0;
		public float aphlaMax = 1;
		public int blinkMaterialsIndx;
		public bool stopResetColor;
		public string shaderColor = "_TintColor";
		public int blinkShowFrame = 25;
		public int blinkHideFrame = 10;
		private ProjectionRenderer render;
		private Color color;
		private Material[] materials;
		private bool isBlink;
		private int blinkFrame;
		private bool blinkR;

		// Use this for initialization
		public void Awake()
		{
			render = GetComponent<ProjectionRenderer>();
			color = render.Properties[0].color;
			color.a = aphlaMin;
		}

		// Update is called once per frame
		void Update()
		{
			// Writes the color every frame, even when not blinking, so changes from ResetColor,
			// StartBlink and StopBlink appear on the next frame.
			render.SetColor(0, color);
		}

		public void StartBlink()
		{
			isBlink = true;
			color.a = aphlaMax;
			// blinkR true means the alpha is falling toward aphlaMin.
			blinkR = true;

			if (!string.IsNullOrEmpty(blinkSoundEv))
			{
				SoundManager.Instance.PlaySoundEffect(blinkSoundEv, gameObject);
			}
		}

		public void StopBlink()
		{
			isBlink = false;
			// Stopping leaves alpha at aphlaMax unless stopResetColor sends it back to aphlaMin.
			color.a = aphlaMax;

			if (!string.IsNullOrEmpty(stopBlinkSoundEv))
			{
				SoundManager.Instance.PlaySoundEffect(stopBlinkSoundEv, gameObject);
			}

			if (stopResetColor)
			{
				ResetColor();
			}
		}

		public void ResetColor()
		{
			color.a = aphlaMin;
			blinkFrame = 0;
			blinkR = false;
		}

		public void FixedUpdate()
		{
			if (isBlink)
			{
				blinkFrame++;
				if (blinkR)
				{
					// Both directions step by 1/blinkHideFrame, and each guard keeps alpha one
					// step inside the range. With blinkHideFrame 10 and aphlaMin 0, alpha falls
					// from 1 by 0.1 per tick and stops near 0.1.
					if (color.a > aphlaMin + 1f / blinkHideFrame)
					{
						color.a -= 1f / blinkHideFrame;
					}
				}
				else
				{
					if (color.a < aphlaMax - 1f / blinkHideFrame)
					{
						color.a += 1f / blinkHideFrame;
					}
				}

				// The falling phase lasts blinkShowFrame ticks (25 by default) and the rising
				// phase blinkHideFrame ticks (10 by default). The counter resets on each switch,
				// and the return keeps both checks from firing in one tick.
				if (blinkFrame >= blinkShowFrame && blinkR)
				{
					blinkR = false;
					blinkFrame = 0;
					return;
				}

				if (blinkFrame >= blinkHideFrame && !blinkR)
				{
					blinkR = true;
					blinkFrame = 0;
					return;
				}
			}
		}
	}
}
