/*
 * Hint popup showing a description with an optional icon; it accepts closing once autoCloseSecond
 * seconds have passed since Popup, and its Close does nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped;

public class PopupHintNode : GameUIChildNode, IPopup
{
  public TextMeshProUGUI descTxt;
  public Image iconImage;
  public Sprite[] icons;
  private long timeStamp;
  private long timeExist;
  /// <summary>
  /// Replaced in Awake by the description's designed y position.
  /// </summary>
  private float defaultY = 137f;

  public override ChildMenuType menuType => ChildMenuType.ChildMenu_Popup_Hint;

  public void Popup(PopupData data)
  {
    this.descTxt.text = data.description;
    this.timeStamp = Timestamp.CurrentMs;
    this.timeExist = data.autoCloseSecond;
    this.iconImage.gameObject.SetActive(data.iconType != PopupIconType.None);
    if (data.iconType != PopupIconType.None)
    {
      // icons is indexed by the icon type's integer value; with an icon, the text shifts 53 to the
      // right.
      this.iconImage.sprite = this.icons[(int) data.iconType];
      this.descTxt.GetComponent<RectTransform>().anchoredPosition = new Vector2(53f, this.defaultY);
    }
    else
      this.descTxt.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, this.defaultY);
  }

  public void Awake() => this.defaultY = this.descTxt.GetComponent<RectTransform>().anchoredPosition.y;

  public void Close()
  {
  }

  /// <summary>
  /// With autoCloseSecond 3, closing is accepted once more than 3000 ms have passed.
  /// </summary>
  public bool AcceptClose() => (double) Timestamp.CurrentMs - (double) this.timeStamp > (double) this.timeExist * 1000.0;
}
