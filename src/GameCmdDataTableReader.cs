/*
 * Parses the game command table, whose rows tie up to two keyboard key strings to a command
 * string, and gives index-based access to them.
 */
using System;
using UnityEngine;



#region Table Struct


[System.Serializable]
public class GameCmdDataTableItem 
{
	public System.Int32 id;
	public System.String strKbKey1;
	public System.String strKbKey2;
	public System.String strGameCmd;
}
#endregion

#region Table Reader
public class GameCmdDataTableReader : SheetReaderWraper<GameCmdDataTableItem>
{
	public override void LoadSheetData(string text){
		base.LoadSheetData(text);
	}
	
	public int GetGameCmdDataLength(){
		return arrSheetData.Length;
	}
	
	public GameCmdDataTableItem GetGameCmdData(int index){
		GameCmdDataTableItem gameCmdDataTableItem = null;
		// An index at or past the row count returns null; with 4 rows, for example, index 4 gives
		// null.
		if(index < arrSheetData.Length)
			gameCmdDataTableItem = arrSheetData[index];
		return gameCmdDataTableItem;
	}
	
	public override string GetTableName() {
		
		return "GameCmdData";
	}
}
#endregion
