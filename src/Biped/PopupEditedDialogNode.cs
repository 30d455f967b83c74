/*
 * Dialog popup with texts, button hints and a callback list, like the plain dialog, but without
 * mouse buttons and without a layout pass in Popup. Description sizing and the placement of title,
 * bar and backgrounds run only in OnEnable, using whatever text is set at that moment. Close runs
 * the callback at the hint index for submit, cancel or continue and sends no navigation event.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Biped;

public class PopupEditedDialogNode : GameUIChildNode, IPopup
{
  public TextMeshProUGUI titleTxt;
  public TextMeshProUGUI descTxt;
  public TMP_InputField ifTxt;
  public JoystickHint hint;
  public RectTransform blowBar;
  public RectTransform backgroundA;
  public RectTransform backgroundB;
  public List<Action> callback = new List<Action>();
  private float bgAHeight;
  private float bgBHeight;

  public override ChildMenuType menuType => ChildMenuType.ChildMenu_Popup_Edit;

  public void Awake()
  {
    // Designed heights, kept so each resize subtracts from the original values.
    this.bgAHeight = this.backgroundA.sizeDelta.y;
    this.bgBHeight = this.backgroundB.sizeDelta.y;
  }

  public void Popup(PopupData data)
  {
    this.titleTxt.text = data.title;
    this.descTxt.text = data.description;
    // The callback list is the request's own list, so Clear in Close empties it as well.
    this.callback = data.callback;
    this.hint.SetHint(data.labels.ToArray(), data.icons.ToArray());
  }

  public void OnEnable()
  {
    this.descTxt.ForceMeshUpdate();
    // Description height is the text height plus 80, capped at 195; the amount below 195 is taken
    // off both backgrounds.
    this.descTxt.GetComponent<RectTransform>().sizeDelta = new Vector2(this.descTxt.GetComponent<RectTransform>().sizeDelta.x, Mathf.Min(this.descTxt.textBounds.size.y + 80f, 195f));
    float heightShrink = 195f - this.descTxt.GetComponent<RectTransform>().sizeDelta.y;
    this.titleTxt.GetComponent<RectTransform>().anchoredPosition = new Vector2(this.titleTxt.GetComponent<RectTransform>().anchoredPosition.x, (float) ((double) this.descTxt.GetComponent<RectTransform>().anchoredPosition.y + (double) this.descTxt.GetComponent<RectTransform>().sizeDelta.y * 0.5 + (double) this.titleTxt.GetComponent<RectTransform>().sizeDelta.y * 0.5));
    this.blowBar.anchoredPosition = new Vector2(this.blowBar.anchoredPosition.x, (float) ((double) this.descTxt.GetComponent<RectTransform>().anchoredPosition.y - (double) this.descTxt.GetComponent<RectTransform>().sizeDelta.y * 0.5 - (double) this.blowBar.sizeDelta.y * 0.5));
    this.backgroundA.sizeDelta = new Vector2(this.backgroundA.sizeDelta.x, this.bgAHeight - heightShrink);
    this.backgroundB.sizeDelta = new Vector2(this.backgroundB.sizeDelta.x, this.bgBHeight - heightShrink);
  }

  public void Close()
  {
    // Index 0 is used when none of the three inputs is set.
    int index = 0;
    if (BipedInputControl.isSubmit)
      index = this.hint.GetHintIndex(JoystickIcon.ButtonA);
    else if (BipedInputControl.isCancel)
      index = this.hint.GetHintIndex(JoystickIcon.ButtonB);
    else if (BipedInputControl.isContinue)
      index = this.hint.GetHintIndex(JoystickIcon.ButtonY);
    // Callbacks run only for an index inside the list; the list is cleared either way.
    if (index < this.callback.Count)
      this.callback[index]();
    this.callback.Clear();
  }

  public bool AcceptClose()
  {
    if (BipedInputControl.isSubmit)
      return this.hint.HasHint(JoystickIcon.ButtonA);
    if (BipedInputControl.isCancel)
      return this.hint.HasHint(JoystickIcon.ButtonB);
    return BipedInputControl.isContinue && this.hint.HasHint(JoystickIcon.ButtonY);
  }
}
