/*
 * Describes a tutorial step row with its group, text, and bubble and frame info strings, read
 * through the base reader.
 */
using System;
using UnityEngine;



[System.Serializable]
public class TutorialDataTableItem 
{
	public System.Int32 nID;
	public System.Int32 nTutorialGroup;
	public System.String strTxt;
	public System.String strBubbleInfo;
	public System.String strFrameInfo;
}

public class TutorialDataTableReader : SheetReaderWraper<TutorialDataTableItem>
{

	public override string GetTableName() {
		
		return "TutorialData";
	}
}
