/*
 * Describes a table whose rows each carry a name and a nested list of sub-level entries with music
 * and state strings; JsonUtility fills that list from the array inside each row.
 */
using System;
using UnityEngine;

using System.Collections.Generic;


[System.Serializable]
public class SubLevelConfigSubtableItem 
{
	public System.Int32 nSublevelId;
	public System.String strBgm;
	public System.String strState;
}

[System.Serializable]
public class SubLevelConfigTableItem 
{
	public System.String strTableName;
	public List<SubLevelConfigSubtableItem> listSubtableItem = new List<SubLevelConfigSubtableItem>();
}

public class SubLevelConfigTableReader : SheetReaderWraper<SubLevelConfigTableItem>
{
	public override string GetTableName() {
		return "SubLevelConfig";
	}
}
