/*
 * Shows one save-point slot as a button with its index and a snapshot image, and loads that save
 * when chosen. SetSavepointItemData stores the record. RefreshSavePointItemViewData looks up the
 * snapshot in the save-point table and shows or hides the item. LoadSavePoint then starts loading
 * the stored level and save point.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace Biped
{
	public class SavePointDocItem : MonoBehaviour
	{ 
		public Button btn;
		public Image imgBg;
		public TextMeshProUGUI txMp;

		// vars:
		LevelSavePoint	lvSavePt;
		/// <summary>
		/// -1 means no save point has been assigned yet.
		/// </summary>
		int nSavePtIndex = -1;
		bool bVisible = false;

		#region SavePointItemFuncs
		void SetVisible(bool bVis)
		{
			bVisible = bVis;

			gameObject.SetActive(bVisible);
		}
		public bool GetVisible()
		{
			return bVisible;
		}

		public void SetSavepointItemData(LevelSavePoint sp, int index)
		{
			lvSavePt = sp;
			nSavePtIndex = sp.SavePoint;
		}

		public void ClearSavepointItemData()
		{
			// A LevelID of -1 is what the refresh and load checks treat as an empty slot.
			lvSavePt.LevelID = -1;
			lvSavePt.SavePoint = -1;
			lvSavePt.Time = 0;
		}

		public void RefreshSavePointItemViewData()
		{
			if(txMp != null && nSavePtIndex >= 0)
			{
				// need refresh slotindex text UI
				txMp.text = nSavePtIndex.ToString();
			}

			// need refresh shotted image
			SavePointTableReader pTable = null;
			pTable = ExcelDataManager.GetInstance().GetSavePointTableReader();
			if(pTable != null)
			{
				string szImgPath = "";
				// Empty slots skip the lookup, so the image path stays empty and the current
				// sprite is kept.
				if(lvSavePt.LevelID >= 0)
				{ 
					// Linear scan; the first row matching both level and save point supplies the
					// snapshot path.
					for(int i= 0; i < pTable.GetSheetDataLength(); i++)
					{
						SavePointTableItem pItem = pTable.GetSheetRecord(i);
						if(pItem != null)
						{
							if(pItem.nLevelID == lvSavePt.LevelID)
							{
								if(pItem.SavePointID == lvSavePt.SavePoint)
								{
									szImgPath = pItem.strSnapPic;
									break;
								}
							}
						}
					}
				}

				if(imgBg != null && szImgPath != "")
				{
					imgBg.sprite = Resources.Load<Sprite>("Art/UI/"+szImgPath);
				}
			}

			// Slots with a negative LevelID are hidden by deactivating the object.
			SetVisible(lvSavePt.LevelID >= 0);
		}

		public void LoadSavePoint()
		{
			// Both checks must pass before the uint casts, since a negative value would wrap to a
			// huge number.
			if(lvSavePt.LevelID >= 0 && nSavePtIndex >= 0)
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Savepoint_Select",gameObject);
				
				GameUIDataUtil.GetInstance().LoadSavepoint((uint)lvSavePt.LevelID, (uint)nSavePtIndex);

				// The menu switches to the loading state right after the load is requested.
				GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_Loading);
			}
		}

		public void OnDeSelect()
		{
			if(btn != null)
			{
				// Null event data drives the button's deselect visuals directly.
				btn.OnDeselect(null);
			}
		}

		public void OnSelect()
		{
			if(btn != null)
			{
				btn.Select();
				btn.OnSelect(null);
			}
		}

		#endregion
	}
}
