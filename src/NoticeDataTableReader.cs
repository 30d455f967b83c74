/*
 * Parses the notice table and returns its rows by their position in the array.
 */
using System;
using UnityEngine;



[System.Serializable]
public class NoticeDataTableItem 
{
	public System.Int32 id;
	public System.Int32 levelType;
	public System.String NoticeName;
	public System.String NoticeLocation;
	public System.String NoticeImage;
	public System.String NoticeIcon;
	public System.String VideoUrl;
	public System.String NoticeDecs;
}



public class NoticeDataTableReader : SheetReaderWraper<NoticeDataTableItem>
{
	public override string GetTableName() {
		
		return "NoticeData";
	}

	public override void LoadSheetData(string text)
	{
		base.LoadSheetData(text);
	}


	public int GetTrainingNoticeDataLength()
	{
		return arrSheetData.Length;
	}

	public NoticeDataTableItem GetTrainingNoticeData(int noticeId)
    {
		NoticeDataTableItem noticeData = null;
		// noticeId is used as an array position and is not matched against the id column: with 3
		// rows, 0 to 2 return rows, and 3 or more returns null.
		if (noticeId < arrSheetData.Length)
			noticeData = arrSheetData[noticeId];
        return noticeData;
    }
}
