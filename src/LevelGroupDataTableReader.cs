/*
 * Describes a level group row with its name, image and show flag, read through the base reader
 * under the name LevelGroupData.
 */
using System;
using UnityEngine;



[System.Serializable]
public class LevelGroupDataTableItem 
{
	public System.Int32 id;
	public System.String LevelGroupName;
	public System.String levelImage;
	public System.Boolean bShow;
}

public class LevelGroupDataTableReader : SheetReaderWraper<LevelGroupDataTableItem>
{

	public override string GetTableName() {
		
		return "LevelGroupData";
	}
}
