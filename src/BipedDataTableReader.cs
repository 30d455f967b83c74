/*
 * Parses the index table, whose rows pair an id with a JSON data file name, and keeps the rows in
 * a dictionary keyed by id so that ExcelDataManager can find each table by number.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class BipedDataTableItem
{
	public System.Int32 id;
	public System.Int32 jsonType;
	public System.String jsonDataName;
}




public class BipedDataTableReader : SheetReaderWraper<BipedDataTableItem>
{
	private Dictionary<int , BipedDataTableItem> _readerDic = new Dictionary<int, BipedDataTableItem>();
	
	public override void LoadSheetData(string text)
	{
		base.LoadSheetData(text);
		
		for(int i = 0; i < GetSheetDataLength(); ++i)
		{
			BipedDataTableItem item = GetSheetRecord(i);
			if(item != null)
			{
				// Dictionary.Add throws on a repeated key, so each id in the file must appear only
				// once.
				_readerDic.Add(item.id , item);
				
			}
		}
	}
	
	
	public BipedDataTableItem GetBipedData_byID(int i)
	{
		BipedDataTableItem result = null;
		if(_readerDic.ContainsKey(i))
		{
			result = _readerDic[i];
		}
		
		return result;
	}
	
	public override string GetTableName() {
		
		return "BipedData";
	}
}
