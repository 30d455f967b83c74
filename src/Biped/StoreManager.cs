/*
 * Answers store queries from the store data table and unlocks purchases through ArchiveManager.
 * Record type 1 maps to outfits and type 0 to suits, keyed by the record's nSubItemID. Records of
 * any other type count as not purchased, and buying them does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class StoreManager : SimpleSingleton<StoreManager>
	{
		public bool isStoreItemPurchased(int itemID)
		{
			StoreDataTableItem item= ExcelDataManager.GetInstance().GetStoreDataTableReader().GetSheetRecord(itemID);
			if (item.nType ==1)
			{
				return ArchiveManager.GetInstance().isOutfitUnlock(item.nSubItemID);
			}
			else if(item.nType ==0)
			{
				return ArchiveManager.GetInstance().isSuitUnlock(item.nSubItemID);
			}
			return false;
		}

		/// <summary>
		/// The caller's list is cleared and refilled in table order with records of the given type.
		/// A null list is left alone.
		/// </summary>
		public void FetchStoreItemListByType(int type, ref List<StoreDataTableItem> result)
		{
			if(result==null)
			{
				return;
			}

			result.Clear();
			StoreDataTableReader storeDataTableReader = ExcelDataManager.GetInstance().GetStoreDataTableReader();
			int recordSize = storeDataTableReader.GetSheetDataLength();
			
			for (int i = 0; i < recordSize; ++i)
			{
				var item = storeDataTableReader.GetSheetRecord(i);
				if ( item.nType== type)
				{
					result.Add(item);
				}
			}
		}

		public void PurchaseStoreItem(int itemID)
		{
			var storeItem= ExcelDataManager.GetInstance().GetStoreDataTableReader().GetSheetRecord(itemID);

			if(storeItem.nType == 1) //weapon outfit
			{
				ArchiveManager.GetInstance().UnlockOutfit(storeItem.nSubItemID);
			}
			else if (storeItem.nType == 0) //weapon skin
			{
				ArchiveManager.GetInstance().UnlockSuit(storeItem.nSubItemID);
			}
		}
	}
}
