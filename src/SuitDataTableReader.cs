/*
 * Describes a suit row with a name, a description and two file names, read through the base
 * reader.
 */
using System;
using UnityEngine;



[System.Serializable]
public class SuitDataTableItem 
{
	public System.Int32 nSuitId;
	public System.String strName;
	public System.String strDesc;
	public System.String strFileAName;
	public System.String strFileBName;
}

public class SuitDataTableReader : SheetReaderWraper<SuitDataTableItem>
{

	public override string GetTableName() {
		
		return "SuitData";
	}
}
