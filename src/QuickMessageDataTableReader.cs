/*
 * Describes a quick chat message row with its text, type, display time, shake mode, popup prefab
 * and two voice sound names, read through the base reader.
 */
using System;
using UnityEngine;



[System.Serializable]
public class QuickMessageDataTableItem 
{
	public System.Int32 id;
	public System.String MessageName;
	public System.String MessageContent;
	public System.Int32 MesssaeType;
	public System.Single MessageTime;
	public System.Int32 MessageShakeMode;
	public System.String PopchatPrefab;
	public System.String BoySound;
	public System.String GirlSound;
}

public class QuickMessageDataTableReader : SheetReaderWraper<QuickMessageDataTableItem>
{

	public override string GetTableName() {
		
		return "QuickMessageData";
	}
}
