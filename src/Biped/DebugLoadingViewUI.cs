/*
 * A debug loading menu node that hides all of its children in Start and shows them again when
 * InitMenu is called. It records the current state in a flag.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

namespace Biped {
public class DebugLoadingViewUI : GameUIBaseNode
{

	private bool LoadingView;

	public override GameMenuType menuType
	{
		get
		{
			return GameMenuType.Game_Menu_Debug_Loading;
		}
	}

	private void Start()
	{
		SetLoadingViewActive(false);


    }

	private void Update()
	{

	}

	public override void InitMenu()
	{
		SetLoadingViewActive(true);
	}

	void SetLoadingViewActive(bool bActive)
	{
        LoadingView = bActive;

		// Only the direct children are toggled. The node itself stays active, so it can still
		// receive InitMenu.
		for(int i = 0; i < this.transform.childCount; i ++)
		{
			GameObject g = transform.GetChild(i).gameObject;
			g.SetActive(bActive);
		}
	}
}
}
