/*
 * Menu state for the welcome screen: entering it shows the welcome menu through GameMenuManager,
 * and exiting hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
	public class WelcomeMenuState : GameUINodeState
	{
		public override MenuUINodeState menuNodeState
		{
			get
			{
				return MenuUINodeState.Game_NodeState_Welcome;
			}
		}

		public override GameMenuType mainMenuType
		{
			get
			{
				return GameMenuType.Game_Menu_Welcome;
			}
		}

		public override void EnterState()
		{
			GameMenuManager.GetInstance().ShowMenu(mainMenuType);
		}

		public override void ExitState()
		{
			GameMenuManager.GetInstance().HideMenu(mainMenuType);
		}
	}
}
