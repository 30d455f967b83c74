/*
 * Keeps a three-line text label showing the network role, the current scene with its quality
 * level, and the app version. Each update writes one slot of the info array and then redraws the
 * whole label, so slots written earlier stay on screen. The scene line refreshes on every scene
 * load through the handler subscribed in Awake and removed in OnDestroy. UpdateQualityLabel and
 * UpdateHostInfo are public so callers can refresh those lines on demand.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AppVersion : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; a later instance overwrites an earlier one.
	/// </summary>
	public static AppVersion I;

	public enum HostType
	{
		None,
		Host,
		Client
	}

	[SerializeField]
	private Text appInfo;

	/// <summary>
	/// Slot 0 is the host role, slot 1 the scene and quality, slot 2 the version line; unset slots
	/// print as empty lines.
	/// </summary>
	private string[] info = new string[3];

	private void Awake()
	{
		I = this;
		SceneManager.sceneLoaded += OnSceneLoaded;
		UpdateVersion();
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		I = null;
	}

	public void UpdateVersion()
	{
		string text = "PC";
		text = "Steam EOS";
		info[2] = $"{text} v{Application.version} ({BuildInfo.buildDateTime})";
		RedrawText();
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		info[1] = $"{scene.name} [{GetQualityName()}]";
		RedrawText();
	}

	public void UpdateQualityLabel()
	{
		info[1] = $"{SceneManager.GetActiveScene().name} [{GetQualityName()}]";
		RedrawText();
	}

	/// <summary>
	/// Only levels 0, 1, 4 and 5 have names; any other level falls through to its number, so level
	/// 2 shows as "[2]".
	/// </summary>
	private string GetQualityName()
	{
		switch (QualitySettings.GetQualityLevel())
		{
		case 0:
			return "Very low";
		case 1:
			return "Low";
		case 4:
			return "Medium";
		case 5:
			return "High";
		default:
			return QualitySettings.GetQualityLevel().ToString();
		}
	}

	public void UpdateHostInfo(HostType type)
	{
		switch (type)
		{
		case HostType.None:
			info[0] = string.Empty;
			break;
		case HostType.Host:
			info[0] = "SERVER";
			break;
		case HostType.Client:
			info[0] = "CLIENT";
			break;
		}
		RedrawText();
	}

	/// <summary>
	/// Joins all three slots with newlines, so an empty role still leaves a blank first line.
	/// </summary>
	private void RedrawText()
	{
		appInfo.text = $"{info[0]}\n{info[1]}\n{info[2]}";
	}
}
