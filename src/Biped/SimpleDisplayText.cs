/*
 * Shows a string on a TextMesh with a scale pop and a colour that eases toward a target. The
 * setters only store the string and the targets. Update writes the text when it differs, steps the
 * pop one frame and moves the material's _Color a colorLerp fraction of the way toward the target.
 */
using System;
using SRF;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
	public class SimpleDisplayText : MonoBehaviour
	{
		public TextMesh textMesh;

		public AnimationCurve popScaleCurve = new AnimationCurve();

		public float colorLerp = 0.2f;

		[System.NonSerialized]
		string textContent = "";

		[System.NonSerialized]
		Vector3 popScaleBase= Vector3.one;

		[System.NonSerialized]
		int popScaleFrame = 8;

		[System.NonSerialized]
		float popScaleMultiplier = 1.25f;

		[System.NonSerialized]
		float popScaleLerp = 0.5f;

		[System.NonSerialized]
		Color colorTarget = Color.white;

		[System.NonSerialized]
		MeshRenderer textRenderer;

		[System.NonSerialized]
		int popScaleFrameRuntime;

		void Awake()
		{
			OnAwake();
		}

		void OnAwake()
		{
			// Seeded from the mesh, so without a setter call Update leaves the existing text
			// unchanged.
			textContent = textMesh.text;

			textRenderer = textMesh.GetComponent<MeshRenderer>();
			popScaleBase = textMesh.transform.localScale;
		}

		void Update()
		{
			TextUpdate();
		}

		void TextUpdate()
		{
			if (textContent != textMesh.text) {
				textMesh.text = textContent;
			}
			// The pop is counted in frames. After popScaleFrame steps the scale holds the curve's
			// end value, and Pop with 0 frames does nothing.
			if (popScaleFrameRuntime < popScaleFrame) {
				popScaleFrameRuntime++;
				var lerp = (float)popScaleFrameRuntime / popScaleFrame;
				textMesh.transform.localScale = popScaleBase * Mathf.Lerp(1.0f, popScaleMultiplier, popScaleCurve.Evaluate(lerp));
			}

			var mainColor = textRenderer.material.GetColor("_Color");
			textRenderer.material.SetColor("_Color", Color.Lerp(mainColor, colorTarget, colorLerp));
		}

		public void SetTextByNumber(int n)
		{
			this.textContent = n.ToString();
		}
		public void SetTextByString(string s)
		{
			this.textContent = s;
		}

		public void SetColor(Color c)
		{
			colorTarget = c;
		}

		public void Pop(int frame, float multiplier)
		{
			popScaleFrame = frame;
			popScaleMultiplier = multiplier;
			popScaleFrameRuntime = 0;
		}
	}
}
