using System;
using System.Collections.Generic;
using UnityEngine;
using Biped;

[MonoHeader("If there is no camera trigger in a level, collision resolution is used\r(This script should be mounted under the Checkpoint Collection node sub-object)")]
public class OpenSectionTrigger : MonoBehaviour
{
	public enum ControlEnviroment
	{
		Rendering,
		Scripts,
		All
	}

	public enum CodeState
	{
		DEFAULT,
		CLOSE,
		OPEN
	}

	[Serializable]
	public class CloseAttachEnvironment
	{
		[Header("Close additional environments")]
		public List<GameObject> closeAttach = new List<GameObject>();

		[Header("Open additional environment")]
		public List<GameObject> openAttach = new List<GameObject>();
	}

	public bool challenge;

	public string[] tag = new string[2] { "Player/Girl", "Player/Boy" };

	public int index = -1;

	public int[] closeID;

	public CodeState closeLastCode;

	public bool runIgnoreGoodMotion;

	[EnumFlags]
	public SceneParams.IgnoreGoodMotion ignoreGoodMotion = SceneParams.IgnoreGoodMotion.Default;

	public bool playerTakeEffect;

	[Header("There may be scripts in some additional environments, close/open")]
	public ControlEnviroment controlAttachCode;

	public CloseAttachEnvironment envirunment = new CloseAttachEnvironment();

	public bool manualControlActive;

	public UnityEngine.Events.UnityEvent playeEvent;

	public float GAFov = -1f;

	public float GAFar = -1f;

	/// <summary>
	/// Ignores re-entry for about one second after a trigger has fired.
	/// </summary>
	private float runInterval = 1f;

	private bool runTriggerCode = true;

	private float runTimer;

	/// <summary>
	/// Forces the collider to be a trigger so OnTriggerEnter fires.
	/// </summary>
	private void Awake()
	{
		Collider component = GetComponent<Collider>();
		if ((bool)component)
		{
			component.isTrigger = true;
		}
	}

	private void Update()
	{
		runTimer += Time.deltaTime;
		if (runTimer > runInterval)
		{
			runTimer = 0f;
			runTriggerCode = true;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		// The order matters: environment and parameters are applied before the sections are
		// switched.
		if (CheckTag(other) && runTriggerCode)
		{
			playeEvent?.Invoke();
			Environment();
			UpdateGrassControl();
			RunningIgnoreGoodMotion();
			RunningSectionCodeState();
			RunningOpenSection();
			runTriggerCode = false;
		}
	}

	private bool CheckTag(Collider other)
	{
		for (int i = 0; i < tag.Length; i++)
		{
			if (other.CompareTag(tag[i]))
			{
				return true;
			}
		}
		return false;
	}

	public void PlayEvent()
	{
		if (playeEvent != null)
		{
			playeEvent.Invoke();
		}
	}

	public void RunningIgnoreGoodMotion()
	{
		if (runIgnoreGoodMotion)
		{
			SceneParams.Instance.SetGoodParams(ignoreGoodMotion);
		}
	}

	public void RunningSectionCodeState()
	{
		// DEFAULT (0) leaves the code state alone. CLOSE passes false and OPEN passes true.
		if (closeLastCode != CodeState.DEFAULT)
		{
			bool state = closeLastCode != CodeState.CLOSE;
			OpenSection.Instance.UpdateSectionCodeState(closeID, state);
		}
	}

	public void RunningOpenSection()
	{
		// An index of -1 means this trigger does not switch sections.
		if (index != -1)
		{
			if (challenge)
			{
				OpenSectionChallenge.Instance.OpenSection(index);
			}
			else
			{
				OpenSection.Instance.OpenLevel(index);
			}
		}
	}

	/// <summary>
	/// Opens the attached environments first, then closes. An object in both lists therefore ends
	/// up closed.
	/// </summary>
	public void Environment()
	{
		for (int i = 0; i < envirunment.openAttach.Count; i++)
		{
			GameObject attachObject = envirunment.openAttach[i];
			if (attachObject != null)
			{
				Section section = attachObject.GetComponentInChildren<Section>();
				bool active = attachObject.activeSelf;
				bool sectionAc = true;
				GetControlAttachCode(ref active, ref sectionAc, def: true);
				attachObject.SetActive(active);
				if (section != null)
				{
					section.UpdateActive(sectionAc);
					if (active)
					{
						section.EnablePhysics(state: true);
						// Reactivates every direct child, overriding any state it had before.
						for (int j = 0; j < section.transform.childCount; j++)
						{
							section.transform.GetChild(j).gameObject.SetActive(value: true);
						}
					}
					section.manualControlActive = manualControlActive;
				}
			}
		}
		for (int k = 0; k < envirunment.closeAttach.Count; k++)
		{
			GameObject attachObject = envirunment.closeAttach[k];
			if (attachObject == null)
			{
				continue;
			}
			Section section = attachObject.GetComponentInChildren<Section>();
			bool active = attachObject.activeSelf;
			bool sectionAc = true;
			GetControlAttachCode(ref active, ref sectionAc, def: false);
			attachObject.SetActive(active);
			if (section != null)
			{
				section.UpdateActive(sectionAc);
				section.manualControlActive = manualControlActive;
			}
		}
	}

	/// <summary>
	/// Rendering sets only GameObject activity and Scripts sets only Section.UpdateActive. Anything
	/// the mode leaves alone keeps its current value.
	/// </summary>
	private void GetControlAttachCode(ref bool ac, ref bool sectionAc, bool def)
	{
		switch (controlAttachCode)
		{
		case ControlEnviroment.Rendering:
			ac = def;
			break;
		case ControlEnviroment.Scripts:
			sectionAc = def;
			break;
		case ControlEnviroment.All:
			ac = def;
			sectionAc = def;
			break;
		}
	}

	public void UpdateGrassControl()
	{
		if (GrassActiveControl.Instance != null)
		{
			// Non-positive values, such as the default -1, leave the current attenuation
			// unchanged.
			if (GAFov > 0f)
			{
				GrassActiveControl.Instance.fovAttenuation = GAFov;
			}
			if (GAFar > 0f)
			{
				GrassActiveControl.Instance.farAttenuation = GAFar;
			}
		}
	}
}
