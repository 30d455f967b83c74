/*
 * Shows a smoothed frame rate that turns red below 25 frames per second.
 */
using UnityEngine;
using UnityEngine.UI;
public class FPSCounter : MonoBehaviour
{

	Text tFPS;

	void Awake()
	{
		tFPS = GetComponent<Text>();
	}

	float deltaTime = 0.0f;
	void Update()
	{
		// Moves the average a tenth of the way toward each frame; at 0.02 s with a 0.04 s frame it
		// becomes 0.022 s, about 45 fps. The first frame starts from zero, so 0.02 s reads as 500
		// fps.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
		float fps = 1.0f / deltaTime;

		if (fps < 25)
		{
			tFPS.color = Color.red;
		}
		else
		{
			tFPS.color = Color.green;
		}

		// The zero placeholder rounds to a whole number, so 45.4 shows as "fps 45".
		tFPS.text = fps.ToString("fps 0");
	}
}
