/*
 * Title screen that switches its prompt between keyboard/mouse and controller wording whenever
 * EControllerTypeChange fires. Once launched, it first shows the agreement panel if the archive
 * has not recorded acceptance. After that, Submit opens the promo panel if it has not been shown
 * yet, and otherwise moves to the next node state. With a controller, Continue opens the promo
 * link or the agreement, Square opens the policy, and Cancel closes the promo.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
	public class WelcomeUINode : GameUIBaseNode
	{
		public float splashTime;
		public TextMeshProUGUI labelText;
		public GameObject promo;

        private const string PROMO_LINK = "https://store.steampowered.com/app/2560240/Biped_2";
		private float time;
		/// <summary>
		/// Set in InitShowMenu and again once splashTime has elapsed; UpdateMenu does nothing until
		/// it is true.
		/// </summary>
		private bool launched;
		private bool promoIsOpen;
		/// <summary>
		/// Limits the automatic agreement prompt to once, even while the archive still lacks
		/// acceptance.
		/// </summary>
		private bool AgreementWasShowed;

		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_Welcome;
			}
		}

		public override void InitShowMenu()
		{
			base.InitShowMenu();
			splashTime = JoystickPerferenceNode.SplashTime;
			launched = true;
			if (SoundManager.GetInstance().uiBankLoaded)
			{
				SoundManager.GetInstance().PlaySoundEffect("Play_UI_Ani_Main_Menu", gameObject);
			}
		}

		/// <summary>
		/// Applies the current mode right away instead of waiting for the first controller-change
		/// event; OnDisable removes the registration.
		/// </summary>
		private void OnEnable()
		{
			splashTime = JoystickPerferenceNode.SplashTime;
			EventManager.Instance.RegisterEvent(EEvent.EControllerTypeChange, this.ChangeMode, false);

			BipedInputControl.interactButton = gameObject;

			ChangeMode(null);
		}

		private void OnDisable()
		{
			EventManager.Instance.RemoveEvent(EEvent.EControllerTypeChange, this.ChangeMode);
			BipedInputControl.interactButton = null;
		}

		private void ChangeMode(object ev)
		{
			// Keyboard and mouse get the any-key prompt, and every other controller type gets the
			// A-button prompt passed through both JoystickPreference wrappers. The Localization
			// key is kept in step with the text that is shown.
			if (MonoSingleton<BipedInputControl>.GetInstance().lastActiveControllerType == ControllerType.Mouse
			   || MonoSingleton<BipedInputControl>.GetInstance().lastActiveControllerType == ControllerType.Keyboard)
			{
				labelText.SetText(LocalizationManager.GetInstance().GetLocalizedString("Menu_Press_Any_Key"));
				labelText.GetComponent<Localization>().localizedKey = "Menu_Press_Any_Key";
			}
			else
			{
				string text = LocalizationManager.GetInstance().GetLocalizedString("Press_A_Continue");
				text = JoystickPreference.Wrap(text);
				text = JoystickPreference.Platform_Wrap(text);
				labelText.SetText(text);
				labelText.GetComponent<Localization>().localizedKey = "Press_A_Continue";
			}
		}

		protected override void UpdateMenu()
		{
			this.time += Time.deltaTime;
			if (this.time >= this.splashTime)
			{
				launched = true;
			}
			if (!launched)
				return;
			// Returns after showing the agreement, so any submit in that frame is not handled.
			if (!AgreementWasShowed && !ArchiveManager.data.bAcceptAgreement)
			{
				Debug.Log("WelcomeUINode : " + ArchiveManager.data.bAcceptAgreement + ", " + ArchiveManager.data.isNewGame);
				ShowAgreement();
				AgreementWasShowed = true;
				return;
			}
			if (BipedInputControl.isSubmit)
			{
				if (promoIsOpen)
					return;
				// The flag is written to the archive at once, so the promo opens on the first
				// submit only.
				if (!ArchiveManager.data.isPromoShowed)
				{
					promoIsOpen = true;
					promo.SetActive(true);
					ArchiveManager.data.isPromoShowed = true;
					return;
				}
				SoundManager.GetInstance().PlaySoundEffect("Play_UI_Game_Start", gameObject);
				GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
			}
			if (BipedInputControl.isContinue)
			{
				Debug.Log("isContinue");
				// Continue and Square are ignored on keyboard. On other devices, Continue opens
				// PROMO_LINK while the promo is open and the agreement view otherwise.
				if (MonoSingleton<BipedInputControl>.GetInstance().lastActiveControllerType != ControllerType.Keyboard)
				{
					if (promoIsOpen)
					{
						promo.SetActive(false);
						promoIsOpen = false;
						Application.OpenURL(PROMO_LINK);
					}
					else
					{
						AgreementPanelUINode.AgreementOption = AgreementPanelUINode.Option.Agreement;
						ShowAgreement();
					}
				}
			}
			if (BipedInputControl.isSquare)
			{
				Debug.Log("isSquare");
				if (MonoSingleton<BipedInputControl>.GetInstance().lastActiveControllerType != ControllerType.Keyboard && !promoIsOpen)
				{
					AgreementPanelUINode.AgreementOption = AgreementPanelUINode.Option.Policy;
					ShowAgreement();
				}
			}
			// Cancel closes the promo only from a non-keyboard device.
			if (promoIsOpen && BipedInputControl.isCancel &&
				MonoSingleton<BipedInputControl>.GetInstance().lastActiveControllerType !=  ControllerType.Keyboard )
			{
				promo.SetActive(false);
				promoIsOpen = false;
			}
		}

		private void ShowAgreement()
		{
			Debug.Log("WelcomeUINode :: ShowAgreement");
			GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_Welcome);
			GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_AgreementPanel);
		}
	}
}
