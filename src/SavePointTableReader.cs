/*
 * Describes a save point row, tied to a level by nLevelID, with a name, description and snapshot
 * picture, read through the base reader.
 */
using System;
using UnityEngine;



[System.Serializable]
public class SavePointTableItem 
{
	public System.Int32 nLevelID;
	public System.Int32 SavePointID;
	public System.String strName;
	public System.String strDesc;
	public System.String strSnapPic;
}

public class SavePointTableReader : SheetReaderWraper<SavePointTableItem>
{

	public override string GetTableName() {
		
		return "SavePoint";
	}
}
