/*
 * Keeps the shared list of per-player creature records for the current room, plus the selected
 * level number. The list is created by Init, so every method except GetCreatureCount assumes Init
 * has already run; Clear empties the list but keeps it. Records are found by user ID or by
 * creature index, and UpdateCreature copies incoming data into the record whose user ID matches.
 */
using UnityEngine;
using System.Collections.Generic;
using Biped;

namespace Biped {

public class GameRoomInfo: SimpleSingleton<GameRoomInfo> {
	public const uint CUSTOM_LEVEL_SINGLE_PLAYER = 31;
	public const uint CUSTOM_LEVEL_MULTIPLAYER = 32;
	public  List<CreatureInfo> creatureInfos;
	private uint _curLevelSelected = 0;
	#region  SimpleSingleton
    public void Clear()
    {
		creatureInfos.Clear();
    }
	public uint curLevelSelected
	{
		get {  return _curLevelSelected; }
		set {  _curLevelSelected = value; }
	}

	public override void Init () 
	{
		creatureInfos = new List<CreatureInfo>();
	}
	#endregion SimpleSingleton
	
	/// <summary>
	/// An empty list counts as all loaded and returns true.
	/// </summary>
	public bool allPlayerLoadFinish() {
		for (int i = 0; i < creatureInfos.Count; i++) {
			if (!creatureInfos[i].loadFinish) 
				return false;
		}
		return true;
	}
	public CreatureInfo GetCreatureByUID(ulong uid) {
		for(int i=0;i<creatureInfos.Count;i++)
		{
			if(creatureInfos[i].userID == uid)
				return creatureInfos[i];
		}
		return null;
	}

	/// <summary>
	/// Overwrites any index already in info with one above the highest present, so gaps are not
	/// reused: indices 1 and 3 give 4, and an empty list gives 1.
	/// </summary>
	public void AppendCreature(CreatureInfo info) {
		uint maxIdx = 0;
		for (int i = 0; i < creatureInfos.Count; i++) {
			if (creatureInfos[i].creatureIdx > maxIdx)
				maxIdx = creatureInfos[i].creatureIdx;
		}
		info.creatureIdx = maxIdx + 1;
		creatureInfos.Add(info);
	}
	public int GetCreatureCount() {
		if (creatureInfos != null)
			return creatureInfos.Count;

		return 0;
	}

	public CreatureInfo GetCreatureByCreatureIdx(uint uidx)
	{
		for (int i = 0; i < creatureInfos.Count; i++)
		{
			if (creatureInfos[i].creatureIdx == uidx)
				return creatureInfos[i];
		}
		return null;
	}

	/// <summary>
	/// Returns the position in the list, not the creature index, or -1 when absent; positions shift
	/// after any removal.
	/// </summary>
	public int GetCreaturePosIndex(uint creatureIdx)
	{
		for (int i = 0; i < creatureInfos.Count; i++)
		{
			if (creatureInfos[i].creatureIdx == creatureIdx) {
				return i;
			}
		}

		return -1;
	}
	/// <summary>
	/// A creature data entry with no matching user ID is ignored.
	/// </summary>
	public void UpdateCreature(ref CreatureData cr) {
		for(int i=0;i<creatureInfos.Count;i++)
		{
			if(creatureInfos[i].userID == cr.userID)
			{
				creatureInfos[i].Assign(ref cr);
				return;
			}
		}
	}

	/// <summary>
	/// Removes only the first record with this user ID.
	/// </summary>
	public void RemoveCreatureInfoByUID(ulong uid)
	{
		for (int i = 0; i < creatureInfos.Count; i++)
		{
			if (creatureInfos[i].userID  == uid) {
				creatureInfos.Remove(creatureInfos[i]);
				return;
			}
			
		}
	}
	public void RemoveCreatureInfoByConnIdx(int idx)
	{
        // Matches are gathered first and removed afterwards, so the index loop never runs over a
        // list that is shrinking; every record on this connection is removed.
        List<CreatureInfo> info = new List<CreatureInfo>();
        for (int i = 0; i < creatureInfos.Count; i++)
        {
			if (creatureInfos[i].p2pConnectIdx == idx) {
				info.Add(creatureInfos[i]);
			}
        }
        foreach (var i in info){
			creatureInfos.Remove(i);
        }
	}
}

}
