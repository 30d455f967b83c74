/*
 * Defines the base type that ExcelDataManager creates by reflection, and the generic reader that
 * parses a JSON array of rows into a typed array.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;


// define to create sheet reader
public abstract class SheetReaderBase
{
	public abstract void LoadSheetData(string text); 
	public abstract string GetTableName();
}
// define a wrap class to read in json format
public class SheetReaderWraper<SheetDataType> : SheetReaderBase
{
	protected SheetDataType[] arrSheetData;
	
	public override void LoadSheetData(string text)
	{
		arrSheetData = JsonHelper.getJsonArray<SheetDataType>(text);
	}
	
	public override string GetTableName() {
		
		return "ReaderWraper";
	}
	
	public int GetSheetDataLength()
	{
		// LoadSheetData must run first, since before it arrSheetData is null.
		return arrSheetData.Length;
	}
	
	public SheetDataType GetSheetRecord(int index)
	{
		// With 5 rows, index 5 or -1 returns default, which is null for row classes.
		if(index >= arrSheetData.Length || index < 0)
        {
			return default;
        }
		return arrSheetData[index];
	}
}
