/*
 * Describes a subtitle row with its clip id, its text, and start and end times kept as strings,
 * read through the base reader.
 */
using System;
using UnityEngine;



[System.Serializable]
public class SubtitleDataTableItem 
{
	public System.Int32 nSubtitleId;
	public System.Int32 nClipId;
	public System.String strTxt;
	public System.String strStartTime;
	public System.String strEndTime;
}

public class SubtitleDataTableReader : SheetReaderWraper<SubtitleDataTableItem>
{

	public override string GetTableName() {
		
		return "SubtitleData";
	}
}
