/*
 * Parses the level table and keeps two views beside the raw array: a dictionary keyed by levelId,
 * and a list of the rows whose bShowLevel is set, in file order. Lookups by level id go through
 * the dictionary, while lookups by index use either the raw array or the display list.
 */
using System;
using UnityEngine;

using System.Collections.Generic;


[System.Serializable]
public class LevelDataTableItem 
{
	public System.Int32 id;
	public System.Int32 levelId;
	public System.String strLevelSceneName;
	public System.Int32 defaultPlayerNum;
	public System.Boolean bShowReplay;
	public System.Boolean bShowCinematic;
	public System.String levelName;
	public System.String levelLocation;
	public System.String levelImage;
	public System.String levelloadedAnim;
	public System.String levelDecs;
	public System.String relayOnLevelList;
	public System.Boolean bShowLevel;
	public System.Int32 nGroupId;
	public System.Boolean bMainLevel;
	public System.Boolean bChallangeLevel;
	public System.Single fMovieStayTime;
	public System.Single fBeaconValue;
	public System.Int32 nLimitTime;
	public System.Int32 nLimitDeath;
	public System.Int32 nBadgeMax;
	public System.Int32 nBadgeStar01;
	public System.Int32 nBadgeStar02;
	public System.Int32 nBadgeStar03;
}

public class LevelDataTableReader : SheetReaderWraper<LevelDataTableItem>
{
	/// <summary>
	/// Keyed by levelId, not by the id column; Add throws if two rows share a levelId.
	/// </summary>
	Dictionary<int , LevelDataTableItem> _sheetItemDic = new Dictionary<int, LevelDataTableItem>();
	List<LevelDataTableItem> _sheetDisplayItemList = new List<LevelDataTableItem>();
	
	public override string GetTableName() {
		
		return "LevelData";
	}
	
	public override void LoadSheetData(string text)
	{
		base.LoadSheetData(text);
		
		for(int i = 0; i < GetSheetDataLength(); ++i)
		{
			LevelDataTableItem item = GetSheetRecord(i);
			if(item != null)
			{
				_sheetItemDic.Add(item.levelId , item);
			}

			// A row can be in both views, and a row with bShowLevel false is still reachable
			// through the dictionary and the raw array.
			if(item != null && item.bShowLevel)
			{
				_sheetDisplayItemList.Add(item);
			}
			
		}
	}
	
	
	public LevelDataTableItem GetLevelSheetData_byID(int levelId)
	{
		LevelDataTableItem item = null;
		if(_sheetItemDic.ContainsKey(levelId))
		{
			item = _sheetItemDic[levelId];
		}
		
		return item;
	}
	
	public LevelDataTableItem GetLevelSheetData_byIndex(int index){
		LevelDataTableItem item = null;
		// Indexes the raw array, so positions follow the file and include hidden levels.
		if(index < arrSheetData.Length)
		{
			item = arrSheetData[index];
		}
		return item;
	}
	
	public int GetLevelDataLength()
	{
		return _sheetItemDic.Count;
	}

	public int GetDisplayLevelDataLength(){
		return _sheetDisplayItemList.Count;
	}

	public LevelDataTableItem GetDiplayLevelData_ByIndex(int index)
	{
		LevelDataTableItem item = null;
		// The index is a position in the display list, not in the raw array; if only rows 0 and 2
		// are shown, index 1 returns row 2.
		if(index < _sheetDisplayItemList.Count)
		{
			item = _sheetDisplayItemList[index];
		}
		return item;
	}
}
