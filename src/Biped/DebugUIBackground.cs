/*
 * Each frame, polls the menu manager's state. The attached Image is opaque white in the main-menu
 * and loading states and fully transparent otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Biped {
public class DebugUIBackground : MonoBehaviour
{

	// Update is called once per frame
	void Update()
	{
		GameMenuStateType menuState = GameMenuManager.GetInstance().GetMenuState();
		if (menuState == GameMenuStateType.Game_MenuState_MainMenu)
		{
			GetComponent<Image>().color = Color.white;
		}
		else if (menuState == GameMenuStateType.Game_MenuState_Loading)
		{
			GetComponent<Image>().color = Color.white;
		}
		else
        {
			// Zero alpha hides the background without disabling the component, so it can reappear
			// on a later frame.
			GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0);
		}


	}
}
}
