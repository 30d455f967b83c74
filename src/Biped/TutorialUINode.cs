/*
 * Tutorial overlay whose content is driven by TutorialManager. Each enable registers this node
 * with the manager, and at the end of that frame asks it to render and makes the background the
 * interact target. Each submit press advances the tutorial one step before base input handling
 * runs, and the A-button icon is hidden on clients.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
	public class TutorialUINode : GameUIBaseNode
	{
		/// <summary>
		/// Cached, so each enable reuses one wait object instead of creating another.
		/// </summary>
		WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

		public RectTransform frame;
		public Image button;
		public RectTransform bubbleFrame;
		public TextMeshProUGUI txtLabel;
		public Image bg;

		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_Tutorial;
			}
		}

		public override void InitShowMenu()
		{
			base.InitShowMenu();
			button.sprite = JoystickAltas.GetInstance().GetSprite(JoystickIcon.ButtonA);
			if (Game.isClient)
			{
				button.gameObject.SetActive(false);
			}
		}

		public void OnEnable()
		{
			TutorialManager.GetInstance().SetupUINode(this);
			StartCoroutine(_DelayRender());
		}

		IEnumerator _DelayRender()
		{
			yield return waitForEndOfFrame;
			TutorialManager.GetInstance().Render();
			BipedInputControl.interactButton = bg.gameObject;
		}

		protected override bool FireInputEvent()
		{
			if (BipedInputControl.isSubmit)
			{
				print("TutorialUINode :: FireInputEvent :: Game.isServer: " + Game.isServer.ToString() + " , Game.isLocal: " + Game.isLocal.ToString());
				TutorialManager.GetInstance().Step();
			}
			return base.FireInputEvent();
		}
	}
}
