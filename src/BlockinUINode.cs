/*
 * Asks for confirmation before blocking the other player in a two-player Photon room. InitShowMenu
 * works out which of players 0 and 1 is remote and shows their nick in a localized prompt. Submit
 * stores that player in the archive's blocked list and saves. Both submit and cancel close the
 * popup by sending a cancel press to the pause menu.
 */
using Biped;
using Photon.Realtime;

public class BlockinUINode : GameUIChildNode
{
    public TMPro.TMP_Text m_FieldName;
    public ButtonGroup buttonGroup;

    Player blockedUser;
    Player blockingUser;

    public override ChildMenuType menuType => ChildMenuType.ChildMenu_BlockUserPopup;

    public override void InitShowMenu()
    {
        base.InitShowMenu();

        //get blocked user
        Player player0 = MonoSingleton<Biped.Multiplayer.Photon.PhotonClient>.Instance.GetPlayer(0);
        Player player1 = MonoSingleton<Biped.Multiplayer.Photon.PhotonClient>.Instance.GetPlayer(1);

        // The local player is the one blocking, and the other player becomes the block target.
        if (player0.IsLocal)
        {
            blockingUser = player0;
            blockedUser = player1;
        }
        else
        {
            blockingUser = player1;
            blockedUser = player0;
        }

        m_FieldName.font = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedTMPFont(false, "");
        m_FieldName.text = string.Format(
            SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("YouWillBlock_key"), blockedUser.NickName.Split('#')[0]);
    }

    protected override bool FireInputEvent()
    {
        if (BipedInputControl.isSubmit)
        {
            DoBlockProccess();
            ClosePopup();
        }

        if (BipedInputControl.isCancel)
        {
            ClosePopup();
            return true;
        }

        return base.FireInputEvent();
    }

    private void DoBlockProccess()
    {
        // The nick name reads "nick#uid", as the lobby publishes it; the nick itself may hold a '#'.
        string nickName = blockedUser.NickName;
        // The name must contain a '#'. For "abc#12", separatorIndex is 3, which gives nick "abc"
        // and id "12". The Platform cast needs the player's custom properties to hold a Platform
        // value under "Platform".
        int separatorIndex = nickName.LastIndexOf('#');
        ArchiveManager.data.AddBlockedUsers(new PlatformUser()
        {
            UserNick = nickName.Substring(0, separatorIndex),
            UserId = nickName.Substring(separatorIndex + 1),
            Platform = (Biped.Multiplayer.Photon.Platform)blockedUser.CustomProperties["Platform"]
        });
        SimpleSingleton<ArchiveManager>.Instance.Save();
    }

    private void ClosePopup()
    {
        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
        // Closing goes through the pause menu as a cancel button press instead of hiding this node
        // directly.
        GameMenuManager.GetInstance().SendMenuEvent(
                                    GameMenuType.Game_Menu_Gaming_Pause,
                                    MenuEventType.Evt_Button_Down, (int)ButtonIndex.Button_Cancel, "");
    }
}
