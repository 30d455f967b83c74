/*
 * Popup menu node that queues PopupData requests and shows one at a time through the IPopup child
 * registered for each popup type. New requests are inserted at the front and the last entry is the
 * one on screen, so popups appear oldest first. Input closes the shown popup once its child
 * accepts, and the next queued one is then shown. When the queue empties, the popup node state is
 * removed and focus is reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped;

public class PopupBaseNode : GameUIBaseNode
{
  private List<PopupData> stack = new List<PopupData>();
  private Dictionary<PopupType, IPopup> popups = new Dictionary<PopupType, IPopup>();

  public override GameMenuType menuType => GameMenuType.Game_Menu_Popup;

  public override void DoCloseMenu()
  {
    base.DoCloseMenu();
    this.DoClosePopups();
  }

  private void DoClosePopups()
  {
    foreach (KeyValuePair<PopupType, IPopup> popup in this.popups)
    {
      if (popup.Value is GameUIChildNode gameUiChildNode && (bool) gameUiChildNode)
      {
        gameUiChildNode.SetVisible(false);
        gameUiChildNode.gameObject.SetActive(false);
      }
    }
    this.stack.Clear();
  }

  public override void InitMenu()
  {
    base.InitMenu();
    // The ContainsKey checks let InitMenu run again without adding the same type twice.
    if (!this.popups.ContainsKey(PopupType.Dialog))
      this.popups.Add(PopupType.Dialog, this.GetChildNodeByChildType(ChildMenuType.ChildMenu_Popup_Dialog) as IPopup);
    if (!this.popups.ContainsKey(PopupType.Hint))
      this.popups.Add(PopupType.Hint, this.GetChildNodeByChildType(ChildMenuType.ChildMenu_Popup_Hint) as IPopup);
    this.DoClosePopups();
  }

  public void Popup(PopupData data)
  {
    // Drops a request whose description and type equal those of the most recently queued one.
    if (this.stack.Count > 0 && data.description == this.stack[0].description && data.type == this.stack[0].type)
      return;
    this.stack.Insert(0, data);
    // Only a request that lands in an empty queue is shown now; the others wait for Close.
    if (this.stack.Count != 1)
      return;
    this.ShowPopup(this.stack[this.stack.Count - 1]);
  }

  protected override bool FireInputEvent()
  {
    if (this.stack.Count > 0)
    {
      PopupData popupData = this.stack[this.stack.Count - 1];
      // A popup cannot be closed within 300 ms of its timeStamp.
      if ((double) (Timestamp.CurrentMs - popupData.timeStamp) >= 300.0 && this.popups[popupData.type].AcceptClose())
      {
        // The popup's own Close runs its callback before the stack advances, so the next popup
        // cannot replace the callbacks first.
        this.popups[popupData.type].Close();
        this.Close();
      }
    }
    // Returns false whether or not a popup closed.
    return false;
  }

  public void Close()
  {
    if (this.stack.Count <= 0)
      return;
    this.HidePopup(this.stack[this.stack.Count - 1]);
    this.stack.RemoveAt(this.stack.Count - 1);
    if (this.stack.Count == 0)
    {
      GameMenuManager.GetInstance().RemoveNodeInAllStates(MenuUINodeState.Game_NodeState_Popup);
      GameMenuManager.GetInstance().ResetFocusUINode();
    }
    else
      this.ShowPopup(this.stack[this.stack.Count - 1]);
  }

  private void ShowPopup(PopupData data)
  {
    if (!this.popups.ContainsKey(data.type))
      return;
    GameUIChildNode gameUiChildNode = this.popups[data.type] as GameUIChildNode;
    gameUiChildNode.SetVisible(true);
    gameUiChildNode.gameObject.SetActive(true);
    // Requires an Animator on the child; the child is also moved last among its siblings so it
    // draws on top.
    gameUiChildNode.gameObject.GetComponent<Animator>().SetTrigger("Popup");
    gameUiChildNode.transform.SetAsLastSibling();
    this.popups[data.type].Popup(data);
  }

  private void HidePopup(PopupData data)
  {
    if (!this.popups.ContainsKey(data.type))
      return;
    (this.popups[data.type] as GameUIChildNode).SetVisible(false);
  }
}
