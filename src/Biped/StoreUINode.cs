/*
 * Runs the outfit store screen. It loads store entries of type 1 into itemDataList, sorts them,
 * and shows them as a grid of StoreUIItem cells, four per row. The selected outfit is put on an
 * avatar preview that is rendered into previewImage. selectItemIndex is the shared cursor into
 * itemDataList: hovering, directional input, tab changes and gender switches all move it and then
 * call RefreshItemList, which rebuilds each cell and the button hints. Submitting equips an
 * unlocked outfit or, if the player can afford it, opens a confirm dialog whose Buy action runs
 * OnConfirmPurchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
	public class StoreUINode : GameUIBaseNode
	{
		/// <summary>
		/// Only the length of this array is read here, so tabList gets one tab in InitShowMenu.
		/// </summary>
		private string[] tabListTitleStr = new string[]
		{
			"Store_Title",
		};

		public UINodeList tabList;
		public UINodeList itemList;
		public TextMeshProUGUI itemNameText;
		public JoystickHint joystickHint;
		public TextMeshProUGUI goldTxt;
		public RawImage previewImage;

		/// <summary>
		/// Column count of the item grid. FireInputEvent splits selectItemIndex into column index %
		/// 4 and row index / 4, so index 6 is column 2 of row 1.
		/// </summary>
		private int itemRowCount = 4;
		/// <summary>
		/// Gender passed to every outfit and suit query; OnSwitchGender toggles it between 1 and 2.
		/// </summary>
		private int activeGender = 1;
		/// <summary>
		/// RefreshPreview, OnConfirmPurchase and OnItemSelectConfirmed index itemDataList with this
		/// directly, so it has to stay below itemDataList.Count.
		/// </summary>
		private int selectItemIndex = 0;
		private List<StoreDataTableItem> itemDataList = new List<StoreDataTableItem>();

		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_Store;
			}
		}

		/// <summary>
		/// Subscribes only to tab changes. The item-list handler is added in OnEnable, and
		/// DisposeMenu removes both.
		/// </summary>
		public override void InitShowMenu()
		{
			base.InitShowMenu();
			tabList.Init();
			itemList.Init();

			tabList.SetElementAmount(tabListTitleStr.Length);
			tabList.onListSelectChanged += OnTabListSelectChanged;
		}

		/// <summary>
		/// Refills itemDataList through the ref argument. Because CompareStoreItems reads equip
		/// state for activeGender, the list has to be sorted again after a gender switch.
		/// </summary>
		private void SortStoreItems()
		{
			StoreManager.GetInstance().FetchStoreItemListByType(1, ref itemDataList);
			itemDataList.Sort(CompareStoreItems);
		}

		/// <summary>
		/// Returns the first position whose outfit is equipped for activeGender, or 0 when none is
		/// or the list is empty, so the cursor falls back to the first cell.
		/// </summary>
		private int GetEquipItemIndex()
		{
			for (int i = 0; i < itemDataList.Count; i++)
			{
				if(OutfitManager.GetInstance().isOutfitEquiped(itemDataList[i].nSubItemID, activeGender)){
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// The order of steps matters. The list is sorted before GetEquipItemIndex reads it, and
		/// OnTabListSelectChanged(0) dresses the preview avatar after RefreshSuit has loaded it.
		/// The preview is freed, given a newly acquired render texture for previewImage, and
		/// refreshed only when GameMenuManager has an avatar preview.
		/// </summary>
		private void OnEnable()
		{
			tabList.SelectElement(0, true);
			SortStoreItems();
			RefreshSuit();
			OnTabListSelectChanged(0);
			selectItemIndex = GetEquipItemIndex();
			// This subscription is made on every enable and is undone in DisposeMenu.
			itemList.onListSelectChanged += OnItemListSelectChanged;
			itemList.SelectElement(selectItemIndex, true);
			RefreshItemList();
			UpdateGold();
			if (GameMenuManager.GetInstance().GetAvatarPreview())
			{
				GameMenuManager.GetInstance().GetAvatarPreview().Free();
				RenderTexture previewTexture = GameMenuManager.GetInstance().GetAvatarPreview().AccquireTexture();
				previewImage.color = Color.white;
				previewImage.texture = previewTexture;
				GameMenuManager.GetInstance().GetAvatarPreview().Refresh();
			}
			StartCoroutine(AlignLabel());
		}

		/// <summary>
		/// Waits for the end of two frames and then ends.
		/// </summary>
		IEnumerator AlignLabel()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Shows the coin count stored in the archive's collection data. OnConfirmPurchase calls it
		/// again after spending.
		/// </summary>
		public void UpdateGold()
		{
			UserCollectData collect = ArchiveManager.data.collectData;
			goldTxt.text = collect.GetItemCollectCount(ItemType.Item_Type_Coin).ToString();
		}

		/// <summary>
		/// Undoes the handler subscriptions made in InitShowMenu and OnEnable. If a preview exists,
		/// it is locked and the texture acquired in OnEnable is released.
		/// </summary>
		public override void DisposeMenu()
		{
			base.DisposeMenu();
			itemList.onListSelectChanged -= OnItemListSelectChanged;
			tabList.onListSelectChanged -= OnTabListSelectChanged;
			if (GameMenuManager.GetInstance().GetAvatarPreview())
			{
				GameMenuManager.GetInstance().GetAvatarPreview().Lock();
				GameMenuManager.GetInstance().GetAvatarPreview().ReleaseTexture();
			}
		}

		/// <summary>
		/// Comparer for List.Sort. Entries priced 0 or less come first, then equipped before
		/// unequipped, then unlocked before locked, and finally ascending nItemId. For example, two
		/// unequipped, unlocked entries with ids 7 and 3 give 7 - 3 = 4, so id 3 sorts first.
		/// </summary>
		int CompareStoreItems(StoreDataTableItem a, StoreDataTableItem b)
		{
			// We want our unstorable items at the start
			// Negative number a first, positive number b first
			if ((a.nPrice <= 0) != (b.nPrice <= 0))
			{
				return (a.nPrice <= 0) ? -1 : 1;
			}

			bool aUnlocked = ArchiveManager.GetInstance().isOutfitUnlock(a.nSubItemID);
			bool bUnlocked = ArchiveManager.GetInstance().isOutfitUnlock(b.nSubItemID);
			
			bool isEquippedA = OutfitManager.GetInstance().isOutfitEquiped(a.nSubItemID, activeGender);
			bool isEquippedB = OutfitManager.GetInstance().isOutfitEquiped(b.nSubItemID, activeGender);

			if (isEquippedA != isEquippedB)
			{
				if (!isEquippedA && isEquippedB)
				{
					return 1;
				}
				return -1;
			}

			if (aUnlocked == bUnlocked)
			{
				return a.nItemId - b.nItemId;
			}

			if (!aUnlocked && bUnlocked)
			{
				return 1;
			}
			
			if (aUnlocked && !bUnlocked)
			{
				return -1;
			}

			return a.nItemId - b.nItemId;
		}

		/// <summary>
		/// Shuts down the avatar preview, clears the image texture, and broadcasts EOutfitChange
		/// with this node as the sender.
		/// </summary>
		public override void DoCloseMenu()
		{
			base.DoCloseMenu();
			GameMenuManager.GetInstance().ShutdownAvatarPreview();
			previewImage.texture = null;
			EventManager.Instance.SendEvent(EEvent.EOutfitChange, this);
		}

		/// <summary>
		/// Clears the selected flag on each cell that GetElemenet returns; indexes without a cell
		/// are skipped.
		/// </summary>
		private void RefreshItemSelected()
		{
			for (int i = 0; i < itemDataList.Count; i++)
			{
				UINodeListItem element = itemList.GetElemenet(i);
				if (element != null)
				{
					element.GetComponent<StoreUIItem>().SetSelected(false);
				}
			}
		}

		/// <summary>
		/// Hover handler that RefreshItemList attaches to each cell. The hovered cell becomes both
		/// the interact target and the cursor. The select sound plays only when that object is
		/// active in the hierarchy.
		/// </summary>
		public void OnMouseEnter(object sender)
		{
			GameObject go = sender as GameObject;
			if (go)
			{
				if (go.activeInHierarchy)
				{
					SoundManager.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", gameObject);
				}
				
				BipedInputControl.interactButton = go;
				selectItemIndex = itemList.GetElementIndex(go);
				itemList.SelectElement(selectItemIndex, true);
				UpdateHint();
				RefreshItemList();
			}
		}

		/// <summary>
		/// The target is cleared only if it is still the cell being left. Exiting an old cell after
		/// entering a new one therefore keeps the newer hover.
		/// </summary>
		public void OnMouseExit(object sender)
		{
			if ((sender as GameObject) == BipedInputControl.interactButton)
			{
				BipedInputControl.interactButton = null;
			}
		}

		/// <summary>
		/// The common refresh after any cursor move, purchase or equip. It resizes the grid only
		/// when the element count differs from itemDataList, rewrites each cell from current
		/// archive and outfit state, and ends by updating the hints.
		/// </summary>
		private void RefreshItemList()
		{
			if (itemList.GetElementAmount() != (itemDataList.Count))
			{
				itemList.SetElementAmount(itemDataList.Count);
			}

			int iNumOfCurrency = ArchiveManager.data.collectData.GetItemCollectCount(ItemType.Item_Type_Coin);
			for (int i = 0; i < itemDataList.Count; i++)
			{
				UINodeListItem element = itemList.GetElemenet(i);
				if (element != null)
				{
					StoreUIItem storeUIItem = element.GetComponent<StoreUIItem>();

					// A listener is added only to cells that lack one, so repeated refreshes do
					// not stack duplicate hover handlers.
					if (storeUIItem.GetComponent<UIEventListener>() == null)
					{
						UIEventListener listener = storeUIItem.gameObject.AddComponent<UIEventListener>();
						listener.OnMouseEnter += OnMouseEnter;
						listener.OnMouseExit += OnMouseExit;
					}

					storeUIItem.SetGender(activeGender);
					storeUIItem.SetIcon(itemDataList[i].strIcon);
					bool itemsUnlocked = ArchiveManager.GetInstance().isOutfitUnlock(itemDataList[i].nSubItemID);
					bool isEquiped = OutfitManager.GetInstance().isOutfitEquiped(itemDataList[i].nSubItemID, activeGender);
					storeUIItem.SetSelected(i == selectItemIndex);
					// The price counts as affordable when the coins cover it, the outfit is
					// unlocked, or it is the first entry. For example, price 300 with 250 coins on
					// a locked, non-first entry gives false.
					storeUIItem.SetPrice(itemDataList[i].nPrice, ((itemDataList[i].nPrice <= iNumOfCurrency) || itemsUnlocked || i == 0));
					storeUIItem.SetEquiped(isEquiped);
					storeUIItem.SetUnlocked(itemsUnlocked);
					if (i == 0)
					{
						storeUIItem.SetDefault();
					}
				}
			}

			UpdateHint();
		}

		/// <summary>
		/// Does nothing when the cursor is outside itemDataList. The A hint reads Equip for
		/// unlocked outfits and for index 0, which OnItemSelectConfirmed always equips; otherwise
		/// it reads Buy.
		/// </summary>
		private void UpdateHint()
		{
			if (selectItemIndex >= 0 && selectItemIndex < itemDataList.Count)
			{
				if (ArchiveManager.GetInstance().isOutfitUnlock(itemDataList[selectItemIndex].nSubItemID) || selectItemIndex == 0)
				{
					joystickHint.SetHint(new string[] { "Button_Exit", "Button_Equip", "Change_Player" }, 
					                     new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA, JoystickIcon.ButtonY });
				}
				else
				{
					joystickHint.SetHint(new string[] { "Button_Exit", "Button_Buy", "Change_Player" }, 
					                     new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA, JoystickIcon.ButtonY });
				}
			}
		}

		/// <summary>
		/// Moves the cursor to the equipped entry and re-dresses the preview avatar with the outfit
		/// assembled for activeGender. It then scrolls that entry into view and refreshes the grid
		/// before applying the selection.
		/// </summary>
		public void OnTabListSelectChanged(int index)
		{
			selectItemIndex = GetEquipItemIndex();
			if (GameMenuManager.GetInstance().GetAvatarPreview())
			{
				Creature previewCreature = GameMenuManager.GetInstance().GetAvatarPreview().GetPreviewedAvatar();
				if (previewCreature && previewCreature.GetComponent<CreatureOutfit>())
				{
					OutfitManager.GetInstance().AssembleCreature(previewCreature.GetComponent<CreatureOutfit>(), activeGender);
				}
			}
			itemList.MoveElementInScrollArea(selectItemIndex, true);
			RefreshItemList();
			itemList.SelectElement(selectItemIndex, true);
		}

		/// <summary>
		/// Every selection change updates the name label and the preview avatar.
		/// </summary>
		public void OnItemListSelectChanged(int index)
		{
			RefreshPreview();
		}

		/// <summary>
		/// Buy action of the confirm dialog. It spends the price, then unlocks and equips the
		/// outfit for activeGender, and refreshes the gold text and the grid. It relies on
		/// selectItemIndex still pointing at the entry that OnItemSelectConfirmed offered.
		/// </summary>
		public void OnConfirmPurchase()
		{
			UserCollectData collect = ArchiveManager.data.collectData;
			collect.ConsumeCollect(ItemType.Item_Type_Coin, itemDataList[selectItemIndex].nPrice);
			ArchiveManager.GetInstance().UnlockOutfit(itemDataList[selectItemIndex].nSubItemID);
			SoundManager.GetInstance().PlaySoundEffect("Play_UI_Purchase_Confirm", gameObject);
			UpdateGold();
			OutfitManager.GetInstance().EquipOutfit(itemDataList[selectItemIndex].nSubItemID, activeGender);
			RefreshItemList();
			PlayEquipAnim();
		}

		/// <summary>
		/// Fires the Change trigger only when the previewed avatar and its Animator both exist.
		/// </summary>
		public void PlayEquipAnim()
		{
			Creature previewCreature = GameMenuManager.GetInstance().GetAvatarPreview().GetPreviewedAvatar();
			if (previewCreature && previewCreature.GetComponent<Animator>())
			{
				previewCreature.GetComponent<Animator>().SetTrigger("Change");
			}
		}

		public void OnCancelPurchase()
		{
			SoundManager.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
		}

		/// <summary>
		/// Three cases depend on the cursor. Index 0 is unlocked and equipped at no cost. Any other
		/// unlocked outfit is equipped and plays the change animation. A locked outfit opens a
		/// Dialog popup when coins cover the price and a Hint popup when they don't; for example,
		/// price 500 with 500 coins passes the &lt;= test and opens the dialog.
		/// </summary>
		public void OnItemSelectConfirmed()
		{
			if (selectItemIndex == 0)
			{
				// Always unlocked.
				ArchiveManager.GetInstance().UnlockOutfit(itemDataList[selectItemIndex].nSubItemID);
				OutfitManager.GetInstance().EquipOutfit(itemDataList[selectItemIndex].nSubItemID, activeGender);
				SoundManager.GetInstance().PlaySoundEffect("Play_UI_Avatar_Skin", gameObject);
			}
			else if (ArchiveManager.GetInstance().isOutfitUnlock(itemDataList[selectItemIndex].nSubItemID))
			{
				SoundManager.GetInstance().PlaySoundEffect("Play_UI_Avatar_Skin", gameObject);
				OutfitManager.GetInstance().EquipOutfit(itemDataList[selectItemIndex].nSubItemID, activeGender);
				PlayEquipAnim();
			}
			else
			{
				UserCollectData collect = ArchiveManager.data.collectData;
				int iNumOfCurrency = collect.GetItemCollectCount(ItemType.Item_Type_Coin);
				if (itemDataList[selectItemIndex].nPrice <= iNumOfCurrency)
				{
					SoundManager.GetInstance().PlaySoundEffect("Play_UI_Purchase_Select");
					List<string> keylist = new List<string>();
					List<JoystickIcon> joylist = new List<JoystickIcon>();
					keylist.Add("Button_No");
					keylist.Add("Button_Buy");
					joylist.Add(JoystickIcon.ButtonB);
					joylist.Add(JoystickIcon.ButtonA);

					// The action order matches keylist and joylist: No/B cancels and Buy/A
					// confirms.
					Action[] actionList = new Action[]{OnCancelPurchase, OnConfirmPurchase};
					GameMenuManager.GetInstance().Popup(PopupType.Dialog, "", LocalizationManager.GetInstance().GetLocalizedString("Store_Confirm_Again"), actionList, keylist.ToArray(), joylist.ToArray());
				}
				else
				{
					SoundManager.GetInstance().PlaySoundEffect("Play_UI_Coin_Lack");
					GameMenuManager.GetInstance().Popup(PopupType.Hint, "", LocalizationManager.GetInstance().GetLocalizedString("Store_Not_Enough"), null, null, null, 2);
				}
			}
			// Runs in every branch, including before the dialog is answered; OnConfirmPurchase
			// refreshes again after a purchase.
			RefreshItemList();
		}

		/// <summary>
		/// Shows the outfit's localized name, using the Store_None key when strName is empty. It
		/// dresses the preview avatar through the CreatureOutfit overload of EquipOutfit and
		/// redraws the preview.
		/// </summary>
		private void RefreshPreview()
		{
			OutfitDataTableItem outfit = OutfitManager.GetInstance().GetOutfitInfoByID(itemDataList[selectItemIndex].nSubItemID);
			this.itemNameText.text = LocalizationManager.GetInstance().GetLocalizedString(outfit.strName == ""?"Store_None":outfit.strName);

			if (GameMenuManager.GetInstance().GetAvatarPreview())
			{
				Creature previewCreature = GameMenuManager.GetInstance().GetAvatarPreview().GetPreviewedAvatar();
				if (previewCreature && previewCreature.GetComponent<CreatureOutfit>())
				{
					OutfitManager.GetInstance().EquipOutfit(previewCreature.GetComponent<CreatureOutfit>(), itemDataList[selectItemIndex].nSubItemID, activeGender, false);
					GameMenuManager.GetInstance().GetAvatarPreview().Refresh();
				}
			}
		}

		/// <summary>
		/// Loads the default suit for activeGender into the avatar preview, when one exists.
		/// </summary>
		private void RefreshSuit()
		{
			if (GameMenuManager.GetInstance().GetAvatarPreview())
			{	
				int equipedSuitID = SuitManager.GetInstance().GetEquipedSuitID(activeGender);
				equipedSuitID = (equipedSuitID < 0)? 0:equipedSuitID;
				GameObject equipedSuit = SuitManager.GetInstance().GetDefaultSuit(activeGender);
				GameMenuManager.GetInstance().GetAvatarPreview().Preview(equipedSuit);
			}
		}

		/// <summary>
		/// Flips activeGender and re-sorts the list, because the comparer's equip test depends on
		/// gender. It then moves the cursor to the newly equipped entry, reloads the suit, and
		/// redraws the preview and the grid.
		/// </summary>
		private void OnSwitchGender()
		{
            SoundManager.GetInstance().PlaySoundEffect("Play_UI_Avatar_Switch", gameObject);
			activeGender = (activeGender == 1)?2:1;
			SortStoreItems();
			selectItemIndex = GetEquipItemIndex();
			RefreshSuit();
			OnTabListSelectChanged(tabList.GetSelectedIndex());
			RefreshPreview();
			RefreshItemList();
		}

		/// <summary>
		/// Several input flags can fire in the same frame, and their handlers run in the order
		/// written. Submit is ignored while a menu transition is running, and Cancel saves the
		/// archive before returning to the level list.
		/// </summary>
		protected override bool FireInputEvent()
		{
			if (BipedInputControl.isContinue)
			{
				OnSwitchGender();
			}

			if (BipedInputControl.isSubmit && GameMenuManager.GetInstance().GetCurrentTransition() == null)
			{
				OnItemSelectConfirmed();
			}

			if (BipedInputControl.isCancel)
			{
                SoundManager.GetInstance().PlaySoundEffect("Play_UI_Store_Out", gameObject);
				ArchiveManager.GetInstance().Save();
				GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_LevelList, true);
			}

			if (BipedInputControl.isLeft)
			{
				SoundManager.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", gameObject);
				// Left wraps within the row, and the last row may be short. With 10 items, maxY is
				// 9 / 4 = 2 and mod is 2, so row 2 wraps between 2 cells: from index 8, (0 - 1 +
				// 2) % 2 = 1 gives index 9.
				int selectPosX = selectItemIndex % itemRowCount;
				int selectPosY = selectItemIndex / itemRowCount;

				// Mathf.Max keeps maxY at 0 when the grid is empty.
				int maxY = Mathf.Max(0, itemList.GetElementAmount() - 1) / itemRowCount;
				int mod = itemList.GetElementAmount() % itemRowCount;
				int xCount = (selectPosY == maxY && mod != 0)?mod:itemRowCount;
				selectPosX = (selectPosX - 1 + xCount) % xCount;
				selectItemIndex = selectPosX + selectPosY * itemRowCount;
				itemList.SelectElement(selectItemIndex, true);
				UpdateHint();
				RefreshItemList();
			}
			if (BipedInputControl.isRight)
			{
				SoundManager.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", gameObject);
				int selectPosX = selectItemIndex % itemRowCount;
				int selectPosY = selectItemIndex / itemRowCount;

				int maxY = Mathf.Max(0, itemList.GetElementAmount() - 1) / itemRowCount;
				int mod = itemList.GetElementAmount() % itemRowCount;
				int xCount = (selectPosY == maxY && mod != 0)?mod:itemRowCount;
				// Right wraps the same way: from index 9 on that short row, (1 + 1) % 2 = 0
				// returns to index 8.
				selectPosX = (selectPosX + 1) % xCount;
				selectItemIndex = selectPosX + selectPosY * itemRowCount;
				itemList.SelectElement(selectItemIndex, true);
				UpdateHint();
				RefreshItemList();
			}
			if (BipedInputControl.isUp)
			{
				int selectPosX = selectItemIndex % itemRowCount;
				int selectPosY = selectItemIndex / itemRowCount;

				// Up stops at row 0 without wrapping. The sound plays only when the row changes,
				// but the grid is refreshed either way.
				if (selectPosY - 1 >= 0)
				{
					SoundManager.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", gameObject);
					selectPosY -= 1;
				}
				selectItemIndex = selectPosX + selectPosY * itemRowCount;
				itemList.SelectElement(selectItemIndex, true);
				itemList.MoveElementInScrollArea(selectItemIndex, false);
				RefreshItemList();
			}
			if (BipedInputControl.isDown)
			{
				int selectPosX = selectItemIndex % itemRowCount;
				int selectPosY = selectItemIndex / itemRowCount;
				
				int maxY = Mathf.Max(0, itemList.GetElementAmount() - 1) / itemRowCount;

				if (selectPosY + 1 <= maxY)
				{
					selectPosY += 1;
					SoundManager.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", gameObject);
				}
				// Moving down into a short last row clamps to the last element. With 10 items,
				// index 7 (column 3, row 1) goes to min(3 + 8, 9) = 9.
				selectItemIndex = Mathf.Min(selectPosX + selectPosY * itemRowCount, itemList.GetElementAmount() - 1);
				itemList.SelectElement(selectItemIndex, true);
				itemList.MoveElementInScrollArea(selectItemIndex, false);
				RefreshItemList();
			}
			return true;
		}
	}
}
