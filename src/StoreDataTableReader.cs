/*
 * Describes a store item row with its type, sub-item id, icon, price and price type, read through
 * the base reader.
 */
using System;
using UnityEngine;



[System.Serializable]
public class StoreDataTableItem 
{
	public System.Int32 nItemId;
	public System.Int32 nType;
	public System.Int32 nSubItemID;
	public System.String strIcon;
	public System.Int32 nPrice;
	public System.Int32 nPriceType;
}

public class StoreDataTableReader : SheetReaderWraper<StoreDataTableItem>
{

	public override string GetTableName() {
		
		return "StoreData";
	}
}
