using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Biped;
using UnityEngine;

[MonoHeader("If you need to ignore some special elements in some scenes (NiceBoat in level 7, etc., add the type \rnamespace.class) in the Inspector\r\nIf [ViewIgnore] is checked, select the dynamic object Tag as [ViewIgnore], such as NPC, or boat, balloon, etc...")]
public class OpenSection : MonoBehaviour
{
	/// <summary>
	/// Wraps one child object together with the active state it had at initialisation, so hiding
	/// and re-showing it restores that saved state.
	/// </summary>
	public class SectionInChildObject
	{
		public GameObject obj;

		public bool curr_state;

		public bool runCode = true;

		/// <summary>
		/// Showing restores curr_state, so children that started inactive stay inactive; hiding
		/// always deactivates.
		/// </summary>
		public void State(bool show)
		{
			bool active = false;
			if (show)
			{
				active = curr_state;
			}
			else
			{
				active = false;
			}
			obj.SetActive(active);
		}
	}

	[Serializable]
	public class AttachSection
	{
		public int[] levelID;

		public List<GameObject> section;

		private List<SectionInChildObject> obj;

		/// <summary>
		/// Records every direct child of each attached section whose tag is not in the given list,
		/// along with its initial activeSelf.
		/// </summary>
		public void Initial(string[] tag)
		{
			obj = new List<SectionInChildObject>();
			for (int i = 0; i < section.Count; i++)
			{
				for (int j = 0; j < section[i].transform.childCount; j++)
				{
					Transform child = section[i].transform.GetChild(j);
					bool keep = true;
					for (int k = 0; k < tag.Length; k++)
					{
						if (child.tag.Equals(tag[k]))
						{
							keep = false;
							break;
						}
					}
					if (keep)
					{
						obj.Add(new SectionInChildObject
						{
							obj = child.gameObject,
							curr_state = child.gameObject.activeSelf
						});
					}
				}
			}
		}

		/// <summary>
		/// Shows the attached children if any id matches an entry in levelID, otherwise hides them.
		/// A -1 in id never matches a valid level.
		/// </summary>
		public void Active(int[] id)
		{
			bool levelMatches = false;
			for (int i = 0; i < id.Length; i++)
			{
				for (int j = 0; j < levelID.Length; j++)
				{
					if (id[i] == levelID[j])
					{
						levelMatches = true;
					}
				}
				if (levelMatches)
				{
					break;
				}
			}
			for (int k = 0; k < obj.Count; k++)
			{
				obj[k].State(levelMatches);
			}
		}
	}

	[Serializable]
	public class CompleteBehaviorTree
	{
		public BehaviorTree bt;

		public bool closeCompleted;

		public CompleteBehaviorTree(BehaviorTree bt)
		{
			this.bt = bt;
		}
	}

	[Serializable]
	public class SectionBehaviorTree
	{
		public List<CompleteBehaviorTree> behaviorTrees;

		public SectionBehaviorTree(List<CompleteBehaviorTree> behaviorTrees)
		{
			this.behaviorTrees = behaviorTrees;
		}
	}

	public static OpenSection Instance;

	[ReadOnly]
	public int CurrentSectionID;

	public GameObject[] Section;

	[HideInInspector]
	public Dictionary<int, List<SectionInChildObject>> SectionObject = new Dictionary<int, List<SectionInChildObject>>();

	public List<AttachSection> attachSection;

	[Header("Behavior trees in levels")]
	public List<SectionBehaviorTree> sectionBehaviorTrees = new List<SectionBehaviorTree>();

	public bool useTagIgnore;

	public int LastValue = 1;

	public int NextValue = 1;

	[Header("Ignore object/sub-object types (namespace.class)")]
	public List<string> IgnoreTypeStr = new List<string>
	{
		"Biped.CreatureNPC",
		"Biped.Cutscene"
	};

	[Header("Ignore object tags, you need to check UseTagIgnore")]
	public string[] IgnoreTag = new string[1] { "ViewIgnore" };

	private Type[] IgnoreType;

	public bool skip;

	public bool skip_attachCode;

	[Header("Turn on the control of StartWhenEnable in the behavior tree in the level to prevent repeated turning on")]
	public bool openControlBT;

	public int RunStartIndex;

	public UnityEngine.Events.UnityEvent startPlayEvent;

	private bool isRun;

	private float startTimer;

	/// <summary>
	/// Instance is set in Awake so triggers can reach it before any Start runs.
	/// </summary>
	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		bool forceEnable = false;
		// Only runs on low quality; otherwise the component deactivates itself and no section is
		// ever toggled.
		if (Optimizer.IsLowQuality() || forceEnable)
		{
			InitCheckTypeComplete();
			InitSectionList();
			if (!SaveLoadSystem.isloaded)
			{
				isRun = true;
			}
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// CreatureNPC and Cutscene are always appended to the ignore list even if removed in the
	/// Inspector. Type.GetType with true throws if a name does not resolve.
	/// </summary>
	private void InitCheckTypeComplete()
	{
		string npcTypeName = typeof(CreatureNPC).ToString();
		string cutsceneTypeName = typeof(Cutscene).ToString();
		if (!IgnoreTypeStr.Contains(npcTypeName))
		{
			IgnoreTypeStr.Add(npcTypeName);
		}
		if (!IgnoreTypeStr.Contains(cutsceneTypeName))
		{
			IgnoreTypeStr.Add(cutsceneTypeName);
		}
		IgnoreType = new Type[IgnoreTypeStr.Count];
		for (int i = 0; i < IgnoreTypeStr.Count; i++)
		{
			// Names need the namespace, e.g. "Biped.CreatureNPC".
			IgnoreType[i] = Type.GetType(IgnoreTypeStr[i], true);
		}
	}

	/// <summary>
	/// Returns the index in Section, or -1 when the object is not listed.
	/// </summary>
	public int GetLevel(GameObject sec)
	{
		for (int i = 0; i < Section.Length; i++)
		{
			if (Section[i].Equals(sec))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Builds SectionObject keyed by section index. Must run only once, because Dictionary.Add
	/// throws on a duplicate key.
	/// </summary>
	private void InitSectionList()
	{
		for (int i = 0; i < Section.Length; i++)
		{
			Biped.Section component = Section[i].GetComponent<Biped.Section>();
			if ((bool)component)
			{
				component.FindRigidBodies();
			}
			Transform sectionTransform = Section[i].transform;
			List<Transform> keptChildren = new List<Transform>();
			SectionObject.Add(i, new List<SectionInChildObject>());
			bool ignored = false;
			for (int j = 0; j < sectionTransform.transform.childCount; j++)
			{
				ignored = false;
				Transform child = sectionTransform.GetChild(j);
				for (int k = 0; k < IgnoreType.Length; k++)
				{
					// A child is skipped if it or any of its descendants carries an ignored type,
					// so that whole subtree is never toggled.
					if (child.GetComponentInChildren(IgnoreType[k]) != null)
					{
						ignored = true;
						break;
					}
				}
				if (useTagIgnore)
				{
					for (int l = 0; l < IgnoreTag.Length; l++)
					{
						if (child.tag.Equals(IgnoreTag[l]))
						{
							ignored = true;
							break;
						}
					}
				}
				if (!ignored)
				{
					SectionObject[i].Add(new SectionInChildObject
					{
						obj = child.gameObject,
						curr_state = child.gameObject.activeSelf
					});
					keptChildren.Add(child);
				}
			}
		}
		for (int m = 0; m < attachSection.Count; m++)
		{
			attachSection[m].Initial(IgnoreTag);
		}
	}

	/// <summary>
	/// Opens the range [id-LastValue, id+NextValue] as three ids. With id 3, LastValue 1, NextValue
	/// 1 and 6 sections, the ids are 2, 4 and 3. An id that falls out of range becomes -1, which
	/// matches no section.
	/// </summary>
	public void OpenLevel(int CurrentSectionID)
	{
		if (!skip)
		{
			Debug.Log("[OpenSection] Section " + CurrentSectionID + " is open");
			int previousSectionID = CurrentSectionID - LastValue;
			int nextSectionID = CurrentSectionID + NextValue;
			if (previousSectionID < 0)
			{
				previousSectionID = -1;
			}
			if (nextSectionID >= Section.Length)
			{
				nextSectionID = -1;
			}
			ActiveSection(previousSectionID, nextSectionID, CurrentSectionID);
		}
	}

	/// <summary>
	/// Every section not listed in openLevelID is hidden, so each call fully replaces the open set.
	/// </summary>
	public void ActiveSection(params int[] openLevelID)
	{
		for (int i = 0; i < Section.Length; i++)
		{
			bool isOpen = false;
			for (int j = 0; j < openLevelID.Length; j++)
			{
				if (openLevelID[j] == i)
				{
					isOpen = true;
					break;
				}
			}
			// Only sections before the lowest opened id have StartWhenEnabled turned off, and only
			// when every section has an entry. Mathf.Min includes any -1, which then disables this
			// branch.
			if (openControlBT && sectionBehaviorTrees.Count >= Section.Length && !isOpen && i < Mathf.Min(openLevelID))
			{
				SectionBehaviorTree sectionBehaviorTree = sectionBehaviorTrees[i];
				if (sectionBehaviorTree == null)
				{
					continue;
				}
				for (int k = 0; k < sectionBehaviorTree.behaviorTrees.Count; k++)
				{
					if (sectionBehaviorTree.behaviorTrees[k].closeCompleted)
					{
						sectionBehaviorTree.behaviorTrees[k].bt.StartWhenEnabled = false;
					}
				}
			}
			if (SectionObject.TryGetValue(i, out var sectionChildren))
			{
				for (int l = 0; l < sectionChildren.Count; l++)
				{
					sectionChildren[l].State(isOpen);
				}
			}
			Biped.Section section = Section[i].GetComponent<Biped.Section>();
			if ((bool)section && !section.skipUpdateActive)
			{
				section.UpdateActive(isOpen);
				section.EnablePhysics(isOpen);
			}
		}
		for (int m = 0; m < attachSection.Count; m++)
		{
			attachSection[m].Active(openLevelID);
		}
	}

	/// <summary>
	/// Looks up the Biped.Section through the parent of the first stored child. An id whose list is
	/// empty uses the section object itself.
	/// </summary>
	public void UpdateSectionCodeState(int[] levelID, bool state)
	{
		for (int i = 0; i < levelID.Length; i++)
		{
			List<SectionInChildObject> sectionChildren = new List<SectionInChildObject>();
			if (SectionObject.TryGetValue(levelID[i], out sectionChildren))
			{
				Biped.Section componentInParent = ((sectionChildren.Count > 0) ? sectionChildren[0].obj.transform : Section[levelID[i]].transform).GetComponentInParent<Biped.Section>();
				if ((bool)componentInParent)
				{
					componentInParent.UpdateActive(state);
				}
			}
		}
	}

	/// <summary>
	/// Waits a little over 0.05 s of accumulated time before opening the start section once.
	/// </summary>
	private void Update()
	{
		if (!isRun)
		{
			return;
		}
		// Falls back to fixedDeltaTime, or to 0.02 when both deltas are zero, so the timer still
		// advances while time is paused.
		startTimer += ((Time.deltaTime == 0f) ? Time.fixedDeltaTime : Time.deltaTime);
		if (((double)Time.deltaTime == 0.0) && (double)Time.fixedDeltaTime == 0.0)
		{
			startTimer += 0.02f;
		}
		if (startTimer > 0.05f)
		{
			OpenLevel(RunStartIndex);
			startPlayEvent?.Invoke();
			if ((bool)StartOptimization.instance)
			{
				StartOptimization.instance.openSectionPrepare = true;
				Debug.Log("[Start Optimization] OpenSection Prepare Complete !!!");
				StartOptimization.instance.ExitState(null);
			}
			startTimer = 0f;
			isRun = false;
		}
	}

	/// <summary>
	/// Rebuilds one entry per section in the same order as Section, which the index lookup in
	/// ActiveSection relies on.
	/// </summary>
	public void GetBehaviorTreesFromSection()
	{
		sectionBehaviorTrees.Clear();
		for (int i = 0; i < Section.Length; i++)
		{
			BehaviorTree[] behaviorTrees = Section[i].GetComponentsInChildren<BehaviorTree>(includeInactive: true);
			List<CompleteBehaviorTree> trees = new List<CompleteBehaviorTree>();
			for (int j = 0; j < behaviorTrees.Length; j++)
			{
				trees.Add(new CompleteBehaviorTree(behaviorTrees[j]));
			}
			sectionBehaviorTrees.Add(new SectionBehaviorTree(trees));
		}
	}
}
