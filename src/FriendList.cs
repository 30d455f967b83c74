using Biped;

/// <summary>
/// The friend list panel of the online menu. While it is shown the panels beneath leave their
/// input to it; cancel closes it.
/// </summary>
public class FriendList : GameUIChildNode
{
    public override ChildMenuType menuType
    {
        get { return ChildMenuType.ChildMenu_FriendList; }
    }

    protected override bool FireInputEvent()
    {
        if (BipedInputControl.isCancel)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_FriendList);
            return true;
        }

        return false;
    }
}
