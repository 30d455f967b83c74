/*
 * Describes one outfit row, with socket numbers, display text, a file name, and offset and
 * rotation strings for male and female models, read through the base reader.
 */
using System;
using UnityEngine;



[System.Serializable]
public class OutfitDataTableItem 
{
	public System.Int32 nOutfitId;
	public System.Int32 nSocket;
	public System.Int32 nSecondSocket;
	public System.String strName;
	public System.String strDesc;
	public System.String strFileName;
	public System.String strMaleOffset;
	public System.String strFemaleOffset;
	public System.String strMaleRot;
	public System.String strFemaleRot;
}

public class OutfitDataTableReader : SheetReaderWraper<OutfitDataTableItem>
{

	public override string GetTableName() {
		
		return "OutfitData";
	}
}
