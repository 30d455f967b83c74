/*
 * Hosts the workshop item browser. When the browser reports a play click, it hands the clicked
 * item to the game mode panel and shows that panel. Start hides the mode and online child panels,
 * and logs an error and shows a popup if the scene has no browser instance. The play-click handler
 * is subscribed while the object is enabled and removed when it is disabled.
 */
using ELDAVEL.Steam.Data;
using UnityEngine;
using ELDAVEL.Steam.UI;

namespace Biped
{
    public class SteamWorksShopBrowserChildPanel : GameUIChildNode
    {
        public SteamWorkshopNavigation navigation;
        /// <summary>
        /// Receives ItemArgs for each clicked item before the mode selection panel is shown.
        /// </summary>
        public SteamWSGameModeChildPanel GameModeMenu;
        public GameUIChildNode OnlineMenu;

        public override ChildMenuType menuType
        {
            get { return ChildMenuType.ChildMenu_WorkshopBrowser; }
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();
        }

        void Start()
        {
            InitUIChildNode();
            HideChildNodeByChildType(ChildMenuType.ChildMenu_WorkshopGameModeSelection);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_OnlineModePanel);

            if (SteamWorkshopUIBrowse.Instance == null)
            {
                string errorMessage = "SteamWorkshopBrowseExampleStatic: you have no SteamWorkshopUIBrowse in this scene! Please drag an drop the 'SteamWorkshopItemBrowser' prefab from 'LapinerTools/Steam/Workshop' into your Canvas object!";
                Debug.LogError(errorMessage);

                ((ELDAVEL.uMyGUI.uMyGUI_PopupText)ELDAVEL.uMyGUI.uMyGUI_PopupManager.Instance.ShowPopup("text")).SetText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Key_Error"), errorMessage);
                return;
            }
        }

        void OnEnable()
        {
            SteamWorkshopUIBrowse.Instance.OnPlayButtonClick += OnPlayButtonClick;
        }

        void OnDisable()
        {
            SteamWorkshopUIBrowse.Instance.OnPlayButtonClick -= OnPlayButtonClick;
        }

        void OnPlayButtonClick(WorkshopItemEventArgs itemArgs)
        {
            // The item is assigned before the panel is shown, so the mode panel's options read the
            // newly clicked item.
            GameModeMenu.ItemArgs = itemArgs;
            ShowChildNodeByChildType(ChildMenuType.ChildMenu_WorkshopGameModeSelection);
        }

        /// <summary>
        /// Hands input to the navigation component and returns its result.
        /// </summary>
        public bool HandleInput()
        {
            return navigation.HandleInput();
        }
    }
}
