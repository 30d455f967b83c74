/*
 * Parses the loading-screen table and indexes its rows by levelId, so a level's loading text,
 * location, image and animation can be found from its level id.
 */
using System;
using UnityEngine;

using System.Collections.Generic;


[System.Serializable]
public class LoadingViewDataTableItem 
{
	public System.Int32 id;
	public System.Int32 levelId;
	public System.String levelName;
	public System.String levelLocation;
	public System.String levelImage;
	public System.String levelloadedAnim;
	public System.String levelDecs;
}

public class LoadingViewDataTableReader : SheetReaderWraper<LoadingViewDataTableItem>
{
	Dictionary<int , LoadingViewDataTableItem> _sheetItemDic = new Dictionary<int, LoadingViewDataTableItem>();
	
	public override string GetTableName() {
		
		return "LoadingViewData";
	}
	
	public override void LoadSheetData(string text)
	{
		base.LoadSheetData(text);
		
		for(int i = 0; i < GetSheetDataLength(); ++i)
		{
			LoadingViewDataTableItem item = GetSheetRecord(i);
			if(item != null)
			{
				// Keyed by levelId rather than id, so GetLoadingViewData_byID expects a level id;
				// a repeated levelId makes Add throw.
				_sheetItemDic.Add(item.levelId , item);
			}
		}
	}
	
	public LoadingViewDataTableItem GetLoadingViewData_byID(int id)
	{
		LoadingViewDataTableItem item = null;
		if(_sheetItemDic.ContainsKey(id))
		{
			item = _sheetItemDic[id];
		}
		return item;
	}

	public int GetLoadViewDataLength()
	{
		return _sheetItemDic.Count;
	}
}
