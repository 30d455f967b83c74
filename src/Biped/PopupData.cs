/*
 * Carries one popup request: its kind, texts, button labels with matching icons and callbacks, and
 * timing values.
 */
using System;
using System.Collections.Generic;

namespace Biped;

public class PopupData
{
  public PopupType type;
  public PopupIconType iconType;
  public string title;
  public string description;
  public List<Action> callback;
  public List<string> labels;
  public List<JoystickIcon> icons;
  public long autoCloseSecond;
  public long timeStamp;
}
