/*
 * Shows zhImage on the sibling Image while the language is zh or zh_tw, and defaultImage
 * otherwise, polling the language every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped;

public class LocalizationImage : MonoBehaviour
{
  public Sprite defaultImage;
  public Sprite zhImage;
  private string lastLanguage = "";
  private Image imageSlot;

  private void Start()
  {
    imageSlot = GetComponent<Image>();
  }

  private void Update()
  {
    // Skips unless the language changed since the last swap; lastLanguage starts empty, so the
    // first Update with a non-empty language swaps.
    if (!(lastLanguage != SimpleSingleton<LocalizationManager>.GetInstance().GetLanguage()) || !(imageSlot != null))
      return;
    if (SimpleSingleton<LocalizationManager>.GetInstance().GetLanguage() == "zh" || SimpleSingleton<LocalizationManager>.GetInstance().GetLanguage() == "zh_tw")
      imageSlot.sprite = zhImage;
    else
      imageSlot.sprite = defaultImage;
    lastLanguage = SimpleSingleton<LocalizationManager>.GetInstance().GetLanguage();
  }
}
