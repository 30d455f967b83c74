/*
 * Menu state for the tutorial: entering it shows the tutorial menu through GameMenuManager, and
 * exiting hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
	public class TutorialMenuState : GameUINodeState
	{
		public override MenuUINodeState menuNodeState
		{
			get
			{
				return MenuUINodeState.Game_NodeState_Tutorial;
			}
		}

		public override GameMenuType mainMenuType
		{
			get
			{
				return GameMenuType.Game_Menu_Tutorial;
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
