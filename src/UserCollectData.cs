/*
 * Keeps a player's collected items in two stages. Item counts and unique pickups go to pending
 * lists first. Commit folds pending item counts into commintCollect by item type, appends pending
 * uniques to uniqueList, and then empties both pending lists. Most count queries add both stages,
 * and Clear empties all four lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Biped;

[Serializable]
public class UserCollectData
{
	public void Clear()
	{
		pendingCollect.Clear();
		pendingUnique.Clear();
		commintCollect.Clear();
		uniqueList.Clear();
	}

	public uint UniqueCnt()
	{
		return (uint)(uniqueList.Count + pendingUnique.Count);
	}

	public bool IsUniqueCollected(uint unique)
	{
		foreach (UniqueCollect uc  in uniqueList)
		{
			// Only committed uniques are checked, and only for the level now selected in
			// GameRoomInfo.
			if (GameRoomInfo.Instance.curLevelSelected == uc.LevelID && uc.UniqueID == unique)
			{
				return true;
			}
		}

		return false;
	}


	public int GetLevelUniqueCollectCount(int level)
	{
		int levelCollect = 0;
		foreach (UniqueCollect uc  in uniqueList)
		{
			if (uc.LevelID == level)
			{
				levelCollect++;
			}
		}
		foreach (UniqueCollect uc  in pendingUnique)
		{
			if (uc.LevelID == level)
			{
				levelCollect++;
			}
		}

		return levelCollect;
	}

	public void ConsumeCollect(ItemType type, int cnt)
	{
		foreach (CollectData cd in commintCollect)
		{
			if (cd.type == type)
			{
				// Each matching committed entry that holds at least cnt loses cnt; an entry
				// holding less is left as it is, and pending counts are never touched.
				if (cnt <= cd.collectCount)
				{
					cd.collectCount -= cnt;
				}
			}
		}
	}
	public int GetItemCollectCount(ItemType type)
	{
		int totalCollect = 0;
		foreach (CollectData cd in pendingCollect)
		{
			if (cd.type == type)
			{
				totalCollect += cd.collectCount;
			}
		}
		foreach (CollectData cd in commintCollect)
		{
			if (cd.type == type)
			{
				totalCollect += cd.collectCount;
			}
		}

		return totalCollect;
	}

	public int GetItemCommintCollectCount(ItemType type)
	{
		int totalCollect = 0;
		foreach (CollectData cd in commintCollect)
		{
			if (cd.type == type)
			{
				totalCollect += cd.collectCount;
			}
		}

		return totalCollect;
	}

	public bool NeedCommit
	{
		get
		{
			if (pendingUnique.Count > 0 || pendingCollect.Count > 0)
			{
				return true;
			}

			return false;
		}	
	}

	public void Commit()
	{
		if (pendingUnique.Count > 0 || pendingCollect.Count > 0)
		{
			foreach (CollectData colData in pendingCollect)
			{
				bool find = false;
				// The pending count is merged into the first committed entry of the same type; if
				// none exists, the pending object itself moves over. For example, committed 3 plus
				// pending 2 of one type leaves 5.
				foreach (CollectData cd in commintCollect)
				{
					if (cd.type == colData.type)
					{
						cd.collectCount += colData.collectCount;
						find = true;
						break;
					}
				}

				if (!find)
				{
					commintCollect.Add(colData);
				}


			}
			pendingCollect.Clear();

			foreach (UniqueCollect unV in pendingUnique)
			{
				uniqueList.Add(unV);
			}
			pendingUnique.Clear();
		}
	}

	public void PendCollect(Biped.ItemType type_, int count)
	{
		// Counts for a type that is already pending are summed into that entry, so pending 2 and
		// then 3 of one type gives a single entry of 5.
		foreach (CollectData cd in pendingCollect)
		{
			if (cd.type == type_)
			{
				cd.collectCount += count;
				return;
			}
		}
		CollectData nd = new CollectData();
		nd.type = type_;
		nd.collectCount = count;
		pendingCollect.Add(nd);
	}

	public void PendUniqueCollect(int levelId, uint uId)
	{
		// A unique already committed or pending for the same level and ID is skipped, so it is never
		// counted twice.
		for (int idx = 0; idx < uniqueList.Count; idx++)
		{
			if (uniqueList[idx].LevelID == levelId && uId == uniqueList[idx].UniqueID)
			{
				return;
			}
		}
		foreach (UniqueCollect uc in pendingUnique)
		{
			if (uc.LevelID == levelId && uc.UniqueID == uId)
			{
				return;
			}
		}

		// The new unique is stored with the level currently selected and a timestamp, and
		// ETakenUnique is raised only when an entry was added.
		UniqueCollect uniqueData = new UniqueCollect();
		uniqueData.LevelID = GameRoomInfo.Instance.curLevelSelected;
		uniqueData.UniqueID = uId;
		uniqueData.Time = Timestamp.Current;
		pendingUnique.Add(uniqueData);

		EventManager.Instance.SendEvent(EEvent.ETakenUnique);
	}
	[SerializeField]
	public List<CollectData> pendingCollect = new List<CollectData>();
	[SerializeField]
	public List<UniqueCollect> pendingUnique = new List<UniqueCollect>();
	[SerializeField]
	public List<CollectData> commintCollect = new List<CollectData>();
	[SerializeField]
	public List<UniqueCollect> uniqueList = new List<UniqueCollect>();
}
