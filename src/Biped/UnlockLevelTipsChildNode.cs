/*
 * Child menu of the level list that plays show and hide triggers on its Animator. When the
 * fade-out state reports its exit, it sends Evt_Data_Setting with parameter 4 to the level list
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using TMPro;

namespace Biped
{
	public class UnlockLevelTipsChildNode : GameUIChildNode
	{
		public Animator anim;
		
		public override ChildMenuType menuType
		{
			get
			{
				return ChildMenuType.ChildMenu_LevelList_UnlockLevel;
			}
		}


		public override void InitShowMenu()
		{
			base.InitShowMenu();
			if (anim) {
				anim.SetTrigger("UnlockTipsShow");
			}		
		}
		
		public override void ExitHideMenu()
		{
			base.ExitHideMenu();
			if (anim) {
				anim.SetTrigger("UnlockTipsHide");
			}		
		}
		
		
		public override void SendMenuEvent(MenuEventType evtType, int nParam = 0, string strParam = "")
		{
			if (evtType == MenuEventType.Evt_AnimState_Exit) {
				// nParam is compared with the hash of the full state path, so this string must
				// match the controller's layer and state names exactly.
				if (nParam == Animator.StringToHash("Base Layer.LevelUnlockTipsFadeOut")) {
					GameMenuManager.GetInstance().SendMenuEvent(GameMenuType.Game_Menu_Level_List, MenuEventType.Evt_Data_Setting, 4, "");
				}
			}
		}
	}
}
