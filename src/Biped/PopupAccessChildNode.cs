/*
 * Child menu for choosing public or friends-only access before an online room is created.
 * nOptionIndex marks the chosen entry of arrAccessOpt; clicks and left/right input change it, and
 * RefreshAccessOptionNode redraws the selection. Submitting while logged in creates the room,
 * starts a cancel lockout and changes the title. Each input pass also closes the menu and sends a
 * leave-room event once the Photon connection or the lobby login is lost.
 */
using Biped.Multiplayer.Photon;
using TMPro;
using UnityEngine;

namespace Biped;

public class PopupAccessChildNode : GameUIChildNode
{
  /// <summary>
  /// Seconds after a submit during which cancel is refused.
  /// </summary>
  private static float TIMEOUT_CREATING_ROOM = 10f;
  public TextMeshProUGUI titleTxt;
  private int nOptionIndex;
  public AccessOptionChildNode[] arrAccessOpt;
  /// <summary>
  /// Time.time of the last submit, or 0 after a reset.
  /// </summary>
  private float timeCreating;

  public override ChildMenuType menuType => ChildMenuType.ChildMenu_Access;

  public override void InitShowMenu()
  {
    this.nOptionIndex = 0;
    this.timeCreating = 0.0f;
    for (int index = 0; index < this.arrAccessOpt.Length; ++index)
    {
      // The listener is added only when the option has none, so showing the menu again does not
      // subscribe twice.
      if (this.arrAccessOpt[index].gameObject.GetComponent<UIEventListener>() == null)
        this.arrAccessOpt[index].gameObject.AddComponent<UIEventListener>().OnClick += new UIEventListener.UIEventProxy(this.OnMouseClick);
    }
    SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EUIReset, new OnEventDelegate(this.OnUIReset), true);
    this.RefreshAccessOptionNode();
  }

  public override void ExitHideMenu()
  {
    SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EUIReset, new OnEventDelegate(this.OnUIReset));
  }

  private void OnUIReset(object ev) => this.HideOnlinePanel();

  private void OnMouseClick(object sender)
  {
    GameObject gameObject = (GameObject) sender;
    if ((bool) gameObject)
    {
      for (int index = 0; index < this.arrAccessOpt.Length; ++index)
      {
        if (this.arrAccessOpt[index].gameObject == gameObject)
        {
          this.nOptionIndex = index;
          break;
        }
      }
    }
    this.RefreshAccessOptionNode();
  }

  private void RefreshAccessOptionNode()
  {
    int length = this.arrAccessOpt.Length;
    // An out-of-range index or an empty array leaves the options unchanged.
    if (this.nOptionIndex >= this.arrAccessOpt.Length || this.nOptionIndex < 0 || length <= 0)
      return;
    this.arrAccessOpt[this.nOptionIndex].SetAccessOption(true);
    // Walks the other entries starting after the selection and wrapping around; with 3 options and
    // index 1 it clears 2, then 0.
    for (int index = 1; index < this.arrAccessOpt.Length; ++index)
      this.arrAccessOpt[(index + this.nOptionIndex) % length].SetAccessOption(false);
  }

  private void OptionLeft()
  {
    int length = this.arrAccessOpt.Length;
    if (length <= 0)
      return;
    // Adding length before the modulo keeps the result non-negative: index 0 of 3 moves to 2.
    this.nOptionIndex = (this.nOptionIndex - 1 + length) % length;
    this.RefreshAccessOptionNode();
  }

  private void OptionRight()
  {
    int length = this.arrAccessOpt.Length;
    if (length <= 0)
      return;
    this.nOptionIndex = (this.nOptionIndex + 1) % length;
    this.RefreshAccessOptionNode();
  }

  /// <summary>
  /// Clears the lockout whether or not creation succeeded, so cancel works at once.
  /// </summary>
  public void SetCreateStatus(bool success) => this.timeCreating = 0.0f;

  protected override bool FireInputEvent()
  {
    if (BipedInputControl.isLeft)
      this.OptionLeft();
    else if (BipedInputControl.isRight)
      this.OptionRight();
    else if (BipedInputControl.isSubmit)
    {
      Debug.Log(string.Format("StatePhoton: {0} logged: {1} PeerState: {2}", MonoSingleton<PhotonClient>.Instance.CurrentPhotonState, SimpleSingleton<LobbySystem>.Instance.IsLoggedIn(), MonoSingleton<PhotonClient>.Instance.Client.LoadBalancingPeer.PeerState));
      if (SimpleSingleton<LobbySystem>.Instance.IsLoggedIn())
      {
        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
        // Option 0 makes a public room; every other option makes a friends-only room.
        this.CreateNewGame(this.nOptionIndex == 0);
        this.timeCreating = Time.time;
        this.SetTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Online_Create_Room"));
        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, this.gameObject);
      }
    }
    // Checked on every call, whatever input was read, so a lost connection or login closes the
    // menu. Otherwise cancel closes it only once 10 seconds have passed since the submit and the
    // client is not connecting to the game server; a submit at 50 s blocks cancel until after 60
    // s.
    if (!MonoSingleton<PhotonClient>.Instance.IsConnected || !SimpleSingleton<LobbySystem>.Instance.IsLoggedIn())
    {
      GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_Access);
      SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);
    }
    else if (BipedInputControl.isCancel && (double) this.timeCreating + (double) PopupAccessChildNode.TIMEOUT_CREATING_ROOM < (double) Time.time && MonoSingleton<PhotonClient>.Instance.CurrentPhotonState != Photon.Realtime.ClientState.ConnectingToGameServer)
      this.HideOnlinePanel();
    // Always reports the input as handled.
    return true;
  }

  private void HideOnlinePanel()
  {
    // Leaves the room before hiding the menu; an EUIReset event runs this same path.
    SimpleSingleton<LobbySystem>.Instance.LeaveRoom();
    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
    GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_Access);
    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, this.gameObject);
  }

  public int GetAccessOption() => this.nOptionIndex;

  private void CreateNewGame(bool bPublicOpt)
  {
    if (bPublicOpt)
      SimpleSingleton<LobbySystem>.Instance.CreateRoom(BipedLobbyType.Public, false);
    else
      SimpleSingleton<LobbySystem>.Instance.CreateRoom(BipedLobbyType.FriendOnly, false);
  }

  public void SetTitleText(string tex)
  {
    if (!(this.titleTxt != null))
      return;
    this.titleTxt.text = tex;
  }
}
