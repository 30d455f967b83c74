/*
 * Turns scene sections on or off according to which sub-levels are active. Begin numbers the child
 * Sections found in Awake, registers their entities and totals their AOI objects, and it does so
 * only once and only when openAOI is set. After that, Update calls AOIRefresh whenever
 * GlobalSubLevel's ChangeSeq changes, and AOIRefresh recomputes the active counts.
 */
namespace Biped
{
	using UnityEngine;
	using System.Collections.Generic;
	using UnityEngine.SceneManagement;
	/// <summary>
	/// Global AOI section mgr.
	/// </summary>
	[EnsureGlobalComponent(GlobalComponentType.GCT_SectionAOIMgr)]
	public class GlobalAOISectionMgr : GlobalComponent
	{
		public override GlobalComponentType ComponentType
		{
			get
			{
				return GlobalComponentType.GCT_SectionAOIMgr;
			}
		}

		public override void Init()
		{

		}

		private bool sectionStart = false;

		public int AOICount = 0;
		public int ActiveAOI = 0;
		public int ActicveEntity = 0;

		public Section[] sectionList;

		public void Awake()
		{
			sectionList = GetComponentsInChildren<Section>();
		}

		[ReadOnly]
		public List<int> activeSubLevel = new List<int>();
		public int prevSeq = -1;

		public void Update()
		{
			GlobalSubLevel subLevelComponent = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_SubLevel) as GlobalSubLevel;
			// Nothing refreshes before Begin. Because prevSeq starts at -1, the first Update after
			// Begin refreshes unless ChangeSeq is itself -1.
			if (subLevelComponent.ChangeSeq != prevSeq && sectionStart)
			{
				AOIRefresh(subLevelComponent.activeSubLv);
				prevSeq = subLevelComponent.ChangeSeq;
			}

		}
		public bool openAOI = true;
		public void Begin()
		{
			if (!sectionStart && openAOI)
			{
				sectionStart = true;
				for (int i = 0; i < sectionList.Length; ++i)
				{
					sectionList[i].sectionIndex = i;
					sectionList[i].isActive = true;

					sectionList[i].RegisterEntity();

					AOICount += sectionList[i].aoiObj.Count;
				}
			}
		}

		public void AOIRefresh(List<int> activeSubLv)
		{
			ActiveAOI = 0;
			ActicveEntity = 0;


			for (int i = 0; i < sectionList.Length; ++i)
			{
				// A section with no sub-levels is skipped: it is never toggled and never counted
				// in ActiveAOI or ActicveEntity.
				if (sectionList[i].subLevelList.Count > 0)
				{
					// An empty active list counts as a hit for every section. Otherwise the
					// section needs a shared entry: with sub-levels {2,5}, an active list of {5}
					// hits and {3} does not.
					bool isHit = activeSubLv.Count <= 0;
					for (int j = 0; j < sectionList[i].subLevelList.Count; ++j)
					{
						if (activeSubLv.Contains(sectionList[i].subLevelList[j]))
						{
							isHit = true;
							break;
						}
					}

					sectionList[i].UpdateActive(isHit);

					if (isHit)
					{
						ActiveAOI += sectionList[i].aoiObj.Count;
						ActicveEntity += sectionList[i].entityList.Count;
					}
				}
			}
		}
	}
}
