/*
 * Runs the social popup, which pairs a column of two buttons, friends and blocked users, with a
 * list page on the right. InitShowMenu registers for UI resets, moves the selection to the first
 * button and opens the friends page. In FireInputEvent, right moves focus into the current page
 * when it has entries and left brings it back. While the page has focus, every input except cancel
 * goes to the page's own handler. Otherwise up and down move between buttons, submit opens the
 * chosen page and cancel closes the popup.
 */
using Biped;
using UnityEngine;
using UnityEngine.UI;

public class SocialPanelUINode : GameUIChildNode
{
    public JoystickHint hint;
    public ButtonGroup buttons;
    public MouseButton buttonA;
    public MouseButton buttonB;
    public GameObject friendsPage;
    public GameObject blockedPage;
    public UIEventListener eventListener;
    public bool selectedRigthPanel;

    UnityEngine.UI.Button selectedButton;

    FriendListChildNode m_FriendListChildNode;
    BlockedUserdChildNode m_BlockedUserdChildNode;

    public override ChildMenuType menuType => ChildMenuType.ChildMenu_SocialPopup;

    public override void InitShowMenu()
    {
        base.InitShowMenu();

        SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EUIReset, OnUIReset, true);

        // Moves the highlight from whichever button was last selected back to the first one.
        if (buttons.selectNum != 0)
        {
            selectedButton = buttons.GetButton(buttons.GetButtonIndex(buttons.selectNum));
            selectedButton.OnDeselect(null);

            buttons.selectNum = 0;

            selectedButton = buttons.GetButton(buttons.GetButtonIndex(buttons.selectNum));
            selectedButton.Select();
        }

        selectedRigthPanel = false;

        m_FriendListChildNode = friendsPage.GetComponent<FriendListChildNode>();
        m_BlockedUserdChildNode = blockedPage.GetComponent<BlockedUserdChildNode>();

            // Opening friends also sets currenPanel, so the check below has a page to select.
            OpenFriends();

        if (currenPanel != null)
        {
            currenPanel.SetAsSelected();
        }
    }

    [SerializeField] private SwicthTMProTextToText m_stmpTotext;
    IManageInput currenPanel;
    protected override bool FireInputEvent()
    {
        // The text colour follows which button is selected and is checked again on every input.
        if (buttons.selectNum == 0)
        {
            m_stmpTotext.SetDefaultColor(true);
        }
        else
        {
            m_stmpTotext.SetDefaultColor(false);
        }

        if (BipedInputControl.isRight)
        {
            // Focus moves only when the visible page has at least one entry, so an empty list
            // never takes input.
            if ((friendsPage.activeSelf && m_FriendListChildNode.FriendsCount > 0) || (blockedPage.activeSelf && m_BlockedUserdChildNode.BlockedUsersCount > 0))
            {
                selectedButton = buttons.GetButton(buttons.GetButtonIndex(buttons.selectNum));
                selectedButton.OnDeselect(null);

                selectedRigthPanel = true;

                if (currenPanel != null)
                {
                    currenPanel.SetAsSelected();
                }
            }
        }
        else if (BipedInputControl.isLeft && selectedRigthPanel)
        {
            // selectedButton is always set by this point, because selectedRigthPanel only becomes
            // true in the right branch, which assigns it.
            selectedButton.OnSelect(null);
            selectedRigthPanel = false;

            if (currenPanel != null)
            {
                currenPanel.SetAsUnselected();
            }
        }

        if (selectedRigthPanel)
        {
            if (BipedInputControl.isCancel)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
                HidePanel();
                return true;
            }
            // While the page has focus, the page handler's return value becomes this node's
            // result.
            return currenPanel.FireInputEvent();
        }

        if (BipedInputControl.isDown)
        {
            buttons.SelectDown();
        }
        else if (BipedInputControl.isUp)
        {
            buttons.SelectUp();
            return true;
        }
        else if (BipedInputControl.isSubmit)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);

            int selectNum = buttons.selectNum;

            // Buttons are matched by their index in the group: 0 opens friends and 1 opens blocked
            // users.
            switch (buttons.GetButtonIndex(selectNum))
            {
                case 0:
                    OpenFriends();

                    break;

                case 1:
                    OpenBlocked();
                    break;
            }

            return true;
        }
        else if (BipedInputControl.isCancel)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
            HidePanel();
            return true;
        }

        return true;
    }

    private void OpenBlocked()
    {
        hint.SetHint(new string[] { "Button_Exit", "Button_Select" }, new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });

        friendsPage.SetActive(false);
        blockedPage.SetActive(true);

        m_BlockedUserdChildNode.Init();

        ChangeCurrentPanelWith(blockedPage);
    }

    private void OpenFriends()
    {
        hint.SetHint(new string[] { "Button_Exit", "Button_Select" }, new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });

        blockedPage.SetActive(false);
        friendsPage.SetActive(true);

        // Init
        m_FriendListChildNode.Init();

        ChangeCurrentPanelWith(friendsPage);
    }

    private void ChangeCurrentPanelWith(GameObject newPanel)
    {
        if (currenPanel != null)
        {
            currenPanel.SetAsUnselected();
        }

        currenPanel = newPanel.GetComponent<IManageInput>();

        // Both pages' scrollbars reset on every switch, not only the one being shown.
        friendsPage.GetComponent<FriendListChildNode>().ResetScrollBar();
        blockedPage.GetComponent<BlockedUserdChildNode>().ResetScrollBar();
    }

    private void OnUIReset(object ev)
    {
        HidePanel();
    }

    /// <summary>
    /// Hides the popup through the menu manager, removes the UI reset handler that InitShowMenu
    /// registered, and announces a navigation change.
    /// </summary>
    void HidePanel()
    {
        GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_SocialPopup);
        SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EUIReset, OnUIReset);
        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, gameObject);
    }
}
