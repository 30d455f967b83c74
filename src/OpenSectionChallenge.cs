using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OpenSectionChallenge : MonoBehaviour
{
	[Serializable]
	public class ChallengeData
	{
		[Header("[main section]")]
		public List<GameObject> section;

		[Header("[section attach objects]")]
		public List<GameObject> objs;

		private List<GameObject> sectionObject;

		/// <summary>
		/// Collects the direct children of each main section, skipping those whose tag is in
		/// viewIgnore.
		/// </summary>
		public void Initial(string[] viewIgnore)
		{
			sectionObject = new List<GameObject>();
			for (int i = 0; i < section.Count; i++)
			{
				for (int j = 0; j < section[i].transform.childCount; j++)
				{
					bool keep = false;
					Transform child = section[i].transform.GetChild(j);
					for (int k = 0; k < viewIgnore.Length; k++)
					{
						if (child.tag.Equals(viewIgnore[k]))
						{
							keep = false;
							break;
						}
						keep = true;
					}
					if (keep)
					{
						sectionObject.Add(child.gameObject);
					}
				}
			}
		}

		public void State(bool active)
		{
			for (int i = 0; i < sectionObject.Count; i++)
			{
				sectionObject[i].SetActive(active);
			}
			for (int j = 0; j < objs.Count; j++)
			{
				objs[j].SetActive(active);
			}
		}
	}

	public static OpenSectionChallenge Instance;

	public List<ChallengeData> section;

	[Header("[hide object name]")]
	public string[] hideObjectName;

	private List<GameObject> hideObjects;

	[Header("[enable type name(namespace.class)]")]
	public string[] objectType;

	private List<Behaviour> enableObjects;

	public string[] viewIgnore = new string[1] { "ViewIgnore" };

	public int waitTimer = 1;

	private bool firstSkipEnable = true;

	private WaitForSeconds wait;

	private int lastID = -1;

	private int currID = -1;

	/// <summary>
	/// On anything but low quality the component disables itself before any setup runs, so Instance
	/// stays unset.
	/// </summary>
	private void Awake()
	{
		if (Optimizer.IsLowQuality())
		{
			Instance = this;
		}
		else
		{
			base.gameObject.SetActive(false);
			return;
		}
		wait = new WaitForSeconds((float)waitTimer);
		if (hideObjects == null)
		{
			hideObjects = new List<GameObject>();
		}
		if (enableObjects == null)
		{
			enableObjects = new List<Behaviour>();
		}
		for (int i = 0; i < section.Count; i++)
		{
			section[i].Initial(viewIgnore);
		}
		for (int j = 0; j < hideObjectName.Length; j++)
		{
			GameObject gameObject = GameObject.Find(hideObjectName[j]);
			if ((bool)gameObject)
			{
				hideObjects.Add(gameObject);
			}
		}
		for (int k = 0; k < objectType.Length; k++)
		{
			// FindObjectOfType returns only the first match for each type name.
			UnityEngine.Object @object = UnityEngine.Object.FindObjectOfType(Type.GetType(objectType[k]));
			if ((bool)@object)
			{
				enableObjects.Add(@object as MonoBehaviour);
			}
		}
	}

	/// <summary>
	/// Shows only the indexed challenge section and hides all others. A negative index is not
	/// rejected.
	/// </summary>
	public void OpenSection(int index)
	{
		if (index >= section.Count)
		{
			Debug.LogError("index out range");
			return;
		}
		for (int i = 0; i < section.Count; i++)
		{
			if (i != index)
			{
				section[i].State(active: false);
			}
		}
		section[index].State(active: true);
		currID = index;
		// When the section changes, the hidden objects are shown briefly and hidden again after
		// waitTimer seconds.
		if (lastID != currID && !firstSkipEnable)
		{
			lastID = currID;
			HideObject(active: true);
			StartCoroutine(WaitHideObject());
		}
	}

	/// <summary>
	/// The first enable waits before hiding; later enables hide immediately.
	/// </summary>
	private void OnEnable()
	{
		if (firstSkipEnable)
		{
			StartCoroutine(WaitHideObject());
		}
		else
		{
			HideObject(active: false);
		}
	}

	/// <summary>
	/// Hidden objects and the listed behaviours are restored when this component goes away.
	/// </summary>
	private void OnDisable()
	{
		HideObject(active: true);
	}

	private void OnDestroy()
	{
		HideObject(active: true);
	}

	private IEnumerator WaitHideObject()
	{
		yield return wait;
		HideObject(active: false);
		firstSkipEnable = false;
	}

	/// <summary>
	/// The active flag drives both SetActive on the named objects and enabled on the found
	/// behaviours.
	/// </summary>
	private void HideObject(bool active)
	{
		if (hideObjects != null)
		{
			for (int i = 0; i < hideObjects.Count; i++)
			{
				if ((bool)hideObjects[i])
				{
					hideObjects[i].SetActive(active);
				}
			}
		}
		if (enableObjects == null)
		{
			return;
		}
		for (int j = 0; j < enableObjects.Count; j++)
		{
			if ((bool)enableObjects[j])
			{
				enableObjects[j].enabled = active;
			}
		}
	}
}
