/*
 * Dialog popup with a title, a description, a row of button hints and matching mouse buttons.
 * Popup fills the texts, takes the request's callback list and sets up one mouse button per label.
 * OnEnable resizes the description box to its text and moves the title, bar and backgrounds around
 * it. AcceptClose and Close map submit, cancel and continue to the ButtonA, ButtonB and ButtonY
 * hints, and Close runs the callback at that hint's index.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped;

public class PopupDialogNode : GameUIChildNode, IPopup
{
  public TextMeshProUGUI titleTxt;
  public TextMeshProUGUI descTxt;
  public JoystickHint hint;
  public RectTransform blowBar;
  public RectTransform backgroundA;
  public RectTransform backgroundB;
  public List<MouseButton> mouseButtons = new List<MouseButton>();
  public List<Action> callback = new List<Action>();
  private float bgAHeight;
  private float bgBHeight;
  public Sprite confirmIcon;
  public Sprite cancelIcon;

  public override ChildMenuType menuType => ChildMenuType.ChildMenu_Popup_Dialog;

  public void Awake()
  {
    // Designed background heights, read once so each resize starts from them rather than from the
    // last result.
    this.bgAHeight = this.backgroundA.sizeDelta.y;
    this.bgBHeight = this.backgroundB.sizeDelta.y;
  }

  public void Popup(PopupData data)
  {
    Debug.Log("qwe SetPopo Dialogue:" + data.description);
    this.titleTxt.text = data.title;
    this.descTxt.text = data.description;
    // The list is shared with the request, not copied, so Clear in Close also empties
    // data.callback.
    this.callback = data.callback;
    // labels and icons are read by the same index, so icons needs at least as many entries as
    // labels.
    this.hint.SetHint(data.labels.ToArray(), data.icons.ToArray());
    for (int index = 0; index < this.mouseButtons.Count; ++index)
    {
      // Buttons beyond the label count are hidden.
      if (index >= data.labels.Count)
      {
        this.mouseButtons[index].display = false;
      }
      else
      {
        // Labels are localization keys, translated here for the mouse buttons.
        this.mouseButtons[index].GetComponentInChildren<TextMeshProUGUI>(true).text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(data.labels[index]);
        // ButtonA maps to None with the confirm icon, and every other icon maps to Cancel.
        this.mouseButtons[index].GetComponentInChildren<NavigationButton>(true).naviType = data.icons[index] == JoystickIcon.ButtonA ? NavigationType.None : NavigationType.Cancel;
        this.mouseButtons[index].GetComponentInChildren<Image>(true).sprite = data.icons[index] == JoystickIcon.ButtonA ? this.confirmIcon : this.cancelIcon;
        this.mouseButtons[index].display = true;
      }
    }
    // OnEnable sized the layout before this text was set (or not at all when the dialog was
    // already shown), so it is sized again from the new text.
    this.OnEnable();
  }

  public void OnEnable()
  {
    this.descTxt.ForceMeshUpdate();
    // Description height is the text height plus 80, capped at 195; for example text 60 high gives
    // 140, so heightShrink is 55 and both backgrounds lose 55.
    this.descTxt.GetComponent<RectTransform>().sizeDelta = new Vector2(this.descTxt.GetComponent<RectTransform>().sizeDelta.x, Mathf.Min(this.descTxt.textBounds.size.y + 80f, 195f));
    float heightShrink = 195f - this.descTxt.GetComponent<RectTransform>().sizeDelta.y;
    // The title sits directly above the description: the description's centre plus half of each
    // height.
    this.titleTxt.GetComponent<RectTransform>().anchoredPosition = new Vector2(this.titleTxt.GetComponent<RectTransform>().anchoredPosition.x, (float) ((double) this.descTxt.GetComponent<RectTransform>().anchoredPosition.y + (double) this.descTxt.GetComponent<RectTransform>().sizeDelta.y * 0.5 + (double) this.titleTxt.GetComponent<RectTransform>().sizeDelta.y * 0.5));
    // The bar sits directly below the description, mirroring the title.
    this.blowBar.anchoredPosition = new Vector2(this.blowBar.anchoredPosition.x, (float) ((double) this.descTxt.GetComponent<RectTransform>().anchoredPosition.y - (double) this.descTxt.GetComponent<RectTransform>().sizeDelta.y * 0.5 - (double) this.blowBar.sizeDelta.y * 0.5));
    this.backgroundA.sizeDelta = new Vector2(this.backgroundA.sizeDelta.x, this.bgAHeight - heightShrink);
    this.backgroundB.sizeDelta = new Vector2(this.backgroundB.sizeDelta.x, this.bgBHeight - heightShrink);
  }

  public void Close()
  {
    // With no recognised input the first callback runs.
    int index = 0;
    if (BipedInputControl.isSubmit)
      index = this.hint.GetHintIndex(JoystickIcon.ButtonA);
    else if (BipedInputControl.isCancel)
      index = this.hint.GetHintIndex(JoystickIcon.ButtonB);
    else if (BipedInputControl.isContinue)
      index = this.hint.GetHintIndex(JoystickIcon.ButtonY);
    // An index past the end of the callback list runs nothing, but the list is still cleared.
    if (index < this.callback.Count)
      this.callback[index]();
    this.callback.Clear();
    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, this.gameObject);
  }

  public bool AcceptClose()
  {
    // Only a button shown in the hint can close the dialog.
    if (BipedInputControl.isSubmit)
      return this.hint.HasHint(JoystickIcon.ButtonA);
    if (BipedInputControl.isCancel)
      return this.hint.HasHint(JoystickIcon.ButtonB);
    return BipedInputControl.isContinue && this.hint.HasHint(JoystickIcon.ButtonY);
  }
}
